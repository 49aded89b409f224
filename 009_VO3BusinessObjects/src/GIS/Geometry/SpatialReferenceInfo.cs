/*
 * Base for spatial reference elements that hold an ArcGIS object and a serialized integer factory
 * code. Name is read live from the ArcGIS object each time, while the code is plain stored state.
 */
using System.Xml.Serialization;
using ESRI.ArcGIS.Geometry;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry
{
    /// <summary>
    /// 可由坐标系，投影和垂直坐标系实现的接口。
    /// 所有空间参考通过名称进行引用，并允许检索其ID号。
    /// </summary>
    [DataContract]
    public class SpatialReferenceInfo : BaseSpatialReference
    {
        [DataMember]
        int _factoryCode;

        #region ArcGIS 原生属性
        /// <summary>
        /// 此参考系的ArcGIS接口
        /// </summary>
        private ISpatialReferenceInfo ArcInterface
        {
            get { return (ISpatialReferenceInfo)ArcObject; }
        }
        #endregion

        #region 可序列化属性
        /// <summary>
        /// 与其参考系统名称
        /// </summary>
        public string Name
        {
            get { return ((ISpatialReferenceInfo)ArcObject).Name; }
        }
        /// <summary>
        /// 全局关联参考系的唯一值。有效的工厂码指的是可用的空间参考对象。
        /// 如果一个参考系统是自定义的，用户则不能够设置工厂码，除非设置为0。
        /// </summary>
        public int FactoryCode
        {
            get { return _factoryCode; }
            // Setting the code does not rebuild the ArcGIS object. The FactoryName setters call
            // CreateArcObject themselves after changing it.
            set { _factoryCode = value; }
        }
        #endregion
        /// <summary>
        /// A zero or negative code is not stored, so the field stays 0. Projection.FactoryName then
        /// falls back to Name.
        /// </summary>
        public SpatialReferenceInfo(int factoryCode)
        {
            if (factoryCode > 0)
            {
                this._factoryCode = factoryCode;
            }
        }
    }
}
