/*
 * Defines the LID glyph, a node in a hydrograph network that holds storage-layer size, native
 * soil, underdrain pipe, perforation and removal-efficiency settings for a property grid. The
 * glyph has up to two downstream links: an overflow (major) link and an underdrain (minor) link.
 * MajorFirst decides which index in ChildGlyphs plays which role. SimulateUnderdrain,
 * ValidateConnection and the child add and delete overrides keep those links consistent, creating
 * or deleting junction glyphs through undo/redo commands. For an orifice outlet, DepthCurve
 * rebuilds its depth-discharge table on every read: CalculateDepth fills the shared depth list
 * first, then CurveCalculation turns each depth into a flow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.WpfPropertyGrid;
using System.Collections.ObjectModel;

using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Schema;

using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.Properties;
using System.Windows.Forms;
using VO3.BusinessObjects.COtthymo;
using GIS.BusinessObjects.Attributes;

namespace VO3.BusinessObjects.Otthymo.LID
{
	/// <summary>
	/// Serialized through DataContract, so only the DataMember fields below survive a save and
	/// load. The GlyphGroup attribute places the class in the LID glyph group.
	/// </summary>
	[DataContract]
	[GlyphGroup(GlyphGroupType.LID)]
	public class LID : Glyph,IRemovalEfficiency
	{
		#region Fields (1)

		/// <summary>
		/// Time step in minutes behind DT; the indexer reports an error when it is zero or less.
		/// </summary>
		[DataMember]
		private Int32 _dt = 1;

        #region Soil
        /// <summary>
        /// Native soil texture; changing it through Texture also rewrites the infiltration rate
        /// below.
        /// </summary>
        [DataMember]
        protected SoilTextureType _soil_texture = SoilTextureType.Loam;
        /// <summary>
        /// Native soil infiltration rate behind SoilInfiltrationRate, starting at 0.051 to match
        /// the Loam default texture.
        /// </summary>
        [DataMember]
        private decimal _soil_infiltartion_rate = 0.051M;
        #endregion

        /// <summary>
        /// Set through SimulateUnderdrain; while true the glyph may keep a second child link for
        /// underdrain flow.
        /// </summary>
        [DataMember]
		private Boolean _underdrain;

		/// <summary>
		/// Storage-layer plan size; the Width and Length setters keep only values above zero.
		/// </summary>
		[DataMember]
		private decimal _width = 10;
		[DataMember]
		private decimal _length = 10;
		[DataMember]
		private decimal _height = 1;

		[DataMember]
		private decimal _porosity = 0.4M;


		/// <summary>
		/// Chooses how DepthCurve is produced: Orifice computes the curve from the pipe and
		/// perforation fields, and any other type keeps a table the user edits.
		/// </summary>
		[DataMember]
		private LIDOutletType _outletType = LIDOutletType.StageDischarge;
		/// <summary>
		/// Depth-discharge table; for an orifice outlet it is replaced on every read of DepthCurve.
		/// </summary>
		[DataMember]
		protected ObservableCollection<DepthDischarge> _depthCurve;
		/// <summary>
		/// Pipe invert, measured from the bottom of the storage layer; CalculateDepth and
		/// CurveCalculation add it to each depth to get the water level.
		/// </summary>
		[DataMember]
		private Double _invert;

		[DataMember]
		private decimal _pipeLength = 4;
		[DataMember]
		private double _diameter = 250;
		[DataMember]
		private decimal _manningCoefficient = 0.013M;
		[DataMember]
		private decimal _slope = 0.001M;
		/// <summary>
		/// Backing field for Qmax, the grid's maximum underdrain flow; it is separate from the
		/// computed QMax property further down.
		/// </summary>
		[DataMember]
		private decimal _qMax;

		/// <summary>
		/// Perforation settings: _xValue is perforations per row, _yValue is spacing and _dValue is
		/// perforation diameter.
		/// </summary>
		[DataMember]
		private double _xValue = 10;
		[DataMember]
		private double _yValue = 25;
		[DataMember]
		private double _dValue = 25;


		/// <summary>
		/// Number of perforation rows around the pipe; CurveCalculation pairs them into about half
		/// as many elevation levels.
		/// </summary>
		[DataMember]
		private int _pipeRows = 4;

		[DataMember]
		private decimal _orificeCoeff = 0.63M;

		/// <summary>
		/// Every computed orifice flow is divided by this factor, so 2 halves the curve.
		/// </summary>
		[DataMember]
		private int _safteyFactor = 1;
		/// <summary>
		/// Depths from the last orifice rebuild in DepthCurve, paired index by index with
		/// _qCurveList.
		/// </summary>
		[DataMember]
		private List<decimal> _heightList = new List<decimal>();
		/// <summary>
		/// Flows from the last orifice rebuild, one per entry of _heightList.
		/// </summary>
		[DataMember]
		private List<Double> _qCurveList = new List<double>();

		[DataMember]
		private ObservableCollection<LandUseGroup> _waterqualityEditor = new ObservableCollection<LandUseGroup>();
		/// <summary>
		/// True when ChildGlyphs[0] is the overflow (major) link and ChildGlyphs[1] is the
		/// underdrain; false swaps the two.
		/// </summary>
		[DataMember]
		private Boolean _overflowFirst = true;

		/// <summary>
		/// Minimum drawdown time in hours; the setter turns 0 into 24.
		/// </summary>
		[DataMember]
		private decimal _drawdown = 24;


		[DataMember]
		private double _tssEfficiency = 75;
		[DataMember]
		private double _phosphorousEfficiency = 60;
		/// <summary>
		/// Depth list shared by CalculateDepth, which fills it, and CurveCalculation, which reads
		/// it. The two must be called in that order.
		/// </summary>
		public List<decimal> _depthList = new List<decimal>();

		#endregion Fields

		#region Constructors (1)

		/// <summary>
		/// Routes the time step through the DT setter so the change is recorded and announced like
		/// any other edit.
		/// </summary>
		public LID()
		{
			this.DT = 1;
		}

      
        #endregion Constructors

		#region Properties

		/// <summary>
		/// Enabling underdrain adds a junction for the minor link if none exists. Disabling it runs
		/// ValidateConnection, which may delete that link or switch the option back on.
		/// </summary>
		[Category("General"), DisplayName("Underdrain ?"), Description("If outflow will be simulated when rating curve is exceeded."), PropertyOrder(10), ShowInAttributeTable]
		[VisibleInFormula(true)]
		[Browsable(true)]
		public virtual Boolean SimulateUnderdrain
		{
			get
			{
				return this._underdrain;
			}
			set
			{
				if (this._underdrain == value)
				{
					return;
				}
				// Records the change before the field is updated, so the old and new values are
				// both available to it.
				base.SetModified(this, "SimulateUnderdrain", this._underdrain, value);
				this._underdrain = value;

				// Creates a junction linked from this glyph so that a second child, the underdrain
				// target, exists right away.
				if (_underdrain == true && MinorFlowGlyph == null)
				{
					AddJunctionCommand(this, null);
				}

				// Runs after the field changes so that a false value can trigger removal of the
				// now-unused minor link.
				ValidateConnection();
				// Both link names are refreshed because adding or removing a child can change
				// which glyph each index resolves to.
				OnPropertyChanged("MinorFlow");
				OnPropertyChanged("MajorFlow");
				OnPropertyChanged("SimulateUnderdrain");
			}
		}

		/// <summary>
		/// Reconciles child links with a disabled underdrain. With two or more children, the user
		/// is asked to confirm deletion of the minor link. The link is deleted only when the user
		/// confirms and the minor glyph is an Otthymo Operation.Junction; otherwise underdrain is
		/// turned back on. With one child that is the minor glyph, that child is deleted without
		/// asking.
		/// </summary>
		public virtual void ValidateConnection()
		{

			// Only the disabled case is handled; when underdrain is on, neither branch applies and
			// nothing changes.
			if (ChildGlyphs.Count > 1 && SimulateUnderdrain == false)
			{
				if (System.Windows.Forms.MessageBox.Show("Connection to command " + MinorFlowGlyph.Name + " will been deleted", "Delete Link", System.Windows.Forms.MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
				{
					// Only the exact Operation.Junction type is deleted; any other minor glyph,
					// including a subclass, is kept by turning underdrain back on.
					if (MinorFlowGlyph.GetType() == typeof(Operation.Junction))
					{
						DeleteGlyph(MinorFlowGlyph);
					}
					else
					{
						// Re-enabling goes through the setter again. Underdrain is now true and a
						// minor glyph exists, so no junction is added and this method does nothing
						// on the second pass.
						SimulateUnderdrain = true;
					}
				}
				else
				{
					SimulateUnderdrain = true;
				}
			}
			else if (ChildGlyphs.Count == 1 && SimulateUnderdrain == false && ChildGlyphs[0] == MinorFlowGlyph)
			{
				// With a single child, MinorFlowGlyph equals ChildGlyphs[0] only when MajorFirst
				// is false, so this deletion happens only in that ordering.
				DeleteGlyph(MinorFlowGlyph);
			}

		}

		[Category("General"), Description("Overflow and Underdrainflow"), DisplayName("FLOW"), PropertyOrder(20), SwitchFlowEditor]
		[Browsable(false)]
		public virtual Boolean Flow
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		/// <summary>
		/// Changing the order raises notifications for both link names, since each name now
		/// resolves to the other child.
		/// </summary>
		[Browsable(false)]
		public Boolean MajorFirst
		{
			get
			{
				return this._overflowFirst;
			}
			set
			{
				this._overflowFirst = value;
				OnPropertyChanged("MajorFlow");
				OnPropertyChanged("MinorFlow");
			}
		}
		/// <summary>
		/// Hydrograph number (NHYD) of the overflow glyph, or null when that slot is empty.
		/// </summary>
		[IgnoreDataMember]
		[Browsable(false)]
		public virtual string MajorFlow
		{
			get
			{
				if (MajorFlowGlyph == null)
				{
					return null;
				}
				return MajorFlowGlyph.NHYD;
			}
			set
			{
				// Reconnects the child currently in the major slot to the glyph named by the new
				// value.
				this.ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow");
			}
		}
		/// <summary>
		/// Picks the overflow child by MajorFirst. When true it is index 0 and needs at least one
		/// child. When false it is index 1 and needs two children, so a lone child is treated as
		/// the underdrain.
		/// </summary>
		[Browsable(false)]
		public virtual Glyph MajorFlowGlyph
		{
			get
			{
				Glyph majorGlyph = null;
				if (MajorFirst && ChildGlyphs.Count > 0)
				{
					majorGlyph = this.ChildGlyphs[0];
				}
				else if (!MajorFirst && ChildGlyphs.Count > 1)
				{
					majorGlyph = this.ChildGlyphs[1];
				}
				return majorGlyph;
			}
			set
			{
			}
		}
		/// <summary>
		/// Hydrograph number of the underdrain glyph, or null when that slot is empty.
		/// </summary>
		[IgnoreDataMember]
		[Browsable(false)]
		public virtual string MinorFlow
		{
			get
			{
				if (MinorFlowGlyph == null)
				{
					return null;
				}
				return MinorFlowGlyph.NHYD;
			}
			set
			{
				// The current overflow glyph is saved so that reconnecting the minor link does not
				// swap the roles.
				Glyph oldMajor = MajorFlowGlyph;

				this.ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow");

				// If the old overflow glyph ended up first after reconnecting, MajorFirst stays
				// true; otherwise it becomes false so the old overflow is still read as major.
				MajorFirst = (oldMajor == ChildGlyphs.FirstOrDefault());
			}
		}
		/// <summary>
		/// Mirror of MajorFlowGlyph. When MajorFirst is true the underdrain is index 1 and needs
		/// two children; when false it is index 0.
		/// </summary>
		[Browsable(false)]
		public virtual Glyph MinorFlowGlyph
		{
			get
			{
				Glyph minorGlyph = null;
				if (MajorFirst && ChildGlyphs.Count > 1)
				{
					minorGlyph = ChildGlyphs[1];
				}
				else if (!MajorFirst && ChildGlyphs.Count > 0)
				{
					minorGlyph = ChildGlyphs[0];
				}
				return minorGlyph;
			}
			set
			{
			}
		}

		[Browsable(false)]
		public List<Glyph> ChildGlyphOrder { get; set; }

		/// <summary>
		/// Fixed labels and tooltips read by the flow switch editor for the overflow and underdrain
		/// fields.
		/// </summary>
		[Browsable(false)]
		public virtual string EditorSwitchToolTip
		{
			get
			{
				return "Switch overflow and Underdrainflow";
			}
		}
		[Browsable(false)]
		public virtual string EditorMajorLabel
		{
			get
			{
				return "Overflow:";
			}
		}
		[Browsable(false)]
		public virtual string EditorMajorToolTip
		{
			get
			{
				return "HydroGraph Number of Overflow";
			}
		}
		[Browsable(false)]
		public virtual string EditorMinorLabel
		{
			get
			{
				return "Underdrainflow:";
			}
		}
		[Browsable(false)]
		public virtual string EditorMinorToolTip
		{
			get
			{
				return "HydroGraph Number of Underdrainflow";
			}
		}
		[Browsable(false)]
		public virtual Glyph UnderdrainFlowGlyph
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		/// <summary>
		/// Shows and sets the hydrograph number of the first child. Setting it reconnects that
		/// child to the glyph with the given NHYD.
		/// </summary>
		[DisplayName("OUTLET"), Description("The NHYD of the outlet node"), Category("General"), PropertyOrder(5), MergableProperty(false), IgnoreDataMember]
		public virtual string Outlet
		{
			get
			{
				if (OutletNode == null)
				{
					return null;
				}
				else
				{
					return OutletNode.NHYD;
				}

			}
			set
			{
				ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
			}
		}
		/// <summary>
		/// Always the first child or null, whatever MajorFirst says, so it can be the underdrain
		/// glyph when MajorFirst is false.
		/// </summary>
		[Browsable(false)]
		public Glyph OutletNode
		{
			get
			{
				return ChildGlyphs.FirstOrDefault();
			}
		}

		/// <summary>
		/// The setter has no equality check, so assigning the same value still records a change and
		/// raises a notification.
		/// </summary>
		[Category("General"), DisplayName("DT [min]"), Description("Time Step"), PropertyOrder(8), ShowInAttributeTable]
		[Browsable(false)]
		[NumberRange(0, 1000, 0)]
		public virtual Int32 DT
		{
			get
			{
				return this._dt;
			}
			set
			{
				base.SetModified(this, "DT", this._dt, value);
				this._dt = value;
				OnPropertyChanged("DT");
			}
		}

        #region Native Soil

        #region Texture
        /// <summary>
        /// Assigning a new texture overwrites any infiltration rate typed in by hand with the rate
        /// that Soil.getInfiltrationRate returns for that texture.
        /// </summary>
        [Category("Native Soil"), DisplayName("Soil Texture"), Description("Description of soil base on relative content of sand, silt, clay particles"), PropertyOrder(78), VisibleInFormula(true), ShowInAttributeTable()]
        public virtual SoilTextureType Texture
        {
            get { return _soil_texture; }
            set
            {
                if (_soil_texture == value)
                {
                    return;
                }

                base.SetModified(this, "Texture", _soil_texture, value);
                _soil_texture = value;
                // The texture is stored and announced before the rate is recalculated, so
                // listeners see the new texture first.
                OnPropertyChanged("Texture");
                // calculate then shows it
                this.SoilInfiltrationRate = COtthymo.Soil.getInfiltrationRate(value);
                OnPropertyChanged("InfiltrationRate");
            }
        }
        #endregion

        #region InfiltrationRate
        /// <summary>
        /// Stored as entered; the grid's NumberRange and PropertyUnits attributes shape input and
        /// display, not this setter.
        /// </summary>
        [Category("Native Soil"), DisplayName("Infiltration rate"), Description("Rate which water moves through porous material"), NumberRange(0, 1, 0), PropertyOrder(79), PropertyUnits("m/hr", "ft/hr", 3.28084), VisibleInFormula(true), ShowInAttributeTable()]
        public virtual decimal SoilInfiltrationRate
        {
            get
            {
                return _soil_infiltartion_rate;
            }
            set
            {
                base.SetModified(this, "SoilInfiltrationRate", this._soil_infiltartion_rate, value);
                _soil_infiltartion_rate = value;
                OnPropertyChanged("SoilInfiltrationRate");
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The setter saves any value, with no range check of its own.
        /// </summary>
        [Category("Storage Layer"), DisplayName("Porosity"), Description("Fraction of void space (pores) in the storage layer"), RefreshProperties(RefreshProperties.All), PropertyOrder(55), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual decimal Porosity
		{
			get
			{
				return this._porosity;
			}
			set
			{
				if (this._porosity == value)
				{
					return;
				}
				base.SetModified(this, "Porosity", this._porosity, value);
				this._porosity = value;
				OnPropertyChanged("Porosity");
			}
		}

		/// <summary>
		/// Storage-layer depth; in the orifice case DepthCurve subtracts Invert from it to find how
		/// far the curve extends.
		/// </summary>
		[Category("Storage Layer"), DisplayName("Height"), Description("Depth of LID layer"), PropertyOrder(54), PropertyUnits("m", "ft", 3.2808399), RefreshProperties(RefreshProperties.All), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual decimal Height
		{
			get
			{
				return this._height;
			}
			set
			{
				if (this._height == value)
				{
					return;
				}
				base.SetModified(this, "Height", this._height, value);

				// A value of zero or less is not stored, so the previous height stays in place.
				if (value > 0)
				{
					this._height = value;
				}
				OnPropertyChanged("Height");
			}
		}

		/// <summary>
		/// Storage-layer width; a value of zero or less is not stored.
		/// </summary>
		[Category("Storage Layer"), DisplayName("Width"), Description("Width of LID layer"), PropertyOrder(52), PropertyUnits("m", "ft", 3.28084), RefreshProperties(RefreshProperties.All), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual decimal Width
		{
			get
			{
				return this._width;
			}
			set
			{
				if (this._width == value)
				{
					return;
				}
				base.SetModified(this, "Width", this._width, value);

				if (value > 0)
				{
					this._width = value;
				}
				OnPropertyChanged("Width");
			}
		}

		/// <summary>
		/// Storage-layer length; a value of zero or less is not stored.
		/// </summary>
		[Category("Storage Layer"), DisplayName("Length"), Description("Length of LID layer"), PropertyOrder(53), PropertyUnits("m", "ft", 3.28084), RefreshProperties(RefreshProperties.All), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual decimal Length
		{
			get
			{
				return this._length;
			}
			set
			{
				if (this._length == value)
				{
					return;
				}
				base.SetModified(this, "Length", this._length, value);

				if (value > 0)
				{
					this._length = value;
				}
				OnPropertyChanged("Length");
			}
		}
		/// <summary>
		/// Minimum drawdown time in hours; the setter accepts any value except 0, which it swaps
		/// for 24.
		/// </summary>
		[Category("Storage Layer"), DisplayName("Min Drawdown Time [hr]"), Description("Drawdown Time"), RefreshProperties(RefreshProperties.All), NumberRange(1, 120, 0), PropertyOrder(56), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual decimal Drawdown
		{
			get
			{
				return this._drawdown;
			}
			set
			{
				if (this._drawdown == value)
				{
					return;
				}
				// Zero is replaced by the 24 hour default before the change is recorded. Setting 0
				// when the value is already 24 still passes the earlier equality check and records
				// 24 again.
				if (value == 0)
				{
					value = 24;
				}
				
				base.SetModified(this, "Drawdown", this._drawdown, value);
				
				
				this._drawdown = value;
                
				OnPropertyChanged("Drawdown");
			}
		}
		/// <summary>
		/// Hidden from the grid by default; GetPropertiesAndBrowsables shows it only when
		/// underdrain is on.
		/// </summary>
		[Category("Underdrain"), DisplayName("Type"), MergableProperty(true), PropertyOrder(22), Browsable(false)]
		public LIDOutletType OutletType
		{
			get
			{
				return this._outletType;
			}
			set
			{
				if (this._outletType == value)
				{
					return;
				}

				base.SetModified(this, "OutletType", this._outletType, value);
				this._outletType = value;
				OnPropertyChanged("OutletType");
			}
		}
		/// <summary>
		/// In the orifice case the getter builds a fresh collection from the geometry on every
		/// read. For other outlet types it returns the stored table, seeding a five-point default
		/// when none exists.
		/// </summary>
		[Category("Underdrain"), DisplayName("Discharge Curve"), Description("Depth discharge curve for the underdrain, depth is defined from the bottom of the storage layer. Users can enter 0 discharge up to the invert of the subdrain, if perched."), MergableProperty(true), PropertyOrder(23), Browsable(false)]
		[CollectionEditor("Discharge Curve Editor", MaxRows = 100, DisplayChart = true, ChartTitle = "LID", ChartXAxis = "Depth", ChartYAxis = "Discharge", SortedColumnName = "Depth")]
		public virtual ObservableCollection<DepthDischarge> DepthCurve
		{
			get
			{

				// The orifice branch discards the cached lists and any stored table, then rebuilds
				// them from the current geometry.
				if (OutletType == LIDOutletType.Orifice)
				{
					if (_heightList.Count() > 0)
					{
						_heightList.Clear();
					}
					if (_qCurveList.Count() > 0)
					{
						_qCurveList.Clear();
					}


					// Head range is Height minus Invert, rounded to one decimal with banker's
					// rounding and floored at 0. For example, Height 1 and Invert 0.15 give 0.85,
					// which rounds to 0.8.
					decimal height = Math.Round(this.Height - (decimal)this.Invert, 1) < 0 ? 0 : Math.Round(this.Height - (decimal)this.Invert, 1);
					// Pavement adds the highest stage of its storage curve, if that curve has
					// points.
					if (this is Pavement && (this as Pavement).StorageCurve.Count > 0)
					{
						height = (this as Pavement).StorageCurve.Max(st => st.Stage) + height;
					}

					// EnhancedSwale adds its Depth on top of the storage-layer range.
					if (this is EnhancedSwale)
					{
						height = (this as EnhancedSwale).Depth + height;
					}
					// Bioretention adds its storage curve's top stage plus mulch and engineered
					// depths, but only when the storage curve has points.
					if (this is Bioretention)
					{
						// calculate strorage layer
						if ((this as Bioretention).StorageCurve.Count > 0)
							height = (this as Bioretention).StorageCurve.Max(st => st.Stage) + height + (this as Bioretention).MulchDepth + (this as Bioretention).EngineeredDepth;

					}
					// CalculateDepth must run first because CurveCalculation reads the _depthList
					// it fills.
					_heightList = CalculateDepth(height);
					// CurveCalculation returns one flow per depth; the loop below pairs the two
					// lists by index.
					_qCurveList = CurveCalculation();
					_depthCurve = new ObservableCollection<DepthDischarge>();
					// With the 0.8 example in metric units, the depths are 0, 0.1, ..., 0.8,
					// giving nine rows.
					for (int i = 0; i < _heightList.Count; i++)
					{
						_depthCurve.Add(new DepthDischarge() { Depth = Convert.ToDecimal(_heightList[i]), Discharge = Convert.ToDecimal(_qCurveList[i]) });
					}
				}
				else
				{
					// The default table is created only once; after that, user edits to the
					// non-orifice table are kept.
					if (this._depthCurve == null)
					{
						this._depthCurve = new ObservableCollection<DepthDischarge>();
						this._depthCurve.Add(new DepthDischarge() { Depth = 0.000m, Discharge = 0.000m });
						this._depthCurve.Add(new DepthDischarge() { Depth = 0.500m, Discharge = 0.020m });
						this._depthCurve.Add(new DepthDischarge() { Depth = 1.000m, Discharge = 0.030m });
						this._depthCurve.Add(new DepthDischarge() { Depth = 1.500m, Discharge = 0.040m });
						this._depthCurve.Add(new DepthDischarge() { Depth = 2.000m, Discharge = 0.050m });

					}
				}
				return this._depthCurve;
			}
			set
			{
				// Uses the SetModified overload that takes the old and new collections rather than
				// a property name.
				base.SetModified(this._depthCurve, value);
				this._depthCurve = value;
				OnPropertyChanged("DepthCurve");
			}
		}
		/// <summary>
		/// Pipe invert above the storage-layer bottom, in metres for metric projects.
		/// </summary>
		[Category("Underdrain"), DisplayName("Invert"), PropertyUnits("m", "ft", 3.28084), Description("Invert of the pipe"), RefreshProperties(RefreshProperties.All), PropertyOrder(24), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual Double Invert
		{
			get
			{
				return this._invert;
			}
			set
			{
				if (this._invert == value)
				{
					return;
				}
				base.SetModified(this, "Invert", this._invert, value);
				this._invert = value;
				OnPropertyChanged("Invert");
			}
		}
		[Category("Underdrain"), DisplayName("Length"), PropertyUnits("m", "ft", 3.28084), Description("Length of underdrain"), RefreshProperties(RefreshProperties.All), PropertyOrder(27), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual decimal PipeLength
		{
			get
			{
				return this._pipeLength;
			}
			set
			{
				if (this._pipeLength == value)
				{
					return;
				}
				base.SetModified(this, "PipeLength", this._pipeLength, value);
				this._pipeLength = value;
				OnPropertyChanged("PipeLength");
			}
		}
		/// <summary>
		/// Underdrain pipe diameter in millimetres. CurveCalculation uses it only as Diameter /
		/// Settings.Singleton.Radius.
		/// </summary>
		[Category("Underdrain"), DisplayName("Diameter"), PropertyUnits("mm", "in", 0.0393700787), Description("Diameter of underdrain pipe"), RefreshProperties(RefreshProperties.All), PropertyOrder(25), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual Double Diameter
		{
			get
			{
				return this._diameter;
			}
			set
			{
				if (this._diameter == value)
				{
					return;
				}
				base.SetModified(this, "Diameter", this._diameter, value);
				this._diameter = value;
				OnPropertyChanged("Diameter");
			}
		}

		[Category("Underdrain"), DisplayName("Manning's n"), Description("Manning’s Roughness Coefficient"), RefreshProperties(RefreshProperties.All), PropertyOrder(26), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual decimal ManningCoeff
		{
			get
			{
				return this._manningCoefficient;
			}
			set
			{
				if (this._manningCoefficient == value)
				{
					return;
				}
				base.SetModified(this, "ManningCoeff", this._manningCoefficient, value);
				this._manningCoefficient = value;
				OnPropertyChanged("ManningCoeff");
			}
		}
		[Category("Underdrain"), DisplayName("Slope"), Description("Slope of the underdrain (m/m)"), PropertyUnits("m/m", "ft/ft", 1D), RefreshProperties(RefreshProperties.All), PropertyOrder(29), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual decimal Slope
		{
			get
			{
				return this._slope;
			}
			set
			{
				if (this._slope == value)
				{
					return;
				}
				base.SetModified(this, "Slope", this._slope, value);
				this._slope = value;
				OnPropertyChanged("Slope");
			}
		}
		/// <summary>
		/// Grid value for maximum underdrain flow; nothing in this class reads it.
		/// </summary>
		[Category("Underdrain"), DisplayName("Max Flow"), PropertyUnits("m³/s", "ft³/s", 35.3146667), Description("Maximum flow allowed through underdrain"), RefreshProperties(RefreshProperties.All), PropertyOrder(28), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual decimal Qmax
		{
			get
			{
				return this._qMax;
			}
			set
			{
				if (this._qMax == value)
				{
					return;
				}
				base.SetModified(this, "Qmax", this._qMax, value);
				this._qMax = value;
				OnPropertyChanged("Qmax");
			}
		}

		/// <summary>
		/// Perforations per row; CurveCalculation multiplies each level's single-hole flow by it.
		/// </summary>
		[Category("Perforations"), DisplayName("Perforations/row"), Description("Number of perforations per row of perforations (#)"), RefreshProperties(RefreshProperties.All), PropertyOrder(1), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual Double XValue
		{
			get
			{
				return this._xValue;
			}
			set
			{
				if (this._xValue == value)
				{
					return;
				}
				base.SetModified(this, "XValue", this._xValue, value);
				this._xValue = value;
				OnPropertyChanged("XValue");
			}
		}

		[Category("Perforations"), DisplayName("Min Spacing"), Description("Minimum spacing between perforations"), PropertyUnits("mm", "in", 0.0393700787), RefreshProperties(RefreshProperties.All), PropertyOrder(3), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual Double YValue
		{
			get
			{
				return this._yValue;
			}
			set
			{
				if (this._yValue == value)
				{
					return;
				}
				base.SetModified(this, "YValue", this._yValue, value);
				this._yValue = value;
				OnPropertyChanged("YValue");
			}
		}

		/// <summary>
		/// Perforation diameter; CurveCalculation squares DValue / Settings.Singleton.Radius to get
		/// the hole area term.
		/// </summary>
		[Category("Perforations"), DisplayName("Diameter"), Description("Diameter of perforations"), PropertyUnits("mm", "in", 0.0393700787), RefreshProperties(RefreshProperties.All), PropertyOrder(4), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual Double DValue
		{
			get
			{
				return this._dValue;
			}
			set
			{
				if (this._dValue == value)
				{
					return;
				}
				base.SetModified(this, "DValue", this._dValue, value);
				this._dValue = value;
				OnPropertyChanged("DValue");
			}
		}

		/// <summary>
		/// Number of perforation rows. Every angle used by the orifice curve is a multiple of π /
		/// PipeRows.
		/// </summary>
		[Category("Perforations"), DisplayName("Number of Rows"), Description("Number of rows of perforations (#)"), RefreshProperties(RefreshProperties.All), PropertyOrder(5), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual int PipeRows
		{
			get
			{
				return this._pipeRows;
			}
			set
			{
				if (this._pipeRows == value)
				{
					return;
				}
				base.SetModified(this, "PipeRows", this._pipeRows, value);
				this._pipeRows = value;
				OnPropertyChanged("PipeRows");
			}
		}
		/// <summary>
		/// Discharge coefficient in the orifice flow formula used by CurveCalculation.
		/// </summary>
		[Category("Perforations"), DisplayName("Orifice coefficient"), Description("Orifice coefficient used in orifice equation. Recommended Value:  Imperial=0.378, Metric=0.63"), RefreshProperties(RefreshProperties.All), PropertyOrder(2), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual decimal OrificeCoeff
		{
			get
			{
				return this._orificeCoeff;
			}
			set
			{
				if (this._orificeCoeff == value)
				{
					return;
				}
				base.SetModified(this, "OrificeCoeff", this._orificeCoeff, value);
				this._orificeCoeff = value;
				OnPropertyChanged("OrificeCoeff");
			}
		}

		/// <summary>
		/// Divisor applied to every computed flow. The division is done in double arithmetic, so 0
		/// gives infinity or NaN rather than an exception.
		/// </summary>
		[Category("Perforations"), DisplayName("Safety Factor"), Description("Safety or Clogging factor applied to subdrain outflow (#)"), RefreshProperties(RefreshProperties.All), PropertyOrder(6), VisibleInFormula(true), ShowInAttributeTable()]
		[Browsable(false)]
		public virtual int SafteyFactor
		{
			get
			{
				return this._safteyFactor;
			}
			set
			{
				if (this._safteyFactor == value)
				{
					return;
				}
				base.SetModified(this, "SafteyFactor", this._safteyFactor, value);
				this._safteyFactor = value;
				OnPropertyChanged("SafteyFactor");
			}
		}


		/// <summary>
		/// Part of IRemovalEfficiency; defaults to 75 percent TSS removal.
		/// </summary>
		[Category("Water Quality Removal Efficiency"), DisplayName("TSS (%)"), Description("IF TSS Removal Efficiency value zero then TSS Removal Efficiency not calculated"), RefreshProperties(RefreshProperties.All), PropertyOrder(79), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual double TSSRemovalEfficiency
		{
			get
			{
				return _tssEfficiency;
			}
			set
			{
				if (_tssEfficiency == value)
				{
					return;
				}

				SetModified(this, "TSSRemovalEfficiency", _tssEfficiency, value);
				_tssEfficiency = value;
				OnPropertyChanged("TSSRemovalEfficiency");
			}
		}

		/// <summary>
		/// Part of IRemovalEfficiency; defaults to 60 percent phosphorus removal.
		/// </summary>
		[Category("Water Quality Removal Efficiency"), DisplayName("TP (%)"), Description("IF Phosphorous Removal Efficiency value zero then Phosphorous Removal Efficiency not calculated"), RefreshProperties(RefreshProperties.All), PropertyOrder(80), VisibleInFormula(true), ShowInAttributeTable()]
		public virtual double TPRemovalEfficiency
		{
			get
			{
				return _phosphorousEfficiency;
			}
			set
			{
				if (_phosphorousEfficiency == value)
				{
					return;
				}

				SetModified(this, "TPRemovalEfficiency", _phosphorousEfficiency, value);
				_phosphorousEfficiency = value;
				OnPropertyChanged("TPRemovalEfficiency");
			}
		}

		[Browsable(false)]
		public List<int> HeightList { get; set; }
		[Browsable(false)]
		public List<double> VolumeList { get; set; }

		/// <summary>
		/// Inflow type of the first parent glyph, or of null when the glyph has no parent.
		/// </summary>
		[Browsable(false)]
		public override int InflowType
		{
			get
			{
				return (int)base.GetInflowType(ParentGlyphs.Count > 0 ? ParentGlyphs[0] : null);
			}
		}
		#endregion Properties

		/// <summary>
		/// Angle of the first perforation level, π / PipeRows; with 4 rows this is π/4.
		/// </summary>
		[Description("angles 1 and 2 =")]
		[Browsable(false)]
		public Double Angle
		{
			get
			{
				return (1 * (Math.PI / PipeRows));
			}
		}
		/// <summary>
		/// Offset of the first level's centroid from the pipe centre: cos(Angle) times Diameter /
		/// Settings.Singleton.Radius.
		/// </summary>
		[Description("Vertical distance from center of pipe to center of perforation")]
		[Browsable(false)]
		public Double VerticalDis
		{
			get
			{
				return (Math.Cos(Angle) * (Diameter / Settings.Singleton.Radius));
			}
		}
		/// <summary>
		/// First level's centroid elevation, Invert plus Diameter / Radius minus VerticalDis. With
		/// 4 rows this is Invert + 0.293 × Diameter / Radius.
		/// </summary>
		[Description("Elevation of centroid of the orifice")]
		[Browsable(false)]
		public Double CentroidElev
		{
			get
			{
				return (Invert + Diameter / Settings.Singleton.Radius - VerticalDis);
			}
		}
		/// <summary>
		/// Second level's angle, Angle + 2π / PipeRows; with 4 rows this is 3π/4.
		/// </summary>
		[Description("angles 3 and 4 =")]
		[Browsable(false)]
		public Double LastAngle
		{
			get
			{
				return (Angle + 2 * (Math.PI / PipeRows));
			}
		}
		/// <summary>
		/// Offset for the second level, or 0 when its angle reaches π or more.
		/// </summary>
		[Description("")]
		[Browsable(false)]
		public Double Calcu1
		{
			get
			{ 
				if(LastAngle<Math.PI)
				return Math.Cos(LastAngle) * (Diameter / Settings.Singleton.Radius);
				return 0;
			}
		}
		/// <summary>
		/// Second level's centroid elevation, computed the same way as CentroidElev but from
		/// Calcu1.
		/// </summary>
		[Description("")]
		[Browsable(false)]
		public Double Calcu2
		{
			get
			{
				return Invert + Diameter / Settings.Singleton.Radius - Calcu1;
			}
		}
		/// <summary>
		/// Third level's angle, LastAngle + 2π / PipeRows, which is 5π / PipeRows.
		/// </summary>
		[Description("P5")]
		[Browsable(false)]
		public Double P5
		{
			get
			{
				return (LastAngle + 2 * (Math.PI / PipeRows));
			}
		}
		[Browsable(false)]
		public Double QMax
		{
			get
			{
				return (Double)(1m / ManningCoeff) * ((0) * Math.Pow(Diameter, 2)) * Math.Pow(((0) * Math.Pow(Diameter, 2) / (Math.PI * Diameter)), (0)) * Math.Pow(((Double)Slope), (0.5));
			
		}
		}

		#region Methods (3)



		/// <summary>
		/// Fills the shared _depthList from 0 upward in steps until the height is reached or
		/// passed, and returns that same list. An input of 0 or less yields just [0]. The last
		/// depth can exceed the input: metric 0.25 gives 0, 0.1, 0.2, 0.3.
		/// </summary>
		public List<decimal> CalculateDepth(decimal _height)
		{
			if (_depthList == null)
			{
				_depthList = new List<decimal>();
			}
			if (_depthList.Count() > 0)
			{
				_depthList.Clear();
			}
			// Depth 0 is always first, so the curve starts at zero head.
			_depthList.Add(0);
			decimal depth = 0.0M;
			// The do-while runs its body once even when the height is 0, but the inner check stops
			// anything from being added then.
			do
			{
				if (depth < _height)
				{
					// Imperial steps of 0.328 are rounded to one decimal after each addition, so
					// the depths run 0.3, 0.6, 0.9 and so on. The effective step is 0.3, not
					// 0.328.
					if (Settings.Singleton.Unit == VO3.BusinessObjects.Unit.Imperial)
					{
						this._depthList.Add(Math.Round(depth + 0.328M, 1));
						depth = Math.Round(depth + 0.328M, 1);

					}
					else
					{
						this._depthList.Add(Math.Round(depth + 0.100M, 1));
                        depth = Math.Round(depth + 0.100M, 1);
					}
				}
			} while (depth < _height);
			// Returns the field itself, so later calls to CalculateDepth clear and refill the list
			// the caller holds.
			return _depthList;
		}
		/// <summary>
		/// Sums orifice flow over the perforation levels for each depth in _depthList and divides
		/// by SafteyFactor. It returns one flow per depth, an empty list when there are no levels,
		/// or null if a level angle passes π. CalculateDepth must already have filled _depthList.
		/// </summary>
		public List<Double> CurveCalculation()
		{
			// Perforations lie in mirrored pairs, so levels = PipeRows/2 rounded away from zero: 4
			// rows give 2 levels and 5 rows give 3.
			Double levelCount = Math.Round(this.PipeRows / 2.00, MidpointRounding.AwayFromZero);
			List<Double> totalFlows = new List<Double>();
			List<Double> centroidElevL = new List<Double>();
			List<Double> verticalDisL = new List<Double>();
			List<Double> pAngle = new List<Double>();
			List<Double> flowList = new List<double>();
			// pAngle[i] grows by 2π / PipeRows per level: π/4 and 3π/4 for 4 rows, or π/5, 3π/5
			// and π for 5 rows.
			pAngle.Add(Angle);
			for (int index = 0; index < levelCount; index++)
			{
				List<Double> levelFlows = new List<Double>();

				// Level 0 reuses the VerticalDis and CentroidElev properties; later levels repeat
				// the same formula with their own angle.
				if (index == 0)
				{
					verticalDisL.Add(VerticalDis);
					centroidElevL.Add(CentroidElev);
				}
				else
				{
					pAngle.Add(pAngle[index - 1] + (2 * ((Math.PI) / PipeRows)));
					// Centroid elevation is Invert + r − r·cos(angle), where r is Diameter /
					// Radius. Angle π gives the highest level, Invert + 2r, and angles beyond π
					// stop the method.
					if (pAngle[index] <= Math.PI)
						verticalDisL.Add(Math.Cos(pAngle[index]) * (Diameter / Settings.Singleton.Radius));
					else
						return null;
					centroidElevL.Add((Invert + Diameter / Settings.Singleton.Radius) - verticalDisL[index]);
				}
				// Index walks the depths while index walks the levels, so levelFlows ends up with
				// one entry per depth.
				for (int Index = 0; Index < _depthList.Count; Index++)
				{
					// While the water level is below this level's centroid, its perforations give
					// no flow, so the entry stays 0.
					if (((Double)_depthList[Index] + Invert) < centroidElevL[index])
					{
						levelFlows.Add(0);
						continue;
					}
					// Per-level flow is XValue perforations times the orifice coefficient, the
					// hole area term π(D/Radius)² and √(2·g·head), where head is water level (depth
					// plus invert) minus the level's centroid.
					Double levelFlow = XValue * ((Double)OrificeCoeff * Math.PI * Math.Pow(DValue / Settings.Singleton.Radius, 2) * Math.Pow(2 * Settings.Singleton.Gravity * (((Double)_depthList[Index] + Invert) - centroidElevL[index]), 0.5));
					// Each level stands for two mirrored rows, so its flow is doubled. The
					// exception is an odd row count, where the top level at angle π is a single
					// row.
					if (PipeRows % 2 == 0)
					{
						levelFlow = levelFlow * 2;
					}
					else
					{
						// With 5 rows, levels 0 and 1 are doubled and level 2 at the top is not.
						if (index != (levelCount - 1))
						{
							levelFlow = levelFlow * 2;
						}
					}
					levelFlows.Add(levelFlow);
				}
				// The first level seeds totalFlows; later levels are added to it index by index,
				// which relies on every level having the same count.
				if (levelFlows.Count() > 0)
				{
					if (totalFlows.Count() == 0)
					{
						foreach (Double flow in levelFlows)
						{
							totalFlows.Add(flow);
						}
					}
					else
					{
						for (int i = 0; i < levelFlows.Count(); i++)
						{
							totalFlows[i] = (totalFlows[i] + levelFlows[i]);
						}
					}
				}
			}

			// With PipeRows at zero or less there are no levels, totalFlows stays empty and an
			// empty list is returned.
			if (totalFlows.Count() > 0)
			{
				if (flowList.Count() > 0)
				{
					flowList.Clear();
				}
				foreach (Double flow in totalFlows)
				{
					// Dividing by SafteyFactor lowers every point on the curve by the same ratio.
					flowList.Add(flow / SafteyFactor);
				}
			}
			return (flowList);
		}






		#endregion Methods

		#region Protected methods

		/// <summary>
		/// Passes null instead of the original glyph to the base, then refreshes both link names
		/// because the new child can shift the index each role resolves to.
		/// </summary>
		protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
		{
			base.AddChildGlyph(childGlyph, null);
			OnPropertyChanged("MajorFlow");
			OnPropertyChanged("MinorFlow");
		}
		/// <summary>
		/// After a child is removed, adjusts MajorFirst so the surviving underdrain keeps its role,
		/// and turns underdrain off if no minor link is left.
		/// </summary>
		protected override void DeleteChildGlyph(Glyph childGlyph)
		{
			// Captured before deletion because the indices shift once the child is removed.
			Glyph oldMinorGlyph = MinorFlowGlyph;

			base.DeleteChildGlyph(childGlyph);

			

			// If the old underdrain glyph is now first, MajorFirst becomes false so it is still
			// read as minor. If there was no underdrain, or it was removed, MajorFirst is true.
			this.MajorFirst = (oldMinorGlyph == null) || (oldMinorGlyph != ChildGlyphs.FirstOrDefault());
			// Clearing the option here goes through the setter, which runs ValidateConnection
			// again.
			if (MinorFlowGlyph == null && SimulateUnderdrain == true)
			{
				this.SimulateUnderdrain = false;
			}
		}
		/// <summary>
		/// Accepts a new child when there is none yet, or, with underdrain on, when there is only
		/// one. This caps children at one or two.
		/// </summary>
		protected override Boolean ValidateChildLink(Glyph childGlyph)
		{
			return (SimulateUnderdrain == true && ChildGlyphs.Count < 2) || ChildGlyphs.Count < 1;
		}

		#endregion Protected methods

		#region Public methods

		/// <summary>
		/// Underdrain links are drawn orange; the overflow link and any other child link are drawn
		/// red.
		/// </summary>
		public override Color GetLinkColor(IVisualObject childGlyph)
		{
			if (childGlyph == MinorFlowGlyph)
			{
				return Colors.Orange;
			}
			else
			{
				return Colors.Red;
			}
		}
		/// <summary>
		/// Adds grid visibility entries: underdrain fields show when underdrain is on, and pipe and
		/// perforation fields show only when the outlet is also Orifice. The base dictionary must
		/// not already hold these names, since Dictionary.Add throws on a duplicate key.
		/// </summary>
		public override Dictionary<String, Boolean> GetPropertiesAndBrowsables()
		{
			Dictionary<String, Boolean> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<String, Boolean>();
			// GreenRoof, RainGarden and Filter get the base entries only, so their underdrain
			// fields keep their attribute defaults.
			if (this is GreenRoof || this is RainGarden || this is Filter)
			{
				return dict;
			}
			// GetPropertyName takes the name from the lambda, so the keys follow the property
			// names if they are renamed.
			dict.Add(GetPropertyName<LIDOutletType>(() => this.OutletType), SimulateUnderdrain);
			dict.Add(GetPropertyName<ObservableCollection<DepthDischarge>>(() => this.DepthCurve), SimulateUnderdrain);
			dict.Add(GetPropertyName<Double>(() => this.Invert), SimulateUnderdrain);
			dict.Add(GetPropertyName<decimal>(() => this.PipeLength), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<Double>(() => this.Diameter), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<decimal>(() => this.ManningCoeff), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<decimal>(() => this.Slope), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<decimal>(() => this.Qmax), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<Double>(() => this.XValue), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<Double>(() => this.YValue), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<Double>(() => this.DValue), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<int>(() => this.PipeRows), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<decimal>(() => this.OrificeCoeff), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			dict.Add(GetPropertyName<int>(() => this.SafteyFactor), (SimulateUnderdrain && OutletType.Equals(LIDOutletType.Orifice)));
			return dict;
		}
		/// <summary>
		/// Creates a junction glyph, places it, inserts it through undo/redo and links parentGlyph
		/// to it; if childGlyph is given, it also links the junction to that child. The new glyph
		/// is returned even if a link fails, in which case the user sees a message box.
		/// </summary>
		public Glyph AddJunctionCommand(Glyph parentGlyph, Glyph childGlyph = null)
		{
			// With no children, the junction goes at this glyph's left and 100 below its top.
			// Otherwise it goes 100 right of the last child, vertically midway between that child
			// and this glyph.
			Double left = parentGlyph.ChildGlyphs.Count > 0 ? (this.ChildGlyphs.Last().Left + (100)) : this.Left;
			Double top = parentGlyph.ChildGlyphs.Count > 0 ? (this.ChildGlyphs.Last().Top + this.Top) / 2 : (Top + 100);

			// Continuous Otthymo projects get the COtthymo junction type; all others get the
			// Otthymo Operation junction.
			Type glyphType = typeof(VO3.BusinessObjects.Otthymo.Operation.Junction);
			if (this.Scenario.Project.Type == ProjectType.ContinuousOtthymo)
			{
				glyphType = typeof(VO3.BusinessObjects.COtthymo.Operation.Junction);
			}

			// The junction receives the scenario's next hydrograph number as its NHYD.
			var newGlyph = GlyphFactory.CreateGlyphInstance(glyphType.ToString(), Scenario.NextHydrographNumber(), this.Scenario);
			// When inserting between two glyphs, the junction is centred between this glyph and
			// the child, replacing the earlier position.
			if (childGlyph != null)
			{
				left = (childGlyph.Left + this.Left) / 2;
				top = (childGlyph.Top + Top) / 2;
			}
			newGlyph.Left = left;
			newGlyph.Top = top;
			// Inserting through UndoRedo makes the junction creation undoable alongside the links
			// added below.
			Scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(Scenario, newGlyph));
			if (this != null && newGlyph != null)
			{
				// The second link is attempted only after the parent-to-junction link succeeds.
				if (!Scenario.UndoRedo.InsertUndoRedo(new LinkGlyphCommand(Scenario, parentGlyph, newGlyph)))
				{
					System.Windows.MessageBox.Show("Unable to add Link between Commands", System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
				}
				else if (childGlyph != null && childGlyph != null && newGlyph != null)
				{
					if (!Scenario.UndoRedo.InsertUndoRedo(new LinkGlyphCommand(Scenario, newGlyph, childGlyph)))
					{
						System.Windows.MessageBox.Show("Unable to add Link between Commands " + newGlyph.Name + "and " + childGlyph.Name, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
					}
				}
			}
			return newGlyph;
		}
		/// <summary>
		/// For Chamber and Bioretention parents, puts a junction into the named flow slot
		/// (MajorFlow, MinorFlow or UnderdrainFlow) when that slot is empty or holds something
		/// other than an Otthymo Operation.Junction. Any other parent type or property name leaves
		/// the glyphs unchanged.
		/// </summary>
		public void AssignflowType(Glyph parentglyph, Glyph childGlyph, String propertyName)
		{
			Glyph MajorFlowGlyph1;
			Glyph MinorFlowFlowGlyph;

			// Only the MajorFlow case removes the existing parent-to-child link before inserting
			// the junction; the MinorFlow and UnderdrainFlow cases leave it in place.
			if (propertyName == "MajorFlow")
			{
				// Chamber is tested first, so a glyph that is both a Chamber and a Bioretention
				// takes the Chamber path in this branch.
				if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MajorFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MajorFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						parentglyph.DeleteLink(childGlyph);
						MajorFlowGlyph1 = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MajorFlowGlyph = MajorFlowGlyph1;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MajorFlow = MajorFlowGlyph1.NHYD;
						// Links the new junction to the child after its NHYD has been written to
						// the parent's flow property.
						MajorFlowGlyph1.AddLink(childGlyph, false);
					}

				}
				else if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Bioretention)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MajorFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MajorFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						parentglyph.DeleteLink(childGlyph);
						MajorFlowGlyph1 = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MajorFlowGlyph = MajorFlowGlyph1;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MajorFlow = MajorFlowGlyph1.NHYD;
						MajorFlowGlyph1.AddLink(childGlyph, false);
					}

				}

			}
			else if (propertyName == "MinorFlow")
			{

				// In this branch and the underdrain one, the Chamber and Bioretention tests are
				// separate ifs, so a glyph matching both would receive two junctions.
				if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MinorFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MinorFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						MinorFlowFlowGlyph = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MinorFlowGlyph = MinorFlowFlowGlyph;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).MinorFlow = MinorFlowFlowGlyph.NHYD;
						MinorFlowFlowGlyph.AddLink(childGlyph, false);
					}

				}
				if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Bioretention)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MinorFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MinorFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						MinorFlowFlowGlyph = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MinorFlowGlyph = MinorFlowFlowGlyph;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).MinorFlow = MinorFlowFlowGlyph.NHYD;
						MinorFlowFlowGlyph.AddLink(childGlyph, false);
					}

				}

			}
			else if (propertyName == "UnderdrainFlow")
			{

				if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).UnderdrainFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).UnderdrainFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						Glyph UnderdrainFlowGlyph = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).UnderdrainFlowGlyph = UnderdrainFlowGlyph;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Chamber.Chamber).UnderdrainFlow = UnderdrainFlowGlyph.NHYD;
						UnderdrainFlowGlyph.AddLink(childGlyph, false);

					}
				}
				if (parentglyph is VO3.BusinessObjects.Otthymo.LID.Bioretention)
				{
					if ((parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).UnderdrainFlowGlyph == null || (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).UnderdrainFlowGlyph.GetType() != typeof(Operation.Junction))
					{
						Glyph UnderdrainFlowGlyph = (parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).AddJunctionCommand(parentglyph, childGlyph);
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).UnderdrainFlowGlyph = UnderdrainFlowGlyph;
						(parentglyph as VO3.BusinessObjects.Otthymo.LID.Bioretention).UnderdrainFlow = UnderdrainFlowGlyph.NHYD;
						UnderdrainFlowGlyph.AddLink(childGlyph, false);
					}

				}

			}
		}
        #endregion

        #region Properties

        #region [IDataErrorInfo] Properties

        /// <summary>
        /// Returns an error string for a given property
        /// </summary>
        /// <param name="columnName">Property name</param>
        [Browsable(false)]
        public override string this[string columnName]
        {
            // Builds the error text for one property, or for all checks when the name is null or
            // empty, starting from the base errors. It also sets ErrorFlag as a side effect.
            get
            {

                var result = string.Empty;

                // Base errors come first so that this class's messages follow them.
                result += base[columnName];

                // The time-step check is keyed to "TimeStep", not "DT", so it runs only for that
                // name or for an empty name.
                if (string.IsNullOrEmpty(columnName) || (columnName == "TimeStep"))
                {
                    // Time Step
                    if (_dt <= 0)
                        result += Resources.HYDROGRAPH_E_TIMESTEP + Environment.NewLine;
                }

                // A glyph with no parent glyph has no source, which is reported as an error.
                if (string.IsNullOrEmpty(columnName) || (columnName == "ParentGlyphs"))
                {
                    //source 
                    if (ParentGlyphs.Count == 0)
                        result += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                }

                // trim end without param
                result = result.TrimEnd();

                // ErrorFlag follows the trimmed text, so the trailing newlines alone never mark
                // the glyph as in error.
                ErrorFlag = !string.IsNullOrEmpty(result);

                return result;
            }

        }

        #endregion Properties

        #endregion

    }

}
