/*
 * Wraps an ArcGIS spheroid with serialized flattening and semi-axis values. The flattening and
 * semi-major axis setters store the value and then try to write it into the ArcGIS object. Any
 * exception from that write is caught, so the stored value and the change notice survive a
 * failure. The semi-minor axis is only stored. UpdateProperties copies all three values from the
 * ArcGIS object through these setters.
 */
using System;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry
{
    /// <summary>
    /// 拉伸椭圆体是椭圆体绕其小轴旋转得到的一个三维图形
    /// </summary>
    [DataContract]
    public class Spheroid : SpatialReferenceInfo
    {
        [DataMember]
        private double _flattening;
        [DataMember]
        private double _semiMajorAxis;
        [DataMember]
        private double _semiMinorAxis;

        #region ArcGIS 原生属性
        /// <summary>
        /// 声明体参数的定义和所有椭球体属性的读/写访问的接口
        /// </summary>
        public ISpheroidEdit ArcInterfaceEdit
        {
            get { return (ISpheroidEdit)ArcObject; }
        }
        #endregion

        #region 可序列化属性
        /// <summary>
        /// 扁平率的倒数。扁平率等于半长轴减去半小轴与半长轴的比率
        /// </summary>
        public double Flattening
        {
            get { return _flattening; }
            set
            {
                SetModified(this, "Flattening", _flattening, value);
                _flattening = value;
                try
                {
                    /*
                     * 保护模式，防止出现外部修改空间参数产生的错误值。
                     * [2014-07-11]
                     */
                    var sphEdit = ArcInterfaceEdit;
                    // Flattening goes in the sixth argument. Type.Missing leaves the other five
                    // unsupplied.
                    sphEdit.Define(
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        value);
                }
                catch (Exception)
                {
                }
                OnPropertyChanged("Flattening");
            }
        }
        /// <summary>
        /// 椭圆体的半长轴
        /// </summary>
        public double SemiMajorAxis
        {
            get { return _semiMajorAxis; }
            set
            {
                SetModified(this, "SemiMajorAxis", _semiMajorAxis, value);
                _semiMajorAxis = value;
                try
                {
                    /*
                     * 保护模式，防止出现外部修改空间参数产生的错误值。
                     * [2014-07-11]
                     */
                    var sphEdit = ArcInterfaceEdit;
                    // The semi-major axis goes in the fifth argument, with Type.Missing for the
                    // others.
                    sphEdit.Define(Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        value,
                        Type.Missing);
                }
                catch (Exception)
                {
                }
                OnPropertyChanged("SemiMajorAxis");
            }
        }
        /// <summary>
        /// 椭圆的半小轴
        /// </summary>
        public double SemiMinorAxis
        {
            get { return _semiMinorAxis; }
            // Unlike the other two values, this one is never written to the ArcGIS object.
            set { SetModified(this, "SemiMinorAxis", _semiMinorAxis, value); _semiMinorAxis = value; OnPropertyChanged("SemiMinorAxis"); }
        }
        #endregion

        /// <summary>
        /// Without an argument the code is 7019.
        /// </summary>
        public Spheroid(int factoryCode = 7019) : base(factoryCode) { }

        public override object CreateArcObject()
        {
            return global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreateSpheroid(FactoryCode);
        }
        /// <summary>
        /// 你也可以直接访问ArcObject
        /// </summary>
        public override void UpdateProperties()
        {
            var sph = (ISpheroid)ArcObject;
            // Announces Name before copying the values. Each copy goes through its setter, so it
            // is recorded as a change, and the first two are also written back through Define.
            OnPropertyChanged("Name");
            this.Flattening = sph.Flattening;
            this.SemiMajorAxis = sph.SemiMajorAxis;
            this.SemiMinorAxis = sph.SemiMinorAxis;
        }
    }
}
