/*
 * A generic measurement unit element that holds only a factory code and creates its ArcGIS unit
 * object from that code through the shared factory.
 */
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry
{
    /// <summary>
    /// 测量空间距离和角度的单位系统，如度，分和秒，米和英尺等。
    /// </summary>
    [DataContract]
    public class Unit : SpatialReferenceInfo
    {
        /// <summary>
        /// There is no default code. A non-positive argument leaves the code at 0.
        /// </summary>
        public Unit(int factoryCode)
            : base(factoryCode)
        {

        }
        public override object CreateArcObject()
        {
            return global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreateUnit(FactoryCode);
        }
    }
}
