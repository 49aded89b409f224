/*
 * Wraps an ArcGIS geographic coordinate system and exposes its angular unit, datum and prime
 * meridian as serializable child objects that raise change notices. Each child is created with a
 * default factory code the first time it is read. Each setter passes the old and new value to
 * SetModified before raising PropertyChanged. Define builds a fresh ArcGIS object from the current
 * ArcObject's text fields, using a child object where one exists and otherwise the ArcObject's own
 * part. Redefine works the other way, copying the ArcObject's parts and codes into the children.
 * Instances come from a factory code, a layer or map, or an existing ArcGIS spatial reference.
 */
using GIS.BusinessObjects;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Xml.Serialization;
using System.Windows;
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry.CoordinateSystem
{
    /// <summary>
    /// 指定基于经纬度的参考系统。地理坐标系包括一个角度测量单位，继而
    /// 相对于一个地球椭球体中的主子午线。
    /// 变更记录：
    /// [2014-01-11]更改CoordinateUnit，datum和PrimeMeridian的类型为空间参考信息元素
    /// </summary>
    [DataContract]
    public class GeographicCS : BaseCoordinateSystem
    {
        /// <summary>
        /// These serialized backing fields stay null until their getter or setter runs. Define
        /// tests them for null to choose between the child object and the ArcObject's own part.
        /// </summary>
        [DataMember]
        private AngularUnit _coordinateUnit;
        [DataMember]
        private Datum _datum;
        [DataMember]
        private PrimeMeridian _primeMeridian;

        #region ArcGIS 原生属性
        /// <summary>
        /// 声明此空间参考网格定义的大气层的定义和访问属性的接口。
        /// </summary>
        public IGeographicCoordinateSystem ArcInterface
        {
            get { return (IGeographicCoordinateSystem)ArcObject; }
        }
        #endregion

        #region 可序列化属性
        /// <summary>
        /// 返回/设置角度测量单位
        /// </summary>
        public AngularUnit CoordinateUnit
        {
            get
            {
                // Reading the property creates and keeps the default, so after any read Define
                // takes the unit from this child instead of from the ArcObject.
                if (_coordinateUnit == null)
                {
                    _coordinateUnit = new AngularUnit(9102);  //默认度
                }
                return _coordinateUnit;
            }
            set
            {
                // SetModified is called before the assignment so it still sees the old value.
                SetModified(this, "CoordinateUnit", _coordinateUnit, value);
                _coordinateUnit = value; OnPropertyChanged("CoordinateUnit");
            }
        }
        /// <summary>
        /// 定义了基于椭球体的测量位置.可以包含一个地理转换设置。
        /// [2013-11-16]
        /// </summary>
        public Datum Datum
        {
            get
            {
                if (_datum == null)
                {
                    // The datum default works like the unit default: a first read fixes it, and
                    // Define then uses it.
                    _datum = new Datum(6269);
                }
                return _datum;
            }
            set
            {
                SetModified(this, "Datum", _datum, value);
                _datum = value; OnPropertyChanged("Datum");
            }
        }
        /// <summary>
        /// 指示纬线的起始点。
        /// </summary>
        public PrimeMeridian PrimeMeridian
        {
            get
            {
                if (_primeMeridian == null)
                {
                    // The meridian default is created the same way and also changes what Define
                    // uses.
                    _primeMeridian = new PrimeMeridian(8901);  //子午线
                }
                return _primeMeridian;
            }
            set
            {
                SetModified(this, "PrimeMeridian", _primeMeridian, value);
                _primeMeridian = value; OnPropertyChanged("PrimeMeridian");
            }
        }
        #endregion
        /// <summary>
        /// Without an argument the code is 4269. The base stores the code only if it is positive.
        /// </summary>
        public GeographicCS(int factoryCode = 4269)
            : base(factoryCode)
        { }
        /// <summary>
        /// 根据组件的空间参数生成相应的地理坐标系，可以从地图控件或图层中获取
        /// </summary>
        /// <param name="component">地图组件</param>
        public GeographicCS(GISComponent component)
            : base(0)
        {
            if (component is GenericLayer)
            {
                ArcObject = ((IGeoDataset)(component as GenericLayer).ArcLayer).SpatialReference;
            }
            else if (component is GenericMap)
            {
                ArcObject = (component as GenericMap).ArcMap.SpatialReference;
            }
            // The code is read back from the resolved ArcGIS object, so it matches the source
            // rather than any default.
            FactoryCode = ((IGeographicCoordinateSystem)ArcObject).FactoryCode;
        }
        /// <summary>
        /// Takes the code from the given object and wraps that same object as the ArcObject.
        /// </summary>
        public GeographicCS(ISpatialReferenceInfo spatialReference)
            : base(spatialReference.FactoryCode)
        {
            ArcObject = spatialReference;
        }
        /// <summary>
        /// 变更记录：
        /// [2014-01-01]基于新的FactoryCode类型创建新的ArcObject
        /// </summary>
        /// <returns></returns>
        public override object CreateArcObject()
        {
            // Builds the ArcGIS object from the current FactoryCode through the shared factory, so
            // the code must be set first.
            return global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreateGeographicCoordinateSystem(FactoryCode);
        }

        /// <summary>
        /// Copies the name, alias, abbreviation, remarks and usage from the current ArcObject into
        /// a new ArcGIS geographic system. The datum, meridian and unit come from the children that
        /// exist. For example, with only the datum child created, the meridian and unit come from
        /// the old ArcObject.
        /// </summary>
        public override void Define()
        {
            var gcs = new GeographicCoordinateSystemClass();
            var arcInterface = (IGeographicCoordinateSystem)ArcObject;
            gcs.DefineEx(arcInterface.Name,
                arcInterface.Alias,
                arcInterface.Abbreviation,
                arcInterface.Remarks,
                arcInterface.Usage,
                _datum != null ? Datum.ArcObject as IDatum : arcInterface.Datum,
                _primeMeridian != null ? PrimeMeridian.ArcObject as IPrimeMeridian : arcInterface.PrimeMeridian,
                _coordinateUnit != null ? CoordinateUnit.ArcObject as IAngularUnit : arcInterface.CoordinateUnit);
            // Writes the field directly rather than the ArcObject property.
            this._arcObject = gcs;
        }
        /// <summary>
        /// Reading each property first creates a default child if it is missing. That child's
        /// object and code are then overwritten with the ArcObject's matching part.
        /// </summary>
        public override void Redefine()
        {
            CoordinateUnit.ArcObject = this.ArcInterface.CoordinateUnit;
            CoordinateUnit.FactoryCode = this.ArcInterface.CoordinateUnit.FactoryCode;
            Datum.ArcObject = this.ArcInterface.Datum;
            Datum.FactoryCode = this.ArcInterface.Datum.FactoryCode;
            PrimeMeridian.ArcObject = this.ArcInterface.PrimeMeridian;
            PrimeMeridian.FactoryCode = this.ArcInterface.PrimeMeridian.FactoryCode;
        }
        /// <summary>
        /// Produces five lines of text. Reading the datum, meridian and unit here creates default
        /// children for any that are still null.
        /// </summary>
        public override string Description
        {
            get
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.AppendLine("Name: " + Name);
                builder.AppendLine("Datum: " + Datum.Name);
                builder.AppendLine("Spheroid: " + Datum.Spheroid.Name);
                builder.AppendLine("Prime Meridian: " + PrimeMeridian.Name);
                builder.AppendLine("Angular Unit: " + CoordinateUnit.Name);
                return builder.ToString();
            }
        }
    }
}
