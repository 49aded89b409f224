/*
 * Context-menu command that exports the feature layer held in the map control's CustomProperty to
 * a CSV file chosen by the user. OnClick asks for a path and passes the layer to the shared export
 * function. It then reports success or failure in a message box that uses the shape-export title.
 * Enabled allows the command for any feature layer except four layers excluded by exact name.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ThirdParty.Controls;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using System.Windows;
using VO3.Properties;

namespace VO3.GIS.TableOfContents
{
    public sealed class LayerExportCSV : BaseCommand
    {
        private IMapControl4 _mapControl;

        public LayerExportCSV()
        {
            m_caption = "Export as CSV";
        }
        public override void OnClick()
        {
            try
            {
                // An empty path, as when the dialog is cancelled, ends the click without exporting
                // or showing a message.
                String filePath = FileDialogs.SaveFileDialog("CSV Files (*.csv)|*.csv", string.Empty);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // The export function's boolean result chooses between the success and failure
                    // messages. An exception is only logged, with no message shown.
                    if (GISFunctions.ExportFeatureClassToCSVFile(_mapControl.CustomProperty as IFeatureLayer, filePath))
                        MessageBox.Show(Resources.SCENARIOMAIN_EXPORTSUCCESSFUL, Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    else
                        MessageBox.Show(Resources.SCENARIOMAIN_E_EXPORT, Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public override void OnCreate(object hook)
        {
            // The as-cast leaves _mapControl null for other hook types. Later reads then throw
            // inside the try blocks and are logged, so Enabled returns false.
            _mapControl = hook as IMapControl4;
        }

        public override bool Enabled
        {
            get
            {
                bool result = false;
                try
                {
                    IFeatureLayer layer = _mapControl.CustomProperty as IFeatureLayer;
                    if (layer != null)
                    {
                        // These are the same four excluded names as in the attribute table
                        // command, compared exactly and case-sensitively. Any other feature layer
                        // enables the export.
                        if (!layer.Name.Equals("Command") && !layer.Name.Equals("Connector") && !layer.Name.Equals("CatchmentLine") && !layer.Name.Equals("Raingauge"))
                            result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
                return result;
            }
        }
    }
}
