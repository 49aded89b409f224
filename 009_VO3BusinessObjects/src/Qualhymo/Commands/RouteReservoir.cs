/*
 * Models a reservoir that routes the hydrograph of its first parent through a table of
 * storage-outflow pairs. GenerateParameters writes the inflow id, the reservoir's own id, three
 * settings and the pair table, and PopulateProperties reads the same order back from a decimal
 * list. Saved data that holds DischargeStorage pairs is turned into StorageOutflow pairs on
 * deserialization, and a missing table starts with three default pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using VALRENO;
using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.Routes)]
    public class RouteReservoir : Glyph
    {
        [DataMember] 
        private int _outflag;

        [DataMember]
        private int _ninter = 4;

        [DataMember]
        private int _sstorage = 76000;

        /// <summary>
        /// The property below takes this field's member name, and this field is stored under the
        /// other spelling.
        /// </summary>
        [DataMember(Name = "_StorageOutflowPairs")]
        private ObservableCollection<StorageOutflow> _storageOutflowPairs;

        [Category("Parameter")]
        [DisplayName("OUTFLAG")]
        [Description("0 - ASCII file will not be created, 1 - ASCII output file will be created")]
        public int OUTFLAG
        {
            get
            {
                return _outflag;
            }
            set
            {
                SetModified(this, "OUTFLAG", _outflag, value);
                _outflag = value;
                OnPropertyChanged("OUTFLAG");
            }
        }

        [Category("Parameter")]
        [DisplayName("NINTER")]
        [Description("Number of intermediate updates of pond storage level per hour")]
        public int NINTER
        {
            get
            {
                return _ninter;
            }
            set
            {
                SetModified(this, "NINTER", _ninter, value);
                _ninter = value;
                OnPropertyChanged("NINTER");
            }
        }

        [Category("Parameter")]
        [DisplayName("SSTORAGE")]
        [Description("Starting Storage in reservoir (m3)")]
        public int SSTORAGE
        {
            get
            {
                return _sstorage;
            }
            set
            {
                SetModified(this, "SSTORAGE", _sstorage, value);
                _sstorage = value;
                OnPropertyChanged("SSTORAGE");
            }
        }

        /// <summary>
        /// Lets data stored under this member name, holding DischargeStorage items, be loaded: the
        /// setter copies each Storage and Discharge into a new StorageOutflow pair. The getter
        /// returns null, so nothing is saved under this name.
        /// </summary>
        [DataMember(Name = "_storageOutflowPairs")]
        private ObservableCollection<DischargeStorage> _StorageOutflowPairs
        {
            get
            {
                return null;
            }
            set
            {
                // A null value leaves the current pairs untouched.
                if (value != null)
                {
                    _storageOutflowPairs = new ObservableCollection<StorageOutflow>();
                    foreach (var pair in value)
                    {
                        _storageOutflowPairs.Add(new StorageOutflow()
                        {
                            Storage = pair.Storage,
                            Outflow = pair.Discharge
                        });
                    }
                }
            }
        }

        [Category("Parameter")]
        [DisplayName("SO Pairs")]
        [Description("Storage value(m3) and reservoir outflow(m3/s) rate pairs")]
        [CollectionEditor("Storage Outflow Editor", 30, "", false, "", "", "", false, true)]
        public ObservableCollection<StorageOutflow> StorageOutflowPairs
        {
            get
            {                
                // A reservoir with no pairs, including one deserialized without them, starts with
                // three: 0 m3 at 0 m3/s, 125000 m3 at 2.7 m3/s and 200000 m3 at 6.2 m3/s.
                if (_storageOutflowPairs == null)
                {
                    _storageOutflowPairs = new ObservableCollection<StorageOutflow>();
                    _storageOutflowPairs.Add(new StorageOutflow() { Storage = 0m, Outflow = 0m });
                    _storageOutflowPairs.Add(new StorageOutflow() { Storage = 125000m, Outflow = 2.7m });
                    _storageOutflowPairs.Add(new StorageOutflow() { Storage = 200000m, Outflow = 6.2m });
                }
                return _storageOutflowPairs;
            }
            set
            {
                SetModified(_storageOutflowPairs, value);
                _storageOutflowPairs = value;
            }
        }

        public RouteReservoir()
        {                       
        }

        /// <summary>
        /// An empty or null column name, or "ParentGlyphs", runs the check for a required inflow
        /// parent; ErrorFlag is set only when a trimmed message remains.
        /// </summary>
        public override String this[String columnName]
        {
            get
            {
                var message = String.Empty;
                message += base[columnName];
                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (ParentGlyphs.Count < 1)
                    {
                        message += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }
                message = message.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(message);
                return message;
            }
        }

        public override float[] GenerateParameters()
        {
            Parameters.Clear(); Builder.Clear();
            // Only the first parent is written as the inflow, so at least one parent is required;
            // the indexer reports the case where there is none.
            ProcessProperty("IDIN", ParentGlyphs[0].NHYD);
            ProcessProperty("IDOUT", NHYD);
            ProcessProperty("ISER", NHYD);
            ProcessProperty(GetPropertyName(() => OUTFLAG));
            ProcessProperty(GetPropertyName(() => NINTER));
            ProcessProperty(GetPropertyName(() => SSTORAGE));
            // The pair count precedes the pairs so a reader knows how many values belong to the
            // table.
            ProcessProperty("NPAIRS", StorageOutflowPairs.Count);
            ProcessProperty(GetPropertyName(() => StorageOutflowPairs));
            return Parameters.ToArray();
        }

        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, Boolean hasRainfall, Boolean hasTemperature)
        {
            int i = 0;
            try
            {
                // The order mirrors GenerateParameters: the inflow id is linked first, and the
                // next value is the reservoir's own id, registered with 0.
                this.ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[i++]));
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[i++]), 0);
                var nHYD = parameters[i++].ToString();
                // Makes the imported NHYD unique by appending the smallest count that gives a
                // name no other glyph uses.
                NHYD = UniqueImportedNHYD(nHYD);
                OUTFLAG = Convert.ToInt32(parameters[i++]);
                NINTER = Convert.ToInt32(parameters[i++]);
                SSTORAGE = Convert.ToInt32(parameters[i++]);
                var npair = Convert.ToInt32(parameters[i++]);
                // Clearing first replaces the default or existing pairs with the imported ones.
                StorageOutflowPairs.Clear();
                for (int j = 0; j < npair; j++)
                {
                    // Initializers assign in written order, so each pair's first value becomes
                    // Storage and its second becomes Outflow.
                    StorageOutflowPairs.Add(new StorageOutflow()
                    {
                        Storage = parameters[i++],
                        Outflow = parameters[i++]
                    });
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and rethrown, and fields read before the failure keep
                // their new values.
                Logger.Log.Debug(exception);
                throw;
            }
        }

        /// <summary>
        /// Downstream links are accepted unconditionally.
        /// </summary>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return true;
        }
    }
}
