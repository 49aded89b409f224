/*
 * Wraps an ArcGIS projection that belongs to a projected coordinate system and lets a property
 * grid choose it by name. The names come from four ArcGIS projection enumerations, shortened by
 * dropping the text up to the first underscore. FactoryName converts between those names and the
 * factory code. Setting a new name updates the code, recreates the ArcGIS projection and then
 * calls Define on the owning coordinate system, so the owner must be set before the name changes.
 * DefaultParameters lists the names of the parameters the projection reports by default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Serialization;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.GIS.Geometry
{
    /// <summary>
    /// 投影定义合理化的映射。
    /// 描述投影的类，该投影由其默认参数通过名称定义。
    /// </summary>
    [DataContract]
    public class Projection : SpatialReferenceInfo
    {
        /// <summary>
        /// The owning coordinate system. It is serialized, and the FactoryName setter calls Define
        /// on it.
        /// </summary>
        [DataMember]
        private ProjectedCS _coordinateSystem;

        #region PropertyGrid属性
        /// <summary>
        /// Cached on first read like the prime meridian list. A short name found in more than one
        /// of the four enums appears once.
        /// </summary>
        private static ObservableCollection<string> _factoryCodes;
        public static ObservableCollection<string> FactoryCodes
        {
            get
            {
                if (_factoryCodes == null)
                {
                    var names = new SortedSet<string>();
                    foreach (var name in Enum.GetNames(typeof(esriSRProjectionType)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (var name in Enum.GetNames(typeof(esriSRProjection2Type)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (var name in Enum.GetNames(typeof(esriSRProjection3Type)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (var name in Enum.GetNames(typeof(esriSRProjection4Type)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    _factoryCodes = new ObservableCollection<string>(names.ToArray());
                }
                return _factoryCodes;
            }
        }
        /// <summary>
        /// 分类名
        /// </summary>
        public string FactoryName
        {
            get
            {
                // The four enums are searched in order and the first name found wins. If none
                // defines the code, null is returned.
                if (FactoryCode != 0)
                {
                    var name = Enum.GetName(typeof(esriSRProjectionType), FactoryCode);
                    if (string.IsNullOrEmpty(name))
                    {
                        name = Enum.GetName(typeof(esriSRProjection2Type), FactoryCode);
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        name = Enum.GetName(typeof(esriSRProjection3Type), FactoryCode);
                    }
                    if (string.IsNullOrEmpty(name))
                    {
                        name = Enum.GetName(typeof(esriSRProjection4Type), FactoryCode);
                    }
                    return name == null ? null : name.Substring(name.IndexOf('_') + 1);
                }
                else
                {
                    // A code of 0 has no enum name, so the name is read from the ArcGIS object
                    // itself.
                    return Name;
                }
            }
            set
            {
                // -1 means no match yet. Each later enum is searched only while nothing has
                // matched.
                int factoryCode = -1;
                foreach (esriSRProjectionType ptype in Enum.GetValues(typeof(esriSRProjectionType)))
                {
                    if (MatchesName(ptype.ToString(), value))
                    {
                        factoryCode = (int)ptype; break;
                    }
                }
                if (factoryCode < 0)
                {
                    foreach (esriSRProjection2Type ptype in Enum.GetValues(typeof(esriSRProjection2Type)))
                    {
                        if (MatchesName(ptype.ToString(), value))
                        {
                            factoryCode = (int)ptype; break;
                        }
                    }
                }
                if (factoryCode < 0)
                {
                    foreach (esriSRProjection3Type ptype in Enum.GetValues(typeof(esriSRProjection3Type)))
                    {
                        if (MatchesName(ptype.ToString(), value))
                        {
                            factoryCode = (int)ptype; break;
                        }
                    }
                }
                if (factoryCode < 0)
                {
                    foreach (esriSRProjection4Type ptype in Enum.GetValues(typeof(esriSRProjection4Type)))
                    {
                        if (MatchesName(ptype.ToString(), value))
                        {
                            factoryCode = (int)ptype; break;
                        }
                    }
                }
                // Unknown names and the current code change nothing. Otherwise the new ArcGIS
                // projection is created before the owner is redefined.
                if (factoryCode >= 0 && FactoryCode != factoryCode)
                {
                    FactoryCode = factoryCode;
                    ArcObject = CreateArcObject();
                    CoordinatedSystem.Define();
                }
            }
        }
        /// <summary>
        /// For an enum name "A_B", both "A_B" and "B" match. For a name without an underscore, both
        /// comparisons use the full name.
        /// </summary>
        private static bool MatchesName(string enumName, string value)
        {
            return enumName == value || enumName.Substring(enumName.IndexOf('_') + 1) == value;
        }
        #endregion

        #region ArcGIS 原生接口
        /// <summary>
        /// arcgis公开的投影通用接口
        /// </summary>
        public IProjectionGEN ArcInterfaceGen
        {
            // The ArcObject must implement IProjectionGEN for this cast.
            get { return (IProjectionGEN)ArcObject; }
        }
        #endregion

        #region 可序列化属性
        /// <summary>
        /// 投影变换所属的坐标系
        /// </summary>
        public ProjectedCS CoordinatedSystem
        {
            get { return _coordinateSystem; }
            set
            {
                // The change is recorded and announced under the name "CoordinateSystem".
                SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                _coordinateSystem = value;
                OnPropertyChanged("CoordinateSystem");
            }
        }
        /// <summary>
        /// 默认投影参数列表。获取命名参数列表。
        /// 请注意，这些元素（以及这些数量的含义）相应于特定投影法的每一个。
        /// </summary>
        public IEnumerable<string> DefaultParameters
        {
            // Regex.Replace removes every underscore, so a parameter named "A_B_C" is listed as
            // "ABC".
            get { return ((IEnumerable<IParameter>)ArcInterfaceGen.GetDefaultParameters()).Select(parameter => Regex.Replace(parameter.Name, "_", "")); }
        }
        #endregion

        /// <summary>
        /// Without a code argument the code is 43006. The owner is assigned through the property,
        /// so the change is already recorded and announced during construction.
        /// </summary>
        public Projection(ProjectedCS coordinatedSystem, int factoryCode = 43006)
            : base(factoryCode)
        {
            this.CoordinatedSystem = coordinatedSystem;
        }
        public override object CreateArcObject()
        {
            return global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreateProjection(FactoryCode);
        }
    }
}
