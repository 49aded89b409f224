/*
 * Command that shows, in a message box, the file path of the imported layer behind the map
 * control's CustomProperty. Enabled resolves that layer through the active scenario's GIS map and
 * stores it in _layer. OnClick shows the path of the stored layer, so it relies on Enabled having
 * been read first.
 */
using System;
using System.Windows;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF.BaseClasses;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.Properties;
using ThirdParty.Logger;

namespace VO3.GIS.TableOfContents
{
    public class FileSource : BaseCommand
    {
        #region Private Memebers

        private IMapControl3 m_mapControl;
        /// <summary>
        /// Set only by the Enabled getter and read by OnClick.
        /// </summary>
        private ImportedLayer _layer;

        #endregion

        #region Constructors

        public FileSource()
        {
        }

        #endregion

        #region Methods

        public override void OnClick()
        {
            try
            {
                // The box shows the layer's current file path and has no icon.
                MessageBox.Show(this._layer.FilePath.CurrentFilePath, Resources.GIS_FILESOURCE, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public override void OnCreate(object hook)
        {
            m_mapControl = (IMapControl3)hook;
        }

        #endregion

        #region Properties

        public override bool Enabled
        {
            get
            {
                try
                {
                    // The as-cast yields null for layers that are not ImportedLayer, which
                    // disables the command. Exceptions here are ignored.
                    _layer = Scenario.ActiveScenario.GISMap.GetLayer(m_mapControl.CustomProperty as ESRI.ArcGIS.Carto.ILayer) as ImportedLayer;
                }
                catch (Exception)
                { }
                return _layer != null;
            }
        }

        /// <summary>
        /// The caption is fixed here instead of being set in the constructor.
        /// </summary>
        public override string Caption
        {
            get
            {
                return "File Source";
            }
        }
        #endregion
    }
}
