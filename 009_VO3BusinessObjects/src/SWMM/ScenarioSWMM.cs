/*
 * Holds the SWMM-specific model data of a scenario: hydrology, quality, curve and time
 * collections, options, default values and calibration data. Each setter passes the old and new
 * value to SetModified and then raises a property change, and most getters replace a null field
 * with a new empty object. The static constructor reads a set of road transects from a spreadsheet
 * once, and every new instance gets its own copies of them. Clone swaps excluded collections and
 * the project and parent references for empty or null values, copies the scenario, then restores
 * them. Static and instance helpers build unit labels for result variables, interpolate predefined
 * rating curves and find or create glyphs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls.WpfPropertyGrid;
using Excel;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.LID;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Quality;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.SWMM;
using System.Collections.ObjectModel;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Only fields marked DataMember belong to the data contract; the predefined rating curves, the
    /// predefined transects and the static unit tables are not serialized and are rebuilt when
    /// first needed.
    /// </summary>
    [DataContract]
    [DisplayName("Scenario SWMM")]
    public class ScenarioSWMM : Scenario
    {
        #region Private Variable

        /// <summary>
        /// A serialized collection field can be null, for example when the member is absent from
        /// the stored data, so each matching getter below creates an empty collection on first read
        /// instead of returning null.
        /// </summary>
        [DataMember]
        private ObservableCollection<Aquifer> _aquifers;

        [DataMember]
        private ObservableCollection<SnowPack> _snowPacks;

        [DataMember]
        private ObservableCollection<UnitHydrograph> _unitHydrographs;

        [DataMember]
        private ObservableCollection<Transect> _transects;
        /// <summary>
        /// Static, so it is shared by every instance of the type; it is filled once by the static
        /// constructor and is only read by the instance constructor, which copies each entry.
        /// </summary>
        private static ObservableCollection<Transect> _predefinedTransects;

        /// <summary>
        /// Unlike the collection fields, this string has no lazy default, so ControlRules returns
        /// null until a value is set.
        /// </summary>
        [DataMember]
        private string _controlRules;

        [DataMember]
        private ObservableCollection<LandUse> _landUses;

        [DataMember]
        private ObservableCollection<Pollutant> _pollutants;

        [DataMember]
        private ObservableCollection<ControlCurve> _controlCurves;

        [DataMember]
        private ObservableCollection<DiversionCurve> _diversionCurves;

        [DataMember]
        private ObservableCollection<PumpCurve> _pumpCurves;

        [DataMember]
        private ObservableCollection<RatingCurve> _ratingCurves;

        [DataMember]
        private ObservableCollection<ShapeCurve> _shapeCurves;

        [DataMember]
        private ObservableCollection<StorageCurve> _storageCurves;

        [DataMember]
        private ObservableCollection<TidalCurve> _tidalCurves;

        [DataMember]
        private ObservableCollection<TimeSeries> _timeSeries;

        [DataMember]
        private ObservableCollection<TimePattern> _timePatterns;

        [DataMember]
        private CalibrationFile _calibrationFile;

        /// <summary>
        /// Created by the Climatology getter with a reference back to this scenario, so a new
        /// Climatology always knows which scenario owns it.
        /// </summary>
        [DataMember]
        private Climatology _climatology;

        [DataMember]
        private Options _swmmOptions;

        [DataMember]
        private ProjectDefaultValues _projectDefaults;

        /// <summary>
        /// Calibration data and configuration are exposed only through read-only overrides below;
        /// callers change their contents but cannot replace the collections.
        /// </summary>
        [DataMember]
        private ObservableCollection<CalibrationData> _calibrationData;
        [DataMember]
        private ObservableCollection<CalibrationConfig> _calibrationConfig;

        /// <summary>
        /// Static lookup tables from a result-variable enum value to its unit label, one for metric
        /// and one for imperial display, shared across all instances and rebuilt by GetSWMMUnits.
        /// </summary>
        private static Dictionary<Enum, string> _objectTypeMetricUnits;
        private static Dictionary<Enum, string> _objectTypeImperialUnits;
        /// <summary>
        /// Lower-case flow unit name that the two tables were last built with; a different value on
        /// a later call forces a rebuild.
        /// </summary>
        private static string _objectTypeFlowUnit;

        /// <summary>
        /// Not serialized, so after a load or for a new instance these are filled on first read
        /// from the predefined curve generator and each instance holds its own list.
        /// </summary>
        private ObservableCollection<PredefinedRatingCurve> _predefinedRatingCurves;
        private ObservableCollection<PredefinedSagRatingCurve> _predefinedSagRatingCurves;

        #endregion Private Variable

        #region Properties

        #region Scenario Parameters

        /// <summary>
        /// Flow unit of the scenario; its lower-case name is used by GetSWMMUnits as the unit label
        /// for every flow-type result variable.
        /// </summary>
        [Category("General")]
        [DisplayName("Unit")]
        [Description("The unit of measure.")]
        [PropertyOrder(5)]
        public SWMMUnits Unit { 
            get
            {
                return _unit;
            }
            set
            {
                // SetModified is called before the field is overwritten so it still sees the old
                // value next to the new one; every setter in this type that uses it follows the
                // same order.
                SetModified(this, "Unit", _unit, value);
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// New instances start with CMS; GetSWMMUnits turns this into the label "cms" for flow
        /// results.
        /// </summary>
        [DataMember]
        private SWMMUnits _unit = SWMMUnits.CMS;

        #endregion

        #region Collections

        /// <summary>
        /// Gets or sets the aquifers.
        /// </summary>
        /// <value>The aquifers.</value>
        [Browsable(false)]
        public ObservableCollection<Aquifer> Aquifers
        {
            get
            {
                // A null field is replaced with an empty collection that is kept, so every later
                // read returns the same instance and bindings to it stay valid.
                if(_aquifers == null)
                {
                    _aquifers = new ObservableCollection<Aquifer>();
                }
                return _aquifers;
            }
            set
            {
                SetModified(this, "Aquifers", _aquifers, value);
                _aquifers = value;
                OnPropertyChanged("Aquifers");
            }
        }

        /// <summary>
        /// Gets or sets the snow packs.
        /// </summary>
        /// <value>The snow packs.</value>
        [Browsable(false)]
        public ObservableCollection<SnowPack> SnowPacks
        {
            get
            {
                if(_snowPacks == null)
                {
                    _snowPacks = new ObservableCollection<SnowPack>();
                }
                return _snowPacks;
            }
            set
            {
                SetModified(this, "SnowPacks", _snowPacks, value);
                _snowPacks = value;
                OnPropertyChanged("SnowPacks");
            }
        }

        /// <summary>
        /// Gets or sets the unit hydrographs.
        /// </summary>
        /// <value>The unit hydrographs.</value>
        [Browsable(false)]
        public ObservableCollection<UnitHydrograph> UnitHydrographs
        {
            get
            {
                if(_unitHydrographs == null)
                {
                    _unitHydrographs = new ObservableCollection<UnitHydrograph>();
                }
                return _unitHydrographs;
            }
            set
            {
                SetModified(this, "UnitHydrographs", _unitHydrographs, value);
                _unitHydrographs = value;
                OnPropertyChanged("UnitHydrographs");
            }
        }

        /// <summary>
        /// Gets or sets the landuse types.
        /// </summary>
        /// <value>The landuse types.</value>
        [Browsable(false)]
        public ObservableCollection<LandUse> LandUses
        {
            get
            {
                if(_landUses == null)
                {
                    _landUses = new ObservableCollection<LandUse>();
                }
                // Every read hands this scenario to any land use whose Scenario is still null, so
                // items added or loaded without that back reference get it on the next access;
                // items already tied to a scenario are not changed.
                foreach(LandUse item in _landUses.Where(item => item.Scenario == null))
                {
                    item.Scenario = this;
                }
                return _landUses;
            }
            set
            {
                SetModified(this, "LandUses", _landUses, value);
                _landUses = value;
                OnPropertyChanged("LandUses");
            }
        }

        /// <summary>
        /// Gets or sets the pollutants.
        /// </summary>
        /// <value>The pollutants.</value>
        [Browsable(false)]
        public ObservableCollection<Pollutant> Pollutants
        {
            get
            {
                if(_pollutants == null)
                {
                    _pollutants = new ObservableCollection<Pollutant>();
                }
                return _pollutants;
            }
            set
            {
                SetModified(this, "Pollutants", _pollutants, value);
                _pollutants = value;
                OnPropertyChanged("Pollutants");
            }
        }

        /// <summary>
        /// Gets or sets the cross sections.
        /// </summary>
        /// <value>The cross sections.</value>
        [Browsable(false)]
        public ObservableCollection<Transect> Transects
        {
            get
            {
                if(_transects == null)
                {
                    _transects = new ObservableCollection<Transect>();
                }
                return _transects;
            }
            set
            {
                SetModified(this, "Transects", _transects, value);
                _transects = value;
                OnPropertyChanged("Transects");
            }
        }

        /// <summary>
        /// Gets or sets the time series.
        /// </summary>
        /// <value>The time series.</value>
        [Browsable(false)]
        public ObservableCollection<TimeSeries> TimeSeries
        {
            get
            {
                if(_timeSeries == null)
                {
                    _timeSeries = new ObservableCollection<TimeSeries>();
                }
                return _timeSeries;
            }
            set
            {
                SetModified(this, "TimeSeries", _timeSeries, value);
                _timeSeries = value;
                OnPropertyChanged("TimeSeries");
            }
        }

        /// <summary>
        /// Gets or sets the time patterns.
        /// </summary>
        /// <value>The time patterns.</value>
        [Browsable(false)]
        public ObservableCollection<TimePattern> TimePatterns
        {
            get
            {
                if(_timePatterns == null)
                {
                    _timePatterns = new ObservableCollection<TimePattern>();
                }
                return _timePatterns;
            }
            set
            {
                SetModified(this, "TimePatterns", _timePatterns, value);
                _timePatterns = value;
                OnPropertyChanged("TimePatterns");
            }
        }

        /// <summary>
        /// Generate if not exist.
        /// </summary>
        /// <value>The predefined rating curves.</value>
        [Browsable(false)]
        public ObservableCollection<PredefinedRatingCurve> PredefinedRatingCurves
        {
            get
            {
                if(_predefinedRatingCurves == null)
                {
                    // Built only when first read and then kept, so the generator runs at most once
                    // per instance unless the setter replaces the list.
                    _predefinedRatingCurves = GeneratePredefinedRatingCurves.PopulatePredefinedRatingCurves();
                }
                return _predefinedRatingCurves;
            }
            set
            {
                SetModified(this, "PredefinedRatingCurves", _predefinedRatingCurves, value);
                _predefinedRatingCurves = value;
                OnPropertyChanged("PredefinedRatingCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<PredefinedSagRatingCurve> PredefinedSagRatingCurves
        {
            get
            {
                if(_predefinedSagRatingCurves == null)
                {
                    // Same lazy pattern as the predefined rating curves; GetSagRatingCurve reads
                    // from this list.
                    _predefinedSagRatingCurves = GeneratePredefinedRatingCurves.PopulatePredefinedSagCurves();
                }
                return _predefinedSagRatingCurves;
            }
            set
            {
                SetModified(this, "PredefinedSagRatingCurves", _predefinedSagRatingCurves, value);
                _predefinedSagRatingCurves = value;
                OnPropertyChanged("PredefinedSagRatingCurves");
            }
        }
        [Browsable(false)]
        public ObservableCollection<ControlCurve> ControlCurves
        {
            get
            {
                if (_controlCurves == null)
                {
                    _controlCurves = new ObservableCollection<ControlCurve>();
                }
                return _controlCurves;
            }
            set
            {
                SetModified(this, "ControlCurves", _controlCurves, value);
                _controlCurves = value;
                OnPropertyChanged("ControlCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<DiversionCurve> DiversionCurves
        {
            get
            {
                if (_diversionCurves == null)
                {
                    _diversionCurves = new ObservableCollection<DiversionCurve>();
                }
                return _diversionCurves;
            }
            set
            {
                SetModified(this, "DiversionCurves", _diversionCurves, value);
                _diversionCurves = value;
                OnPropertyChanged("DiversionCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<PumpCurve> PumpCurves
        {
            get
            {
                if (_pumpCurves == null)
                {
                    _pumpCurves = new ObservableCollection<PumpCurve>();
                }
                return _pumpCurves;
            }
            set
            {
                SetModified(this, "PumpCurves", _pumpCurves, value);
                _pumpCurves = value;
                OnPropertyChanged("PumpCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<RatingCurve> RatingCurves
        {
            get
            {
                if (_ratingCurves == null)
                {
                    _ratingCurves = new ObservableCollection<RatingCurve>();
                }
                return _ratingCurves;
            }
            set
            {
                SetModified(this, "RatingCurves", _ratingCurves, value);
                _ratingCurves = value;
                OnPropertyChanged("RatingCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<ShapeCurve> ShapeCurves
        {
            get
            {
                if (_shapeCurves == null)
                {
                    _shapeCurves = new ObservableCollection<ShapeCurve>();
                }
                return _shapeCurves;
            }
            set
            {
                SetModified(this, "ShapeCurves", _shapeCurves, value);
                _shapeCurves = value;
                OnPropertyChanged("ShapeCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<StorageCurve> StorageCurves
        {
            get
            {
                if (_storageCurves == null)
                {
                    _storageCurves = new ObservableCollection<StorageCurve>();
                }
                return _storageCurves;
            }
            set
            {
                SetModified(this, "StorageCurves", _storageCurves, value);
                _storageCurves = value;
                OnPropertyChanged("StorageCurves");
            }
        }

        [Browsable(false)]
        public ObservableCollection<TidalCurve> TidalCurves
        {
            get
            {
                if (_tidalCurves == null)
                {
                    _tidalCurves = new ObservableCollection<TidalCurve>();
                }
                return _tidalCurves;
            }
            set
            {
                SetModified(this, "TidalCurves", _tidalCurves, value);
                _tidalCurves = value;
                OnPropertyChanged("TidalCurves");
            }
        }

        /// <summary>
        /// Gets or sets the calibration file.
        /// </summary>
        /// <value>The calibration file.</value>
        [Browsable(false)]
        public CalibrationFile CalibrationFile
        {
            get
            {
                if(_calibrationFile == null)
                {
                    _calibrationFile = new CalibrationFile();
                }
                return _calibrationFile;
            }
            set
            {
                SetModified(this, "CalibrationFile", _calibrationFile, value);
                _calibrationFile = value;
                OnPropertyChanged("CalibrationFile");
            }
        }

        #endregion

        #region Rules

        /// <summary>
        /// Gets or sets the control rules.
        /// </summary>
        /// <value>The control rules.</value>
        [Browsable(false)]
        public string ControlRules
        {
            get
            {
                return _controlRules;
            }
            set
            {
                // Raises a change only when the text actually differs, and unlike the other
                // setters it does not call SetModified.
                if(_controlRules != value)
                {
                    _controlRules = value;
                    OnPropertyChanged("ControlRules");
                }
            }
        }

        #endregion

        [Browsable(false)]
        public Climatology Climatology
        {
            get
            {
                if(_climatology == null)
                {
                    // The new Climatology receives this scenario, so any created here is tied to
                    // its owner.
                    _climatology = new Climatology(this);
                }
                return _climatology;
            }
            set
            {
                SetModified(this, "Climatology", _climatology, value);
                _climatology = value;
                OnPropertyChanged("Climatology");
            }
        }

        /// <summary>
        /// Gets or sets the SWMM options.
        /// </summary>
        /// <value>The SWMM options.</value>
        [Browsable(false)]
        public Options SwmmOptions
        {
            get
            {
                if(_swmmOptions == null)
                {
                    _swmmOptions = new Options();
                }
                return _swmmOptions;
            }
            set
            {
                SetModified(this, "SwmmOptions", _swmmOptions, value);
                _swmmOptions = value;
                OnPropertyChanged("SwmmOptions");
            }
        }

        /// <summary>
        /// Gets or sets the SWMM default values.
        /// </summary>
        /// <value>The SWMM default values.</value>
        [Browsable(false)]
        public ProjectDefaultValues DefaultValues
        {
            get
            {
                if(_projectDefaults == null)
                {
                    _projectDefaults = new ProjectDefaultValues();
                }
                return _projectDefaults;
            }
            set
            {
                SetModified(this, "DefaultValues", _projectDefaults, value);
                _projectDefaults = value;
                OnPropertyChanged("DefaultValues");
            }
        }

        [Browsable(false)]
        public override IEnumerable<Enum> CloneableFieldsEnumType
        {
            get
            {
                // Starts from the base scenario's cloneable fields and appends every value of the
                // SWMM enum, so a caller offering duplicate options sees both sets; Clone reads
                // the same two enum types back from the options.
                IList<Enum> result = new List<Enum>(base.CloneableFieldsEnumType);
                foreach(ScenarioCloneableFieldsSWMM param in Enum.GetValues(typeof(ScenarioCloneableFieldsSWMM)))
                {
                    result.Add(param);
                }
                return result;
            }
        }

        [Browsable(false)]
        public override InputFile DefaultInputFile
        {
            get
            {
                // Creates a new storm input file on each read rather than caching one, so callers
                // never share an instance through this property.
                return SWMMStorm.Create();
            }
        }

        [Browsable(false)]
        public override string DeleteInputFileErrorMessage
        {
            get
            {
                return Resources.SCENARIO_E_DELETELASTSTORM;
            }
        }

        [Browsable(false)]
        public override string DeleteInputFileQuestion
        {
            get
            {
                return Resources.SCENARIO_Q_DELETESTORM;
            }
        }

        [Browsable(false)]
        public override ObservableCollection<CalibrationData> CalibrationData
        {
            get
            {
                // No setter exists; a null field becomes an empty collection that is then kept for
                // later reads.
                if(_calibrationData == null)
                {
                    _calibrationData = new ObservableCollection<CalibrationData>();
                }
                return _calibrationData;
            }
        }

        [Browsable(false)]
        public override ObservableCollection<CalibrationConfig> CalibrationConfig
        {
            get
            {
                if(_calibrationConfig == null)
                {
                    _calibrationConfig = new ObservableCollection<CalibrationConfig>();
                }
                return _calibrationConfig;
            }
        }

        [Browsable(false)]
        public override int MaxObjects
        {
            // The limit comes from the license service's permission value for SWMM objects, read
            // on every access.
            get { return VHPermission.Singleton.LicenseService.GetPermission(VHPermission.ObjectsSWMM); }
        }
        
        [Browsable(false)]
        public override bool HasGIS
        {
            get
            {
                // The license service is checked for null first, and GIS is available only when
                // the SWMM GIS permission is granted and the base scenario also reports GIS; any
                // false condition stops the evaluation there.
                return VHPermission.Singleton.LicenseService != null && VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnableGISSWMM) && base.HasGIS;
            }
        }

        /// <summary>
        /// Gets/sets the type of scenario (GIS/Simple mode).
        /// </summary>
        public override ScenarioType ScenarioType
        {
            get
            {
                // Decided once, while the type is still Undefined: both the licensed permission
                // and the SWMM GIS permission are needed for GIS with tree view, otherwise tree
                // view only; the result is cached in _type.
                if(_type == ScenarioType.Undefined)
                {
                    _type = (VHPermission.Singleton.LicenseService.HasPermission(VHPermission.ArcLicensed) && VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnableGISSWMM)) ? ScenarioType.GISAndTreeview : ScenarioType.Treeview;
                }
                return _type;
            }
            // Assignments are ignored, so the type can only change through the rule in the getter
            // while _type is Undefined.
            set {}
        }

        #endregion

        #region Constructor

        static ScenarioSWMM()
        {
            // Runs once before the type is first used, so _predefinedTransects is already filled
            // or left as it was after a read failure when the first instance constructor copies
            // from it.
            PopulatePredefinedRoadTransect();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScenarioSWMM"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public ScenarioSWMM(Project project) : base(project) 
        { 
            // Each new scenario gets its own copies of the predefined transects, so an edit in
            // one scenario does not show up in the others.
            foreach (Transect item in _predefinedTransects)
            {                
                Transects.Add(CopyTransect(item));
            }
        }

        /// <summary>
        /// Builds a new Transect with the same name, description and bank, channel and left/right
        /// values as the source, so edits to the copy do not reach the static predefined set.
        /// </summary>
        private static Transect CopyTransect(Transect source)
        {
            Transect copy = new Transect();
            copy.Name = source.Name;
            copy.Description = source.Description;
            copy.LeftBank = source.LeftBank;
            copy.Channel = source.Channel;
            copy.RightBank = source.RightBank;
            copy.Left = source.Left;
            copy.Right = source.Right;
            // Each station and elevation pair goes into a new entry object; copying the entry
            // references instead would let one scenario's edits change another's points.
            foreach (TransectDataEntry entry in source.DataCollection)
            {
                copy.DataCollection.Add(new TransectDataEntry() { Station = entry.Station, Elevation = entry.Elevation });
            }
            return copy;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add Curve to Scenario.
        /// It will automatically validate the type of the curve and add it accordingly
        /// </summary>
        /// <param name="curve">The curve.</param>
        public void AddCurves(BaseCurve curve)
        {
            // Matching is on the exact runtime type, so a subclass of one of these curve types, or
            // any other BaseCurve type, matches no branch and is dropped without notice; a null
            // curve throws on GetType.
            if (curve.GetType() == typeof(ControlCurve))
            {
                ControlCurves.Add(curve as ControlCurve);
            }
            else if (curve.GetType() == typeof(DiversionCurve))
            {
                DiversionCurves.Add(curve as DiversionCurve);
            }
            else if (curve.GetType() == typeof(PumpCurve))
            {
                PumpCurves.Add(curve as PumpCurve);
            }
            else if (curve.GetType() == typeof(RatingCurve))
            {
                RatingCurves.Add(curve as RatingCurve);
            }
            else if (curve.GetType() == typeof(ShapeCurve))
            {
                ShapeCurves.Add(curve as ShapeCurve);
            }
            else if (curve.GetType() == typeof(StorageCurve))
            {
                StorageCurves.Add(curve as StorageCurve);
            }
            else if (curve.GetType() == typeof(TidalCurve))
            {
                TidalCurves.Add(curve as TidalCurve);
            }
        }

        /// <summary>
        /// AddQuality to Scenario.
        /// It will automatically validate the type of the curve and add it accordingly
        /// </summary>
        /// <param name="quality">The quality.</param>
        public void AddQuality(BaseQuality quality)
        {
            // Same exact-type dispatch as AddCurves: only Pollutant and LandUse are stored, and
            // any other BaseQuality type is ignored.
            if (quality.GetType() == typeof(Pollutant))
            {
                Pollutants.Add(quality as Pollutant);
            }
            else if (quality.GetType() == typeof(LandUse))
            {
                LandUses.Add(quality as LandUse);
            }
        }

        /// <summary>
        /// Gets a list of all glyph types.
        /// </summary>
        /// <returns>IEnumerable{Type}.</returns>
        public override IEnumerable<Type> GetCommandTypes()
        {
            // An iterator, so the types are produced lazily in this fixed order each time the
            // sequence is enumerated.
            yield return typeof(Raingauge);
            yield return typeof(Subcatchment);
            yield return typeof(Junction);
            yield return typeof(Outfall);
            yield return typeof(Divider);
            yield return typeof(StorageUnit);
            yield return typeof(Conduit);
            yield return typeof(Pump);
            yield return typeof(Orifice);
            yield return typeof(Weir);
            yield return typeof(Outlet);
            yield return typeof(CatchBasin);
            yield return typeof(DelineationNode);
        }

        /// <summary>
        /// Clones the scenario.
        /// </summary>
        /// <returns>Scenario.</returns>
        public override Scenario Clone(IList<DuplicateOption> options)
        {
            // The state is captured first because it is written back right after the copy is made,
            // whatever the copy did to it.
            VALRENO.State previousState = this.State;

            Scenario clone = null;
            bool cloneGlyphs = true;
            bool cloneRuns = true;
            bool cloneAquifers = true;
            bool cloneSnowPacks = true;
            bool cloneUnitHydrographs = true;
            bool cloneLIDControls = true;
            bool cloneTransects = true;
            bool cloneLandUses = true;
            bool clonePollutants = true;
            bool cloneTimeSeries = true;
            bool cloneTimePatterns = true;
            bool cloneCurves = true;

            // Every field starts as included; each option overrides its flag, and when the same
            // field appears more than once the last option wins.
            foreach(DuplicateOption option in options)
            {
                // Of the base fields only Glyphs and Runs are acted on here; any other base field
                // value leaves the flags unchanged.
                if (option.Field is ScenarioCloneableFields)
                {
                    if(((ScenarioCloneableFields) option.Field) == ScenarioCloneableFields.Glyphs)
                    {
                        cloneGlyphs = option.Include;
                    }
                    else if(((ScenarioCloneableFields) option.Field) == ScenarioCloneableFields.Runs)
                    {
                        cloneRuns = option.Include;
                    }
                }
                else if (option.Field is ScenarioCloneableFieldsSWMM)
                {
                    switch((ScenarioCloneableFieldsSWMM) option.Field)
                    {
                        // The enum member name is used as it stands.
                        case ScenarioCloneableFieldsSWMM.Aqufiers:
                            cloneAquifers = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.SnowPacks:
                            cloneSnowPacks = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.UnitHydrographs:
                            cloneUnitHydrographs = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.LIDControls:
                            cloneLIDControls = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.Transects:
                            cloneTransects = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.LandUses:
                            cloneLandUses = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.Pollutants:
                            clonePollutants = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.TimeSeries:
                            cloneTimeSeries = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.TimePatterns:
                            cloneTimePatterns = option.Include;
                            break;
                        case ScenarioCloneableFieldsSWMM.Curves:
                             cloneCurves = option.Include;
                            break;
                    }
                }
            }
            // The project and parent references are kept in locals because the fields are cleared
            // before the copy and must be put back afterwards.
            Project project = _project;
            Scenario scenario = _parentScenario;

            // The collections themselves are kept before any are set aside; the excluded ones are
            // put back into this scenario after the clone is made, so bindings to them stay valid.
            ObservableCollection<Glyph> glyphCollection = Glyphs;
            Dictionary<string, ObservableCollection<Glyph>> glyphSummary = GlyphSummary;

            ObservableCollection<Aquifer> aquiferCollection = Aquifers;
            ObservableCollection<SnowPack> snowpackCollection = SnowPacks;
            ObservableCollection<UnitHydrograph> unitHydrographCollection = UnitHydrographs;
            ObservableCollection<LIDControl> lidControls = LIDControls;
            ObservableCollection<Transect> transects = Transects;
            ObservableCollection<LandUse> landUses = LandUses;
            ObservableCollection<Pollutant> pollutants = Pollutants;
            ObservableCollection<TimeSeries> timeSeries = TimeSeries;
            ObservableCollection<TimePattern> timePatterns = TimePatterns;

            ObservableCollection<ControlCurve> controlCurves = ControlCurves;
            ObservableCollection<DiversionCurve> diversionCurves = DiversionCurves;
            ObservableCollection<PumpCurve> pumpCurves = PumpCurves;
            ObservableCollection<RatingCurve> ratingCurves = RatingCurves;
            ObservableCollection<ShapeCurve> shapeCurves = ShapeCurves;
            ObservableCollection<StorageCurve> storageCurves = StorageCurves;
            ObservableCollection<TidalCurve> tidalCurves = TidalCurves;

            // With both fields null during the copy, the parameterless Clone sees no project or
            // parent; both scenarios get the saved references again below.
            _project = null;
            _parentScenario = null;

            if(!cloneGlyphs)
            {
                // The private fields are pointed at empty collections while the clone is taken.
                _glyphs = new ObservableCollection<Glyph>();
                _glyphSummary = new Dictionary<string, ObservableCollection<Glyph>>();
            }
            // Each excluded collection is replaced by an empty one only for the duration of the
            // copy, so the clone starts with an empty list while the original is restored from its
            // local below.
            if (!cloneAquifers)
            {
                _aquifers = new ObservableCollection<Aquifer>();
            }
            if (!cloneSnowPacks)
            {
                _snowPacks = new ObservableCollection<SnowPack>();
            }
            if (!cloneUnitHydrographs)
            {
                _unitHydrographs = new ObservableCollection<UnitHydrograph>();
            }
            if (!cloneLIDControls)
            {
                _lidControls = new ObservableCollection<LIDControl>();
            }
            if (!cloneTransects)
            {
                _transects = new ObservableCollection<Transect>();
            }
            if (!cloneLandUses)
            {
                _landUses = new ObservableCollection<LandUse>();
            }
            if (!clonePollutants)
            {
                _pollutants = new ObservableCollection<Pollutant>();
            }
            if (!cloneTimeSeries)
            {
                _timeSeries = new ObservableCollection<TimeSeries>();
            }
            if (!cloneTimePatterns)
            {
                _timePatterns = new ObservableCollection<TimePattern>();
            }
            // A single option covers all seven curve collections, so they are either all copied or
            // all left empty in the clone.
            if (!cloneCurves)
            {
                _controlCurves = new ObservableCollection<ControlCurve>();
                _diversionCurves = new ObservableCollection<DiversionCurve>();
                _pumpCurves = new ObservableCollection<PumpCurve>();
                _ratingCurves = new ObservableCollection<RatingCurve>();
                _shapeCurves = new ObservableCollection<ShapeCurve>();
                _storageCurves = new ObservableCollection<StorageCurve>();
                _tidalCurves = new ObservableCollection<TidalCurve>();
            }

             // The copy is taken while the excluded fields hold empty collections and the project
             // and parent fields are null; everything after this point puts the original scenario
             // back together.
             clone = (Scenario)Clone();

            State = previousState;

            // The clone gets a fresh identifier so it is not confused with the scenario it was
            // copied from.
            clone.Id = Guid.NewGuid();

            // The project is restored on this scenario and given to the clone, so both point at
            // the same project object.
            _project = project;
            clone.Project = project;

            _parentScenario = scenario;
            clone.ParentScenario = scenario;

            // The glyph collection and summary are restored before the runs are copied; the other
            // excluded collections are restored after that.
            if (!cloneGlyphs)
            {
                _glyphs = glyphCollection;
                _glyphSummary = glyphSummary;
            }

            // Each run group of this scenario is copied, pointed at the clone and added to the
            // project's run groups; other kinds of entries in ScenarioRuns are skipped by OfType.
            if (cloneRuns)
            {
                foreach (RunGroup run in ScenarioRuns.OfType<RunGroup>())
                {
                    RunGroup tmpRun;
                    tmpRun = run.Clone() as RunGroup;
        
                    tmpRun.Scenario = clone;

                    // This step comes after the project reference has been put back, since the new
                    // run group is added through Project.
                    Project.RunGroups.Add(tmpRun);
                }
            }
            // The kept collection objects go back into the fields, so the original scenario ends
            // with exactly the collections it had before the call.
            if (!cloneAquifers)
            {
                _aquifers = aquiferCollection;
            }
            if (!cloneSnowPacks)
            {
                _snowPacks = snowpackCollection;
            }
            if (!cloneUnitHydrographs)
            {
                _unitHydrographs = unitHydrographCollection;
            }
            if (!cloneLIDControls)
            {
                // Restored through the LIDControls property rather than its backing field, unlike
                // the other collections, which are written to their fields without passing through
                // any setter.
                LIDControls = lidControls;
            }
            if (!cloneTransects)
            {
                _transects = transects;
            }
            if (!cloneLandUses)
            {
                _landUses = landUses;
            }
            if (!clonePollutants)
            {
                _pollutants = pollutants;
            }
            if (!cloneTimeSeries)
            {
                _timeSeries = timeSeries;
            }
            if (!cloneTimePatterns)
            {
                _timePatterns = timePatterns;
            }
            if (!cloneCurves)
            {
                _controlCurves = controlCurves;
                _diversionCurves = diversionCurves;
                _pumpCurves = pumpCurves;
                _ratingCurves = ratingCurves;
                _shapeCurves = shapeCurves;
                _storageCurves = storageCurves;
                _tidalCurves = tidalCurves;
            }
            // The clone has a new Id, the same project and parent, and empty collections for every
            // excluded field.
            return clone;
        }

        /// <summary>
        /// Resets the raingauges.
        /// </summary>
        public override void ResetRaingauges()
        {
            // Only the input files of each rain gauge are removed; the gauges themselves stay in
            // the scenario.
            foreach (RainGauge raingauge in RainGauges)
            {
                raingauge.InputFiles.Clear();
            }
        }

        /// <summary>
        /// Populate a list of Transect from excel list file
        /// </summary>
        private static void PopulatePredefinedRoadTransect()
        {
            try
            {
                // The collection is assigned before the file is opened, so after any read failure
                // it is empty or partly filled but never null when instances copy from it.
                _predefinedTransects = new ObservableCollection<Transect>();
                // The spreadsheet is read from the Resources folder under the application startup
                // path, opened read-only with ReadWrite sharing so a copy already open elsewhere
                // can still be read.
                using(var stream = File.Open(System.Windows.Forms.Application.StartupPath + @"\Resources\roadtransect.xls", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // excelreaderfactory for binary files
                    var excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                    // Only the first sheet of the workbook is used.
                    var dt = excelReader.AsDataSet().Tables[0];
                    Transect readTransect = null;
                    // Starting at index 1 skips the first row, which is treated as a header.
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        var row = dt.Rows[i];
                        // A non-empty first column starts a new transect: column 0 is the name,
                        // column 1 the description and columns 4 to 8 the bank, channel and
                        // left/right values.
                        if (!string.IsNullOrEmpty(row[0].ToString()))
                        {
                            // The transect being built is complete once the next named row
                            // appears, so it is added to the list at that moment.
                            if (readTransect != null)
                            {
                                _predefinedTransects.Add(readTransect);
                            }
                            readTransect = new Transect();
                            readTransect.Name = row[0].ToString();
                            readTransect.Description = row[1].ToString();
                            readTransect.LeftBank = Convert.ToDouble(row[4]);
                            readTransect.Channel = Convert.ToDouble(row[5]);
                            readTransect.RightBank = Convert.ToDouble(row[6]);
                            readTransect.Left = Convert.ToDouble(row[7]);
                            readTransect.Right = Convert.ToDouble(row[8]);
                        }
                        // Every data row, the named one included, adds a station from column 2 and
                        // an elevation from column 3; for example rows "A…", blank-named, "B…"
                        // give A two points and B one.
                        readTransect.DataCollection.Add(new TransectDataEntry()
                        {
                            Station = Convert.ToDouble(row[2]),
                            Elevation = Convert.ToDouble(row[3])
                        });
                    }
                    // The last transect has no following named row, so it is added here after the
                    // loop.
                    if (readTransect != null)
                    {
                        _predefinedTransects.Add(readTransect);
                    }
                    stream.Close();

                    //free resources
                    excelReader.Close();
                }
            }
            catch(Exception ex)
            {
                // Any failure, such as a missing file, a non-numeric cell or a data row with no
                // name before any named row, is logged at debug level and the transects read up to
                // that point are kept.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the display name of a variable type followed by its SWMM unit
        /// </summary>
        /// <param name="variableType">Type of variable</param>
        /// <returns>SWMM units</returns>
        public static string GetSWMMUnits(Enum variableType)
        {
            string result = string.Empty;
            try
            {
                // The unit string is the active scenario's Unit in lower case, for example "cms";
                // it is empty when there is no active scenario, and a non-SWMM active scenario
                // causes an exception that the catch below logs.
                string swmmUnit = ActiveScenario == null ? string.Empty : (ActiveScenario as ScenarioSWMM).Unit.ToString().ToLower();

                // The tables are built on the first call and rebuilt whenever the flow unit of
                // the active scenario differs from the one held in the flow entries.
                if(_objectTypeMetricUnits == null || _objectTypeImperialUnits == null || _objectTypeFlowUnit != swmmUnit)
                {
                    // Both tables are rebuilt from scratch, so a flow unit change replaces every
                    // flow entry without leaving stale labels.
                    _objectTypeFlowUnit = swmmUnit;
                    _objectTypeMetricUnits = new Dictionary<Enum, string>();
                    _objectTypeImperialUnits = new Dictionary<Enum, string>();

                    //-- Subcatch
                    _objectTypeMetricUnits.Add(SubcatchmentFields.Rainfall, Resources.SCENARIO_UNITS_MMHR);
                    _objectTypeMetricUnits.Add(SubcatchmentFields.SnowDepth, Resources.SCENARIO_UNITS_MM);
                    _objectTypeMetricUnits.Add(SubcatchmentFields.Infiltration, Resources.SCENARIO_UNITS_MMHR);
                    _objectTypeMetricUnits.Add(SubcatchmentFields.Evaporation, Resources.SCENARIO_UNITS_MMHR);
                    // Flow-type variables use the scenario's own flow unit in both tables, so
                    // metric and imperial show the same label for them.
                    _objectTypeMetricUnits.Add(SubcatchmentFields.Runoff, swmmUnit);
                    _objectTypeMetricUnits.Add(SubcatchmentFields.GroundwaterFlow, swmmUnit);
                    _objectTypeMetricUnits.Add(SubcatchmentFields.GroundwaterElevation, Resources.SCENARIO_UNITS_M);
                    // Dimensionless variables map to an empty label, which produces a result such
                    // as "Name ()".
                    _objectTypeMetricUnits.Add(SubcatchmentFields.SoilMoisture, string.Empty);

                    _objectTypeImperialUnits.Add(SubcatchmentFields.Rainfall, Resources.SCENARIO_UNITS_INHR);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.SnowDepth, Resources.SCENARIO_UNITS_IN);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.Infiltration, Resources.SCENARIO_UNITS_INHR);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.Evaporation, Resources.SCENARIO_UNITS_INHR);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.Runoff, swmmUnit);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.GroundwaterFlow, swmmUnit);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.GroundwaterElevation, Resources.SCENARIO_UNITS_FT);
                    _objectTypeImperialUnits.Add(SubcatchmentFields.SoilMoisture, string.Empty);

                    //-- Nodes
                    _objectTypeMetricUnits.Add(NodeFields.Depth, Resources.SCENARIO_UNITS_M);
                    _objectTypeMetricUnits.Add(NodeFields.Head, Resources.SCENARIO_UNITS_M);
                    _objectTypeMetricUnits.Add(NodeFields.Volume, Resources.SCENARIO_UNITS_M3);
                    _objectTypeMetricUnits.Add(NodeFields.LateralInflow, swmmUnit);
                    _objectTypeMetricUnits.Add(NodeFields.TotalInflow, swmmUnit);
                    _objectTypeMetricUnits.Add(NodeFields.Flooding, swmmUnit);

                    _objectTypeImperialUnits.Add(NodeFields.Depth, Resources.SCENARIO_UNITS_FT);
                    _objectTypeImperialUnits.Add(NodeFields.Head, Resources.SCENARIO_UNITS_FT);
                    _objectTypeImperialUnits.Add(NodeFields.Volume,Resources.SCENARIO_UNITS_FT3);
                    _objectTypeImperialUnits.Add(NodeFields.LateralInflow, swmmUnit);
                    _objectTypeImperialUnits.Add(NodeFields.TotalInflow, swmmUnit);
                    _objectTypeImperialUnits.Add(NodeFields.Flooding, swmmUnit);

                    //-- Links
                    _objectTypeMetricUnits.Add(LinkFields.Flow, swmmUnit);
                    _objectTypeMetricUnits.Add(LinkFields.Depth, Resources.SCENARIO_UNITS_M);
                    _objectTypeMetricUnits.Add(LinkFields.Velocity, Resources.SCENARIO_UNITS_MS);
                    _objectTypeMetricUnits.Add(LinkFields.Volume, Resources.SCENARIO_UNITS_M3);
                    _objectTypeMetricUnits.Add(LinkFields.Capacity, string.Empty);

                    _objectTypeImperialUnits.Add(LinkFields.Flow, swmmUnit);
                    _objectTypeImperialUnits.Add(LinkFields.Depth, Resources.SCENARIO_UNITS_FT);
                    _objectTypeImperialUnits.Add(LinkFields.Velocity, Resources.SCENARIO_UNITS_FTS);
                    _objectTypeImperialUnits.Add(LinkFields.Volume,Resources.SCENARIO_UNITS_FT3);
                    _objectTypeImperialUnits.Add(LinkFields.Capacity, string.Empty);
                }
                // The result is the variable's display name from the resource converter followed
                // by its unit in brackets, for example a flow variable with unit CMS gives "Flow
                // (cms)" if that is its display name.
                result = VALRENO.ResourceEnumConverter.ConvertToString(variableType) + " (";
                // The table is chosen per call from the active scenario's IsImperial flag; the
                // cache key is only the flow unit, so switching between metric and imperial needs
                // no rebuild.
                result += (Scenario.ActiveScenario.IsImperial ? _objectTypeImperialUnits[variableType] : _objectTypeMetricUnits[variableType]) + ")";
            }
            catch(Exception ex)
            {
                // A variable missing from the tables, or any other failure, is logged; the method
                // then returns whatever text was built before the exception.
                Logger.Log.Debug(ex);
            }
            return result;
        }

        /// <summary>
        /// Gets the predefined rating curve based on Type and Multiplier.
        /// </summary>
        /// <param name="gridType">Type</param>
        /// <param name="multiplier">Multiplier</param>
        /// <returns></returns>
        public ObservableCollection<RatingCurveEntry> GetSagRatingCurve(string gridType, int multiplier)
        {
            ObservableCollection<RatingCurveEntry> result = null;
            // The first predefined sag curve whose type and multiplier both match is used; later
            // matches are ignored.
            PredefinedSagRatingCurve curve = PredefinedSagRatingCurves.Where(item => item.Type == gridType && item.Multiplier == multiplier).FirstOrDefault();
            if(curve != null)
            {
                // Entries are cloned so a caller editing the returned curve cannot change the
                // predefined sag curve shared by later lookups.
                result = new ObservableCollection<RatingCurveEntry>(curve.Collection.Select(x => x.Clone()).Cast<RatingCurveEntry>());
            }
            // Returns null when no predefined curve matches, unlike GetRatingCurve, which returns
            // an empty collection.
            return result;
        }

        /// <summary>
        /// Gets the predefined rating curve based on Type and Multiplier. Finds the slope closest to the user entered slope.
        /// </summary>
        /// <param name="gridType">Type</param>
        /// <param name="multiplier">Multiplier</param>
        /// <param name="slope"></param>
        /// <returns></returns>
        public ObservableCollection<RatingCurveEntry> GetRatingCurve(string gridType, int multiplier,decimal slope)
        {
            // All predefined curves with the given type and multiplier are collected, one per
            // slope; the result is interpolated between two of them.
            List<PredefinedRatingCurve> curve = PredefinedRatingCurves.Where(item => item.Type == gridType && item.Multiplier == multiplier).ToList();
            ObservableCollection<RatingCurveEntry> RatingCurveEntryColl = new ObservableCollection<RatingCurveEntry>();
            
            if (curve != null && curve.Count > 0)
            {
                Dictionary<decimal, ObservableCollection<RatingCurveEntry>> RatingCurveList = new Dictionary<decimal, ObservableCollection<RatingCurveEntry>>();
                foreach (var item in curve)
                {
                    // Slopes are dictionary keys, so two matching curves with the same slope make
                    // Add throw an ArgumentException.
                    RatingCurveList.Add(item.Slope,item.Collection);
                }

                //Calculation for ratingCurve
                //--find closest slope values from the user defined slope
                List<Decimal> list= RatingCurveList.Keys.ToList();
                // The upper bound defaults to the last key, which is kept when the entered slope
                // is not below any key.
                Decimal closestSlopeUpper = list[RatingCurveList.Keys.Count - 1];
                foreach (decimal item in RatingCurveList.Keys)
                {
                    // Keys are scanned in enumeration order and the first key greater than the
                    // entered slope becomes the upper bound; for keys 0.01, 0.02 and slope 0.015
                    // the upper bound is 0.02.
                    if (slope < item)
                    {
                        closestSlopeUpper = item;
                        break;
                    }
                }

                // The lower bound is the key just before the upper one; when the upper is the
                // first key, the second key is used instead, so a slope below every key is
                // extrapolated from the first two curves.
                Decimal closestSlopeLower = closestSlopeUpper == list[0] ? list[1] : list[list.IndexOf(closestSlopeUpper) - 1];
                
                //-- closest slope must be different
                if (Math.Abs(closestSlopeUpper - closestSlopeLower) > 0)
                {
                    // Points are paired by index, so the lower curve must have at least as many
                    // entries as the upper curve.
                    for (int i = 0; i < RatingCurveList[closestSlopeUpper].Count; i++)
                    {
                        // Linear interpolation between the two curves: with upper slope 0.02
                        // outflow 10, lower slope 0.01 outflow 6 and slope 0.015, the terms are
                        // 10·0.005/0.01 = 5 and 6·(−0.005)/(−0.01) = 3, giving 8; slope 0.03
                        // extrapolates to 20 − 6 = 14, and the absolute value is taken.
                        Decimal outflow = Math.Abs(((Convert.ToDecimal(RatingCurveList[closestSlopeUpper][i].Outflow)) * (slope - closestSlopeLower) / (closestSlopeUpper - closestSlopeLower)) + (Convert.ToDecimal(RatingCurveList[closestSlopeLower][i].Outflow) * (slope - closestSlopeUpper)) / (closestSlopeLower - closestSlopeUpper));
                        // Head comes from the upper curve's point, and outflow is converted to
                        // double and rounded to three decimals.
                        RatingCurveEntryColl.Add(new RatingCurveEntry { Head = RatingCurveList[closestSlopeUpper][i].Head, Outflow = Math.Round(Convert.ToDouble(outflow), 3) });
                    }
                }
            }
            // Empty when no curve matches the type and multiplier, or when the two chosen slopes
            // are equal.
            return RatingCurveEntryColl;
        }

        /// <summary>
        /// Gets the glyph based on the node id.
        /// </summary>
        /// <param name="nhyd">The nhyd.</param>
        /// <param name="type">The type.</param>
        /// <param name="createNew">if set to <c>true</c> [create new].</param>
        /// <returns></returns>
        public Glyph GetOrCreateGlyph(string nhyd, Type type, bool createNew = true)
        {
            Glyph glyph = null;
            try
            {
                // A glyph matches when its glyph type equals the requested type or has it as
                // direct base type, and its NHYD equals the given id; the first match in Glyphs is
                // returned.
                glyph = (from item in Glyphs where (item.GlyphType == type || item.GlyphType.BaseType == type) && item.NHYD == nhyd select item).FirstOrDefault();
                if(glyph == null && createNew)
                {
                    // With no match and createNew set, the factory builds a glyph for this
                    // scenario and adds it with the metric unit, and that new glyph is the one
                    // returned.
                    GlyphAdd((glyph = GlyphFactory.CreateGlyphInstance(type, nhyd, this)), VO3.BusinessObjects.Unit.Metric);
                }
            }
            catch(Exception ex)
            {
                // Failures are logged and the method returns whatever glyph was assigned before
                // the exception, possibly null.
                Logger.Log.Debug(ex);
            }
            return glyph;
        }

        #endregion
    }
}
