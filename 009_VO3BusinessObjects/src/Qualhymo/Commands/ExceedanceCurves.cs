/*
 * Holds the user-editable settings for a glyph that computes exceedance curves for flow,
 * concentration and sediment, and converts them to and from a flat numeric parameter list. Each
 * property setter records the change through SetModified, then stores the value and raises a
 * change notification. The three level lists and the time span list fill themselves with default
 * entries whenever they are read while null. GenerateParameters writes the values in a fixed order
 * in which the storm separation flag decides which hour limits appear and whether the base flow
 * rate does, and PopulateProperties reads that same order back. The indexer reports validation
 * text and requires at least one parent glyph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;

using System.Windows.Controls.WpfPropertyGrid;

using System.Runtime.Serialization;
using System.ComponentModel;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// User defined Exceedance Curves for Flow, Concentration, and Sediment.
    /// </summary>
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [CategoryOrder("Flow", 110)]
    [CategoryOrder("Concentration", 120)]
    [CategoryOrder("Sediment", 130)]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class ExceedanceCurves : Glyph
    {
        #region Members
        /// <summary>
        /// Separation mode, which decides which optional values GenerateParameters emits and
        /// PopulateProperties expects: hour limits under HourInterval, the base flow rate under
        /// BaseFlow.
        /// </summary>
        [DataMember]
        private StormEventSeperation _iflag = StormEventSeperation.BaseFlow;

        /// <summary>
        /// Flow reset limit, written to the parameter list only in HourInterval mode and only when
        /// at least one flow level exists.
        /// </summary>
        [DataMember]
        private int _lfim = 1;

        /// <summary>
        /// Concentration reset limit, written only in HourInterval mode when the concentration list
        /// is not empty.
        /// </summary>
        [DataMember]
        private int _lpim = 1;

        /// <summary>
        /// Written only when at least one concentration level exists, in either mode.
        /// </summary>
        [DataMember]
        private int _fcmult = 10000;

        /// <summary>
        /// Sediment reset limit, written only in HourInterval mode when the sediment list is not
        /// empty.
        /// </summary>
        [DataMember]
        private int _lsim = 1;

        /// <summary>
        /// Written only when at least one sediment level exists, in either mode.
        /// </summary>
        [DataMember]
        private int _semult = 1000;

        /// <summary>
        /// Written and read only in BaseFlow mode; in HourInterval mode it keeps whatever value it
        /// last had.
        /// </summary>
        [DataMember]
        private decimal _qbas = .005M;

        /// <summary>
        /// Stays null until FLOWEXES is first read, when the getter fills it with ten default
        /// levels.
        /// </summary>
        [DataMember]
        private ObservableCollection<Flow> _flowExes;
        /// <summary>
        /// Stays null until first read, when the getter fills it with nine default levels.
        /// </summary>
        [DataMember]
        private ObservableCollection<Concentration> _concentrationExes;
        /// <summary>
        /// Stays null until first read, when the getter fills it with eight default levels.
        /// </summary>
        [DataMember]
        private ObservableCollection<Concentration> _sedimentExes;
        /// <summary>
        /// Stays null until first read, when the getter fills it with one default span.
        /// </summary>
        [DataMember]
        private ObservableCollection<DateSpan> _timeSpan;
        #endregion

        #region Constructors
        /// <summary>
        /// Scalar fields keep their initializer defaults, and the collections stay null until their
        /// getters run.
        /// </summary>
        public ExceedanceCurves()
            : base() { }
        #endregion

        #region Properties

        [Category("Parameter")]
        [DisplayName("IFLAG")]
        [Description("Storm Event Separation Flag, 1 - hour interval, 2 - base flow")]
        [PropertyOrder(10), VALRENO.Common.Metadata.NumberRange(1, 2)]
        public StormEventSeperation IFLAG
        {
            get
            {
                return _iflag;
            }
            set
            {
                // SetModified receives the old value before the field is overwritten, so it must
                // stay ahead of the assignment; the change notification follows once the new value
                // is stored.
                SetModified(this, "IFLAG", _iflag, value);
                _iflag = value;
                OnPropertyChanged("IFLAG");
            }
        }

        /// <summary>
        /// Flow interval greater than value to determine when to reset counter
        /// </summary>
        [Category("Flow")]
        [DisplayName("LFIM")]
        [Description("Hour interval between exceedances must have no flow for LPIM hours to reset counter")]
        [PropertyOrder(12)]
        public int LFIM
        {
            get
            {
                return _lfim;
            }
            set
            {
                SetModified(this, "LFIM", _lfim, value);
                _lfim = value;
                OnPropertyChanged("LFIM");
            }
        }

        /// <summary>
        /// Gets or sets the flow exceedance levels.
        /// </summary>
        /// <value>The flow exes.</value>
        [Category("Flow")]
        [DisplayName("EXES1")]
        [Description("Flow levels")]
        [PropertyOrder(11)]
        [CollectionEditor("Flow Level Editor", 10)]
        public ObservableCollection<Flow> FLOWEXES
        {
            get
            {
                // A null list, whether never set or assigned null, is rebuilt here with ten levels
                // from 0.01 to 2.0, so this getter never returns null.
                if (_flowExes == null)
                {
                    _flowExes = new ObservableCollection<Flow>();
                    _flowExes.Add(new Flow() { FlowLevel = 0.01M });
                    _flowExes.Add(new Flow() { FlowLevel = 0.02M });
                    _flowExes.Add(new Flow() { FlowLevel = 0.05M });
                    _flowExes.Add(new Flow() { FlowLevel = 0.1M });
                    _flowExes.Add(new Flow() { FlowLevel = 0.5M });
                    _flowExes.Add(new Flow() { FlowLevel = 1.0M });
                    _flowExes.Add(new Flow() { FlowLevel = 1.2M });
                    _flowExes.Add(new Flow() { FlowLevel = 1.4M });
                    _flowExes.Add(new Flow() { FlowLevel = 1.8M });
                    _flowExes.Add(new Flow() { FlowLevel = 2.0M });
                }
                return _flowExes;
            }
            set
            {
                // Collection setters use the two-argument SetModified overload with the old and
                // new lists; the new list is stored as given, and a null value is replaced by
                // defaults on the next read.
                SetModified(_flowExes, value);
                _flowExes = value;
                OnPropertyChanged("FLOWEXES");
            }
        }

        /// <summary>
        /// Concentration interval greater than value to determine when to reset counter
        /// </summary>
        [Category("Concentration")]
        [DisplayName("LPIM")]
        [Description("Hour interval between exceedances must have no FC for LPIM hours to reset counter")]
        [PropertyOrder(12)]
        public int LPIM
        {
            get
            {
                return _lpim;
            }
            set
            {
                SetModified(this, "LPIM", _lpim, value);
                _lpim = value;
                OnPropertyChanged("LPIM");
            }
        }

        /// <summary>
        /// Concentration conversion factor that converts from Counts/m3 to user defined units
        /// </summary>
        [Category("Concentration")]
        [DisplayName("FCMULT")]
        [Description("Conversion factor from Counts/m3 to user defined units")]
        [PropertyOrder(13)]
        public int FCMULT
        {
            get
            {
                return _fcmult;
            }
            set
            {
                SetModified(this, "FCMULT", _fcmult, value);
                _fcmult = value;
                OnPropertyChanged("FCMULT");
            }
        }

        /// <summary>
        /// Gets or sets the concentration exceedance levels.
        /// </summary>
        /// <value>The concentration exes.</value>
        [Category("Concentration")]
        [DisplayName("EXES2")]
        [Description("Concentration levels")]
        [PropertyOrder(14)]
        [CollectionEditor("Concentration Level Editor", 10)]
        public ObservableCollection<Concentration> CONCENTRATIONEXES
        {
            get
            {
                // A null list is rebuilt with nine levels rising from 100 to 20000.
                if (_concentrationExes == null)
                {
                    _concentrationExes = new ObservableCollection<Concentration>();
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 100M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 200M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 500M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 750M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 1000M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 2000M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 5000M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 10000M });
                    _concentrationExes.Add(new Concentration() { ConcentrationLevel = 20000M });
                }
                return _concentrationExes;
            }
            set
            {
                SetModified(_concentrationExes, value);
                _concentrationExes = value;
                OnPropertyChanged("CONCENTRATIONEXES");
            }
        }

        /// <summary>
        /// Suspended sediment interval greater than value to determine when to reset counter
        /// </summary>
        [Category("Sediment")]
        [DisplayName("LSIM")]
        [Description("Hour interval between exceedances must have no SS for LSIM hours to reset counter")]
        [PropertyOrder(15)]
        public int LSIM
        {
            get
            {
                return _lsim;
            }
            set
            {
                SetModified(this, "LSIM", _lsim, value);
                _lsim = value;
                OnPropertyChanged("LSIM");
            }
        }

        /// <summary>
        /// Sediment conversion factor that converts from mass/m3 to user defined units
        /// </summary>
        [Category("Sediment")]
        [DisplayName("SEMULT")]
        [Description("Conversion factor from mass/m3 to user defined units")]
        [PropertyOrder(16)]
        public int SEMULT
        {
            get
            {
                return _semult;
            }
            set
            {
                SetModified(this, "SEMULT", _semult, value);
                _semult = value;
                OnPropertyChanged("SEMULT");
            }
        }

        /// <summary>
        /// Gets or sets the sediment exceedance levels.
        /// </summary>
        /// <value>The sediment exes.</value>
        [Category("Sediment")]
        [DisplayName("EXES3")]
        [Description("Sediment Concentration levels")]
        [PropertyOrder(17)]
        [CollectionEditor("Sediment Concentration Level Editor", 10)]
        public ObservableCollection<Concentration> SEDIMENTEXES
        {
            get
            {
                // A null list is rebuilt with eight levels rising from 10 to 1000.
                if (_sedimentExes == null)
                {
                    _sedimentExes = new ObservableCollection<Concentration>();
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 10M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 20M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 50M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 75M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 100M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 200M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 500M });
                    _sedimentExes.Add(new Concentration() { ConcentrationLevel = 1000M });
                }
                return _sedimentExes;
            }
            set
            {
                SetModified(_sedimentExes, value);
                _sedimentExes = value;
                OnPropertyChanged("SEDIMENTEXES");
            }
        }

        /// <summary>
        /// Base flow rate when simulating exceedance for flow
        /// </summary>
        [Category("Parameter")]
        [DisplayName("QBAS")]
        [Description("Inter event base flow rate (m3/s)")]
        public decimal QBAS
        {
            get
            {
                return _qbas;
            }
            set
            {
                SetModified(this, "QBAS", _qbas, value);
                _qbas = value;
                OnPropertyChanged("QBAS");
            }
        }
        

        /// <summary>
        /// Gets or sets the time span.
        /// </summary>
        /// <value>The time span.</value>
        [Category("Parameter")]
        [DisplayName("DATE")]
        [Description("Number of time spans over which to compute exceedances of the input flow.")]
        [CollectionEditor("Timespan Editor", 25)]
        public ObservableCollection<DateSpan> TimeSpan
        {
            get
            {
                // Defaults to a single span, so NUMINT is 1 unless the list is edited.
                if (_timeSpan == null)
                {
                    _timeSpan = new ObservableCollection<DateSpan>();
                    _timeSpan.Add(new DateSpan() { StartDate = new DateTime(1965, 2, 2), EndDate = new DateTime(1997, 2, 1) });
                }
                return _timeSpan;
            }
            set
            {
                SetModified(_timeSpan, value);
                _timeSpan = value;
                OnPropertyChanged("TimeSpan");
            }
        }

        /// <summary>
        /// Hidden from the property grid; GenerateParameters sets it to the number of parameters
        /// already present just before NHYD is processed.
        /// </summary>
        [Browsable(false)]
        public int InParameterIndex { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Validation text for one property. It starts with whatever the base class reports and
        /// adds a missing-source message when the whole object (null or empty name) or ParentGlyphs
        /// is checked and there are no parent glyphs.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;
                error += base[columnName];


                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (this.ParentGlyphs.Count < 1)
                    {
                        error += Properties.Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }

                // An empty char array makes TrimEnd strip trailing white space, which removes the
                // last NewLine appended above.
                error = error.TrimEnd(new Char[] { });
                // ErrorFlag is recomputed on every lookup, so it reflects only the result of the
                // most recent column checked.
                ErrorFlag = !String.IsNullOrEmpty(error);

                return error;
            }
        }

        /// <summary>
        /// Generates the parameters.
        /// </summary>
        /// <returns></returns>
        public override float[] GenerateParameters()
        {
            // Both buffers are cleared first, so repeated calls start from empty instead of
            // appending to the previous output.
            Parameters.Clear();
            Builder.Clear();

            // Store Flags
            ProcessProperty(GetPropertyName(() => IFLAG));

            // Counts are passed explicitly as NINQ, NIND, NINS and NUMINT. Each count precedes its
            // list so a reader knows how many values to take, and PopulateProperties depends on
            // exactly this order.
            ProcessProperty("NINQ", FLOWEXES.Count);

            // With the defaults in BaseFlow mode the order is IFLAG, NINQ 10, FLOWEXES, NIND 9,
            // FCMULT, CONCENTRATIONEXES, NINS 8, SEMULT, SEDIMENTEXES, QBAS, NUMINT 1, NHYD, then
            // IF and IT for the one span. HourInterval adds LFIM after NINQ, LPIM before FCMULT
            // and LSIM before SEMULT, and drops QBAS.
            if (IFLAG == StormEventSeperation.HourInterval
                && FLOWEXES.Count > 0)
            {
                ProcessProperty(GetPropertyName(() => LFIM));
            }

            ProcessProperty(GetPropertyName(() => FLOWEXES));

            ProcessProperty("NIND", CONCENTRATIONEXES.Count);

            // An empty concentration list skips both LPIM and FCMULT, leaving NIND 0 followed
            // directly by the empty list.
            if (CONCENTRATIONEXES.Count > 0)
            {
                if (IFLAG == StormEventSeperation.HourInterval)
                {
                    ProcessProperty(GetPropertyName(() => LPIM));
                }
                ProcessProperty(GetPropertyName(() => FCMULT));
            }

            ProcessProperty(GetPropertyName(() => CONCENTRATIONEXES));

            ProcessProperty("NINS", SEDIMENTEXES.Count);

            // Same rule as for concentration: an empty sediment list omits LSIM and SEMULT.
            if (SEDIMENTEXES.Count > 0)
            {
                if (IFLAG == StormEventSeperation.HourInterval)
                {
                    ProcessProperty(GetPropertyName(() => LSIM));
                }
                ProcessProperty(GetPropertyName(() => SEMULT));
            }

            ProcessProperty(GetPropertyName(() => SEDIMENTEXES));

            // QBAS is the only value tied to BaseFlow mode; it sits between the sediment levels
            // and NUMINT.
            if (IFLAG == StormEventSeperation.BaseFlow)
            {
                ProcessProperty(GetPropertyName(() => QBAS));
            }

            ProcessProperty("NUMINT", TimeSpan.Count());
            // Captured after NUMINT and before NHYD is processed, so it marks where the NHYD entry
            // begins in Parameters.
            InParameterIndex = Parameters.Count;
            ProcessProperty(GetPropertyName(() => NHYD));
            // Each span contributes its start date and then its end date, in list order.
            foreach (DateSpan t in TimeSpan)
            {
                ProcessProperty("IF", t.StartDate);
                ProcessProperty("IT", t.EndDate);
            }

            return Parameters.ToArray();
        }

        /// <summary>
        /// Populates the properties.
        /// </summary>
        public override void PopulateProperties(
            List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks,
            bool hasRainfall, bool hasTemperature)
        {
            // runner is the read cursor into parameters and moves forward one step per consumed
            // value; repeatingBlock holds the most recently read count.
            int runner = 0;
            int repeatingBlock = 0;

            try
            {
                // Only a value of exactly 1 selects HourInterval; any other number, including 2 or
                // 0, falls back to BaseFlow.
                IFLAG = (Convert.ToInt32(parameters[runner++]) == 1 ? StormEventSeperation.HourInterval : StormEventSeperation.BaseFlow);

                repeatingBlock = Convert.ToInt32(parameters[runner++]);

                // Mirrors GenerateParameters: LFIM is present only in HourInterval mode with a
                // non-zero flow count, otherwise the next value is already the first flow level.
                if (IFLAG == StormEventSeperation.HourInterval && repeatingBlock > 0)
                {
                    LFIM = Convert.ToInt32(parameters[runner++]);
                }

                // Reading FLOWEXES builds defaults if the list is null, and Clear discards them,
                // so afterwards the list holds exactly repeatingBlock levels.
                FLOWEXES.Clear();
                for (int i = 0; i < repeatingBlock; i++)
                {
                    FLOWEXES.Add(new Flow() { FlowLevel = parameters[runner++] });
                }

                // This is NIND. With a count of 0 neither LPIM nor FCMULT is read and no levels
                // are added.
                repeatingBlock = Convert.ToInt32(parameters[runner++]);

                if (repeatingBlock > 0)
                {
                    if (IFLAG == StormEventSeperation.HourInterval)
                    {
                        LPIM = Convert.ToInt32(parameters[runner++]);
                    }
                    FCMULT = Convert.ToInt32(parameters[runner++]);
                }

                CONCENTRATIONEXES.Clear();
                for (int i = 0; i < repeatingBlock; i++)
                {
                    CONCENTRATIONEXES.Add(new Concentration() { ConcentrationLevel = parameters[runner++] });
                }

                // This is NINS, handled like NIND above.
                repeatingBlock = Convert.ToInt32(parameters[runner++]);

                if (repeatingBlock > 0)
                {
                    if (IFLAG == StormEventSeperation.HourInterval)
                    {
                        LSIM = Convert.ToInt32(parameters[runner++]);
                    }
                    SEMULT = Convert.ToInt32(parameters[runner++]);
                }

                SEDIMENTEXES.Clear();
                for (int i = 0; i < repeatingBlock; i++)
                {
                    SEDIMENTEXES.Add(new Concentration() { ConcentrationLevel = parameters[runner++] });
                }

                // In HourInterval mode no QBAS value exists in the list, so the cursor goes
                // straight to NUMINT.
                if (IFLAG == StormEventSeperation.BaseFlow)
                {
                    QBAS = parameters[runner++];
                }

                // NUMINT precedes NHYD in the layout, so the span count is read first and kept for
                // the date loop, while the next value goes straight to ConnectGlyphBlocks.
                repeatingBlock = Convert.ToInt32(parameters[runner++]);

                ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[runner++]));

                TimeSpan.Clear();
                for (int i = 0; i < repeatingBlock; i++)
                {
                    DateSpan newItem = new DateSpan();
                    // Each date takes three consecutive values: year, month, day. One span uses
                    // six values, so NUMINT = 2 means twelve date values follow NHYD. Years are
                    // written as two digits: 51 to 99 map to the 1900s and 00 to 50 to the 2000s.
                    int year = Convert.ToInt32(parameters[runner++]);
                    // A year value of 97 gives 97 + 1900, and 50 gives 50 + 2000; a month or day
                    // out of range makes the DateTime constructor throw.
                    newItem.StartDate = new DateTime(
                        year + (year > 50 ? 1900 : 2000),
                        Convert.ToInt32(parameters[runner++]),
                        Convert.ToInt32(parameters[runner++]));
                    year = Convert.ToInt32(parameters[runner++]);
                    newItem.EndDate = new DateTime(
                        year + (year > 50 ? 1900 : 2000),
                        Convert.ToInt32(parameters[runner++]),
                        Convert.ToInt32(parameters[runner++]));

                    TimeSpan.Add(newItem);
                }

            }
            catch (Exception ex)
            {
                // Too few values raise ArgumentOutOfRangeException from the list indexer, and bad
                // dates throw from DateTime. The exception is logged at debug level and rethrown
                // with its stack trace intact, while properties assigned before the failure keep
                // their new values.
                ThirdParty.Logger.Logger.Log.Debug(ex);
                throw;
            }
        }
        #endregion

    }
}
