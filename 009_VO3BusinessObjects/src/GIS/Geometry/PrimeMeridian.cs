/*
 * Wraps an ArcGIS prime meridian, keyed by a factory code, and lets a property grid choose it by
 * name. The choices come from the names in two ArcGIS prime meridian enumerations, each with the
 * text up to its first underscore removed. FactoryName maps between a code and such a short name
 * in both directions, and a changed code rebuilds the ArcGIS object. Longitude keeps a serialized
 * copy and pushes each new value into the ArcGIS object, while UpdateProperties pulls the value
 * back from ArcGIS.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    /// 指示纬线的起始点。
    /// </summary>
    [DataContract]
    public class PrimeMeridian : SpatialReferenceInfo
    {
        [DataMember]
        private double _longitude;

        #region PropertyGrid属性
        /// <summary>
        /// Built on first read and shared by all instances. The SortedSet sorts the names and
        /// merges duplicates across the two enums. A name with no underscore is kept whole, because
        /// IndexOf gives -1 and the substring then starts at 0.
        /// </summary>
        private static ObservableCollection<string> _factoryCodes;
        public static ObservableCollection<string> FactoryCodes
        {
            get
            {
                if (_factoryCodes == null)
                {
                    var names = new SortedSet<string>();
                    foreach (var name in Enum.GetNames(typeof(esriSRPrimeMType)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (var name in Enum.GetNames(typeof(esriSRPrimeM2Type)))
                    {
                        names.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    _factoryCodes = new ObservableCollection<string>(names.ToArray());
                }
                return _factoryCodes;
            }
        }

        public string FactoryName
        {
            get
            {
                // Returns the short name shown in FactoryCodes, or null when neither enum defines
                // the code.
                var name = Enum.GetName(typeof(esriSRPrimeMType), FactoryCode);
                if (string.IsNullOrEmpty(name))
                {
                    name = Enum.GetName(typeof(esriSRPrimeM2Type), FactoryCode);
                }
                return name == null ? null : name.Substring(name.IndexOf('_') + 1);
            }
            set
            {
                // -1 means no match yet. The first enum is searched before the second, and the
                // first match wins.
                int factoryCode = -1;
                foreach (esriSRPrimeMType ptype in Enum.GetValues(typeof(esriSRPrimeMType)))
                {
                    // Compares against the full enum name and against the short name shown in
                    // FactoryCodes.
                    var name = ptype.ToString();
                    if (name == value || name.Substring(name.IndexOf('_') + 1) == value)
                    {
                        factoryCode = (int)ptype;
                        break;
                    }
                }
                if (factoryCode < 0)
                {
                    foreach (esriSRPrimeM2Type ptype in Enum.GetValues(typeof(esriSRPrimeM2Type)))
                    {
                        var name = ptype.ToString();
                        if (name == value || name.Substring(name.IndexOf('_') + 1) == value)
                        {
                            factoryCode = (int)ptype; break;
                        }
                    }
                }
                // Unknown names are ignored, and choosing the current code does not rebuild the
                // ArcGIS object.
                if (factoryCode >= 0 && FactoryCode != factoryCode)
                {
                    FactoryCode = factoryCode;
                    ArcObject = CreateArcObject();
                }
            }
        }
        #endregion

        #region ArcGIS 原生接口
        public IPrimeMeridianEdit ArcInterfaceEdit
        {
            get { return (IPrimeMeridianEdit)ArcObject; }
        }
        #endregion

        #region 可序列化属性
        /// <summary>
        /// 相对于格林威治的经度（度）
        /// </summary>
        public double Longitude
        {
            get { return _longitude; }
            set
            {
                SetModified(this, "Longitude", _longitude, value);
                _longitude = value;
                // The ArcObject must be an IPrimeMeridianEdit here. Type.Missing fills the four
                // leading arguments so that only the longitude is supplied.
                var pmEdit = ArcInterfaceEdit;
                pmEdit.Define(Type.Missing, Type.Missing, Type.Missing, Type.Missing, value);
                OnPropertyChanged("Longitude");
            }
        }
        #endregion

        /// <summary>
        /// Without an argument the code is 8901.
        /// </summary>
        public PrimeMeridian(int factoryCode = 8901)
            : base(factoryCode)
        {

        }

        public override object CreateArcObject()
        {
            return global::GIS.BusinessObjects.GISFunctions.SpatialReferenceFactory.CreatePrimeMeridian(FactoryCode);
        }

        /// <summary>
        /// 你也可以直接访问ArcObject
        /// </summary>
        public override void UpdateProperties()
        {
            // Goes through the Longitude setter, so the read value is also recorded as a change,
            // passed back into Define and announced.
            var arcInterface = (IPrimeMeridian)ArcObject;
            Longitude = arcInterface.Longitude;
        }
    }
}
