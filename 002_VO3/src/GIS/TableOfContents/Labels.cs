/*
 * Command that opens the modal label-features dialog for the feature layer held in the map
 * control's CustomProperty, owned by the application's main window. It is enabled only while that
 * property holds a feature layer.
 */
using System;
using System.Windows;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF.BaseClasses;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.GIS.TableOfContents
{
    public class Labels : BaseCommand
    {
        #region Private Members

        private IMapControl3 _mapControl;

        #endregion

        #region Constructors

        public Labels()
        {
            // Text shown for this entry in the layer context menu.
            m_caption = "Label Features";
        }

        #endregion

        #region Overrides

        public override void OnClick()
        {
            try
            {
                IFeatureLayer layer = _mapControl.CustomProperty as IFeatureLayer;
                if (layer != null)
                {
                    // The dialog receives the active scenario and the layer. ShowDialog blocks
                    // until the dialog closes.
                    LabelFeatures labelForm = new LabelFeatures(Scenario.ActiveScenario, layer) { Owner = Application.Current.MainWindow };
                    labelForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the dialog are only logged.
                Logger.Log.Debug(ex);
            }
        }

        public override void OnCreate(object hook)
        {
            _mapControl = (IMapControl3)hook;
        }

        #endregion

        #region Properties

        public override bool Enabled
        {
            get
            {
                // If reading CustomProperty throws, this initial true is the value returned.
                bool result = true;
                try
                {
                    result = _mapControl.CustomProperty is IFeatureLayer;
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
                return result;
            }
        }
        #endregion
    }
}
