/*
 * Context-menu command that opens the attribute table of the layer held in the map control's
 * CustomProperty as a document pane of the active scenario. OnCreate keeps the hook as the map
 * control. Enabled and OnClick both read CustomProperty when they run, so they act on whichever
 * layer is current at that moment.
 */
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF.BaseClasses;
using ThirdParty.Logger;
using VO3.GIS.ArcDataBinding;

namespace VO3.GIS.TableOfContents
{
    public sealed class AttributeTable : BaseCommand
    {
        private IMapControl4 _mapControl;

        public AttributeTable()
        {
            m_caption = "Attribute Table";
        }
        public override void OnClick()
        {
            try
            {
                DataTableViewer dataTableViewer = new DataTableViewer((HelperFunctions.ConvertToDataGridView(_mapControl.CustomProperty as IFeatureLayer, null)));
                // The pane title is the layer name followed by " - Attribute Table".
                string paneName = "" + ((ILayer)_mapControl.CustomProperty).Name + " - Attribute Table";
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.DocumentPanes.Add(new ContentControlViewModel(ContentControlViewModel.ContentControlType.GISAttributeTable, paneName, dataTableViewer));
            }
            catch (Exception ex)
            {
                // A failure is only logged, and no pane is added.
                Logger.Log.Debug(ex);
            }
        }

        public override void OnCreate(object hook)
        {
            _mapControl = (IMapControl4)hook;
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
                        // Any feature layer enables the command unless its name is one of these
                        // four exact, case-sensitive names. A non-feature layer or a read error
                        // leaves it disabled.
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
