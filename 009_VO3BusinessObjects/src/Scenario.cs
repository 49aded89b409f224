/*
 * Defines the abstract base for a modelling scenario. It owns the glyph network, the rain gauges
 * with their input files, the simulation runs, a background image, a GIS map with variables and
 * formulas, and links to its project and parent scenario. Most collections are created on first
 * read because fields can be null after data-contract deserialization, and several getters also
 * reattach back-references (run to scenario, variable to map) at that point. Glyphs enter through
 * GlyphAdd, which keeps the per-type GlyphSummary, the hydrograph-number index, the visual items
 * and the GIS map in step. Cloning detaches Project and ParentScenario around the base clone and
 * restores them afterwards, and unit conversion walks object graphs by reflection using
 * PropertyUnits attributes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Reflection;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Controls.WpfPropertyGrid;

using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Calculation;
using VO3.BusinessObjects.GIS.Calculation.VariableType;
using VO3.BusinessObjects.LID;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using VO3.BusinessObjects.Qualhymo.Commands;
using VO3.BusinessObjects.SWMM;

using VALRENO;
using VALRENO.Common;

using ThirdParty.Logger;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Geometry;

#endregion //Using Directives

namespace VO3.BusinessObjects {
	/// <summary>
	/// The KnownType list names the concrete types the data contract serializer may meet where a
	/// member is declared as a base type. A subtype reached that way that the serializer does not
	/// know cannot be deserialized, so new scenario, storm or glyph subclasses stored here need an
	/// entry or another known-type route.
	/// </summary>
	[DataContract]
	[KnownType(typeof(VO3.BusinessObjects.Glyph))]
	[KnownType(typeof(VO3.BusinessObjects.Qualhymo.Commands.Start))]
    [KnownType(typeof(RainGauge))]
    [KnownType(typeof(SimulationRun))]

	[KnownType(typeof(VO3.BusinessObjects.Otthymo.DesignStorms.DesignStorm))]
	[KnownType(typeof(VO3.BusinessObjects.Otthymo.DesignStorms.ChicagoStorm))]
	[KnownType(typeof(VO3.BusinessObjects.Otthymo.DesignStorms.MassStorm))]
    [KnownType(typeof(VO3.BusinessObjects.Otthymo.DesignStorms.ReadStorm))]

	[KnownType(typeof(VO3.BusinessObjects.InputFile))]

	[KnownType(typeof(VO3.BusinessObjects.SWMM.ScenarioSWMM))]
	[KnownType(typeof(VO3.BusinessObjects.Qualhymo.ScenarioQualhymo))]
	[KnownType(typeof(VO3.BusinessObjects.Otthymo.ScenarioOtthymo))]

    [CategoryOrderAttribute("General", 1), CategoryOrderAttribute("Background", 2), CategoryOrderAttribute("Unit", 3)]
	public abstract class Scenario : VALRENOObject, VO3.BusinessObjects.Interfaces.IEditableItem	{
        #region Properties

        #region editable properties

#pragma warning disable 0169
		//*******************************
		//No Attribute
		//*******************************
		[DataMember]
		private Guid _id;

		/// <summary>
		/// ParentId's setter stores this without SetModified or PropertyChanged, unlike most
		/// setters here. Changing ParentId therefore neither marks the scenario modified nor
		/// notifies bindings.
		/// </summary>
		[DataMember]
		private Guid? _parentId;




		//*******************************
		//DisplayName
		//*******************************
		[DataMember]
		private String _name;

		/// <summary>
		/// Not a data member, so editing mode is never saved. The Name setter clears it on every
		/// assignment, including rejected blank ones.
		/// </summary>
		private bool _isEditingName = false;
		[Browsable(false)]
		public bool IsEditingName {
			get { return _isEditingName; }
			set {
				_isEditingName = value;
				this.OnPropertyChanged("IsEditingName");
			}
		}

#pragma warning restore 0169

		/// <summary>
		/// Each concrete scenario supplies its own type. The grid shows it read-only, and the
		/// serialized _type field below is available to back it.
		/// </summary>
		[Category("General")]
		[DisplayName("Type")]
		[Description("Type of component")]
		[PropertyOrder(2)]
		[ReadOnly(true)]
		public abstract ScenarioType ScenarioType { get; set; }

		[DataMember]
		protected ScenarioType _type = ScenarioType.Undefined;


		//*******************************
		//No Attribute
		//*******************************
		[Browsable(false)]
		public Guid Id {
			// SetModified receives the old and new Id before the field is overwritten, and only
			// then are bindings notified.
			get { return _id; }
			set {
				SetModified(_id, value);
				_id = value;
				OnPropertyChanged("Id"); 
			}
		}

		[Browsable(false)]
		public Guid? ParentId {
			get {
				return _parentId;
			}
			set {
				_parentId = value;
			}
		}

		[Category("General")]
		[DisplayName("Name")]
		[Description("Name of component")]
		[PropertyOrder(0)]
		public string Name {
			get {
				return _name;
			}
			// Blank input ends name editing but is otherwise ignored. Setting "" or "   " keeps
			// the previous name, raises no change and records nothing, so once a name has been set
			// this setter never loses it.
			set {
                IsEditingName = false;
				if (String.IsNullOrWhiteSpace(value)) {
					return;
				}
				this.SetModified(this, "Name", _name, value);
				_name = value;
                OnPropertyChanged("Name");
			}
		}


		//*******************************
		//Header Attribute
		//*******************************
		[DataMember]
		private String _descrption;

		[Category("General")]
		[DisplayName("Description")]
		[Description("Description of component")]
		[PropertyOrder(1)]
		public string Description {
			get {
				return _descrption;
			}
			// Unlike Name, any value, including null or empty, is accepted and recorded.
			set {
				SetModified(this, "Description", _descrption, value);
				_descrption = value;
                OnPropertyChanged("Description");
			}
		}




//*******************************
		//Basic Attribute
		//*******************************
		[DataMember]
	    private Boolean _isShowLabel;

		[Category("General")]
		[DisplayName("Show Label")]
		[Description("Whether to show labels for each object or not.")]
		[PropertyOrder(3)]
		[Browsable(false)]
		public Boolean IsShowLabel {
			get {
				return _isShowLabel;
			}
			// The new value is pushed to the Label of every glyph currently in Glyphs. Glyphs
			// added afterwards keep whatever label setting they already carry.
			set {
				SetModified(this, "IsShowLabel", _isShowLabel, value);
				_isShowLabel = value;
                OnPropertyChanged("IsShowLabel");

				foreach(Glyph glyph in this.Glyphs) {
					glyph.Label.IsShowLabel =value;
				}
			}
		}


# pragma warning disable 0169
		//@deprecated
		[Browsable(false)]
		[DataMember(Name = "_run")]
		[Obsolete]
		public SimulationRun ObsoleteSimulationRun { get; set; }

		//@deprecated
		[DataMember(Name = "_Run")]
		[Browsable(false)]
		[Obsolete]
		public Run ObsoleteRun { get; set; }

		/// <summary>
		/// Not a data member, so it only holds what subclasses put into it during the object's
		/// lifetime.
		/// </summary>
		protected Run _oldRun;
# pragma warning restore 0169

		/// <summary>
		/// Serialized under the explicit name "_runs", which differs in case from the "_run" and
		/// "_Run" names of the two obsolete members. Each of the three therefore reads its own
		/// entry from stored data.
		/// </summary>
		[DataMember(Name = "_runs")]
		private ObservableCollection<SimulationRun> _runs = null;

		[DataMember]
		protected ObservableCollection<Glyph> _glyphs;
	    [Browsable(false)]
	    public ObservableCollection<Glyph> Glyphs {
            
			// Data-contract deserialization runs no constructors or field initializers, so a
			// loaded scenario can have null collections. This lazy getter, like the similar ones
			// below, turns that into an empty collection on first read.
			get {
			    return _glyphs ?? (_glyphs = new ObservableCollection<Glyph>());
			}
			set {
				SetModified(_glyphs, value);
			    _glyphs = value;
			    OnPropertyChanged("Glyphs");
			}
		}

		[DataMember]
		private ObservableCollection<RainGauge> _rainGauges;
		[Browsable(false)]
		public ObservableCollection<RainGauge> RainGauges {
			get {
			    if (_rainGauges == null) {
			        _rainGauges = new ObservableCollection<RainGauge>();
			    }
			    return _rainGauges;
			}
			set {
				SetModified(_rainGauges, value);
			    _rainGauges = value;
			    OnPropertyChanged("RainGauges");
			}
		}

		[Browsable(false)]
		[PropertyUnits(false)]
		public ObservableCollection<SimulationRun> Runs {
			// A null run list becomes a single run numbered 1, so this getter always exposes at
			// least one run. Back-references are restored here: if the first run has no Scenario,
			// every run is pointed at this scenario; if the first already has one, the rest are
			// assumed to be set as well.
			get {
				if (_runs == null) {
                    _runs = new ObservableCollection<SimulationRun> { new SimulationRun(this, 1) };
				}
				if (_runs.Count > 0 && _runs[0].Scenario == null) {
					foreach(SimulationRun run in _runs) {
						run.Scenario = this;
					}
				}
				return _runs;
			}
			// A replacement list is stored as given. Its runs are reattached on the next get only
			// if the first one lacks a Scenario.
			set {
				SetModified(_runs, value);
				_runs = value;
                OnPropertyChanged("Runs");
			}
		}

		#region Background Image

		//*******************************
		//BooleanSwitch Attribute
		//*******************************
		[DataMember]
		private Boolean _isShowBackground;

		[Category("Background")]
		[DisplayName("Show Background")]
		[Description("Whether to show the background image.")]
		[PropertyOrder(0)]
		public Boolean IsShowBackground {
			get {
				return _isShowBackground;
			}
			// Overlay is derived from this flag, so its change is raised too, which makes bound
			// images appear or disappear.
			set {
				SetModified(this, "IsShowBackground", _isShowBackground, value);
				_isShowBackground = value;
                OnPropertyChanged("IsShowBackground");
				OnPropertyChanged("Overlay");
			}
		}

		[DataMember]
		private Double _overlayWidth;

		[Category("Background")]
		[DisplayName("Width")]
		[Description("Size of Background")]
		[PropertyOrder(1)]
		public double OverlayWidth {
			get {
				return _overlayWidth;
			}
			set {
				// Width and height are stored without range checks, so zero or negative values
				// pass straight through.
				SetModified(this, "OverlayWidth", _overlayWidth, value);
				_overlayWidth = value;
                OnPropertyChanged("OverlayWidth");
			}
		}

		[DataMember]
		private Double _overlayHeight;

		[Category("Background")]
		[DisplayName("Height")]
		[Description("Size of Background")]
		[PropertyOrder(2)]
		public double OverlayHeight {
			get {
				return _overlayHeight;
			}
			set {
				SetModified(this, "OverlayHeight", _overlayHeight, value);
				_overlayHeight = value;
                OnPropertyChanged("OverlayHeight");
			}
		}

		[DataMember]
		private Byte[] _overlayImage;

		[Browsable(false)]
		public Byte[] OverlayImage {
			get {
				return _overlayImage;
			}
			// Both the raw bytes and the derived Overlay are announced, since Overlay decodes from
			// these bytes.
			set {
				SetModified(this, "OverlayImage", _overlayImage, value);
				_overlayImage = value;
				OnPropertyChanged("OverlayImage");
				OnPropertyChanged("Overlay");
			}
		}

		[Browsable(false)]
		public BitmapImage Overlay {
			// A new BitmapImage is decoded from OverlayImage on every read. Null is returned when
			// there are no bytes or the background is hidden, so hiding the background does not
			// discard the stored image.
			get {
				BitmapImage image = null;
				if (OverlayImage != null && IsShowBackground) {
					image = ImageFromBuffer(OverlayImage);
				}
				return image;
			}
		}
		#endregion //Background Image

		/// <summary>
		/// Maps a glyph type name (Type.Name, without namespace) to the glyphs of that type in this
		/// scenario. GlyphAdd indexes it by the glyph's runtime type name.
		/// </summary>
		[DataMember]
		protected Dictionary<string, ObservableCollection<Glyph>> _glyphSummary;
		[Browsable(false)]
		public Dictionary<string, ObservableCollection<Glyph>> GlyphSummary {
			// Missing keys are filled once per object lifetime from GetCommandTypes. The flag is
			// not serialized, so a loaded scenario fills them again on its first read. The base
			// GetCommandTypes returns null, which would throw in the foreach, so subclasses must
			// return a sequence. A glyph whose type name is not among the keys makes
			// GlyphSummary[type] in GlyphAdd throw KeyNotFoundException.
			get {
				if (_glyphSummary == null) {
					_glyphSummary = new Dictionary<string, ObservableCollection<Glyph>>();
				}

			    if (_glyphSummaryChecked) {
			        return _glyphSummary;
			    }
			    // Keys already present, for example from stored data, keep their collections; only
			    // absent ones get an empty collection.
			    foreach (Type type in this.GetCommandTypes()) {
			        if (!_glyphSummary.ContainsKey(type.Name)) {
			            _glyphSummary[type.Name] = new ObservableCollection<Glyph>();
			        }
			    }
			    _glyphSummaryChecked = true;
			    return _glyphSummary;
			}
			private set {
				SetModified(_glyphSummary, value);
			    _glyphSummary = value;
			    OnPropertyChanged("GlyphSummary");
			}
		}

		/// <summary>
		/// OutputSummary and OutputDetailed are plain serialized text. Setting them marks nothing
		/// modified and raises no change.
		/// </summary>
		[DataMember]
		private string _outputSummary;
		[Browsable(false)]
		public string OutputSummary {
			get { return _outputSummary; }
			set { _outputSummary = value; }
		}

		[DataMember]
		private string _outputDetailed;
		[Browsable(false)]
		public string OutputDetailed {
			get { return _outputDetailed; }
			set { _outputDetailed = value; }
		}
		#region Miscelenious
		[DataMember]
		protected Project _project;
		[Browsable(false)]
		[PropertyUnits(false)]
		public Project Project {
			get {
				return _project;
			}
			// Changing Project does not rebuild ScenarioRuns, because that view is created once
			// from whichever Project is current at its first read.
			set {
				SetModified(_project, value);
				_project = value;
                OnPropertyChanged("Project");
			}
            }

		[DataMember]
		private GenericMap _gisMap;
		[Browsable(false)]
		[PropertyUnits(false)]
		public GenericMap GISMap {
			// The map is created on first read with this scenario as owner, and a deserialized map
			// whose Scenario is null is reattached here.
			get {
				if (_gisMap == null) {
					_gisMap = new GenericMap(this);
				}
				else if (_gisMap.Scenario == null) {
					_gisMap.Scenario = this;
				}
				return _gisMap;
			}
		}

		/// <summary>
		/// Reports whether the map exists without creating it, which reading GISMap would do.
		/// </summary>
		[Browsable(false)]
		[PropertyUnits(false)]
		public bool MapIntialized {
			get {
				return _gisMap != null;
			}
		}

		[DataMember]
		private ObservableCollection<Variable> _variables;
		[Browsable(false)]
		[PropertyUnits(false)]
		public ObservableCollection<Variable> Variables {
			get {
				if (_variables == null) {
					_variables = new ObservableCollection<Variable>();
				}

				// When the first variable has no Map, every variable is pointed at GISMap, which
				// creates the map if needed. As with Runs, only the first item is checked.
				if (_variables.Count > 0 && _variables[0].Map == null) {
					foreach(Variable variable in _variables) {
						variable.Map = GISMap;
					}
				}

				return _variables;
			}
			// The setters of Variables, Formulas and TableLookups neither mark the scenario
			// modified nor raise change events.
			set {
				_variables = value;
			}
		}

		[DataMember]
		private ObservableCollection<Formula> _formulas;
		[Browsable(false)]
		[PropertyUnits(false)]
		public ObservableCollection<Formula> Formulas {
			get {
                return _formulas ?? (_formulas = new ObservableCollection<Formula>());
			}
			set {
				_formulas = value;
			}
		}

		[DataMember]
		private ObservableCollection<TableLookup> _tableLookups;

		[Browsable(false)]
		[PropertyUnits(false)]
		public ObservableCollection<TableLookup> TableLookups {
			get {
				if(_tableLookups == null) {
					_tableLookups = new ObservableCollection<TableLookup>();
				}

				return _tableLookups;
			}
			set {
				_tableLookups = value;
			}
		}

		/// <summary>
		/// Serialized with the scenario. The Clone methods clear this field and _project around the
		/// base clone, so neither the parent chain nor the project is copied.
		/// </summary>
		[DataMember]
		protected Scenario _parentScenario;
		[Browsable(false)]
		[PropertyUnits(false)]
		public Scenario ParentScenario {
			get {
				return _parentScenario;
			}
			set {
				this.SetModified(_parentScenario, value);
				_parentScenario = value;
			}
		}

		[Browsable(false)]
		public IEnumerable<Scenario> ChildScenarios {
			get {
				// Requires Project to be set, because the children are looked up by the project
				// rather than stored here.
				return this.Project.FindChildScenarios(this);
			}
		}

		[Browsable(false)]
		public bool IsLicenseValid {
			get {
				// With the base MaxObjects of 0, any glyph makes the licence invalid. With
				// MaxObjects 50, 50 glyphs are allowed and the result turns false at 51. The
				// indexer and GetVALRENOErrorsWarnings report this state.
				return this.MaxObjects >= this.Glyphs.Count();
			}
		}

		[Browsable(false)]
		public VisualItemSource VisualItemSource {
			get {
				// Built once and cached. Each glyph's parent and child links are first pruned of
				// glyphs that are not in Glyphs; the ToArray copies let the loops remove from the
				// lists they walk. Every surviving child link then adds one connector. For
				// example, glyph A with children B and C, where C is no longer in Glyphs, loses
				// its link to C and only A-to-B gets a connector.
				if(_visualItemSource == null) {
					_visualItemSource = new VisualItemSource();
					_visualItemSource.AddVisualObject(Glyphs, 100);

					foreach(Glyph glyph in Glyphs) {
						//Remove unused glyph...
						foreach (var parentGlyph in glyph.ParentGlyphs.ToArray()) {
							if (Glyphs.IndexOf(parentGlyph) == -1) {
								glyph.ParentGlyphs.Remove(parentGlyph);
							}
						}

						//Remove unused glyph...
						foreach(var childGlyph in glyph.ChildGlyphs.ToArray()) {
							if(Glyphs.IndexOf(childGlyph) == -1) {
								glyph.ChildGlyphs.Remove(childGlyph);
							}
							else {
								_visualItemSource.AddVisualObject(new GlyphConnector(this, glyph, childGlyph, GIS.Layer.ConnectorLayer.GetConnectorType(glyph, childGlyph)), 100);
							}
						}
					}

                    // The extent is recomputed once, after all glyphs and connectors are in.
                    _visualItemSource.RecalculateExtent();
				}
				return _visualItemSource;
			}
		}

		#region GisLayerVisiblity Methods and Properties
		[Browsable(false)]
		public bool HasFlowGaugeForSelection {
			get {
				// True only when exactly one glyph is selected and that glyph carries a flow
				// gauge.
				return IsOnlyOneGlyphSelected && SelectedGlyphs[0].HasFlowGauge;
			}
			// The assigned value is not used: each set flips the selected glyph's flag. Nothing
			// happens unless exactly one glyph is selected.
			set {
				if(!IsOnlyOneGlyphSelected) {
					return;
				}

				SelectedGlyphs[0].HasFlowGauge = !(SelectedGlyphs[0].HasFlowGauge);
			}
		}

		[Browsable(false)]
		public bool HasFlowGauge {
			get {
				return Glyphs.Where(item => item.HasFlowGauge).Count() > 0;
			}
		}

		[Browsable(false)]
		public bool IsOnlyOneGlyphSelected {
			get {
				return SelectedGlyphs.Count == 1;
			}
		}

		[Browsable(false)]
		public bool IsWaterBalanceAvailable {
			get {
				// Only continuous Otthymo projects whose current Run has data qualify, and Project
				// must be set. With one glyph selected, that glyph must be one of the listed
				// hydrograph, operation or LID types. With none selected, any such glyph in the
				// scenario is enough. Two or more selected glyphs always give false.
				bool isWaterBalanceAvailable = false;

				if (this.Project.Type == ProjectType.ContinuousOtthymo && this.Run != null && this.Run.HasData()) {
					if (SelectedGlyphs.Count == 1) {
						if (SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd != null ||
							SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.Operation.AddHyd != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.SoakawayPit != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.Chamber != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.Pavement != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.Bioretention != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.EnhancedSwale != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.GreenRoof != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.LID.RainGarden != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.Operation.AddHyd != null ||
                            SelectedGlyphs[0] as VO3.BusinessObjects.COtthymo.Operation.Junction != null) {
							isWaterBalanceAvailable = true;
						}
					}

					if(SelectedGlyphs.Count == 0) {
						if (this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd>().Count() > 0 ||
							this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd>().Count() > 0 ||
							this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.Operation.AddHyd>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.SoakawayPit>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Chamber>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Pavement>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.Bioretention>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.EnhancedSwale>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.GreenRoof>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.LID.RainGarden>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.Operation.AddHyd>().Count() > 0 ||
                            this.Glyphs.OfType<VO3.BusinessObjects.COtthymo.Operation.Junction>().Count() > 0) {
                            isWaterBalanceAvailable = true;
						}
					}
				}

				return isWaterBalanceAvailable;
			}
		}

		[Browsable(false)]
		public bool IsWaterQualityAvailable {
			get {
				// Requires Project. True only for Otthymo and continuous Otthymo projects.
				return this.Project.Type == ProjectType.Otthymo || this.Project.Type == ProjectType.ContinuousOtthymo;
			}
		}

		/// <summary>
		/// These properties are computed from the selection and the glyphs and raise nothing
		/// themselves, so code that changes the selection must call this for bindings to refresh.
		/// HasFlowGaugeForSelection is not among the names raised.
		/// </summary>
		public void OnGlyphSelectionChanged() {
			this.OnPropertyChanged("IsOnlyOneGlyphSelected");
			this.OnPropertyChanged("HasFlowGauge");
			this.OnPropertyChanged("IsWaterBalanceAvailable");
			this.OnPropertyChanged("IsWaterQualityAvailable");
		}

		[Browsable(false)]
		public List<Glyph> FlowGaugeGlyphs {
			get {
				// Returns a new list on each read, so later changes to Glyphs are not reflected in
				// it.
				return Glyphs.Where(glyph => glyph.HasFlowGauge).ToList();
			}
		}
		#endregion GisLayerVisiblity Methods and Properties

		private ObservableCollection<Glyph> _selectedGlyph;
		[Browsable(false)]
		public ObservableCollection<Glyph> SelectedGlyphs {
			get {
				// Seeded once, at first read, from the IsSelected flags of the glyphs. After that
				// the collection changes only through code that adds to or removes from it, such
				// as GlyphAdd. ClearSelectedGlyphs clears the flags and does not edit this
				// collection itself.
				if(_selectedGlyph == null) {
					_selectedGlyph = new ObservableCollection<Glyph>();
				
					foreach(Glyph glyph in this.Glyphs) {
						if(glyph.IsSelected) {
							_selectedGlyph.Add(glyph);
						}
					}
				}
				return _selectedGlyph;
			}
		}

		public override VALRENO.State State {
			get {
				// Reading State has a side effect. If any glyph is not Saved, the scenario's own
				// state is set to Unsave before the base value is returned, and it stays so until
				// set again. The ToList copy lets the loop survive changes to Glyphs.
				foreach(VALRENOObject item in Glyphs.ToList()) {
					if(item.State != VALRENO.State.Saved) {
						State = VALRENO.State.Unsave;
						break;
					}
				}

				return base.State;
			}
			set {
				base.State = value;
			}
		}

        [DataMember]
        protected ObservableCollection<LIDControl> _lidControls;
        /// <summary>
        /// Contains all of the LID controls (at a control, application level)
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<LIDControl> LIDControls {
            get {
                if (_lidControls == null) {
                    _lidControls = new ObservableCollection<LIDControl>();
                }

                return _lidControls;
            }
            // Unlike Variables and Formulas, replacing this list is recorded through SetModified
            // and announced.
            set {
                SetModified(this, "LIDControls", _lidControls, value);
                _lidControls = value;
                OnPropertyChanged("LIDControls");
            }
        }

		[Browsable(false)]
		public bool IsImperial {
			get {
				// Only the three scenario kinds below can report imperial; any other scenario is
				// treated as metric. For SWMM, the flow units CFS, GPM and MGD count as imperial
				// and all others as metric.
				bool isImperial = false;

				// We always define the default for "test" projects - which don't have units -
				// as metric. Could define via unit setting, but no user interface to change
				// so this is as good a way as any without overengineering the code.
                if (this is VO3.BusinessObjects.Otthymo.ScenarioOtthymo)  {
                    isImperial = ((this as VO3.BusinessObjects.Otthymo.ScenarioOtthymo).Unit == VO3.BusinessObjects.Unit.Imperial);
                }
                else if (this is VO3.BusinessObjects.Qualhymo.ScenarioQualhymo) {
					isImperial = ((this as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Unit == VO3.BusinessObjects.Unit.Imperial);
				}
                else if (this is VO3.BusinessObjects.SWMM.ScenarioSWMM) {
					isImperial = ((this as VO3.BusinessObjects.SWMM.ScenarioSWMM).Unit == VO3.BusinessObjects.SWMM.SWMMUnits.CFS ||
								  (this as VO3.BusinessObjects.SWMM.ScenarioSWMM).Unit == VO3.BusinessObjects.SWMM.SWMMUnits.GPM ||
                                          (this as VO3.BusinessObjects.SWMM.ScenarioSWMM).Unit == VO3.BusinessObjects.SWMM.SWMMUnits.MGD);
				}

				return isImperial;
			}
		}

		[Browsable(false)]
		public virtual bool HasGIS {
			get {
				bool hasGIS = false;

				// GIS needs a project, the UseGIS setting, the Arc licence permission and the GIS
				// permission that matches the project type. A project type outside the four named
				// yields false.
				if (this.Project != null && Settings.Singleton.UseGIS && VHPermission.Singleton.LicenseService.HasPermission(VHPermission.ArcLicensed)) {
					if (((this.Project.Type == ProjectType.Otthymo || this.Project.Type == ProjectType.ContinuousOtthymo) && VHPermission.Singleton.HasPermission(VHPermission.EnabledGISOtthymo)) ||
						(this.Project.Type == ProjectType.Qualhymo && VHPermission.Singleton.HasPermission(VHPermission.EnableGISQualhymo)) ||
						(this.Project.Type == ProjectType.SWMM && VHPermission.Singleton.HasPermission(VHPermission.EnableGISSWMM))) {
						hasGIS = true;
					}
				}

				return hasGIS;
			}
		}

		// Return the types of enum which indicate the subsets of data that can be duplicated. This
		// acts in a similar way to VALRENOObject.Clone, but offers the ability to only duplicate some
		// parts of hte scenario.
		[Browsable(false)]
		public virtual IEnumerable<Enum> CloneableFieldsEnumType {
			get {
				// Yields every value of ScenarioCloneableFields. Clone(options) acts only on the
				// Glyphs and Runs values and ignores options naming any other value.
				foreach (Enum field in Enum.GetValues(typeof(ScenarioCloneableFields))) {
					yield return field;
				}
			}
		}

		[Browsable(false)]
		public virtual InputFile DefaultInputFile {
            // These base defaults give no default input file, null delete messages and a
            // MaxObjects of 0, and subclasses override them. AddRainGauge() and AddInputFile()
            // pass DefaultInputFile on. RemoveInputFile uses DeleteInputFileQuestion as a
            // string.Format pattern, which throws when it is null.
            get { return null; }
        }

        [Browsable(false)]
        public virtual string DeleteInputFileErrorMessage {
            get { return null; }
        }

        [Browsable(false)]
        public virtual string DeleteInputFileQuestion {
            get { return null; }
        }


        [Browsable(false)]
        public virtual int MaxObjects {
			get { return 0; }
		}

		[Browsable(false)]
		public virtual ObservableCollection<CalibrationData> CalibrationData {
			get {
				// Returns a new empty collection on every read, so items added to the result are
				// not kept. Subclasses that have calibration data override it.
				return new ObservableCollection<CalibrationData>();
			}
		}

		[Browsable(false)]
		public virtual ObservableCollection<CalibrationConfig> CalibrationConfig {
			get {
				return new ObservableCollection<CalibrationConfig>();
			}
		}
		#endregion //Miscelenious

		[Category("General")]
		[DisplayName("Run #")]
		[CustomEditors.ComboBoxEdit("ScenarioRuns", false, false, "", "Name")]
		[Description("Selected Run")]
		[PropertyOrder(4)]
		[PropertyUnits(false)]
		public VO3.BusinessObjects.Interfaces.IRun Run {
			// A stored run that is no longer in ScenarioRuns is dropped, but only while Project is
			// set. An empty selection then falls back to the first run in name order. ScenarioRuns
			// is read here even when Project is null, so Project must be set whenever _run is
			// empty, unless the view was already built.
			get {
				if(_run != null && this.Project != null && !ScenarioRuns.Contains(_run)) {
					_run = null;
				}

				if(_run == null && ScenarioRuns.Count > 0) {
					_run = ScenarioRuns.GetItemAt(0) as VO3.BusinessObjects.Interfaces.IRun;
				}
				
				return _run;
			}
			set {
				// Reassigning the same run does nothing. Otherwise every glyph label is refreshed
				// before the change is announced.
				if(_run == value) {
					return;
				}

                _run = value;
                foreach(Glyph glyph in this.Glyphs) {
                    glyph.UpdateLabel();
                }

            	OnPropertyChanged("Run");
			}
		} protected VO3.BusinessObjects.Interfaces.IRun _run;

        /// <summary>
        /// Lets callers re-announce Run when the selected run changed internally without a new
        /// assignment.
        /// </summary>
        public void onCurrentRunChanged() {
            OnPropertyChanged("Run");
        }

		protected CollectionView _scenarioRuns;
		[Browsable(false)]
		public virtual CollectionView ScenarioRuns {
			get {
				// A live view over the project's RunGroups, filtered to groups whose Scenario is
				// this one and sorted by Name. It is built from the Project current at first read,
				// needs that Project to be set, and is never rebuilt.
				if(_scenarioRuns == null) {
					_scenarioRuns = new ListCollectionView(this.Project.RunGroups);
					_scenarioRuns.Filter = delegate(object item) {
						return (item as RunGroup).Scenario == this;
					};
					_scenarioRuns.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
				}
				return _scenarioRuns;
			}
		}

		[Browsable(false)]
		[PropertyUnits(false)]
		protected ObservableCollection<object> ConvertedObjects {
			get {
				// Holds the objects ChangePropertyUnit has already converted. It is never cleared
				// here, so an object converted once is skipped by every later conversion for the
				// rest of this scenario's life, and a sub-object shared by several glyphs is
				// converted only once.
				if (_converted == null) {
					_converted = new ObservableCollection<object>();
				}

				return _converted;
			}
		}
		private ObservableCollection<object> _converted;
        #endregion
        #endregion //Properties



        #region Fields


        /// <summary>
        /// Index from hydrograph number (the NHYD string) to the glyphs that use it. It is built
        /// lazily from Glyphs and is not serialized. Several glyphs under one key mean a duplicate
        /// number, which ValidateHydroGraphNumber detects.
        /// </summary>
        private Dictionary<string, List<Glyph>> GlyphHydrographNumber {
            get {
                if (_glyphHydrographNumber == null) {
                    _glyphHydrographNumber = new Dictionary<string, List<Glyph>>();
                    foreach (Glyph glyph in this.FindGlyphs<Glyph>()) {
                        if (!_glyphHydrographNumber.ContainsKey(glyph.NHYD)) {
                            _glyphHydrographNumber.Add(glyph.NHYD, new List<Glyph>());
                        }

                        _glyphHydrographNumber[glyph.NHYD].Add(glyph);
                    }
                }
                return _glyphHydrographNumber;
            }
        }
        private Dictionary<string, List<Glyph>> _glyphHydrographNumber;


        /// <summary>
        /// Static, so it is shared by everything in the process; this class itself never sets it.
        /// </summary>
        [Browsable(false)]
        [PropertyUnits(false)]
        public static Scenario ActiveScenario { get; set; }

        /// <summary>
        /// Cache behind VisualItemSource. Nothing in this class resets it, so glyphs added later
        /// reach it only through GlyphAdd's explicit AddVisualObject calls.
        /// </summary>
        protected VisualItemSource _visualItemSource;
        private bool _glyphSummaryChecked;

        /// <summary>
        /// Serialized counter behind NextHydrographNumber. It only ever increases here, so numbers
        /// already handed out are not handed out again after a reload.
        /// </summary>
        [DataMember]
        private int _currentHydrographNumber;

        #endregion //Fields


		#region constructors
		/// <summary>
		/// Only the Id and the project are set; collections, map and runs are created lazily on
		/// first read.
		/// </summary>
		protected Scenario(Project project)
			: base() {
            _id = Guid.NewGuid();
            _project = project;
		}
		#endregion // constructors

		#region Methods

		#region Abtract and Virtual Methods
		/// <summary>
		/// Marks the scenario saved and reports success; subclasses add the actual saving.
		/// </summary>
		public virtual bool Save() {
            this.State = VALRENO.State.Saved;
			return true;
		}

		/// <summary>
		/// Subclasses must override this with the glyph command types they support. GlyphSummary
		/// enumerates the result, and the base null would throw there.
		/// </summary>
		public virtual IEnumerable<Type> GetCommandTypes() {
			return null;
		}

		public virtual Scenario Clone(IList<VO3.BusinessObjects.Schema.DuplicateOption> options) {
			//Temporarily Store the state
			VALRENO.State state = this.State;
			Scenario clonedScenario = null;

			bool copyGlyphs = true;
			bool copyRuns = true;

			//Manually check for Glyphs and run options. This is a little gross, but we need to
			//work around @ParentScenario@ and @Project@ references - which will clearly cause
			//huge issues.
			foreach (VO3.BusinessObjects.Schema.DuplicateOption option in options) {
				// Options whose Field is not a ScenarioCloneableFields value are skipped. Without
				// a Glyphs or Runs option, both are copied, and a later option for the same field
				// overrides an earlier one.
				if (option.Field as ScenarioCloneableFields? != null) {
					switch ((ScenarioCloneableFields)option.Field) {
						case ScenarioCloneableFields.Glyphs:
							copyGlyphs = option.Include;
							break;
						case ScenarioCloneableFields.Runs:
							copyRuns = option.Include;
							break;
					}
				}
			}

			//Temporarily give @this@ references to important values, but setup @clonedScenario@
			//without these references. This ensures that:
			//
			//	 a) we don't try and clone the entire project(!) when calling "Clone".
			//	 b) we don't end up with a cloned shared reference.
			Project project = _project;
			Scenario parent = _parentScenario;

			//Keep @Glyphs@ and @_glyphSummary@, which will be set aside if necessary:
			ObservableCollection<Glyph> backupGlyphs = this.Glyphs;
			// The original objects are kept as they are, so existing bindings to them stay valid
			// and they can be put back afterwards.
			Dictionary<string, ObservableCollection<Glyph>> backupSummary = _glyphSummary;

			_project = null;
			_parentScenario = null;

			//Clear the globalised arrays, as necessary:
			if (!copyGlyphs) {
				// The fields are pointed at empty collections so the clone is taken without glyphs.
				// The originals are put back at the end of this method.
				this._glyphs = new ObservableCollection<Glyph>();
				this._glyphSummary = new Dictionary<string, ObservableCollection<Glyph>>();
			}

			//Clone this object using the basic VALRENO clone (ignore the scenario-specific clone):
			clonedScenario = (Scenario)this.Clone();

			//Reset options to original state:
			this.State = state;
			_project = project;
			_parentScenario = parent;

			//Internally ensure that an Id exists, and project and parent are setup properly.
			//This stops null project/parent borking0them
			if (clonedScenario != null) {
				// Set again here, so the result has a fresh Id and the original project and parent
				// even if a subclass override of Clone() leaves them otherwise.
				clonedScenario._id = Guid.NewGuid();
				clonedScenario._project = project;
				clonedScenario._parentScenario = parent;
			}

			// Clone the runs in a new scenario - but only do this if required
			// => either the scenario is running Qualhymo or Simple Otthymo (so have no runs) or because
			// the user has requested not to clone the runs in the scenario
			if (copyRuns) {
				// Run groups live in the project, not in the scenario. Each group of this scenario
				// is cloned, pointed at the clone through ScenarioId, and added to
				// Project.RunGroups. A scenario with groups R1 and R2 therefore adds two more
				// groups to the project, both carrying the clone's Id.
				foreach(RunGroup run in this.ScenarioRuns.OfType<RunGroup>()) {
					RunGroup clonedRun = run.Clone() as RunGroup;
					clonedRun.ScenarioId = clonedScenario.Id;
					this.Project.RunGroups.Add(clonedRun);
				}
			}

			//Restore backup states for @Glyphs@ and @_glyphSummary@, if necessary:
			if (!copyGlyphs) {
				this._glyphs = backupGlyphs;
				this._glyphSummary = backupSummary;
			}

			return clonedScenario;
		}
		#endregion //Abtract and Virtual Methods


		#region Rain gauge Methods

		public virtual void AddRainGauge() {
            // Uses DefaultInputFile, which is null in this base class.
            this.AddRainGauge(this.DefaultInputFile);
        }



        public void AddRainGauge(InputFile inputFile, bool isDRMTRainGauge = false) {
            RainGauge raingauge = RainGauge.Create(isDRMTRainGauge);

            // Every gauge holds the same number of input files, one per storm slot, so a new gauge
            // copies the slot count of the first existing gauge. If that gauge holds 3 files, the
            // new gauge gets inputFile itself, then two clones, numbered 1 to 3. The first gauge
            // of a scenario gets just inputFile as number 1.
            if(this.RainGauges.Count > 0) {
                for(int i = 0; i < this.RainGauges[0].InputFiles.Count; i++) {
                    raingauge.AddInputFile(i == 0 ? inputFile : (InputFile)inputFile.Clone(), this, i + 1);
                }
            }
            else {
                raingauge.AddInputFile(inputFile, this, 1);
            }

            // The number is taken before the add, so with two gauges already present the new one
            // is named prefix + "RainGauge 3".
            raingauge.Name = raingauge.GetDefaultPrefix(this) + "RainGauge " + (RainGauges.Count + 1);
            RainGauges.Add(raingauge);
        }

        /// <summary>
        /// For water budget continuous 
        /// </summary>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
	    public void AddRainGauge(double longitude, double latitude) {
            // Without GIS this returns silently. Projection tries the coordinates as given, then
            // with latitude negated, then with longitude negated, then with both negated, keeping
            // the first non-empty point. If all four fail, it throws.
            if (!this.HasGIS || GISMap == null) return;

            IPoint point = null;
		    GenericLayer layer = this.GISMap.GetLocalLayer(typeof (Common.Raingauge));
		    if (layer != null && layer.ArcLayer != null)
		        point = global::GIS.BusinessObjects.GISFunctions.FromLongitudeLatitude(longitude, latitude, layer.ArcLayer);

            if (point == null || point.IsEmpty)
                point = global::GIS.BusinessObjects.GISFunctions.FromLongitudeLatitude(longitude, -latitude, layer.ArcLayer);

            if (point == null || point.IsEmpty)
                point = global::GIS.BusinessObjects.GISFunctions.FromLongitudeLatitude(-longitude, latitude, layer.ArcLayer);

            if (point == null || point.IsEmpty)
                point = global::GIS.BusinessObjects.GISFunctions.FromLongitudeLatitude(-longitude, -latitude, layer.ArcLayer);

            if (point == null || point.IsEmpty)
                throw new Exception("The longitude or latitude is invalid.");

            // The new rain gauge glyph takes the next free hydrograph number, and it is inserted
            // through an undo command. The selection is then replaced by the new glyph and the map
            // is redrawn.
            Glyph glyph = GlyphFactory.CreateGlyphInstance(typeof(Common.Raingauge), this.NextHydrographNumber(), this);
            glyph.Geometry = point;
            glyph.UpdateGeometryData();
            UndoRedo.InsertUndoRedo(new InsertGlyphCommand(this, glyph), true);
            this.ClearSelectedGlyphs();
            glyph.IsSelected = true;
            
            GISMap.Refresh(false);
        }

		/// <summary>
		///  This function refreshes the graphs tied up to a hydrology scenario, reverting back to its natural behaviour
		///  required for interscenario simulations
		/// </summary>
		/// <returns>void</returns>
		public virtual void ResetRaingauges() {}

		#endregion //Rain gauge Methods

		#region Deleteable
		/// <summary>
		/// Project and ParentScenario are cleared around base.Clone, so the copy neither drags in
		/// the whole project nor gets a cloned parent; both objects get them back afterwards. The
		/// scenario's State is restored because reading it during cloning may change it.
		/// </summary>
		public override VALRENOObject Clone() {
			VALRENO.State state = this.State;
			Scenario clonedScenario = null;
			Project project = _project;
			Scenario parent = _parentScenario;

			_project = null;
			_parentScenario = null;

			clonedScenario = (Scenario)base.Clone();
			// Reading clonedScenario.Runs also creates a default run, or reattaches the runs to
			// the clone when the first one lacks a Scenario.
			foreach(SimulationRun run in clonedScenario.Runs) {
				run.ID = Guid.NewGuid();
			}

			this.State = state;
			clonedScenario._id = Guid.NewGuid();

			_project = project;
			clonedScenario._project = project;

			_parentScenario = parent;
			clonedScenario._parentScenario = parent;

			return clonedScenario;
		}

		public override string ToString() {
            // Returns null for a scenario whose name was never set.
            return Name;
		}

		public IEnumerable<Glyph> FindGlyphs<T>() {
			// The source list is a distinct snapshot taken when the method is called. The type
			// filter runs when the result is enumerated, and results are still typed as Glyph.
			return from glyph in this.Glyphs.Distinct().ToList()
				   where glyph is T
				   select glyph;
		}
		#endregion //Deleteable

		#region Addision,Deletion
		public bool GlyphAdd(Glyph glyph, Unit unit = Unit.Metric, bool isContainedGlyph = false) {
			bool isSuccessful = false;

			try {
                // The glyph is tied to this scenario first, so the steps below see it. A GIS
                // failure then returns false with that link already made.
                glyph.Scenario = this;

                if (this.HasGIS && glyph.Geometry != null) {
					if (GISMap.AddGlyph(glyph, true) == null) {
						return false;
					}
				}
				string type = glyph.GetType().Name;

                // Only Otthymo scenarios convert. The unit argument names the unit the glyph's
                // values are in, and when it differs from the scenario's unit the glyph is
                // converted into the scenario's unit. For example, a metric glyph added to an
                // imperial scenario has its attributed numbers multiplied by their factors.
                if (this is VO3.BusinessObjects.Otthymo.ScenarioOtthymo) {
                    if ((this as VO3.BusinessObjects.Otthymo.ScenarioOtthymo).Unit == VO3.BusinessObjects.Unit.Imperial && unit == VO3.BusinessObjects.Unit.Metric) {
						ChangePropertyUnit(VO3.BusinessObjects.Unit.Imperial, glyph);
                    }
                    else if ((this as VO3.BusinessObjects.Otthymo.ScenarioOtthymo).Unit == VO3.BusinessObjects.Unit.Metric && unit == VO3.BusinessObjects.Unit.Imperial) {
						ChangePropertyUnit(VO3.BusinessObjects.Unit.Metric, glyph);
					}
				}

				// Assigning the gauge to itself runs that property's setter again, with its
				// current value, after the glyph has joined this scenario.
				if (glyph as VO3.BusinessObjects.Interfaces.IRainGauge != null) {
					(glyph as VO3.BusinessObjects.Interfaces.IRainGauge).RainGauge = (glyph as VO3.BusinessObjects.Interfaces.IRainGauge).RainGauge;
				}

				// The glyph is registered in the hydrograph index and GlyphSummary even when it is
				// a contained glyph. A type name missing from GlyphSummary throws here and lands
				// in the catch, returning false after the earlier steps have run.
				AddHydroGraphNumber(glyph);

				if (GlyphSummary[type].IndexOf(glyph) == -1) {
					GlyphSummary[type].Add(glyph);
				}

				// Contained glyphs stay out of Glyphs, the visual items and the connectors. A
				// glyph already in Glyphs is not added twice, so a repeated call only repeats the
				// registration steps above.
				if (Glyphs.IndexOf(glyph) == -1 && !isContainedGlyph) {
					Glyphs.Add(glyph);
					VisualItemSource.AddVisualObject(glyph);

					if (glyph.IsSelected && SelectedGlyphs.IndexOf(glyph) == -1) {
						SelectedGlyphs.Add(glyph);
					}
					//Manually add connectors to the Visual/GIS network
					foreach (Glyph childGlyph in glyph.ChildGlyphs) {
						// Each child link gets a connector in both the visual items and the GIS
						// map. GISMap is read here regardless of HasGIS, which creates the map if
						// it is absent.
						var connectorType = GIS.Layer.ConnectorLayer.GetConnectorType(glyph, childGlyph);
						GlyphConnector connector = new GlyphConnector(this, glyph, childGlyph, connectorType);
						VisualItemSource.AddVisualObject(connector);

						GISMap.AddConnector(glyph, childGlyph, false, connector);
					}
				}

				isSuccessful = true;
			}
			catch (Exception ex) {
				// Any exception is logged at debug level and reported as false, and steps done
				// before it stay done.
				Logger.Log.Debug(ex);
			}

			return isSuccessful;
		}

		/// <summary>
		/// Only marks the scenario Deleted.
		/// </summary>
		public virtual void Delete() {
            this.State = VALRENO.State.Deleted;
		}
		#endregion //Addision,Deletion

		#region Helper Methods
		/// <summary>
		/// Advances the counter until its string form is not a key in the hydrograph index, then
		/// returns it. With the counter at 3 and "4" and "5" taken, it tries 4 and 5, returns "6"
		/// and leaves the counter at 6. The number is not registered here; GlyphAdd does that
		/// through AddHydroGraphNumber, and the advanced counter keeps the next call from repeating
		/// it.
		/// </summary>
		public string NextHydrographNumber() {
            while (GlyphHydrographNumber.ContainsKey((++_currentHydrographNumber).ToString()));
            return _currentHydrographNumber.ToString();
		}
		#endregion //Helper Methods

        #region Simulation Helper Methods
        #region Save Simulation
        public IEnumerable<SimulationSummary> GetSimulationSummaries(Guid guid, int runNumber, bool isGetAllRuns) {
            IEnumerable<SimulationSummary> summaries = null;

            // With isGetAllRuns, the summaries of all runs are chained in run order, and an empty
            // Runs gives null. Otherwise runNumber is one-based: 1 reads Runs[0], and a number
            // outside 1..Count throws.
            if (isGetAllRuns) {
                foreach (SimulationRun run in this.Runs) {
	                var localRun = run;
	                summaries = summaries == null ? localRun.GetSimulationSummary(guid) : summaries.Concat(localRun.GetSimulationSummary(guid));
                }
            }
            else {
                summaries = this.Runs[runNumber - 1].GetSimulationSummary(guid);
            }

            return summaries;
        }

        public bool SaveSimulationTextSummaries(IEnumerable<Glyph> glyphs, bool isDetail, string outputpath) {
            bool saved = false;
            try {

                // FileMode.Create overwrites an existing output file. Runs come in name order, and
                // a run whose text file is missing is skipped. The path is a plain concatenation,
                // so TempFolderPath must end with a separator.
                using(FileStream outfileStream =  new FileStream(outputpath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
					foreach(VO3.BusinessObjects.Interfaces.IRunSimulationSummary run in this.ScenarioRuns.OfType<VO3.BusinessObjects.Interfaces.IRunSimulationSummary>().OrderBy(item => item.Name)) {
						
						//DetailedOutput -> detailed; else -> summary
						FileInfo fileInfo = new FileInfo(run.TempFolderPath + (isDetail ? "scenariodetail.txt" : "scenariosum.txt"));

						if(fileInfo.Exists) {
							// The name is padded to at least 15 characters, and the star border is
							// 17 characters longer, matching "** SIMULATION:" (14) plus " **" (3).
							// For run "Run 1", the padded title is 15 characters and each border
							// line is 32 stars.
							string title = run.Name.ToString().PadRight(15, ' ');
							byte[] title_b = System.Text.Encoding.ASCII.GetBytes(string.Format("{1}\n** SIMULATION:{0} **\n{1}\n", title, new string('*', 17 + title.Length)));
							outfileStream.Write(title_b, 0, title_b.Length);

							// Only text blocks that belong to glyphs in the given set are copied,
							// in the order the run lists them.
							IEnumerable<VO3.BusinessObjects.SimulationTextSummary> summaries = run.SimulationTextSummary.Where(item => glyphs.FirstOrDefault(glyph => glyph.Id == item.GlyphID) != null);
							using(FileStream infileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
								foreach(VO3.BusinessObjects.SimulationTextSummary summary in summaries) {
									// Each block is the byte range from the start offset up to,
									// but not including, the end offset in the run's detail or
									// summary file; offsets 120 and 480 copy 360 bytes. Whatever a
									// single Read call returns is what gets written.
									long startOffset = (isDetail) ? summary.DetailStartOffset : summary.SummaryStartOffset;
									long endOffset = (isDetail) ? summary.DetailEndOffset : summary.SummaryEndOffset;

									byte[] buffer = new byte[endOffset - startOffset];
									infileStream.Seek(startOffset, SeekOrigin.Begin);

									int read;
									if((read = infileStream.Read(buffer, 0, buffer.Length)) > 0) {
										outfileStream.Write(buffer, 0, read);
									}
								}
							}
						}
					}
				}
                // True only when every run was processed. Any exception is logged and returns
                // false, and it may leave a partly written file.
                saved = true;
            }
            catch (Exception ed) {
                Logger.Log.Debug(ed);
            }
            return saved;

        }
        #endregion //Save Simulation

	    #region Water budget
        public List<DataCollectionResult> GetData(IEnumerable<Glyph> selectedGlyphs) {
            var results = new List<DataCollectionResult>();

			//Iterate over formulas defined in @Formulas@, testing whether any Glyph implements @Glyph.TargetedGlyphType@. If so,
			//perform some calculation.
            try {
                // For every formula and every distinct target type name, each given glyph of
                // exactly that runtime type is evaluated and yields one result; subclasses do not
                // match. Type.GetType needs a name it can resolve, usually an assembly-qualified
                // one. A name it cannot resolve gives null and matches no glyph.
                foreach (Formula formula in this.Formulas) {
                    foreach (string glyphType in formula.TargetGlyphType.Distinct()) {
                        var targetType = Type.GetType(glyphType);
						foreach(Glyph glyph in selectedGlyphs.Where(item => item.GetType() == targetType)) {
							// The formula's Exception text is cleared before each run, so each
							// result carries only its own error.
							formula.Exception = string.Empty;
							formula.Execute(glyph, GISMap);
							results.Add(new DataCollectionResult(glyph, formula.TargetProperty, formula.TargetSubProperty, formula, formula.Output, formula.ExecutionSuccessful, formula.Exception));
						}
	                }
                }
            }
            catch (Exception e) {
                // An exception stops all remaining formulas, but the results gathered so far are
                // still returned.
                Logger.Log.Debug(e);
            }

			return results;
        }
	    #endregion

        #region Manage Hydrograph Number

        /// <summary>
        /// Reading GlyphHydrographNumber first builds the index from Glyphs, so a glyph already in
        /// Glyphs is usually listed and the call returns false. True means the glyph was newly
        /// listed under its current NHYD.
        /// </summary>
        public bool AddHydroGraphNumber(Glyph glyph) {
            bool isSuccessful = false;

            if (!GlyphHydrographNumber.ContainsKey(glyph.NHYD)) {
                GlyphHydrographNumber.Add(glyph.NHYD, new List<Glyph>());
            }

            if (GlyphHydrographNumber[glyph.NHYD].IndexOf(glyph) == -1) {
                GlyphHydrographNumber[glyph.NHYD].Add(glyph);
                isSuccessful = true;
            }

            return isSuccessful;
        }

        /// <summary>
        /// Removes the glyph from the list for its current NHYD. If NHYD changed since the glyph
        /// was added, the old entry remains. An empty list stays in place after the last removal,
        /// and one is also created for an unknown number.
        /// </summary>
        public bool RemoveHydroGraphNumber(Glyph glyph) {
            if (!GlyphHydrographNumber.ContainsKey(glyph.NHYD)) {
                GlyphHydrographNumber.Add(glyph.NHYD, new List<Glyph>());
            }
            return GlyphHydrographNumber[glyph.NHYD].Remove(glyph);
        }

        public bool ValidateHydroGraphNumber(Glyph glyph) {
            // True only when exactly one glyph uses this number. Unknown, shared or emptied
            // numbers give false.
            return GlyphHydrographNumber.ContainsKey(glyph.NHYD) && GlyphHydrographNumber[glyph.NHYD].Count == 1;
        }

        public Glyph GetGlyphByHydroGraphNumber(int nhyd) {
            // The int becomes its plain decimal string, so 7 finds key "7" but not "07".
            return this.GetGlyphByHydroGraphNumber(nhyd.ToString());
        }

        public Glyph GetGlyphByHydroGraphNumber(string nhyd) {
            Glyph glyph = null;

            if (GlyphHydrographNumber.ContainsKey(nhyd)) {
                // For a shared number, the first glyph listed for it is returned; null means the
                // number is unknown or its list is empty.
                glyph = GlyphHydrographNumber[nhyd].FirstOrDefault();
            }

            return glyph;
        }

        public Glyph GetGlyphByName(string name) {
            Glyph glyph = null;
            // Uses an exact, case-sensitive match. The first glyph in Glyphs order wins, and null
            // means no glyph matched.
            IEnumerable<Glyph> glyphs = this.Glyphs.Where(glyph2 => glyph2.Name.Equals(name));

            if (glyphs.Count() > 0) {
                glyph = glyphs.First();
            }

            return glyph;
        }
        #endregion //Manage Hydrograph Number

        #region Manage Rain gauge

        public void AddInputFile(InputFile inputFile) {
            // Each gauge receives its own copy, numbered after its existing files, so all gauges
            // keep the same count. The passed file is cloned before its first use, and each later
            // gauge gets a clone of the previous clone.
            foreach (RainGauge raingauge in RainGauges) {
                inputFile = (InputFile)inputFile.Clone();
                raingauge.AddInputFile(inputFile, this, raingauge.InputFiles.Count + 1);
            }
        }

        public void AddInputFile() {
            this.AddInputFile(this.DefaultInputFile);
        }

        public void RemoveRainGauge(RainGauge rainGauge) {
            // The last gauge cannot be removed: the user is told and nothing changes.
            if (RainGauges.Count == 1) {
				System.Windows.MessageBox.Show(Resources.SCENARIO_E_DELETELASTRAINGAUGE, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            int index = RainGauges.IndexOf(rainGauge);
            RainGauges.Remove(rainGauge);

			// Storm data in each run is kept in the same positions as the gauges, so the entry at
			// the removed gauge's index is dropped from every run. The check uses the first run's
			// count.
			if (Runs[0].StormDatas.Count > index) {
				foreach(SimulationRun simulationRun in Runs) {
					simulationRun.StormDatas.RemoveAt(index);
				}
			}
        }

		public virtual void RemoveInputFile(int stormIndex, InputFile inputFile) {
            // Each gauge must keep at least one input file. DeleteInputFileQuestion is used as a
            // format string with the one-based storm number, so subclasses must supply it.
            if (inputFile.RainGauge.InputFiles.Count == 1) {
                MessageBox.Show(DeleteInputFileErrorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if(MessageBox.Show(string.Format(DeleteInputFileQuestion, stormIndex + 1), "Delete Input file", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) {
                // The file at stormIndex is removed from every gauge. Runs are tied to storm
                // slots, so the run at that position is removed and later runs are renumbered
                // down. With four runs and stormIndex 1, i=3 and i=2 decrement RunNumber, then i=1
                // removes the second run, so the runs numbered 3 and 4 become 2 and 3.
                foreach(RainGauge raingauge in this.RainGauges) {
                    raingauge.InputFiles.RemoveAt(stormIndex);
                }

                // Walking downward makes the removal at stormIndex the last step, so the higher
                // indexes used before it still point at the same runs.
                for(int i = Runs.Count - 1; i >= stormIndex; i--) {
                    if(i == stormIndex) {
                        Runs.RemoveAt(stormIndex);
                    }
                    else {
                        Runs[i].RunNumber--;
                    }
                }
            }
		}
        #endregion Manage Rain gauge

        #region Manage Rain gauge

        /// <summary>
        /// Returns <code>true</code> if the current scenario is a child of the specified scenario.
        /// </summary>
        /// <param name="scenario"></param>
        /// <returns></returns>
		public bool IsChildOf(Scenario scenario) {
			// A scenario counts as a child of itself; otherwise the parent chain is followed
			// upward. With C under B under A, C.IsChildOf(A) asks B, whose parent is A, and
			// returns true. Passing null returns true for a scenario without a parent, since both
			// sides compare equal in the first test.
			if(scenario == this || this.ParentScenario == scenario) {
				return true;
			}
			else if(scenario == null || this.ParentScenario == null) {
				return false;
			}

			return this.ParentScenario.IsChildOf(scenario);
		}

        #endregion Manage Rain gauge

        #region Check errors

        public IEnumerable<VALRENOErrorWarning> GetVALRENOErrorsWarnings() {
			// Scenario-level errors come first, then each glyph's errors followed by its warnings.
			// The sequence is lazy, and Glyphs is copied when enumeration reaches the glyph part.
			foreach(string error in this.GetErrors()) {
				yield return new VALRENOErrorWarning(error, null, true);
			}
			// The licence's glyph limit stays an error when its text is absent (GetErrors drops an empty one).
			if(!this.IsLicenseValid && string.IsNullOrWhiteSpace(Resources.SCENARIO_E_LICENSE)) {
				yield return new VALRENOErrorWarning(string.Empty, null, true);
			}

			foreach(Glyph glyph in this.Glyphs.ToList()) {
				string[] arrayErrors = glyph.GetErrors();

				foreach(string error in arrayErrors) {
					yield return new VALRENOErrorWarning(error, glyph, true);
				}

				string[] arrayWarning = glyph.GetWarnings();

				foreach(string warning in arrayWarning) {
					yield return new VALRENOErrorWarning(warning, glyph, false);
				}
			}
		}

        /// <summary>
        /// Iterator function that can be used to return a list of all the errors and warnings found in a
        /// given Glyph. This function is called repeatedly to create a VALRENOError list for the Scenario
        /// </summary>
		/// <param name="getGenericFeatureErrorsWarnings">Indicates whether we should get errors and warnings from the Feature as well as the simulation aspects</param>
        public IEnumerable<VALRENOErrorWarning> GetGlyphErrorsWarnings(bool getGenericFeatureErrorsWarnings) {
            // Yields glyph errors and warnings alone, without the scenario-level checks. The
            // snapshot taken when enumeration reaches this loop shields it from changes to Glyphs.
            foreach (Glyph glyph in this.Glyphs.ToList()) 	{
                string[] arrayErrors = glyph.GetErrors();

                foreach (string error in arrayErrors) {
                    yield return new VALRENOErrorWarning(error, glyph, true);
                }

                string[] arrayWarning = glyph.GetWarnings();

                foreach (string warning in arrayWarning) {
                    yield return new VALRENOErrorWarning(warning, glyph, false);
                }
            }
        }
		#endregion //Check errors

		#region Selecton Methods
		public void ClearSelectedGlyphs() {
			// The selection is copied first, so the loop survives any change to SelectedGlyphs
			// caused while flags change.
			foreach(Glyph glyph in SelectedGlyphs.ToArray()) {
				glyph.IsSelected = false;
			}
		}

		public void SelectAllRuns() {
            // Only the runs' flags change here; the scenario raises no notification.
            foreach (SimulationRun run in Runs) {
                run.IsSelected = true;
			}
		}

		public void UnselectAllRuns() {
            foreach(SimulationRun run in Runs) {
                run.IsSelected = false;
			}
		}
		#endregion //Selecton Methods

		#region Validate Methods
		/// <summary>
		/// This method is not currently viable because the template "New Qualhymo Scenario will end up with the same name"
		/// </summary>
		/// <returns>A bool indicating a uniqueness (false is unique)</returns>
		public bool ValidateName() {
			// Equals is ordinal and case-sensitive, and a scenario already in Project.Scenarios
			// matches itself. Requires Project.
			return this.Project.Scenarios.Count(item => item.Name.Equals(this.Name)) > 0;
		}
		#endregion //Validate Methods

		#region Parallel Network Methods
		public void GlyphMove(IEnumerable<Glyph> glyphs, double deltaX, double deltaY) {
			// Glyphs are moved on thread-pool threads, so any work done by the Left and Top
			// setters runs off the calling thread and in no set order.
			System.Threading.Tasks.Parallel.ForEach(glyphs, 
				 delegate(Glyph obj) {
						obj.Left += deltaX;
						obj.Top += deltaY;
				}
			);
		}

		public void GlyphAdd(IEnumerable<Glyph> glyphs, Unit unit = Unit.Metric) {
			// Each glyph is added with the same source unit. Individual failures return false from
			// GlyphAdd and are not reported here.
			foreach(Glyph glyph in glyphs) {
				GlyphAdd(glyph, unit, isContainedGlyph: false);
			}
		}

		public void GlyphDelete(IEnumerable<Glyph> glyphs) {
			foreach(Glyph glyph in glyphs) {
				GlyphDelete(glyph);
			}
		}

		public void GlyphDelete(Glyph glyph) {
			// The glyph deletes itself first; when GIS is on, its feature is then removed from the
			// map.
			glyph.Delete(true);

			if(this.HasGIS) {
				GISMap.RemoveGlyph(glyph);
			}
		}

		public Dictionary<Glyph, List<Glyph>> GlyphCopy() {
			// Collects links between selected glyphs only: every selected glyph becomes a key, and
			// its list holds those of its children that are also selected.
			Dictionary<Glyph, List<Glyph>> relation = new Dictionary<Glyph, List<Glyph>>();
			Dictionary<Glyph, List<Glyph>> copyRelation = new Dictionary<Glyph, List<Glyph>>();
			Dictionary<Guid, Glyph> clonedGlyphDictionary = new Dictionary<Guid, Glyph>();

			foreach(Glyph parent in this.SelectedGlyphs) {
				if(!relation.ContainsKey(parent)) {
					relation.Add(parent, new List<Glyph>());
				}

				foreach(Glyph child in parent.ChildGlyphs) {
					if(child.IsSelected) {
						relation[parent].Add(child);
					}
				}
			}

			foreach(Glyph glyph in relation.Keys) {
				// Each glyph is cloned once, and the clones are relinked through the source Id,
				// which requires Glyph.Clone to keep the Id. The result is keyed by the clones and
				// is not added to the scenario, so later edits to the originals do not affect it.
				Glyph clonedGlyph = glyph.Clone() as Glyph;
				copyRelation.Add(clonedGlyph, new List<Glyph>());
				clonedGlyphDictionary.Add(clonedGlyph.Id, clonedGlyph);
			}

			foreach(Glyph key in relation.Keys) {
				foreach(Glyph value in relation[key]) {
					copyRelation[clonedGlyphDictionary[key.Id]].Add(clonedGlyphDictionary[value.Id]);
				}
			}

			return copyRelation;
		}

		public Dictionary<Glyph, Glyph> GlyphPasteCreateClonedCollection(Dictionary<Glyph, List<Glyph>> glyphConnectionCollection, System.Windows.Point Point) {
			Dictionary<Glyph, Glyph> clonedGlyphIndex = new Dictionary<Glyph, Glyph>();

			// Undo recording is off while clones are made and placed, so none of these changes are
			// recorded.
			VALRENOObject.EnableUndoRedo = false;
			double xMin = 0;
			double yMin = 0;
			int i = 0;

			foreach(Glyph glyph in glyphConnectionCollection.Keys) {
				Glyph clonedGlyph = glyph.Clone() as Glyph;
				// A fresh Id keeps the pasted glyph distinct from its source, and a hydrograph
				// number already in use is replaced by the next free one. Because the counter
				// advances, two clones never receive the same new number.
				clonedGlyph.Id = Guid.NewGuid();
				clonedGlyphIndex.Add(glyph, clonedGlyph);

				if (this.GlyphHydrographNumber.ContainsKey(clonedGlyph.NHYD)) {
					clonedGlyph.NHYD = this.NextHydrographNumber();
				}

				// xMin and yMin hold the first glyph's position, not a minimum. Each glyph keeps
				// its offset from that glyph, and the group is shifted so the first glyph lands at
				// Point. With the first glyph at (100, 50), another at (130, 70) and Point (400,
				// 300), the difference is (-30, -20), so the second glyph lands at (430, 320).
				if (i == 0) xMin = clonedGlyph.Left;
				if (i == 0) yMin = clonedGlyph.Top;

				// make the origin point of the copied glyphs to start from the point where the mouse pointed
				double diff_x = xMin - clonedGlyph.Left;
				double diff_y = yMin - clonedGlyph.Top;

				clonedGlyph.Left = Point.X - diff_x;
				clonedGlyph.Top = Point.Y - diff_y;

				i++;
			}

			VALRENOObject.EnableUndoRedo = true;

			return clonedGlyphIndex;
		}

		public void GlyphPaste(Dictionary<Glyph, List<Glyph>> glyphConnectionCollection, Dictionary<Glyph, Glyph> clonedGlyphIndex) {
			// Nothing is pasted when the link collection is empty, even if clonedGlyphIndex holds
			// glyphs.
			if(glyphConnectionCollection.Keys.Count <= 0) {
				return;
			}

			foreach(Glyph glyph in clonedGlyphIndex.Values) {
				// The clones are added with the scenario's own unit, so GlyphAdd does no unit
				// conversion for them.
				GlyphAdd(glyph, this.IsImperial ? Unit.Imperial : Unit.Metric, isContainedGlyph: false);
			}

			foreach(Glyph parent in glyphConnectionCollection.Keys) {
				foreach(Glyph child in glyphConnectionCollection[parent]) {
					// Both parent and child are looked up in clonedGlyphIndex, so every child in
					// the lists must also be a key. GlyphCopy ensures this by keeping only
					// selected children, which are themselves keys.
					clonedGlyphIndex[parent].AddLink(clonedGlyphIndex[child], false, child);
				}
			}
		}
		#endregion //Parallel Network Methods

		#region Factory Methods
		public static Scenario CreateScenario(Project project) {
			Scenario scenario = null;

			// Otthymo and continuous Otthymo take their unit from settings. SWMM maps a metric
			// setting to CMS and anything else to CFS. Qualhymo gets no unit here, and any other
			// project type returns null.
			switch(project.Type) {
				case ProjectType.ContinuousOtthymo:
					scenario = new COtthymo.ScenarioContinuousOtthymo(project);
                    (scenario as Otthymo.ScenarioOtthymo).Unit = Settings.Singleton.Unit;
					break;
				case ProjectType.Otthymo:
					scenario = new Otthymo.ScenarioOtthymo(project);
					(scenario as Otthymo.ScenarioOtthymo).Unit = Settings.Singleton.Unit;
					break;
				case ProjectType.Qualhymo:
					scenario = new Qualhymo.ScenarioQualhymo(project);
					break;
				case ProjectType.SWMM:
					scenario = new SWMM.ScenarioSWMM(project);
					(scenario as SWMM.ScenarioSWMM).Unit = Settings.Singleton.Unit == Unit.Metric ? SWMMUnits.CMS : SWMMUnits.CFS;
					break;
			}
			return scenario;
		}
		#endregion //Factory Methods
		#endregion
		#endregion //Methods

        #region Image Methods

        public BitmapImage ImageFromBuffer(Byte[] bytes) {
            // The stream is kept as StreamSource and not disposed: with the default cache option
            // the image may read from it after EndInit, and BufferFromImage reads it back later.
            MemoryStream stream = new MemoryStream(bytes);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            image.EndInit();

            return image;
        }

        public Byte[] BufferFromImage(BitmapImage imageSource) {
            // Only images with a StreamSource, such as those made by ImageFromBuffer, yield bytes;
            // other images, and empty streams, give null. The stream is rewound first. Disposing
            // the BinaryReader closes the stream, so the image's StreamSource can no longer be
            // read after this call.
            Stream stream = imageSource.StreamSource;

            Byte[] buffer = null;
            if (stream != null && stream.Length > 0) {
                stream.Position = 0;
                using (BinaryReader br = new BinaryReader(stream)) {
                    buffer = br.ReadBytes((Int32)stream.Length);
                }
            }

            return buffer;
        }

        #endregion //Image Methods

        #region Menu Options
        public Variable CreateVariable(string name) {
            // The variable is bound to this scenario's map but not added to Variables; AddVariable
            // does that. CreateFormula, by contrast, does add its formula.
            return new FeatureLayerVariable(name, this.GISMap);
        }

        public void AddVariable(Variable variable) {
            this.Variables.Add(variable);
        }

        public void AddFormula(Formula formula) { this.Formulas.Add(formula); }

        public Formula CreateFormula(string name, string script, ObservableCollection<Variable> requiredVariables,
			ObservableCollection<string> glyphType, string property, string subProperty) {
            Formula formula = new Formula(name, script, requiredVariables, glyphType, property, subProperty);
            this.Formulas.Add(formula);
            return formula;
        }

        public Variable ImportVariable(string path) {
            Variable variable = null;
            try {
                // Any failure, including a null result, shows an error box, is logged and returns
                // null.
                variable = Functions.OpenCompressedObject<Variable>(path, null);
                if(variable == null) {
                    throw new Exception("Unable to import Variable");
                }
            }
            catch (Exception e) {
                MessageBox.Show(Resources.VO3_E_IMPORTVARIABLE, Resources.VO3_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Log.Debug(e);
            }

            return variable;
        }

        public bool DuplicatesVariableExists(Variable variable) {
            // Other variables with the same name count, but the passed instance itself does not.
            // Names compare case-sensitively.
            return this.Variables.Any(item => variable != item && item.Name.Equals(variable.Name));
        }

        public IEnumerable<Variable> GetVariableByName(string name) {
            return this.Variables.Where(item => item.Name.Equals(name));
        }

        public bool DuplicatesFormulaExists(string name) {
            // No instance is excluded, so a formula already in Formulas finds its own name.
            return this.Formulas.Any(item => item.Name.Equals(name));
        }

        /// <summary>
        /// Given a glyph, convert the measurements for all that glyph's properties according to the parameter @unit@
        /// 
        /// @value@ should be an object whose properties are to be changed.
        /// </summary>
        /// <param name="unit">Should specify the final target unit - either metric or imperial</param>
        /// <param name="value">An object whose properties should be altered</param>
        protected void ChangePropertyUnit(VO3.BusinessObjects.Unit unit, Object value) {
			// ConvertedObjects is checked first, so each object is converted at most once and
			// cyclic references end the recursion.
			if (this.ConvertedObjects.IndexOf(value) < 0) {
				this.ConvertedObjects.Add(value);
				foreach (PropertyInfo prop in value.GetType().GetProperties()) {
					this.ChangePropertyUnit(unit, prop, value);
				}
			}
		}
        
        /// <summary>
        /// Call this function to convert a property into a specific unit. This function eventually
        /// ends in a recursive call to handle deep properties (re: ChangePropertyUnit). 
        /// </summary>
        /// <param name="unit">Should be either Unit.Metric or Unit.Imperial</param>
        /// <param name="prop">PropertyInfo from a glyph</param>
        /// <param name="glyph">Glyph</param>
        protected void ChangePropertyUnit(VO3.BusinessObjects.Unit unit, PropertyInfo prop, Object glyph) {
            Object[] objs = prop.GetCustomAttributes(typeof(PropertyUnitsAttribute), false);

            try {
                PropertyUnitsAttribute attribute = null;
                if (objs.Length != 0) {
                    attribute=((PropertyUnitsAttribute)objs[0]);
                }

			    // "Item" is skipped because indexers need arguments that GetValue is not given
			    // here.
			    if (prop.Name != "Item") {
					Object value = prop.GetValue(glyph, null);

					if (value != null) {
						// A property marked PropertyUnits(false) is left alone, nested objects
						// included. Decimal and Double values that carry the attribute are scaled:
						// multiplied by ConversionFactor toward imperial, divided toward metric,
						// then rounded to DecimalPlaces with Math.Round's default to-even rule.
						// With factor 3 and 2 places, 1.25 becomes 3.75, and 3.75 converts back to
						// 1.25. Other numeric types are never converted.
						if (attribute == null || attribute.ConvertUnits) {
							if (attribute != null && (value is Decimal || value is Double)) {
								if (value is Decimal) {
									if (unit == Unit.Imperial) {
										prop.SetValue(glyph, Math.Round(((Decimal)value) * ((Decimal)attribute.ConversionFactor), attribute.DecimalPlaces), null);
									}
									else {
										prop.SetValue(glyph, Math.Round(((Decimal)value) / ((Decimal)attribute.ConversionFactor), attribute.DecimalPlaces), null);
									}
								}
								else {
									if (unit == Unit.Imperial) {
										prop.SetValue(glyph, Math.Round(((Double)value) * attribute.ConversionFactor, attribute.DecimalPlaces), null);
									}
									else {
										prop.SetValue(glyph, Math.Round(((Double)value) / attribute.ConversionFactor, attribute.DecimalPlaces), null);
									}
								}
							}
							else if (value as VALRENOObject != null) {
								// Nested VALRENOObjects, and the VALRENOObject items of
								// collections, are converted recursively whether or not they carry
								// an attribute. Collection items are read through their default
								// collection view.
								this.ChangePropertyUnit(unit, value);
							}
							else if (value as System.Collections.ICollection != null) {
								foreach(VALRENOObject item in CollectionViewSource.GetDefaultView(value).OfType<VALRENOObject>()) {
									this.ChangePropertyUnit(unit, item);
								}
							}
						}
					}
				}
            }
            catch (Exception e) {
                // A failing property, for example one without a setter, is logged and skipped, and
                // the remaining properties still convert.
                Logger.Log.Debug(e);
            }
	    }

        #endregion //Menu Options

        public void ImportDefaultConfigurationFile() {
            try {
                // The file is looked up under the application's base directory, and nothing
                // happens when it is missing. Its variables are bound to this map and its formulas
                // appended, with no duplicate check. Items added before an error stay, and the
                // error text is shown in a message box.
                System.IO.FileInfo defConfigFile = new System.IO.FileInfo(AppDomain.CurrentDomain.BaseDirectory + "GIS\\DefaultFormula\\DefaultFormula.vom");

                if (defConfigFile.Exists) {
	                Configuration config = Configuration.Open(defConfigFile.FullName);

	                if (config != null) {
		                foreach (Variable variable in config.Variables) {
			                AddVariable(variable);
			                variable.Map = GISMap;
		                }
		                foreach (Formula formula in config.Formulas) {
			                AddFormula(formula);
		                }
	                }
	                
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        public override string this[string columnName] {
            get {
                // An empty or null columnName asks for the object-wide checks, the licence limit
                // and the name; "Name" asks for the name check alone, and any other column gives
                // an empty string. Messages are joined with newlines and the trailing one is
                // trimmed, so no error means "".
                string result = string.Empty;

				if(string.IsNullOrEmpty(columnName) && !this.IsLicenseValid) {
					// The licence text is formatted twice with MaxObjects, the outer pass applied
					// to the result of the first.
					result += string.Format(string.Format(VO3.BusinessObjects.Properties.Resources.SCENARIO_E_LICENSE, this.MaxObjects), this.MaxObjects) + Environment.NewLine;
				}

                if (string.IsNullOrEmpty(columnName) || columnName == "Name") {
                    // Because the Name setter rejects blank values, this fires only for a scenario
                    // whose name was never set.
                    if (string.IsNullOrEmpty(this.Name)) {
                        result += VO3.BusinessObjects.Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                return result.TrimEnd();
            }
        }
    }
}
