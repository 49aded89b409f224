/*
 * Wraps an ArcObjects linear unit. FactoryCodes lists the esriSRUnitType names outside the 9101 to
 * 9114 range together with every esriSRUnit2Type name. FactoryName resolves names and codes across
 * those two enums and, when the code changes, sets FactoryCode and assigns a newly created
 * ArcObject. UpdateProperties copies the unit's meters-per-unit into MetersPerUnit, and that
 * setter also writes the value back into the wrapped unit.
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
    public class LinearUnit : Unit
    {
        #region Property
        [DataMember]
        private Double _metersPerUnit;
        private static ObservableCollection<String> _factoryCodes;
        public static ObservableCollection<String> FactoryCodes
        {
            get
            {
                // The list is built once and cached statically, so all callers share this
                // collection. The SortedSet merges the short names from both enums, drops
                // duplicates and sorts them.
                if (_factoryCodes == null)
                {
                    SortedSet<String> list = new SortedSet<string>();
                    foreach (esriSRUnitType type in Enum.GetValues(typeof(esriSRUnitType)))
                    {
                        // Only codes outside 9101 through 9114 inclusive are taken here;
                        // AngularUnit lists that range.
                        if ((Int32)type < 9101 || (Int32)type > 9114)
                        {
                            String name = Enum.GetName(typeof(esriSRUnitType), type);
                            // The prefix up to the first underscore is removed; FactoryName
                            // accepts both the short and the full enum names.
                            list.Add(name.Substring(name.IndexOf('_') + 1));
                        }
                    }
                    foreach (String name in Enum.GetNames(typeof(esriSRUnit2Type)))
                    {
                        list.Add(name.Substring(name.IndexOf('_') + 1));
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
                // esriSRUnit2Type is consulted only when esriSRUnitType has no name for the code,
                // and the result is null when neither enum has one.
                if (String.IsNullOrEmpty(name))
                {
                    name = Enum.GetName(typeof(esriSRUnit2Type), FactoryCode);
                }
                return name == null ? null : name.Substring(name.IndexOf('_') + 1);
            }

            set
            {
                // esriSRUnitType is searched first, so a name present in both enums takes its code
                // from that enum. Either the full name or the part after the first underscore
                // matches.
                int code = -1;
                foreach (esriSRUnitType type in Enum.GetValues(typeof(esriSRUnitType)))
                {
                    if (type.ToString() == value || type.ToString().Substring(type.ToString().IndexOf('_') + 1) == value)
                    {
                        code = (int)type;
                        break;
                    }
                }
                if (code < 0)
                {
                    foreach (esriSRUnit2Type type in Enum.GetValues(typeof(esriSRUnit2Type)))
                    {
                        if (type.ToString() == value || type.ToString().Substring(type.ToString().IndexOf('_') + 1) == value)
                        {
                            code = (int)type;
                            break;
                        }
                    }
                }
                // An unmatched name (code -1) or a name for the current code changes nothing and
                // creates no new wrapped object.
                if (code >= 0 && FactoryCode != code)
                {
                    FactoryCode = code;
                    ArcObject = CreateArcObject();
                }
            }
        }

        public ILinearUnitEdit ArcInterfaceEdit
        {
            get
            {
                return (ILinearUnitEdit)ArcObject;
            }
        }

        public Double MetersPerUnit
        {
            get
            {
                return _metersPerUnit;
            }

            set
            {
                SetModified(this, "MetersPerUnit", _metersPerUnit, value);
                _metersPerUnit = value;
                // Type.Missing leaves the first four optional arguments unspecified, so only the
                // meters-per-unit factor is passed to the wrapped unit.
                ArcInterfaceEdit.Define(Type.Missing, Type.Missing, Type.Missing, Type.Missing, value);
                OnPropertyChanged("MetersPerUnit");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes and instance of the LinearUnit class.
        /// </summary>
        /// <param name="factoryCode">The factory code used to initialize the interface. The default is 9001 (ESRI Meter)</param>
        public LinearUnit(Int32 factoryCode = 9001): base(factoryCode)
        {
        }
        #endregion

        public override void UpdateProperties()
        {
            // The cast throws if ArcObject is not an ILinearUnit. Assigning through MetersPerUnit
            // instead of the field also calls Define and raises the change notification.
            ILinearUnit searchUnit = (ILinearUnit)ArcObject;
            MetersPerUnit = searchUnit.MetersPerUnit;
        }
    }
}
