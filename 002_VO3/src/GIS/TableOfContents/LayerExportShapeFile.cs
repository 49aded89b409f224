/*
 * Exports the feature layer held in the map control's CustomProperty to a shapefile. Enabled
 * rejects non-feature layers and four layers identified by name. OnClick asks for a target path,
 * shows a warning, runs the export through GISFunctions and reports success or failure.
 */
namespace VO3.GIS.TableOfContents
{
    using System;
    using System.Windows;

    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Controls;

    using VO3.Properties;

    public sealed class LayerExportShapeFile : BaseCommand
    {
        #region Fields

        private IMapControl4 _mapControl;

        #endregion Fields

        #region Constructors and Destructors

        public LayerExportShapeFile()
        {
            m_caption = "Export as Shape File";
        }

        #endregion Constructors and Destructors

        #region Public interface

        public override bool Enabled
        {
            get
            {
                bool enabled = false;
                try
                {
                    // If OnCreate was given a hook that is not an IMapControl4, the field is null.
                    // The resulting exception is logged and the command stays disabled.
                    var featureLayer = (ILayer)_mapControl.CustomProperty as IFeatureLayer;
                    // Layers named Command, Connector, CatchmentLine or Raingauge are excluded by
                    // exact, case-sensitive name match.
                    if (featureLayer != null && !featureLayer.Name.Equals("Command") && !featureLayer.Name.Equals("Connector") && !featureLayer.Name.Equals("CatchmentLine") && !featureLayer.Name.Equals("Raingauge"))
                    {
                        enabled = true;
                    }
                }
                catch (Exception e)
                {
                    ThirdParty.Logger.Logger.Log.Debug(e);
                }
                return enabled;
            }
        }

        public override void OnClick()
        {
            try
            {
                string fileName;
                var layer = (ILayer)_mapControl.CustomProperty;
                fileName = ThirdParty.Controls.FileDialogs.SaveFileDialog("Shape Files (*.shp)|*.shp", layer.Name);
                // An empty or null result from the dialog is treated as a cancel, so no export is
                // attempted.
                if (!string.IsNullOrEmpty(fileName))
                {
                    // The warning is informational only. It has just an OK button, so the export
                    // always proceeds after it is dismissed.
                    MessageBox.Show(Resources.GISCOMMAND_W_EXPORTLAYER, Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    if (global::GIS.BusinessObjects.GISFunctions.ExportFeatureClassToShapefile(layer as IFeatureLayer, fileName))
                    {
                        MessageBox.Show(Resources.SCENARIOMAIN_EXPORTSUCCESSFUL, Resources.SCENARIOMAIN_SHAPEEXPORT);
                    }
                    else
                    {
                        MessageBox.Show(Resources.SCENARIOMAIN_E_EXPORT, Resources.SCENARIOMAIN_SHAPEEXPORT);
                    }
                }
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
        }

        public override void OnCreate(object hook)
        {
            _mapControl = hook as IMapControl4;
        }

        #endregion Public interface
    }
}
