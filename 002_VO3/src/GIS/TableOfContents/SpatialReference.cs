/*
 * Context-menu command that opens a modal spatial reference editor for one map layer or, when no
 * layer is attached to the map control, for the active scenario's whole map. After the editor
 * closes, the command rebuilds the map's caches and redraws it.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;

namespace VO3.GIS.TableOfContents
{
    /// <summary>
    /// Summary description for SpatialReference command.
    /// </summary>
    [Guid("09f0364c-6e36-4790-b84d-47f51036ead6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("VO3.Commands.TableOfContents.SpatialReference")]
    public sealed class SpatialReference : BaseCommand
    {
        private IMapControl4 m_mapControl;

        public SpatialReference()
        {
            m_caption = "Spatial Reference"; ;
        }

        public override void OnCreate(object hook)
        {
            // The hook must be an IMapControl4; OnClick reads its CustomProperty.
            m_mapControl = (IMapControl4)hook;
        }

        public override void OnClick()
        {
            try
            {
                // CustomProperty is read as the target layer; null means the map itself.
                ILayer pLayer = (ILayer)m_mapControl.CustomProperty;
                BusinessObjects.GIS.GISComponent selectedObject;
                if (pLayer == null)
                {
                    selectedObject = BusinessObjects.Scenario.ActiveScenario.GISMap;
                }
                else
                {
                    selectedObject = BusinessObjects.Scenario.ActiveScenario.GISMap.GetLayer(pLayer);
                }

                SpatialReferenceEdit srEdit = new SpatialReferenceEdit(selectedObject);
                srEdit.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the editor closes, so the refresh below sees its
                // changes.
                srEdit.ShowDialog();

                (BusinessObjects.Scenario.ActiveScenario.GISMap.ArcMap as IViewRefresh).RefreshCaches();
                (BusinessObjects.Scenario.ActiveScenario.GISMap.ArcMap as IViewRefresh).Refresh();


            }
            catch (Exception ex)
            {
                // Errors, including a failed cast or a missing active scenario, are only logged at
                // debug level, and the user sees nothing.
                Logger.Log.Debug(ex);
            }

        }
    }
}
