/*
 * Models a channel reach that takes flow from linked parent glyphs and exposes its inputs to a
 * property grid and to DataContract serialization. Each parent counts as a headwater source unless
 * its Id is listed in Sources, in which case it counts as a source distributed along the sides.
 * Both lists are rebuilt from ParentGlyphs and Sources on every read. GenerateParameters emits
 * ids, counts and channel values in a fixed order, and PopulateProperties consumes a decimal list
 * in the matching order, so the two must change together. The indexer reports a missing parent or
 * more than six sources in either group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using ThirdParty.Logger;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [CategoryOrder("Arbitrary Channel Input", 110)]
    [CategoryOrder("Trapezoidal Channel Input", 120)]
    [GlyphGroup(GlyphGroupType.Routes)]
    [ShapeType(ShapeTypes.Polylines)]
    public class Reach : Glyph
    {
        /// <summary>
        /// Stage-volume pairs for the arbitrary channel, written only when IFAORM is Arbitrary;
        /// null until first read through ArbitraryChannelInputSV.
        /// </summary>
        [DataMember]
        private ObservableCollection<StageVolume> _arbitraryChannelInputSV;
        /// <summary>
        /// Backs ArbitraryChannelInputSA and holds stage-area pairs, not volumes; it is created on
        /// first read like the field above.
        /// </summary>
        [DataMember]
        private ObservableCollection<StageArea> _reachHorizontalAreaStageVolumePairs;
        /// <summary>
        /// Ids of parent glyphs to treat as distributed sources; every parent whose Id is absent
        /// here counts as a headwater source.
        /// </summary>
        [DataMember]
        private ObservableCollection<Guid> _distributedSourcesCollection = null;

        /// <summary>
        /// Chooses which channel block GenerateParameters writes and PopulateProperties reads; the
        /// other block's values are kept but not emitted.
        /// </summary>
        [DataMember]
        private ChannelTypes _ifaorm = ChannelTypes.Trapezoidal;

        /// <summary>
        /// The fields below hold the values a new reach starts with until a user edits them or an
        /// import overwrites them.
        /// </summary>
        [DataMember]
        private int _nels = 1;

        [DataMember]
        private decimal _smax = 7.12m;

        [DataMember]
        private int _xlen = 1200;

        [DataMember]
        private decimal _rtinc = 0.25m;

        [DataMember]
        private decimal _arbitraryChannelInputCOEF = 2.85m;

        [DataMember]
        private decimal _arbitraryChannelInputEXPON = 2.46m;

        [DataMember]
        private decimal _trapezoidalChannelInputRN = 0.035m;

        [DataMember]
        private decimal _trapezoidalChannelInputSF = 0.005m;

        [DataMember]
        private decimal _trapezoidalChannelInputSS = 0.35m;

        [DataMember]
        private int _trapezoidalChannelInputB = 10;

        [Browsable(false)]
        public ObservableCollection<Guid> Sources
        {
            // DataContract deserialization does not run field initializers, so the collection is
            // created on demand to keep callers from ever seeing null.
            get
            {
                if (_distributedSourcesCollection == null)
                {
                    _distributedSourcesCollection = new ObservableCollection<Guid>();
                }
                return _distributedSourcesCollection;
            }
            set
            {
                // SetModified is handed the old value, so it must run before the field is
                // overwritten; every setter in this class follows the same order.
                SetModified(this, "Sources", _distributedSourcesCollection, value);
                _distributedSourcesCollection = value;
                OnPropertyChanged("Sources");
            }
        }

        [Category("Parameter")]
        [DisplayName("NIDH")]
        [Description("Tributary sources to reach headwater")]
        [PropertyOrder(9)]
        [QualhymoReachSourceEditor]
        public ObservableCollection<Glyph> HeadwaterSources
        {
            // The collection is built fresh on each read, so adding to or removing from it changes
            // nothing; membership is controlled only through Sources. Distinct keeps a parent
            // linked twice from being counted twice. Example: parents A, B, C with only B's Id in
            // Sources gives A and C here and B in DistributedSources.
            get
            {
                var collection = new ObservableCollection<Glyph>();
                foreach (var parentGlyph in ParentGlyphs.Distinct())
                {
                    if (Sources.IndexOf(parentGlyph.Id) == -1) collection.Add(parentGlyph);
                }
                return collection;
            }
        }

        [Category("Parameter")]
        [DisplayName("NIDL")]
        [Description("Tributary sources to reach, distributed along sides")]
        [PropertyOrder(10)]
        [QualhymoReachSourceEditor]
        public ObservableCollection<Glyph> DistributedSources
        {
            get
            {
                // The exact complement of HeadwaterSources: a parent appears here only when its Id
                // is found in Sources, so each distinct parent is in exactly one of the two lists.
                var collection = new ObservableCollection<Glyph>();
                foreach (var parentGlyph in ParentGlyphs.Distinct())
                {
                    if (Sources.IndexOf(parentGlyph.Id) != -1) collection.Add(parentGlyph);
                }
                return collection;
            }
        }

        [Category("Parameter")]
        [DisplayName("IFAORM")]
        [Description("1 - Arbitrary channel input is expected, 2 - trapezoidal channel expected")]
        [PropertyOrder(11)]
        public ChannelTypes IFAORM
        {
            get
            {
                return _ifaorm;
            }
            // Switching the type does not clear the other block's values, so switching back
            // restores what was entered before.
            set
            {
                SetModified(this, "IFAORM", _ifaorm, value);
                _ifaorm = value;
                OnPropertyChanged("IFAORM");
            }
        }

        [Category("Parameter")]
        [DisplayName("NELS")]
        [Description("Number of CSTRs used in routing pollutants, (1-99), using dummy value if no pollutants are routed")]
        [PropertyOrder(12)]
        [NumberRange(1, 99)]
        public int NELS
        {
            get
            {
                return _nels;
            }
            set
            {
                SetModified(this, "NELS", _nels, value);
                _nels = value;
                OnPropertyChanged("NELS");
            }
        }

        /// <summary>
        /// 3.2808399 is the number of feet in a metre, used to show the value in either unit.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("SMAX")]
        [Description("Maximum expected depth of flow in channel")]
        [PropertyOrder(13)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal SMAX
        {
            get
            {
                return _smax;
            }
            set
            {
                SetModified(this, "SMAX", _smax, value);
                _smax = value;
                OnPropertyChanged("SMAX");
            }
        }

        [Category("Parameter")]
        [DisplayName("XLEN")]
        [Description("Reach length")]
        [PropertyOrder(14)]        
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public int XLEN
        {
            get
            {
                return _xlen;
            }
            set
            {
                SetModified(this, "XLEN", _xlen, value);
                _xlen = value;
                OnPropertyChanged("XLEN");
            }
        }

        [Category("Parameter")]
        [DisplayName("RTINC [hr]")]
        [Description("Time increment for use in flow (but not pollutant) routing")]
        [PropertyOrder(15)]
        public decimal RTINC
        {
            get
            {
                return _rtinc;
            }
            set
            {
                SetModified(this, "RTINC", _rtinc, value);
                _rtinc = value;
                OnPropertyChanged("RTINC");
            }
        }

        [Category("Arbitrary Channel Input")]
        [DisplayName("COEF [m3/sec/m]")]
        [Description("Coefficient in flow/stage curve (m3/sec/m)")]
        [PropertyOrder(16)]
        public decimal ArbitraryChannelInputCOEF
        {
            get
            {
                return _arbitraryChannelInputCOEF;
            }
            set
            {
                SetModified(this, "ArbitraryChannelInputCOEF", _arbitraryChannelInputCOEF, value);
                _arbitraryChannelInputCOEF = value;
                OnPropertyChanged("ArbitraryChannelInputCOEF");
            }
        }

        [Category("Arbitrary Channel Input")]
        [DisplayName("EXPON")]
        [Description("Exponent in flow/stage curve (no unit)")]
        [PropertyOrder(17)]
        public decimal ArbitraryChannelInputEXPON
        {
            get
            {
                return _arbitraryChannelInputEXPON;
            }
            set
            {
                SetModified(this,  "ArbitraryChannelInputEXPON", _arbitraryChannelInputEXPON, value);
                _arbitraryChannelInputEXPON = value;
                OnPropertyChanged("ArbitraryChannelInputEXPON");
            }
        }

        [Category("Arbitrary Channel Input")]
        [DisplayName("SV")]
        [Description("Arbitary Channel Volume")]
        [PropertyOrder(18)]
        [CollectionEditor("Arbitary Channel Volume Editor", 25, "", false, "", "", "", false, true)]
        [NumberRange(0, int.MaxValue)]
        public ObservableCollection<StageVolume> ArbitraryChannelInputSV
        {
            // Created on first read so editors and PopulateProperties can add to it even after
            // deserialization left the field null.
            get
            {
                if (_arbitraryChannelInputSV == null)
                {
                    _arbitraryChannelInputSV = new ObservableCollection<StageVolume>();
                }
                return _arbitraryChannelInputSV;
            }
            set
            {
                SetModified(this, "ArbitraryChannelInputSV", _arbitraryChannelInputSV, value);
                _arbitraryChannelInputSV = value;
                OnPropertyChanged("ArbitraryChannelInputSV");
            }
        }

        [Category("Arbitrary Channel Input")]
        [DisplayName("SA")]
        [Description("Arbitary Channel Horizonal Area")]
        [PropertyOrder(19)]
        [CollectionEditor("Arbitary Channel Horizonal Area Editor", 25, "", false, "", "", "", false, true)]
        public ObservableCollection<StageArea> ArbitraryChannelInputSA
        {
            get
            {
                if (_reachHorizontalAreaStageVolumePairs == null)
                {
                    _reachHorizontalAreaStageVolumePairs = new ObservableCollection<StageArea>();
                }
                return _reachHorizontalAreaStageVolumePairs;
            }
            set
            {
                SetModified(this, "ArbitraryChannelInputSA", _reachHorizontalAreaStageVolumePairs, value);
                _reachHorizontalAreaStageVolumePairs = value;
                OnPropertyChanged("ArbitraryChannelInputSA");
            }
        }

        [Category("Trapezoidal Channel Input")]
        [DisplayName("RN")]
        [Description("Channel Manning 'n'")]
        [PropertyOrder(20)]
        public decimal TrapezoidalChannelInputRN
        {
            get
            {
                return _trapezoidalChannelInputRN;
            }
            set
            {
                SetModified(this, "TrapezoidalChannelInputRN", _trapezoidalChannelInputRN, value);
                _trapezoidalChannelInputRN = value;
                OnPropertyChanged("TrapezoidalChannelInputRN");
            }
        }

        [Category("Trapezoidal Channel Input")]
        [DisplayName("SF")]
        [Description("Channel friction slope")]
        [PropertyOrder(21)]
        [PropertyUnits("m/m", "ft/ft", 1, 3)]
        public decimal TrapezoidalChannelInputSF
        {
            get
            {
                return _trapezoidalChannelInputSF;
            }
            set
            {
                SetModified(this, "TrapezoidalChannelInputSF", _trapezoidalChannelInputSF, value);
                _trapezoidalChannelInputSF = value;
                OnPropertyChanged("TrapezoidalChannelInputSF");
            }
        }

        [Category("Trapezoidal Channel Input")]
        [DisplayName("SS")]
        [Description("Channel side slope")]
        [PropertyOrder(22)]
        [PropertyUnits("m/m", "ft/ft", 1, 3)]
        public decimal TrapezoidalChannelInputSS
        {
            get
            {
                return _trapezoidalChannelInputSS;
            }
            set
            {
                SetModified(this, "TrapezoidalChannelInputSS", _trapezoidalChannelInputSS, value);
                _trapezoidalChannelInputSS = value;
                OnPropertyChanged("TrapezoidalChannelInputSS");
            }
        }

        [Category("Trapezoidal Channel Input")]
        [DisplayName("B")]
        [Description("Channel bottom width")]
        [PropertyOrder(23)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]        
        public int TrapezoidalChannelInputB
        {
            get
            {
                return _trapezoidalChannelInputB;
            }
            set
            {
                SetModified(this, "TrapezoidalChannelInputB", _trapezoidalChannelInputB, value);
                _trapezoidalChannelInputB = value;
                OnPropertyChanged("TrapezoidalChannelInputB");
            }
        }

        /// <summary>
        /// The candidate parent is not inspected; a new link is accepted only while fewer than 12
        /// parents exist, so the 12th is accepted and a 13th is refused. The indexer further limits
        /// each source group to six.
        /// </summary>
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            return ParentGlyphs.Count < 12;
        }

        protected override void AddParentGlyph(Glyph parentGlyph)
        {
            // A newly linked parent has no Id in Sources, so it lands in HeadwaterSources; the
            // change notification lets the grid refresh that derived list.
            base.AddParentGlyph(parentGlyph);
            OnPropertyChanged("HeadwaterSources");
        }

        /// <summary>
        /// Any number and kind of downstream glyph may be linked.
        /// </summary>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return true;
        }

        /// <summary>
        /// An empty or null column name runs every check; otherwise only "ParentGlyphs" triggers
        /// the checks here. Messages are joined with newlines and trailing whitespace is trimmed,
        /// so ErrorFlag is set only when some text remains. Example: seven headwater parents and
        /// one distributed parent give the REACH_E_SOURCES message.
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
                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (DistributedSources.Count > 6 || HeadwaterSources.Count > 6)
                    {
                        message += Resources.REACH_E_SOURCES + Environment.NewLine;
                    }
                }                
                message = message.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(message);
                return message;
            }
        }
        /// <summary>
        /// Both buffers are cleared first, so repeated calls start from an empty list instead of
        /// appending. The reach's own NHYD is written twice, as IDOUT and ISER. Each id list is
        /// preceded by its count: two headwater parents and one distributed parent give NIDH 2, ID,
        /// ID, NIDL 1, ID.
        /// </summary>
        public override float[] GenerateParameters()
        {
            Parameters.Clear(); Builder.Clear();
            ProcessProperty("IDOUT", NHYD);
            ProcessProperty("ISER", NHYD);
            ProcessProperty("NIDH", HeadwaterSources.Count);
            foreach (Glyph parentGlyph in HeadwaterSources)
            {
                ProcessProperty("ID", parentGlyph.NHYD);
            }
            ProcessProperty("NIDL", DistributedSources.Count);
            foreach (Glyph parentGlyph in DistributedSources)
            {
                ProcessProperty("ID", parentGlyph.NHYD);
            }
            ProcessProperty(GetPropertyName(() => IFAORM));
            ProcessProperty(GetPropertyName(() => NELS));
            ProcessProperty(GetPropertyName(() => SMAX));
            ProcessProperty(GetPropertyName(() => XLEN));
            ProcessProperty(GetPropertyName(() => RTINC));
            // Only the active channel type's block follows the shared values, matching the branch
            // PopulateProperties takes after it reads IFAORM.
            if (IFAORM == ChannelTypes.Arbitrary)
            {
                ProcessProperty(GetPropertyName(() => ArbitraryChannelInputCOEF));
                ProcessProperty(GetPropertyName(() => ArbitraryChannelInputEXPON));
                // Each pair list is preceded by its length so a reader knows how many pairs
                // follow.
                ProcessProperty("NPTSV", ArbitraryChannelInputSV.Count);
                ProcessProperty(GetPropertyName(() => ArbitraryChannelInputSV));
                ProcessProperty("NPTSA", ArbitraryChannelInputSA.Count);
                ProcessProperty(GetPropertyName(() => ArbitraryChannelInputSA));
            }
            else
            {
                ProcessProperty(GetPropertyName(() => TrapezoidalChannelInputRN));
                ProcessProperty(GetPropertyName(() => TrapezoidalChannelInputSF));
                ProcessProperty(GetPropertyName(() => TrapezoidalChannelInputSS));
                ProcessProperty(GetPropertyName(() => TrapezoidalChannelInputB));
            }
            return Parameters.ToArray();
        }

        /// <summary>
        /// The index i is a cursor that every read advances, so the reads must keep the same order
        /// as GenerateParameters; a list that is too short fails on an index that is out of range.
        /// </summary>
        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, Boolean hasRainfall, Boolean hasTemperature)
        {
            int i = 0;
            try
            {
                // The first value is the reach's own id, which is registered in glyphIdBlocks with
                // 0 as its second item.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[i++]), 0);
                var nHYD = parameters[i++].ToString();
                // Appends the smallest count that gives a name no other glyph uses, e.g. importing
                // 5 when 5 and 51 already exist gives 52, and 5 stays 5 when it is free.
                NHYD = UniqueImportedNHYD(nHYD);
                // The headwater count comes next, followed by that many parent ids; each one is
                // linked through ConnectGlyphBlocks.
                var continuationCount = Convert.ToInt32(parameters[i++]);
                for (int j = 0; j < continuationCount; j++)
                {
                    this.ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[i++]));
                }
                // The distributed count and ids follow the same pattern as the headwater ones.
                continuationCount = Convert.ToInt32(parameters[i++]);
                for (int j=0; j < continuationCount; j++)
                {
                    this.ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[i++]));
                    // Treats the last parent as the one just linked and records its Id in Sources,
                    // skipping duplicates, which moves it from the headwater list to the
                    // distributed list.
                    if (Sources.IndexOf(ParentGlyphs.Last().Id) == -1) Sources.Add(ParentGlyphs.Last().Id);
                }
                // The stored integer is cast straight to the enum, and the branch below depends on
                // the value just read.
                IFAORM = (ChannelTypes)Convert.ToInt32(parameters[i++]);
                NELS = Convert.ToInt32(parameters[i++]);
                SMAX = parameters[i++];
                XLEN = Convert.ToInt32(parameters[i++]);
                RTINC = parameters[i++];
                if (IFAORM == ChannelTypes.Arbitrary)
                {
                    ArbitraryChannelInputCOEF = parameters[i++];
                    ArbitraryChannelInputEXPON = parameters[i++];
                    // Cleared before reading so imported pairs replace existing ones instead of
                    // being appended to them.
                    ArbitraryChannelInputSV.Clear();
                    continuationCount = Convert.ToInt32(parameters[i++]);
                    for (var j = 0; j < continuationCount; j++)
                    {
                        // Object initializers assign in written order, so Stage takes the first
                        // value of each pair and Volume the second.
                        ArbitraryChannelInputSV.Add(new StageVolume() { Stage = parameters[i++], Volume = parameters[i++] });
                    }
                    ArbitraryChannelInputSA.Clear();
                    continuationCount = Convert.ToInt32(parameters[i++]);
                    for (var j=0; j < continuationCount; j++)
                    {
                        // As above, Stage is read before Area for each pair.
                        ArbitraryChannelInputSA.Add(new StageArea() { Stage = parameters[i++], Area = parameters[i++] });
                    }
                }
                else
                {
                    TrapezoidalChannelInputRN = parameters[i++];
                    TrapezoidalChannelInputSF = parameters[i++];
                    TrapezoidalChannelInputSS = parameters[i++];
                    TrapezoidalChannelInputB = Convert.ToInt32(parameters[i++]);
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and rethrown unchanged; any properties set before the
                // failure keep their new values.
                Logger.Log.Debug(exception);
                throw;
            }
        }
    }
}
