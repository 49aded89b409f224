/*
 * Holds the snow-pack and unit-hydrograph settings of a SWMM 5 scenario as serializable objects
 * edited in a property grid. Most setters pass the old and new values to SetModified before
 * storing, then raise a change notification. Collections are created on first read with fixed
 * default rows. Each class's PopulateProperties takes one split input line and writes its tokens
 * into those rows by position, so the parsers depend on the row order the getters build.
 * UnitHydrograph.GetOrCreate finds a hydrograph by name in the scenario or creates and adds one,
 * and SnowPack resolves its removal target by name among the scenario's subcatchment glyphs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.CustomEditors;
using ThirdParty.Logger;
using System.Windows;

namespace VO3.BusinessObjects.SWMM.Hydrology
{
    /// <summary>
    /// SWMM 5 Snow Pack object
    /// </summary>
    [DataContract]
    public class SnowPack : BaseDataObject
    {
        #region Fields (8)

        /// <summary>
        /// Seven rows built by the Parameters getter; PopulateProperties addresses them by indexes
        /// 0 to 6, so their order must not change.
        /// </summary>
        [DataMember]
        private ObservableCollection<SnowPackParameter> _parameters = null;

        /// <summary>
        /// Plowable fraction of impervious area; PopulateProperties sets it only from token 8 of a
        /// PLOWABLE line.
        /// </summary>
        [DataMember]
        private double _fractionOfImpervArea;

        [DataMember]
        private double _removalFractionWatershed;

        [DataMember]
        private double _removalFractionImperv;

        [DataMember]
        private double _removalFractionPerv;

        [DataMember]
        private double _removalFractionMelt;

        [DataMember]
        private double _removalFractionSubcatchment;

        /// <summary>
        /// Target subcatchment for moved snow, resolved by name from token 8 of a REMOVAL line.
        /// </summary>
        [DataMember]
        private Subcatchment _removalSubcatchment = null;

        #endregion Fields

        #region Properties (9)

        /// <summary>
        /// The snow pack's parameters
        /// </summary>
        [Category("Snow Pack Parameters")]
        [DisplayName("Parameters")]
        [PropertyOrder(1)]
        [CollectionEditor("Snow Pack Parameters")]
        public ObservableCollection<SnowPackParameter> Parameters
        {
            get
            {
                // Defaults are filled on first read. Rows 0 to 5 receive line tokens 2 to 7, and
                // row 6 (depth at 100% cover) receives token 8 from impervious and pervious lines.
                if (_parameters == null)
                {
                    _parameters = new ObservableCollection<SnowPackParameter>();
                    _parameters.Add(new SnowPackParameter("Min. Melt Coeff. (in/hr/deg F)", 0.001));
                    _parameters.Add(new SnowPackParameter("Max. Melt Coeff. (in/hr/deg F)", 0.001));
                    _parameters.Add(new SnowPackParameter("Base Temperature (deg F)", 32));
                    _parameters.Add(new SnowPackParameter("Fraction Free Water Capacity", 0.1));
                    _parameters.Add(new SnowPackParameter("Initial Snow Depth (in)", 0));
                    _parameters.Add(new SnowPackParameter("Initial Free Water (in)", 0));
                    _parameters.Add(new SnowPackParameter("Depth at 100% Cover (in)", 0));
                }
                return _parameters;
            }
            set
            {
                // A replacement collection drops the defaults; PopulateProperties then needs rows
                // up to index 6 or it throws.
                SetModified(this, "Parameters", this._parameters, value);
                _parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

        /// <summary>
        /// The fraction of impervious area that is plowable.  It is not subject to areal depletion.
        /// </summary>
        [Category("Snow Pack Parameters")]
        [DisplayName("Fraction of Impervious Area That is Plowable")]
        [Description("The fraction of impervious area that is plowable and therefore is not subject to areal depletion.")]
        [PropertyOrder(2)]
        public double FractionOfImperviousArea
        {
            get
            {
                return this._fractionOfImpervArea;
            }
            set
            {
                SetModified(this, "FractionOfImperviousArea", this._fractionOfImpervArea, value);
                _fractionOfImpervArea = value;
                OnPropertyChanged("FractionOfImperviousArea");
            }
        }

        /// <summary>
        /// 0.0393700787 is inches per millimetre (1/25.4), the factor between the two units named
        /// here.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Depth at which snow removal begins (mm or in)")]
        [Description("Depth which must be reached before any snow removal begins.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(1)]
        public double RemovalDepth
        {
            get
            {
                return _removalDepth;
            }
            set
            {
                SetModified(this, "RemovalDepth", this._removalDepth, value);
                _removalDepth = value;
                OnPropertyChanged("RemovalDepth");
            }
        }
        /// <summary>
        /// Declared after its property; new objects start with a removal depth of 1.
        /// </summary>
        [DataMember]
        private double _removalDepth = 1;


        /// <summary>
        /// The fraction of snow depth that is removed from the system (and no runoff).
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Fraction transferred out of the watershed")]
        [Description("The fraction of snow depth that is removed from the system (and does not become runoff).")]
        [PropertyOrder(2)]
        public double RemovalFractionWatershed
        {
            get
            {
                return this._removalFractionWatershed;
            }
            set
            {
                SetModified(this, "RemovalFractionWatershed", this._removalFractionWatershed, value);
                _removalFractionWatershed = value;
                OnPropertyChanged("RemovalFractionWatershed");
            }
        }

        /// <summary>
        /// The fraction of snow depth that is added to snow accumulation on the pack's impervious area.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Fraction transferred to the impervious area")]
        [Description("The fraction of snow depth that is added to snow accumulation on the pack's impervious area.")]
        [PropertyOrder(3)]
        public double RemovalFractionImperv
        {
            get
            {
                return this._removalFractionImperv;
            }
            set
            {
                SetModified(this, "RemovalFractionImperv", this._removalFractionImperv, value);
                _removalFractionImperv = value;
                OnPropertyChanged("RemovalFractionImperv");
            }
        }

        /// <summary>
        /// The fraction of snow depth that is added to snow accumulation on the pack's pervious area.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Fraction transferred to the pervious area")]
        [Description("The fraction of snow depth that is added to snow accumulation on the pack's pervious area.")]
        [PropertyOrder(4)]
        public double RemovalFractionPerv
        {
            get
            {
                return this._removalFractionPerv;
            }
            set
            {
                SetModified(this, "RemovalFractionPerv", this._removalFractionPerv, value);
                _removalFractionPerv = value;
                OnPropertyChanged("RemovalFractionPerv");
            }
        }

        /// <summary>
        /// The fraction of snow depth that becomes liquid water which runs onto any subcatchment associated with the snow pack.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Fraction converted to immediate melt")]
        [Description("The fraction of snow depth that becomes liquid water which runs onto any subcatchment associated with the snow pack.")]
        [PropertyOrder(5)]
        public double RemovalFractionMelt
        {
            get
            {
                return this._removalFractionMelt;
            }
            set
            {
                SetModified(this, "RemovalFractionMelt", this._removalFractionMelt, value);
                _removalFractionMelt = value;
                OnPropertyChanged("RemovalFractionMelt");
            }
        }

        /// <summary>
        /// The fraction of snow depth which is added to the snow accumulation on some other subcatchment.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("Fraction moved to another subcatchment")]
        [Description("The fraction of snow depth which is added to the snow accumulation on some other subcatchment.")]
        [PropertyOrder(6)]
        public double RemovalFractionSubcatchment
        {
            get
            {
                return this._removalFractionSubcatchment;
            }
            set
            {
                SetModified(this, "RemovalFractionSubcatchment", this._removalFractionSubcatchment, value);
                _removalFractionSubcatchment = value;
                OnPropertyChanged("RemovalFractionSubcatchment");
            }
        }

        /// <summary>
        /// The name of the subcatchment the snow pack drains to.
        /// </summary>
        [Category("Snow Removal Parameters")]
        [DisplayName("(Subcatchment)")]
        [Description("The name of the subcatchment")]
        [ComboBoxEdit("Glyphs", true, false)]
        [PropertyOrder(7)]
        public Subcatchment RemovalSubcatchment
        {
            get
            {
                return this._removalSubcatchment;
            }
            set
            {
                SetModified(this, "RemovalSubcatchmentName", this._removalSubcatchment, value);
                this._removalSubcatchment = value;
                OnPropertyChanged("RemovalSubcatchmentName");
            }
        }

        #endregion Properties



        public SnowPack()
            : base()
        {
        }

        #region Methods (1)

        // Public Methods (1) 

        /// <summary>
        /// Method used to populate properties on the snow pack
        /// </summary>
        /// <param name="parameters">parameter string[]</param>
        /// <param name="scenario">scenario</param>
        public void PopulateProperties(string[] parameters, ScenarioSWMM scenario)
        {
            // parameters[1] selects the line kind and is compared upper-cased; an unknown kind
            // changes nothing. There is no try/catch, so a short array or an unparsable number
            // throws to the caller after any earlier assignments have already been made.
            switch (parameters[1].ToUpper())
            {
                case "PLOWABLE":
                case "IMPERVIOUS":
                case "PERVIOUS":
                    // Rows are updated through SetPropertyValue, keyed by the sub-kind token
                    // exactly as written. Numbers parse with the current culture, unlike the curve
                    // parsers. Example: {"SP1", "PERVIOUS", "0.001", "0.002", "32", "0.1", "0",
                    // "0", "4"} gives rows 0 to 5 the values 0.001, 0.002, 32, 0.1, 0 and 0, and
                    // row 6 the value 4.
                    Parameters[0].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[2]));
                    Parameters[1].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[3]));
                    Parameters[2].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[4]));
                    Parameters[3].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[5]));
                    Parameters[4].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[6]));
                    Parameters[5].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[7]));
                    // This comparison does not upper-case the token, so only the exact spelling
                    // PLOWABLE stores token 8 as the plowable fraction; other spellings accepted
                    // by the switch send it to row 6.
                    if (parameters[1] == "PLOWABLE")
                    {
                        FractionOfImperviousArea = Convert.ToDouble(parameters[8]);
                    }
                    else
                    {
                        Parameters[6].SetPropertyValue(parameters[1], Convert.ToDouble(parameters[8]));
                    }
                    break;


                case "REMOVAL":

                    // Tokens 2 to 7 fill the removal depth and the five removal fractions in that
                    // order.
                    RemovalDepth = Convert.ToDouble(parameters[2]);
                    RemovalFractionWatershed = Convert.ToDouble(parameters[3]);
                    RemovalFractionImperv = Convert.ToDouble(parameters[4]);
                    RemovalFractionPerv = Convert.ToDouble(parameters[5]);
                    RemovalFractionMelt = Convert.ToDouble(parameters[6]);
                    RemovalFractionSubcatchment = Convert.ToDouble(parameters[7]);
                    // Token 8 names the target; with no match among the scenario's Subcatchment
                    // glyphs the property becomes null, and if several share the name the first
                    // one is used.
                    RemovalSubcatchment = scenario.Glyphs.OfType<Subcatchment>().Where(item => item.Name == parameters[8]).FirstOrDefault();
                    break;
            }

        }

        #endregion Methods
        public override string ToString()
        {
            // The text form is the object's Name.
            return Name;
        }
    }

    /// <summary>
    /// SWMM 5 Unit Hydrograph object
    /// </summary>
    [DataContract]
    public class UnitHydrograph : BaseDataObject
    {
        #region Fields (4)

        /// <summary>
        /// A stored 0 means unset; the getter reports 1 in its place.
        /// </summary>
        [DataMember]
        private int _stormIndex;

        [DataMember]
        private Months _months;

        [DataMember]
        private ObservableCollection<UnitHydrographsDataEntry> _unitHydrographsCollection;

        [DataMember]
        private ObservableCollection<InitialAbstractionDepthDataEntry> _initialAbstractionDepthCollection;

        #endregion Fields

        #region Properties (4)

        /// <summary>
        /// Gets/Sets the storm index
        /// </summary>
        [DisplayName("Storm Index")]
        [Description("The storm index of the storm to use with the raingauge group")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [NumberRange(1, 1000000, 0)]
        public int StormIndex
        {
            get
            {
                // Example: a new hydrograph holds 0, so the first read stores and returns 1
                // without calling SetModified or raising a notification.
                if (_stormIndex == 0) // default is 1
                {
                    _stormIndex = 1;
                }
                return _stormIndex;
            }
            set
            {
                // Assigning the current value returns early, so no modification is recorded and no
                // notification is raised.
                if (_stormIndex == value) return;
                SetModified(this, "StormIndex", _stormIndex, value);
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }


        /// <summary>
        /// Gets/Sets the Months
        /// </summary>
        [DisplayName("Hydrographs For:")]
        [Category("Parameter")]
        [PropertyOrder(3)]
        public Months Months
        {
            get
            {
                return _months;
            }
            set
            {
                SetModified(this, "Months", this._months, value);
                _months = value;
                OnPropertyChanged("Months");
            }
        }


        /// <summary>
        /// Gets/Sets the Unit Hydrographs
        /// </summary>
        [DisplayName("Unit Hydrographs")]
        [Category("Parameter")]
        [PropertyOrder(4)]
        [CollectionEditor("Units Hydrographs")]
        public ObservableCollection<UnitHydrographsDataEntry> UnitHydrographsCollection
        {
            get
            {
                // Three default rows in Short, Medium, Long order; PopulateProperties maps SHORT,
                // MEDIUM and LONG to indexes 0, 1 and 2 of both this collection and the
                // abstraction collection, so both must keep that order.
                if (_unitHydrographsCollection == null)
                {
                    _unitHydrographsCollection = new ObservableCollection<UnitHydrographsDataEntry>();
                    _unitHydrographsCollection.Add(new UnitHydrographsDataEntry("Short-Term"));
                    _unitHydrographsCollection.Add(new UnitHydrographsDataEntry("Medium-Term"));
                    _unitHydrographsCollection.Add(new UnitHydrographsDataEntry("Long-Term"));
                }
                return _unitHydrographsCollection;
            }
            set
            {
                // Unlike Months, this setter only stores the value, with no SetModified call and
                // no change notification.
                _unitHydrographsCollection = value;
            }
        }


        [DisplayName("Initial Abstraction Depth")]
        [Category("Parameter")]
        [PropertyOrder(5)]
        [CollectionEditor("Initial Abstraction Depth")]
        public ObservableCollection<InitialAbstractionDepthDataEntry> InitialAbstractionDepthCollection
        {
            get
            {
                if (_initialAbstractionDepthCollection == null)
                {
                    _initialAbstractionDepthCollection = new ObservableCollection<InitialAbstractionDepthDataEntry>();
                    _initialAbstractionDepthCollection.Add(new InitialAbstractionDepthDataEntry("Short-Term"));
                    _initialAbstractionDepthCollection.Add(new InitialAbstractionDepthDataEntry("Medium-Term"));
                    _initialAbstractionDepthCollection.Add(new InitialAbstractionDepthDataEntry("Long-Term"));
                }
                return _initialAbstractionDepthCollection;
            }
            set
            {
                _initialAbstractionDepthCollection = value;
            }
        }
        #endregion Properties

        public UnitHydrograph()
            : base()
        {

        }

        public override string ToString()
        {
            return Name;
        }


        /// <summary>
        /// Method used to populate the UnitHydrograph.
        /// </summary>
        /// <param name="parameters"></param>
        public void PopulateProperties(string[] parameters)
        {
            int index = -1;
            try
            {
                // Months is set before the term is checked, so a line with a bad term still
                // changes Months; Enum.Parse here is case-sensitive and throws on an unknown name,
                // which the catch logs.
                this.Months = (Months)Enum.Parse(typeof(Months), parameters[1]);
                // The term token is trimmed and upper-cased, so " short" and "Short" both select
                // row 0.
                if (parameters[2].Trim().ToUpper() == "SHORT")
                {
                    index = 0;
                }
                else if (parameters[2].Trim().ToUpper() == "MEDIUM")
                {
                    index = 1;
                }
                else if (parameters[2].Trim().ToUpper() == "LONG")
                {
                    index = 2;
                }
                // An unrecognised term leaves index at -1, so this indexer throws
                // ArgumentOutOfRangeException and none of the six values is stored. Example: with
                // a valid month at index 1 and tokens "MEDIUM", "0.2", "1", "2", "0.5", "0.1", "0"
                // after it, row 1 gets R, T and K of 0.2, 1 and 2, and Dmax, Drec and Do of 0.5,
                // 0.1 and 0.
                this.UnitHydrographsCollection[index].R = Convert.ToDouble(parameters[3]);
                this.UnitHydrographsCollection[index].T = Convert.ToDouble(parameters[4]);
                this.UnitHydrographsCollection[index].K = Convert.ToDouble(parameters[5]);
                // Abstraction values go to the same row index as the hydrograph values; a parse
                // failure partway through leaves the earlier fields updated.
                this.InitialAbstractionDepthCollection[index].Dmax = Convert.ToDouble(parameters[6]);
                this.InitialAbstractionDepthCollection[index].Drec = Convert.ToDouble(parameters[7]);
                this.InitialAbstractionDepthCollection[index].Do = Convert.ToDouble(parameters[8]);
            }
            catch (Exception exp)
            {
                // Errors are only logged, so the caller cannot tell that the line was rejected.
                Logger.Log.Debug(exp);
            }
        }


        /// <summary>
        /// Method used to either get or create a unit hydrograph.
        /// </summary>
        /// <param name="name">string</param>
        /// <param name="scenario">ScenarioSWMM</param>
        /// <returns></returns>
        public static UnitHydrograph GetOrCreate(string name, ScenarioSWMM scenario)
        {
            UnitHydrograph item = null;
            try
            {
                // Ordinal, case-sensitive name match; the first match wins if names repeat.
                item = scenario.UnitHydrographs.Where(x => x.Name == name).FirstOrDefault();
                if (item == null)
                {
                    item = new UnitHydrograph();
                    item.Name = name;
                    // The hydrograph is named before it is added, so the scenario never holds it
                    // without a name; its collections stay null until first read, when their
                    // defaults are built.
                    scenario.UnitHydrographs.Add(item);
                }
            }
            catch (Exception exp)
            {
                // A null scenario or collection throws inside the try, so the error is logged and
                // null is returned.
                Logger.Log.Debug(exp);
            }
            return item;
        }
    }
}
