/*
 * Wraps an ArcObjects datum together with a wrapper for its spheroid. A datum is chosen by name
 * through FactoryName, which searches three datum enums in turn, sets FactoryCode and assigns a
 * datum newly made by the spatial reference factory. When Define runs, it copies the datum's
 * spheroid into the Spheroid wrapper and then tries to write that spheroid back into the datum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;

namespace VO3.BusinessObjects.GIS.Geometry
{
    [DataContract]
    public class Datum : SpatialReferenceInfo
    {
        /// <summary>
        /// Serialized with the datum. While it is null, the Spheroid getter falls back to a new
        /// Spheroid built from code 7019.
        /// </summary>
        [DataMember]
        private Spheroid _spheroid;

        private static ObservableCollection<String> _factoryCodes;
        public static ObservableCollection<String> FactoryCodes
        {
            get
            {
                // The list is built once and cached statically. Names from all three datum enums
                // are cut to the part after the first underscore and merged, with duplicates
                // dropped and the result sorted.
                if (_factoryCodes == null)
                {
                    SortedSet<String> list = new SortedSet<string>();
                    foreach (String name in Enum.GetNames(typeof(esriSRDatumType)))
                    {
                        list.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (String name in Enum.GetNames(typeof(esriSRDatum2Type)))
                    {
                        list.Add(name.Substring(name.IndexOf('_') + 1));
                    }
                    foreach (String name in Enum.GetNames(typeof(esriSRDatum3Type)))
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
                // The enums are tried in the same order the setter searches them, and a code found
                // in none of them gives null.
                String name = Enum.GetName(typeof(esriSRDatumType), FactoryCode);
                if (String.IsNullOrEmpty(name))
                {
                    name = Enum.GetName(typeof(esriSRDatum2Type), FactoryCode);
                }
                if (String.IsNullOrEmpty(name))
                {
                    name = Enum.GetName(typeof(esriSRDatum3Type), FactoryCode);
                }
                return name == null ? null : name.Substring(name.IndexOf('_') + 1);
            }

            set
            {
                // Each later enum is searched only while no match has been found. A name present
                // in more than one enum therefore resolves to the first enum that has it, and
                // either the full or the short name matches.
                int code = -1;
                foreach (esriSRDatumType type in Enum.GetValues(typeof(esriSRDatumType)))
                {
                    if (type.ToString() == value || type.ToString().Substring(type.ToString().IndexOf('_') + 1) == value)
                    {
                        code = (int)type;
                        break;
                    }
                }
                
                // datum types not in the esriSRDatumType enum are categorized in additional enums
                if (code < 0)
                {
                    foreach (esriSRDatum2Type type in Enum.GetValues(typeof(esriSRDatum2Type)))
                    {
                        if (type.ToString() == value || type.ToString().Substring(type.ToString().IndexOf('_') + 1) == value)
                        {
                            code = (int)type;
                            break;
                        }
                    }
                }

                if (code < 0)
                {
                    foreach (esriSRDatum3Type type in Enum.GetValues(typeof(esriSRDatum3Type)))
                    {
                        if (type.ToString() == value || type.ToString().Substring(type.ToString().IndexOf('_') + 1) == value)
                        {
                            code = (int)type;
                            break;
                        }
                    }
                }


                // A name found nowhere (code still -1) or a name for the current code leaves
                // FactoryCode and the wrapped datum untouched.
                if (code >= 0 && FactoryCode != code)
                {
                    FactoryCode = code;
                    // FactoryCode changes first because CreateArcObject reads it to build the new
                    // datum.
                    ArcObject = CreateArcObject();
                }
            }
        }

        public IDatum ArcInterface
        {
            get
            {
                return (IDatum)ArcObject;
            }
        }

        public IDatumEdit ArcInterfaceEdit
        {
            get
            {
                return (IDatumEdit)ArcObject;
            }
        }

        public Spheroid Spheroid
        {
            get
            {
                if (_spheroid == null)
                {
                    _spheroid = new Spheroid(7019);
                }
                return _spheroid;
            }

            set
            {
                SetModified(this, "Spheroid", _spheroid, value);
                _spheroid = value;
                OnPropertyChanged("Spheroid");
            }
        }


        /// <summary>
        /// Initializes and instance of the Datum class.
        /// </summary>
        /// <param name="factoryCode">The factory code used to initialize the interface. The default is 6269 (NAD1983)</param>
        public Datum(Int32 factoryCode = 6269): base(factoryCode)
        {
            
        }

        public override Object CreateArcObject()
        {
            // The result depends on FactoryCode, so the code must be set before the wrapped object
            // is rebuilt.
            return GISFunctions.SpatialReferenceFactory.CreateDatum(FactoryCode);
        }

        public override void UpdateProperties()
        {
            // Reads ArcInterface, so ArcObject must implement IDatum. The wrapper's object is
            // replaced first, and its FactoryCode is then copied from the same ArcObjects
            // spheroid.
            Spheroid.ArcObject = ArcInterface.Spheroid;
            Spheroid.FactoryCode = ArcInterface.Spheroid.FactoryCode;
        }

        public override void Define()
        {
            // The base Define is not called. The spheroid is copied first, so the Define call
            // below hands the datum its own spheroid again.
            UpdateProperties();

            // Spheroid should not be changed once the CoordinateSystem has been defined.
            try
            {
                // Any exception is discarded, so a failed spheroid update does not propagate out
                // of Define.
                ArcInterfaceEdit.Define(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Spheroid.ArcObject);
            }
            catch (Exception)
            { }

        }
    }
}
