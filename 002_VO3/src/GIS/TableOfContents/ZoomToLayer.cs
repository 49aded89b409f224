/*
 * Command that zooms the map control to the area of interest of the layer held in the control's
 * CustomProperty; OnCreate must store the control before OnClick runs.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;

namespace VO3.GIS.TableOfContents
{
    public sealed class ZoomToLayer : BaseCommand
    {
        private IMapControl3 m_mapControl;

        public ZoomToLayer()
        {
            m_caption = "Zoom To Layer";
        }

        public override void OnClick()
        {
            ESRI.ArcGIS.Carto.ILayer layer = (ESRI.ArcGIS.Carto.ILayer)m_mapControl.CustomProperty;
            m_mapControl.Extent = layer.AreaOfInterest;
        }

        public override void OnCreate(object hook)
        {
            m_mapControl = (IMapControl3 )hook;
        }
    }
}
