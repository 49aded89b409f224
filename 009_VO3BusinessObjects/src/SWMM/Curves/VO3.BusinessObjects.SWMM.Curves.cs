/*
 * Models SWMM 5 curves as serializable objects whose point lists live in observable collections
 * shown in a property grid, plus lookup-or-create helpers that keep one curve per name and kind in
 * a scenario. The string overload of GetOrCreate maps a keyword such as PUMP2 to a curve class and
 * hands off to the Type overload. The Type overload searches the matching scenario collection and,
 * when nothing matches, creates the curve, names it and registers it through AddCurves. Once a
 * curve is obtained, PopulateProperties reads value pairs from a split input line, starting at a
 * given index, and appends them to the curve's collection. Each subclass sets its TypeString text
 * in its constructor, except PumpCurve, which builds that text from its pump type.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM.Curves
{
    /// <summary>
    /// Base SWMM 5 Curve object.
    /// </summary>
    [DataContract]
    public class BaseCurve : BaseDataObject
    {
        #region Fields (1)
        /// <summary>
        /// Kind label returned by TypeString and serialized with the curve; subclass constructors
        /// write it, while BaseCurve and PumpCurve leave it null.
        /// </summary>
        [DataMember]
        protected string _typeString;
        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Gets the type of curve
        /// </summary>
        [Browsable(false)]
        public virtual string TypeString
        {
            get
            {
                // The getter is virtual; PumpCurve replaces this field value with text built from
                // its pump type.
                return _typeString;
            }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BaseCurve()
            : base()
        {
        }
        #endregion Constructors


        #region Methods (3)

        /// <summary>
        /// Method used to either get or create a new curve based on the name and type.
        /// </summary>
        /// <param name="name">string</param>
        /// <param name="type">type</param>
        /// <param name="scenario">ScenarioSWMM</param>
        /// <returns>BaseCurve</returns>
        public static BaseCurve GetOrCreate(string name, Type type, ScenarioSWMM scenario)
        {
            // Stays null if the lookup or the creation below throws, so callers must handle a null
            // result.
            BaseCurve item = null;
            try
            {
                // Matching is on the exact class name, so a type not named here, such as
                // PredefinedRatingCurve or a subclass of a listed curve, skips the lookup and gets
                // a new instance added on every call; a null type throws here and yields null.
                switch (type.Name)
                {
                    case "ControlCurve":
                        // The name comparison is ordinal and case-sensitive, and FirstOrDefault
                        // takes the first curve if a collection holds several with the same name.
                        item = scenario.ControlCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "DiversionCurve":
                        item = scenario.DiversionCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "PumpCurve":
                        item = scenario.PumpCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "ShapeCurve":
                        item = scenario.ShapeCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "RatingCurve":
                        item = scenario.RatingCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "StorageCurve":
                        item = scenario.StorageCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;
                    case "TidalCurve":
                        item = scenario.TidalCurves.Where(curve => curve.Name == name).FirstOrDefault();
                        break;

                }

                // Reached both on a miss and for unlisted types. Creation needs a public
                // parameterless constructor, and a type that is not a BaseCurve makes the as-cast
                // yield null, so the Name assignment throws and the method returns null.
                if (item == null) //not found
                {
                    item = Activator.CreateInstance(type) as BaseCurve;
                    item.Name = name;
                    // The curve is named before it is registered, so the scenario sees its final
                    // name. If AddCurves throws, the error is logged and the new, unregistered
                    // curve is still returned.
                    scenario.AddCurves(item);
                }
            }
            catch (Exception exp)
            {
                // Failures are only logged at debug level and never rethrown.
                Logger.Log.Debug(exp);
            }
            return item;
        }

        /// <summary>
        /// Method used to either get or create a new curve based on the name and a string that represents the type.
        /// </summary>
        /// <param name="name">string</param>
        /// <param name="type">string</param>
        /// <param name="scenario">ScenarioSWMM</param>
        /// <returns>BaseCurve</returns>
        public static BaseCurve GetOrCreate(string name, string type, ScenarioSWMM scenario)
        {
            BaseCurve item = null;
            try
            {
                // Keyword matching uses ToUpper, so "pump1" and "PUMP1" both match; an unknown
                // keyword returns null without creating anything, and a null keyword throws inside
                // the try and also yields null.
                switch (type.ToUpper())
                {
                    case "STORAGE":
                        item = GetOrCreate(name, typeof(StorageCurve), scenario);
                        break;
                    case "SHAPE":
                        item = GetOrCreate(name, typeof(ShapeCurve), scenario);
                        break;
                    case "DIVERSION":
                        item = GetOrCreate(name, typeof(DiversionCurve), scenario);
                        break;
                    case "TIDAL":
                        item = GetOrCreate(name, typeof(TidalCurve), scenario);
                        break;
                    case "PUMP1":
                        // The pump type is written on every call, so fetching an existing pump
                        // curve with a different keyword, e.g. PUMP3 for a curve made from PUMP1,
                        // changes it to Type3. If the inner call returns null, the cast is null
                        // and the assignment throws, leaving a null result.
                        item = GetOrCreate(name, typeof(PumpCurve), scenario);
                        (item as PumpCurve).Type = PumpType.Type1;
                        break;
                    case "PUMP2":
                        item = GetOrCreate(name, typeof(PumpCurve), scenario);
                        (item as PumpCurve).Type = PumpType.Type2;
                        break;
                    case "PUMP3":
                        item = GetOrCreate(name, typeof(PumpCurve), scenario);
                        (item as PumpCurve).Type = PumpType.Type3;
                        break;
                    case "PUMP4":
                        item = GetOrCreate(name, typeof(PumpCurve), scenario);
                        (item as PumpCurve).Type = PumpType.Type4;
                        break;
                    case "RATING":
                        item = GetOrCreate(name, typeof(RatingCurve), scenario);
                        break;
                    case "CONTROL":
                        item = GetOrCreate(name, typeof(ControlCurve), scenario);
                        break;
                }
            }
            catch (Exception exp)
            {
                Logger.Log.Debug(exp);
            }
            return item;
        }

        /// <summary>
        /// Method used to populate the object properties
        /// </summary>
        /// <param name="parameters">string[]</param>
        /// <param name="startOfValueIndex">int</param>
        public virtual void PopulateProperties(string[] parameters, int startOfValueIndex) {

        }
        #endregion Methods
    }

    /// <summary>
    /// SWMM 5 Control Curve object.
    /// </summary>
    [DataContract]
    public class ControlCurve : BaseCurve
    {
        #region Fields (1)
        /// <summary>
        /// Controller-value and control-setting points; may be null until the Collection getter
        /// first runs.
        /// </summary>
        [DataMember]
        private ObservableCollection<ControlCurveEntry> _collection;
        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Gets and sets the collection of ControlCurveEntry objects.
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(3)]
        [CollectionEditor("Control Curve Editor", 0, "", false, "", "", "", false, true, DisplayChart = true, ChartTitle = "Control Curve", ChartXAxis = "ControllerValue", ChartYAxis = "ControlSetting", SortedColumnName = "ControllerValue")]
        public ObservableCollection<ControlCurveEntry> Collection
        {
            get
            {
                // Created on first read so callers never receive null, including when the field
                // was missing from serialized data.
                if (_collection == null)
                {
                    _collection = new ObservableCollection<ControlCurveEntry>();
                }
                return _collection;

            }
            set
            {
                // SetModified needs the old value, so it runs before the field is overwritten;
                // listeners are notified only after the new value is stored.
                SetModified(this, "Collection", this._collection, value);
                this._collection = value;
                OnPropertyChanged("Collection");
            }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ControlCurve()
            : base()
        {
            // Kind text that TypeString returns for this curve.
            _typeString = "Control";
        }
        #endregion Constructors

        #region Methods (1)
        /// <summary>
        /// Method used to populate the data from a SWMM 5 input file.
        /// </summary>
        /// <param name="parameters">String[]</param>
        /// <param name="startOfValueIndex">int</param>
        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // Reads pairs from startOfValueIndex onward; stopping before the last element
                // keeps i + 1 in range, so an unpaired trailing token is ignored. Example: {"C1",
                // "X", "0", "1", "5", "2"} with start 2 adds the entries (0, 1) and (5, 2).
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    // Entries are appended, not replaced, so a second call duplicates points.
                    // Parsing uses the invariant culture, so "0.5" reads the same under any
                    // locale.
                    Collection.Add(new ControlCurveEntry()
                    {
                        ControllerValue = Convert.ToDouble(parameters[i], CultureInfo.InvariantCulture),
                        ControlSetting = Convert.ToDouble(parameters[i + 1], CultureInfo.InvariantCulture)
                    });
                }
            }
            catch (Exception exp)
            {
                // A token that fails to parse ends the loop here; pairs added before it stay in
                // the collection.
                Logger.Log.Debug(exp);
            }
        }
        #endregion Methods
    }


    /// <summary>
    /// SWMM 5 Diversion Curve object.
    /// </summary>
    [DataContract]
    public class DiversionCurve : BaseCurve
    {
        #region Fields (1)
        /// <summary>
        /// Inflow/outflow points, created on first read by Collection.
        /// </summary>
        [DataMember]
        private ObservableCollection<DiversionCurveEntry> _collection;
        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Gets and sets the collection of DiversionCurveEntry objects.
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(3)]
        [CollectionEditor("Diversion Curve Editor", 0, "", false, "", "", "", false, true, DisplayChart = true, ChartTitle = "Diversion Curve", ChartXAxis = "Inflow", ChartYAxis = "Outflow", SortedColumnName = "Inflow")]
        public ObservableCollection<DiversionCurveEntry> Collection
        {
            get
            {
                if (_collection == null)
                {
                    _collection = new ObservableCollection<DiversionCurveEntry>();
                }
                return _collection;

            }
            set
            {
                SetModified(this, "Collection", this._collection, value);
                this._collection = value;
                OnPropertyChanged("Collection");
            }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DiversionCurve()
            : base()
        {
            // Kind text that TypeString returns for this curve.
            _typeString = "Diversion";
        }
        #endregion Constructors

        #region Methods (1)

        /// <summary>
        /// Method used to populate the data from a SWMM 5 input file.
        /// </summary>
        /// <param name="parameters">String[]</param>
        /// <param name="startOfValueIndex">int</param>
        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // Same pairing as ControlCurve: tokens at i and i + 1 become Inflow and Outflow,
                // an unpaired last token is skipped, and a parse failure keeps earlier entries and
                // logs the error.
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new DiversionCurveEntry()
                    {
                        Inflow = Convert.ToDouble(parameters[i], CultureInfo.InvariantCulture),
                        Outflow = Convert.ToDouble(parameters[i + 1], CultureInfo.InvariantCulture)
                    });
                }
            }
            catch (Exception exp)
            {
                Logger.Log.Debug(exp);
            }
        }
        #endregion Methods
    }




  


    /// <summary>
    /// SWMM 5 Predefined Rating Curve object.
    /// </summary>
    [DataContract]
    public class PredefinedRatingCurve : PredefinedSagRatingCurve
    {

        #region Fields (1)
        /// <summary>
        /// Slope is the only value this class adds; type, multiplier and points come from
        /// PredefinedSagRatingCurve.
        /// </summary>
        [DataMember]
        private decimal _slope;
        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Gets and sets the slope of the curve
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(22)]
        public decimal Slope
        {
            get
            {
                return this._slope;
            }
            set
            {
                SetModified(this, "Slope", this._slope, value);
                this._slope = value;
                this.OnPropertyChanged("Slope");
            }
        }
        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PredefinedRatingCurve()
            : base()
        {
            // Runs after the base constructor has stored PredefinedSagRating, so this value
            // replaces it for this subclass.
            _typeString = "PredefinedRating";
        }
        #endregion Constructors
    }

    /// <summary>
    /// SWMM 5 Predefined Rating / Sag curve object.
    /// </summary>
    [DataContract]
    public class PredefinedSagRatingCurve : BaseCurve
    {

        #region Fields (3)

        /// <summary>
        /// Culvert type kept as free text; the setter applies no validation.
        /// </summary>
        [DataMember]
        private string _type;

        [DataMember]
        private int _multiplier;

        /// <summary>
        /// Head/outflow points. This class has no PopulateProperties override, so the inherited
        /// no-op leaves them untouched when that method is called.
        /// </summary>
        [DataMember]
        private ObservableCollection<RatingCurveEntry> _collection;

        #endregion Fields

        #region Properties (3)

        /// <summary>
        /// Gets/Sets the culvert type
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(20)]
        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                SetModified(this, "Type", this._type, value);
                this._type = value;
                this.OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets/Sets the culvert multiplier
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(21)]
        public int Multiplier
        {
            get
            {
                return this._multiplier;
            }
            set
            {
                SetModified(this, "Multiplier", this._multiplier, value);
                this._multiplier = value;
                this.OnPropertyChanged("Multiplier");
            }
        }

        /// <summary>
        /// Gets and sets the collection of RatingCurveEntry objects.
        /// </summary>
        [Category("Parameter")]
        [PropertyOrder(23)]
        [CollectionEditor("Rating Curve Editor", 0, "", false, "", "", "", false, true, DisplayChart = true, ChartTitle = "Rating Curve", ChartXAxis = "Head", ChartYAxis = "Outflow", SortedColumnName = "Head")]
        public ObservableCollection<RatingCurveEntry> Collection
        {
            get
            {
                if (_collection == null)
                {
                    _collection = new ObservableCollection<RatingCurveEntry>();
                }
                return _collection;

            }
            set
            {
                SetModified(this, "Collection", this._collection, value);
                this._collection = value;
                OnPropertyChanged("Collection");
            }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PredefinedSagRatingCurve()
            : base()
        {
            // Also runs first when a PredefinedRatingCurve is built; that constructor then
            // overwrites this value.
            _typeString = "PredefinedSagRating";
        }
        #endregion Constructors
    }


    /// <summary>
    /// SWMM 5 Pump Curve object.
    /// </summary>
    [DataContract]
    public class PumpCurve : BaseCurve
    {
        #region Fields (2)

        /// <summary>
        /// Pump type that the keyword overload of GetOrCreate sets from PUMP1 to PUMP4; TypeString
        /// is built from it.
        /// </summary>
        [DataMember]
        private PumpType _type;

        [DataMember]
        private ObservableCollection<PumpCurveEntry> _collection;

        #endregion Fields

        #region Properties (3)

        /// <summary>
        /// Gets/Sets the pump type
        /// </summary>
        [DisplayName("Pump Type")]
        [Category("Parameter")]
        [PropertyOrder(3)]
        public PumpType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                SetModified(this, "Type", this._type, value);
                this._type = value;
                OnPropertyChanged("Type");
            }
        }


        /// <summary>
        /// Gets the type of the pump as string
        /// </summary>
        [Browsable(false)]
        public override string TypeString
        {
            get
            {
                // Computed from the pump type on every read instead of from _typeString, which
                // this class never sets.
                return ResourceEnumConverter.ConvertToString(_type);
            }
        }


        /// <summary>
        /// Gets and sets the collection of PumpCurveEntry objects.
        /// </summary>
        [DisplayName("Pump Curve1")]
        [Category("Parameter")]
        [CollectionEditor("Pump Curve", 0, "", false, "", "", "", false, true)]
        [PropertyOrder(5)]
        public ObservableCollection<PumpCurveEntry> Collection
        {
            get
            {
                if (_collection == null)
                {
                    _collection = new ObservableCollection<PumpCurveEntry>();
                }
                return _collection;

            }
            set
            {
                SetModified(this._collection, value);
                this._collection = value;
                OnPropertyChanged("Collection");
            }
        }

        #endregion Properties

        #region Constructors (1)

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PumpCurve()
            : base()
        {
        }
        #endregion Constructors


        #region Methods (1)

        /// <summary>
        /// Method used to populate the data from a SWMM 5 input file.
        /// </summary>
        /// <param name="parameters">String[]</param>
        /// <param name="startOfValueIndex">int</param>
        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // Pairs become Depth and Flow in order. As in the other curves, an unpaired
                // trailing token is dropped and existing entries are kept, so a second call
                // appends more points.
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new PumpCurveEntry()
                    {
                        Depth = Convert.ToDouble(parameters[i], CultureInfo.InvariantCulture),
                        Flow = Convert.ToDouble(parameters[i + 1], CultureInfo.InvariantCulture)
                    });
                }
            }
            catch (Exception exp)
            {
                // Parse errors are logged and swallowed; points read before the failure remain.
                Logger.Log.Debug(exp);
            }
        }
        #endregion Methods
    }
}
