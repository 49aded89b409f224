/*
 * Wraps an ArcObjects angular unit so it can be data-bound and serialized by data contract. A unit
 * is picked by name through FactoryName, which sets FactoryCode and assigns a newly created
 * ArcObject. UpdateProperties copies the wrapped unit's radians-per-unit into RadiansPerUnit, and
 * that setter writes the value back into the wrapped unit.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Geometry;
using System.Linq;

namespace VO3.BusinessObjects.GIS.Geometry
{
    [DataContract]
    public class AngularUnit : Unit
    {
        [DataMember]
        private Double _radiansPerUnit;
        private static ObservableCollection<String> _factoryCodes;
        public static ObservableCollection<String> FactoryCodes
        {
            get
            {
                // The list is built once on first access and kept in a static field, so every
                // instance and caller shares this one collection. The SortedSet drops duplicate
                // short names and orders them with the default string comparer.
                if (_factoryCodes == null)
                {
                    SortedSet<String> list = new SortedSet<string>();
                    foreach (esriSRUnitType type in Enum.GetValues(typeof(esriSRUnitType)))
                    {
                        // Only codes 9101 through 9114 inclusive are listed here; LinearUnit lists
                        // the remaining esriSRUnitType values.
                        if ((Int32)type >= 9101 && (Int32)type <= 9114)
                        {
                            String name = Enum.GetName(typeof(esriSRUnitType), type);
                            // The list holds names with everything up to the first underscore
                            // removed; the setter accepts these names as well as the full enum name.
                            list.Add(name.Substring(name.IndexOf('_') + 1));
                        }
                    }
                    _factoryCodes = new ObservableCollection<String>(list.ToArray());
                }
                return _factoryCodes;
            }
        }

        public String FactoryName
        {
            get
            {
                String name = Enum.GetName(typeof(esriSRUnitType), FactoryCode);
                // Returns null when FactoryCode is not a defined esriSRUnitType value. A name with
                // no underscore comes back whole, because IndexOf gives -1 and Substring then
                // starts at 0.
                return name == null ? null : name.Substring(name.IndexOf('_') + 1);
            }

            set
            {
                // A value matches either the full enum name or the part after the first
                // underscore, and the first match in enum order wins. An unknown name leaves code
                // at -1, and the current code skips the update, so neither case rebuilds the
                // wrapped object.
                int code = -1;
                foreach (esriSRUnitType type in Enum.GetValues(typeof(esriSRUnitType)))
                {
                    String name = type.ToString();
                    if (name == value || name.Substring(name.IndexOf('_') + 1) == value) 
                    { 
                        code = (int)type;
                        break;
                    }
                }
                if (code >= 0 && FactoryCode != code)
                {
                    FactoryCode = code;
                    ArcObject = CreateArcObject();
                }
            }
        }

        public IAngularUnitEdit ArcInterfaceEdit
        {
            get
            {
                return (IAngularUnitEdit)ArcObject;
            }
        }
        public Double RadiansPerUnit
        {
            get
            {
                return _radiansPerUnit;
            }

            set
            {
                SetModified(this, "RadiansPerUnit", _radiansPerUnit, value);
                _radiansPerUnit = value;
                // Type.Missing leaves the first four optional arguments unspecified, so only the
                // last one, the conversion factor, is passed to the wrapped unit.
                ArcInterfaceEdit.Define(Type.Missing, Type.Missing, Type.Missing, Type.Missing, value);
                OnPropertyChanged("RadiansPerUnit");
            }
        }

        /// <summary>
        /// Initializes and instance of the AngularUnit class.
        /// </summary>
        /// <param name="factoryCode">The factory code used to initialize the interface. The default is 9102 (Degree)</param>
        public AngularUnit(Int32 factoryCode = 9102): base(factoryCode)
        {
            
        }

        public override void UpdateProperties()
        {
            // The cast throws if ArcObject is not an IAngularUnit. The value is assigned through
            // the RadiansPerUnit setter rather than the field, so it is also written back through
            // Define.
            IAngularUnit searchUnit = (IAngularUnit)ArcObject;
            RadiansPerUnit = searchUnit.RadiansPerUnit;
        }
    }
}
