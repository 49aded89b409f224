/*
 * Common base for the coordinate system kinds. Its data contract lists the projected, geographic
 * and unknown subclasses so serializers can resolve them, and it gives a generic description.
 */
using ESRI.ArcGIS.Geometry;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry.CoordinateSystem
{
    [DataContract]
    [KnownType(typeof(ProjectedCS))]
    [KnownType(typeof(GeographicCS))]
    [KnownType(typeof(UnknownCS))]
    public class BaseCoordinateSystem : SpatialReferenceInfo
    {
        protected BaseCoordinateSystem(int factoryCode) : base(factoryCode) { }
        public virtual string Description { get { return "Unknown Coordinate System"; } }
    }
}
