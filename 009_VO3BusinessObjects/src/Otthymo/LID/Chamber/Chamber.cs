/*
 * Models an underground chamber storage element in the drainage network and keeps its design
 * inputs as serialized fields, shown in a property grid through attributes. Reading DepthStorage
 * recomputes the depth–storage curve by copying the inputs onto a separate helper object, and that
 * also updates Height and MaxStorage. Outgoing links hold up to three roles: a major (outflow)
 * glyph and an underdrain glyph kept in fields, and a minor glyph derived from whatever child is
 * left in ChildGlyphs. The SimulateOutflow and SimulateUnderdrain flags create or remove those
 * links, and they also decide how many links ValidateChildLink accepts. The same inputs feed the
 * indexer's errors, GetWarnings, a copy to the COtthymo chamber type and a flat float array from
 * GenerateParameters.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Properties;
using System.Linq;
using VO3.BusinessObjects.CustomEditors;

#endregion

namespace VO3.BusinessObjects.Otthymo.LID.Chamber
{
    /// <summary>
    /// Chamber class
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.LID)]
    public class Chamber : LID
    {

        #region Member Variables

        /// <summary>
        /// Rows behind DischargeStorage. The field stays null until that property is first read,
        /// which fills in six default rows. GetPropertiesAndBrowsables reads this field directly
        /// rather than the property.
        /// </summary>
        [DataMember]
        private ObservableCollection<DepthDischarge> _dischargeStorage;

        /// <summary>
        /// Holds the last depth–storage collection built. DepthStorage's getter replaces it with a
        /// freshly built collection on every read.
        /// </summary>
        [DataMember]
        private ObservableCollection<DepthStorage> _depthStorage;

        #endregion

        #region Properties

        [DataMember]
        private bool _outflow;

        [DataMember]
        private bool _underdrain;

        /// <summary>
        /// Cache for the minor role. The MinorFlowGlyph getter overwrites it on each read, so
        /// anything stored here lasts only until the next read.
        /// </summary>
        [DataMember]
        private Glyph _MinorFlowGlyph;

        [DataMember]
        private Glyph _underdrainFlowGlyph;

        /// <summary>
        /// Child glyph holding the major (outflow) role. MajorFlow shows its NHYD, and
        /// ValidateOutflowConnections removes it when outflow is switched off.
        /// </summary>
        [DataMember]
        private Glyph _majorFlowGlyph;

        /// <summary>
        /// Backs OutflowInvert. GenerateParameters writes it just before the -1 terminator, and the
        /// grid shows it only while SimulateOutflow is on.
        /// </summary>
        [DataMember]
        private double _outflowInvert;

        #endregion

        #region Public Properties

        [Category("General")]
        [DisplayName("Is there an impermeable liner?")]
        [Description(
            "Impermeable liner:Checked. No infiltration")]
        [PropertyOrder(9)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [Browsable(true)]
        public virtual bool Impermeable
        {
            get { return _impermeable_liner; }
            set
            {
                if (_impermeable_liner != value)
                {
                    // SetModified receives the old and the new value, so the call must come before
                    // the field is overwritten. Most setters in this class follow this order and
                    // skip both steps when the value is unchanged.
                    SetModified(this, "Impermeable", _impermeable_liner, value);

                    _impermeable_liner = value;

                   
                    // While this is true, GetPropertiesAndBrowsables hides Texture and
                    // SoilInfiltrationRate.
                    OnPropertyChanged("Impermeable");
         
                }
            }
        }

        [PropertyOrder(10)]
        [Description("If subdrain will be simulated when rating curve is exceeded.")]
        public override bool SimulateUnderdrain
        {
            get { return _underdrain; }
            set
            {
                if (_underdrain != value)
                {
                    SetModified(this, "SimulateUnderdrain", _underdrain, value);

                    _underdrain = value;

                    // Turning the underdrain on asks AddJunctionCommand for a junction only when
                    // no underdrain glyph is assigned; a glyph that is already referenced is
                    // reused.
                    if (_underdrain && UnderdrainFlowGlyph == null)
                    {
                        UnderdrainFlowGlyph = AddJunctionCommand(this, null);
                    }

                    // Runs on both transitions, but ValidateConnection only acts when the flag has
                    // just become false.
                    ValidateConnection();
                    OnPropertyChanged("SimulateUnderdrain");
                   

                }
            }
        }

        /// <summary>
        /// Removes the underdrain child while underdrain simulation is off and does nothing while
        /// it is on. A glyph whose runtime type is exactly Junction (GetType equality, so
        /// subclasses don't match) is deleted outright; any other type has only its link removed.
        /// It calls UnderdrainFlowGlyph.GetType() without a null test, so it expects a glyph to be
        /// assigned.
        /// </summary>
        public override void ValidateConnection()
        {
            if (!_underdrain)
            {
                if (UnderdrainFlowGlyph.GetType() == typeof(Junction))
                {
                    DeleteGlyph(UnderdrainFlowGlyph);
                }
                else
                {
                    DeleteLink(UnderdrainFlowGlyph);
                }
            }
                
        }

        [Category("General")]
        [DisplayName("Outflow ?")]
        [Description(
            "If outflow will be simulated when rating curve is exceeded.")]
        [PropertyOrder(11)]
        [ShowInAttributeTable("", "")]
        [VisibleInFormula(true)]
        [Browsable(true)]
        public virtual bool SimulateOutflow
        {
            get { return _outflow; }
            set
            {
                if (_outflow != value)
                {
                    SetModified(this, "SimulateOutflow", _outflow, value);

                    _outflow = value;

                    // Unlike SimulateUnderdrain, enabling outflow always requests a new junction
                    // and assigns it as the major glyph, replacing any earlier reference.
                    if (_outflow)
                    {
                        MajorFlowGlyph = AddJunctionCommand(this, null);
                    }

                    ValidateOutflowConnections();
                    OnPropertyChanged("SimulateOutflow");
                    // MinorFlow changes too, because the minor glyph is derived by excluding
                    // MajorFlowGlyph, so a new major glyph can change which child counts as minor.
                    OnPropertyChanged("MinorFlow");
                }
            }
        }

        /// <summary>
        /// Removes the major-flow child only when outflow is off and more than one child exists; a
        /// lone child is kept. It uses the same exact-Junction test as ValidateConnection to choose
        /// between DeleteGlyph and DeleteLink.
        /// </summary>
        public void ValidateOutflowConnections()
        {
            if (ChildGlyphs.Count > 1 && !_outflow)
            {
                if (MajorFlowGlyph.GetType() == typeof(Junction))
                {
                    DeleteGlyph(MajorFlowGlyph);
                }
                else
                {
                    DeleteLink(MajorFlowGlyph);
                }
            }

        }

        /// <summary>
        /// Flow, Width, Length and Height only pass through to the base class and are hidden from
        /// the grid. UpdateCurveValues still writes Height.
        /// </summary>
        [Browsable(false)]
        public override bool Flow { get { return base.Flow; } set { base.Flow = value; } }

        [Browsable(false)]
        public override string Outlet
        {
            // Always reads null, and any assigned value is discarded.
            get { return null; }
            set
            {
               
            }
        }

        [Category("Parameter")]
        [Description("MajorFlow")]
        [DisplayName("OutFlow")]
        [PropertyOrder(20)]
        [Browsable(false)]
        public override string MajorFlow
        {
            get
            {
                // Null when no major glyph exists; otherwise the NHYD of that child.
                if (MajorFlowGlyph == null)
                    return null;
                return MajorFlowGlyph.NHYD;
            }
            set
            {
                // ConnectGlyphChildViaProperty decides whether the connection to the given NHYD is
                // made. Only when it returns true is the major role re-resolved, by searching
                // ChildGlyphs for that NHYD, which yields null if no child matches.
                if (this.ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow"))
                    MajorFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();
            }
           
        }

        [Browsable(false)]
        public override Glyph MajorFlowGlyph
        {
            get { return _majorFlowGlyph; }
            set
            {

                _majorFlowGlyph = value;
                OnPropertyChanged("MajorFlowGlyph");
            }
        }

        [Category("Parameter")]
        [Description("MinorFlow")]
        [DisplayName("OverFlow")]
        [PropertyOrder(21)]
        [Browsable(false)]
        public override string MinorFlow
        {
            get
            {
                
                if (MinorFlowGlyph == null)
                    return null;
                return MinorFlowGlyph.NHYD;
            }
            set
            {
                // Starts from the current major glyph. If the connection succeeds, the local is
                // replaced by the newly chosen minor child, and MajorFirst then records whether
                // that glyph is the first child. Example with children [A, B] and major A: a
                // refused connection leaves A, which is first, so MajorFirst is true; connecting B
                // gives B, which is not first, so it is false.
                Glyph oldMajorFlowGlyph = MajorFlowGlyph;

                if (this.ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow"))
                {
                    // The chained assignment passes the found child itself to both targets; it
                    // does not re-read the MinorFlowGlyph getter.
                    oldMajorFlowGlyph = MinorFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();
                }

                MajorFirst = oldMajorFlowGlyph == ChildGlyphs.FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override Glyph MinorFlowGlyph
        {
            get
            {
                // Recomputed on every read as the first child that is neither the major nor the
                // underdrain glyph, and null when every child holds one of those roles. Example:
                // children [J1, J2, J3] with major J1 and underdrain J3 give J2.
                _MinorFlowGlyph = ChildGlyphs
                    .Where(
                        x =>
                        x != MajorFlowGlyph && x != UnderdrainFlowGlyph)
                    .FirstOrDefault();
                return _MinorFlowGlyph;
            }
            set
            {
                _MinorFlowGlyph = value;
                OnPropertyChanged("MinorFlowGlyph");
            }
        }

        [Category("Parameter")]
        [Description("UnderdrainFlow")]
        [DisplayName("UnderdrainFlow")]
        [PropertyOrder(22)]
        [Browsable(false)]
        public virtual string UnderdrainFlow
        {
            get
            {

                if (UnderdrainFlowGlyph == null)
                    return null;
                return UnderdrainFlowGlyph.NHYD;
            }
            set
            {
                // Same pattern as MajorFlow: the underdrain role moves to the matching child only
                // when the connection call succeeds.
                if (this.ConnectGlyphChildViaProperty<Glyph>(UnderdrainFlowGlyph, value, "UnderdrainFlow"))
                    UnderdrainFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();
            }
        }


        [Browsable(false)]
        public override Glyph UnderdrainFlowGlyph
        {
            get { return _underdrainFlowGlyph; }
            set
            {
                _underdrainFlowGlyph = value;
                OnPropertyChanged("UnderdrainFlowGlyph");
            }
        }

        [Browsable(false)]
        public override decimal Width { get { return base.Width; } set { base.Width = value; } }

        [Browsable(false)]
        public override decimal Length    { get { return base.Length; } set { base.Length = value; } }

        [Browsable(false)]
        public override decimal Height{ get { return base.Height; } set { base.Height = value; } }
      
        [Category("Chamber")]
        [Description("Voids in Stone (Porosity)(%)")]
        [PropertyOrder(74)]
        public override decimal Porosity
        {
            get { return _porosity; }
            set
            {
                // The indexer requires the value to be above 0 and at most 1; the 0.4 default
                // passes.
                if (_porosity != value)
                {
                    SetModified(this, "Porosity", _porosity, value);

                    _porosity = value;

                    OnPropertyChanged("Porosity");
                }
            }
        }

        [Category("Chamber")]
        [PropertyOrder(75)]
        [DisplayName("Min Drawdown Time [hr]")]
        public override decimal Drawdown { get { return base.Drawdown; } set { base.Drawdown = value; } }

        [Category("Chamber")]
        [DisplayName("Manufacturer")]
        [Description("Select Manufacturer to get chamber models")]
        [PropertyOrder(65)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual Company Company
        {
            // UpdateCurveValues computes a curve only for the one Company value it tests. For any
            // other value, the depth–storage table reduces to its zero row.
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    SetModified(this, "Company", _company, value);

                    _company = value;

                    OnPropertyChanged("Company");
                   
                }
            }
        }

        [Category("Chamber")]
        [DisplayName("Model")]
        [Description("Select StormTech Model Type from dropdown.")]
        [PropertyOrder(66)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual StormTechUnitType StormTechUnit              
        {
            // The selected model drives GetMinBottomArea, both stone-depth checks and whether
            // TotalEndCaps is shown.
            get { return _sUnit_type; }
            set
            {
                if (_sUnit_type != value)
                {
                    SetModified(this, "StormTechUnit", _sUnit_type, value);

                    _sUnit_type = value;

                    OnPropertyChanged("StormTechUnit");  
                }
            }
        }


        [Category("Chamber")]
        [DisplayName("Number of End Caps")]
        [Description("The total number of End Caps.")]
        [PropertyOrder(67)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(false)]
        public virtual int TotalEndCaps
        {
            // Counts only for MC3500 and MC4500: GetMinBottomArea adds an end-cap term for those
            // two models, and the grid shows this property only for them.
            get { return _stUnit_totalncaps; }
            set
            {
                if (_stUnit_totalncaps != value)
                {
                    SetModified(this, "TotalEndCaps", _stUnit_totalncaps, value);

                    _stUnit_totalncaps = value;

                    OnPropertyChanged("TotalEndCaps");
                }
            }
        }


        [Category("Chamber")]
        [DisplayName("Model")]
        [Description("Select Triton Model Type from dropdown.")]
        [PropertyOrder(66)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(false)]
        public virtual TritonUnitType TritonUnit
        {
            // Nothing in this class computes from this value; ToContinuousOTTHYMO only copies it
            // across.
            get { return _tUnit_type; }
            set
            {
                if (_tUnit_type != value)
                {
                    SetModified(this, "TritonUnit", _tUnit_type, value);

                    _tUnit_type = value;

                    OnPropertyChanged("TritonUnit");

                }
            }
        }

        [Category("Chamber")]
        [DisplayName("Number of Chambers")]
        [Description("Number of individual storage chambers used in design")]
        [PropertyOrder(67)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual int TotalUnits
        {
            // Multiplied by the per-model factor in GetMinBottomArea and passed to the curve
            // helper in UpdateCurveValues.
            get { return _chamber_total; }
            set
            {
                if (_chamber_total != value)
                {
                    SetModified(this, "TotalUnits", _chamber_total, value);
                    _chamber_total = value;

                    OnPropertyChanged("TotalUnits");
                }
            }
        }

        [Category("Chamber")]
        [DisplayName("Base of Stone Elevation")]
        [Description("Base of Stone/Storage Elevation.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(68)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual double Base
        {
            get { return _chamber_base; }
            set
            {
                if (_chamber_base != value)
                {
                    SetModified(this, "Base", _chamber_base, value);

                    _chamber_base = value;

                    OnPropertyChanged("Base");
                }
            }
        }

        [Category("Chamber")]
        [DisplayName("Depth of Stone Above Chambers")]
        [Description("Amount of stone between obvert of the chamber and the top of the storage layer")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(69)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual decimal AboveDepth
        {
            get { return _chamber_Adepth; }
            set
            {
                // ValidateStoneAboveChambers checks this against a per-model minimum of 100, 152
                // or 305.
                if (_chamber_Adepth != value)
                {
                    SetModified(this, "AboveDepth", _chamber_Adepth, value);

                    _chamber_Adepth = value;

                    OnPropertyChanged("AboveDepth");
                    
                }
            }
        }

        [Category("Chamber")]
        [DisplayName("Depth of Stone Below Chambers")]
        [Description("Amount of stone between the base of the systems and the invert of the storage chambers")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(70)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual decimal BelowDepth
        {
            get { return _chamber_Bdepth; }
            set
            {
                // ValidateStoneBelowChambers checks this against a per-model minimum of 229, 152
                // or 100.
                if (_chamber_Bdepth != value)
                {
                    SetModified(this, "BelowDepth", _chamber_Bdepth, value);

                    _chamber_Bdepth = value;

                    OnPropertyChanged("BelowDepth");
                }
            }
        }


        [Category("Chamber")]
        [DisplayName("Min Bottom Area")]
        [Description("Bottom footprint area of the underground storage layer")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [PropertyOrder(72)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual double BottomArea
        {
            get { return _chamber_Area; }
            set
            {
                // Unlike most setters here, this one records a modification and raises a change on
                // every assignment, even of an equal value. GetWarnings compares the field with
                // GetMinBottomArea.
                SetModified(this, "BottomArea", _chamber_Area, value);

                _chamber_Area = value;

                OnPropertyChanged("BottomArea");
            }
        }

        [Category("Chamber")]
        [DisplayName("Max Storage Volume")]
        [Description("Maximum volume provided with current system design. Max storage is automatically calculated with the input parameters")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        [PropertyOrder(71)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(true)]
        public virtual double MaxStorage
        {
            get { return _chamber_MaxStorage; }
            set
            {
                // UpdateCurveValues overwrites this with the helper's result whenever it computes
                // a curve, which happens on every DepthStorage read for the matching company.
                if (_chamber_MaxStorage != value)
                {
                    SetModified(this, "MaxStorage", _chamber_MaxStorage, value);

                    _chamber_MaxStorage = value;

                    OnPropertyChanged("MaxStorage");
                }
            }
        }


        [Category("Chamber")]
        [DisplayName("Depth-Storage Rating Curve")]
        [Description("Depth-Storage Table")]
        [MergableProperty(true)]
        [PropertyOrder(73)]
        [Browsable(true)]
        [CollectionEditor("Depth Storage Editor", MaxRows = 300, DisplayChart = true, ChartTitle = "Chamber",
            ChartXAxis = "Storage", ChartYAxis = "Depth", SortedColumnName = "Depth",
            IsEditable = false)]
        public virtual ObservableCollection<DepthStorage> DepthStorage
        {
            get
            {
                // Every read reruns UpdateCurveValues and builds a new collection: a (0, 0) row
                // followed by one row per computed depth, pairing depthList[i] with sysVolume[i].
                // The result therefore has depthList.Count + 1 rows. Example: depths [100, 200]
                // with volumes [5.0, 12.5] give (0, 0), (100, 5.0), (200, 12.5).
                UpdateCurveValues();
                _depthStorage = new ObservableCollection<DepthStorage>();
                _depthStorage.Add(new DepthStorage{Depth = 0, Storage = 0});
                for (int i = 0; i < depthList.Count(); i++)
                {
                    // sysVolume is indexed by depthList positions, so it must hold at least as
                    // many entries as depthList.
                    int depth = depthList[i];
                    decimal volume = Convert.ToDecimal(sysVolume[i]);
                    _depthStorage.Add(new DepthStorage {Depth = depth, Storage = volume});
                }
                return _depthStorage;
            }
            set
            {
                // The assigned collection is replaced by the next read of the getter; the editor
                // attribute marks the table as not editable.
                SetModified(_depthStorage, value);

                _depthStorage = value;

                OnPropertyChanged("DepthStorage");
            }
        }

        [Category("Chamber")]
        [DisplayName("Number of Rows")]
        [Description("Number of Rows of Chambers")]
        [PropertyOrder(67)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(false)]
        public virtual int UnitRows
        {
            get { return _tUnit_nRows; }
            set
            {
                if (_tUnit_nRows != value)
                {
                    SetModified(this, "UnitRows", _tUnit_nRows, value);

                    _tUnit_nRows = value;

                    OnPropertyChanged("UnitRows");
                }
            }
        }

        [Category("Chamber")]
        [DisplayName("System Footprint")]
        [Description("System Footprint")]
        [PropertyOrder(67)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(false)]
        public virtual double UnitFootPrint
        {
            get { return _tUnit_Sprint; }
            set
            {
                // UnitRows and UnitFootPrint are hidden, and this class only copies them across in
                // ToContinuousOTTHYMO.
                if (_tUnit_Sprint != value)
                {
                    SetModified(this, "SPrint", _tUnit_Sprint, value);

                    _tUnit_Sprint = value;

                    OnPropertyChanged("SPrint");
                }
            }
        }

        [Category("Outflow")]
        [DisplayName("Invert")]
        [PropertyUnits("m", "ft", 3.28084, 3)]
        [Description("Invert of the pipe")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(56)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        [Browsable(false)]
        public double OutflowInvert
        {
            get { return _outflowInvert; }
            set
            {
                if (_outflowInvert != value)
                {
                    SetModified(this, "OutflowInvert", _outflowInvert, value);

                    _outflowInvert = value;

                    OnPropertyChanged("OutflowInvert");
                }
            }
        }

        [Category("Outflow")]
        [DisplayName("Outflow Depth-Discharge Rating Curve")]
        [Description("Discharge-Storage Table")]
        [MergableProperty(true)]
        [PropertyOrder(57)]
        [Browsable(false)]
        [CollectionEditor("Discharge Storage Editor", MaxRows = 20, DisplayChart = true,
            ChartTitle = "Chamber", ChartXAxis = "Depth", ChartYAxis = "Discharge", SortedColumnName = "Depth")]
        public virtual ObservableCollection<DepthDischarge> DischargeStorage
        {
            get
            {
                // Builds the six default rows only when the field is null. Later reads return the
                // same instance, so edits made to it persist.
                if (_dischargeStorage == null)
                {
                    _dischargeStorage = new ObservableCollection<DepthDischarge>();
                    _dischargeStorage.Add(new DepthDischarge {Depth = 0, Discharge = 0});
                    _dischargeStorage.Add(new DepthDischarge { Depth = 0.279M, Discharge = 0.010M });
                    _dischargeStorage.Add(new DepthDischarge { Depth = 0.406M, Discharge = 0.020M });
                    _dischargeStorage.Add(new DepthDischarge { Depth = 0.559M, Discharge = 0.030M });
                    _dischargeStorage.Add(new DepthDischarge { Depth = 0.762M, Discharge = 0.040M });
                    _dischargeStorage.Add(new DepthDischarge { Depth = 1.3M, Discharge = 0.050M });
                }

                return _dischargeStorage;
            }
            set
            {
                // Uses the SetModified overload that takes the old and new collections rather than
                // a property name.
                SetModified(_dischargeStorage, value);

                _dischargeStorage = value;

                OnPropertyChanged("DischargeStorage");

            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Field defaults select the first model type and a fixed set of chamber dimensions. The
        /// [mm] and [m^2] notes mark units for the stone depths and the area.
        /// </summary>
        [DataMember]
        protected Company _company = Company.StormTech;

        [DataMember]
        protected StormTechUnitType _sUnit_type = StormTechUnitType.DC780;

        [DataMember]
        protected TritonUnitType _tUnit_type = TritonUnitType.C10;

        [DataMember]
        private int _tUnit_nRows = 52;

        [DataMember]
        private int _chamber_total = 900;

        [DataMember]
        private double _chamber_base = 100.0;

        [DataMember]
        private Decimal _chamber_Adepth = 152;               // [mm]

        [DataMember]
        private decimal _chamber_Bdepth = 152;                // [mm]

        [DataMember]
        private double _tUnit_Sprint = 64448.0;

        [DataMember]
        private bool _impermeable_liner = true;

        [DataMember]
        private double _chamber_Area = 100.0;                    // [m^2]

        [DataMember]
        private double _chamber_MaxStorage = 1.0;

        [DataMember]
        private int _stUnit_totalncaps = 1;

        [DataMember]
        private Decimal _porosity = 0.4M;

        #endregion


        /// <summary>
        /// Clears both curve lists, then recomputes only when Company matches. In that case it
        /// builds a helper, copies the inputs onto it, has it compute, and adopts its height list,
        /// volume list and MaxStorage. For any other company both lists stay empty and Height and
        /// MaxStorage are left untouched.
        /// </summary>
        public void UpdateCurveValues()
        {
            if (depthList.Count > 0) 
                depthList.Clear();
            if (sysVolume.Count > 0)
                
                sysVolume.Clear();

            if (this.Company == Company.StormTech)
            {
                StormTech st = new StormTech();
                CopyBasicInformation(st);
                st.Company = this.Company;
                st.StormTechUnit = StormTechUnit;
                st.BottomArea = BottomArea;
                st.AboveDepth = AboveDepth;
                st.BelowDepth = BelowDepth;
                st.TotalUnits = TotalUnits;
                st.TotalEndCaps = TotalEndCaps;
                st.Porosity = Porosity;
                st.UpdateCurve(st);
         
                depthList = st.HeightList;
                // Height becomes the last depth divided by 1000 and rounded to one decimal;
                // Math.Round on decimal rounds a midpoint to the even digit. Example: 1067 gives
                // 1.067, which rounds to 1.1. An empty list keeps the current Height.
                Height = depthList.Count > 0 ? Math.Round(((Decimal)depthList.LastOrDefault()) / 1000, 1) : Height;
                sysVolume = st.VolumeList;

                // The MaxStorage setter records a change only when the helper's value differs from
                // the stored one.
                MaxStorage = st.MaxStorage;
            }
        }
        /// <summary>
        /// Serialized results of the last curve computation. The two lists are read index by index,
        /// so they must stay aligned.
        /// </summary>
        [DataMember]
        List<int> depthList = new List<int>();
        [DataMember]
        List<Double> sysVolume = new List<Double>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Chamber"/> class.
        /// </summary>
        public Chamber()
        {
            // Default removal efficiencies, written near the end of GenerateParameters.
            TSSRemovalEfficiency = 75;
            TPRemovalEfficiency = 60;
        }

        #region Overriden Methods

        /// <summary>
        /// Adds the child glyph.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <param name="originalGlyph">The original glyph.</param>
        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            base.AddChildGlyph(childGlyph, originalGlyph);

            // When the new child replaces originalGlyph, whichever role held a glyph with the same
            // NHYD moves to the new child, checking major before underdrain. The minor role needs
            // no transfer because it is derived from ChildGlyphs.
            if (originalGlyph != null)
            {
                if (MajorFlowGlyph != null && MajorFlowGlyph.NHYD == originalGlyph.NHYD)
                {
                    MajorFlowGlyph = childGlyph;
                }
                else if (UnderdrainFlowGlyph != null && UnderdrainFlowGlyph.NHYD == originalGlyph.NHYD)
                {
                    UnderdrainFlowGlyph = childGlyph;
                }
            }

            // Raised whether or not a role moved, so every link name and glyph binding is re-read
            // after any add.
            OnPropertyChanged("MajorFlow");
            OnPropertyChanged("MinorFlow");
            OnPropertyChanged("UnderdrainFlow");
            OnPropertyChanged("MajorFlowGlyph");
            OnPropertyChanged("UnderdrainFlowGlyph");
        }

        /// <summary>
        /// Deletes the child glyph.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            // The glyph is removed from ChildGlyphs before the role checks. The roles are then
            // tested in the order minor, underdrain, major, and only the first match is cleared.
            ChildGlyphs.Remove(childGlyph);

            if (MinorFlowGlyph == childGlyph)
            {
                MinorFlowGlyph = null;
                MinorFlow = "";
            }
            else if (UnderdrainFlowGlyph == childGlyph)
            {
                // The simulate flag is switched off through its setter, whose validation runs
                // while the deleted child is still the assigned glyph; the reference and the name
                // are cleared afterwards.
                SimulateUnderdrain = false;
                UnderdrainFlowGlyph = null;
                UnderdrainFlow = "";
            }
            else if (MajorFlowGlyph == childGlyph)
            {
                SimulateOutflow = false;
                MajorFlowGlyph = null;
                MajorFlow = "";
            }

        }

        /// <summary>
        /// Validates the child link.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns></returns>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Returns whether another link may be added. The limit is two children with either
            // flag on, three with both on, and one with neither. Example with both flags on and
            // two children: the first two tests fail because 2 < 2 is false, and the third passes,
            // giving true.
            if (SimulateOutflow && ChildGlyphs.Count < 2)
            {
                return true;
            }
            if (SimulateUnderdrain && ChildGlyphs.Count < 2)
            {
                return true;
            }

            if (SimulateUnderdrain && SimulateOutflow && ChildGlyphs.Count < 3)
            {
                return true;
            }
            return ChildGlyphs.Count < 1;
        }

        /// <summary>
        /// Gets the color of the link.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns></returns>
        public override Color GetLinkColor(IVisualObject childGlyph)
        {
           
            // The minor link is red and the underdrain link orange; the major link and any other
            // child are black. MinorFlowGlyph is recomputed on each call.
            if (childGlyph == MinorFlowGlyph)
                return Colors.Red;
            if (childGlyph == UnderdrainFlowGlyph)
                return Colors.Orange;
            
            return Colors.Black;
        }

        /// <summary>
        /// Gets the properties and browsables.
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // Maps property names to a visibility flag layered on the base map. Dictionary.Add
            // throws on a duplicate key, so the base map must not already contain any of these
            // names.
            Dictionary<string, bool> _propertyAndBrowsables = base.GetPropertiesAndBrowsables() ??
                                                              new Dictionary<string, bool>();

            // The end-cap count is shown only for the two models whose minimum bottom area
            // includes end caps.
            _propertyAndBrowsables.Add(GetPropertyName(() => TotalEndCaps),
                                       StormTechUnit.Equals(StormTechUnitType.MC3500) || StormTechUnit.Equals(StormTechUnitType.MC4500));


            // An impermeable liner hides the infiltration inputs.
            _propertyAndBrowsables.Add(GetPropertyName(() => Texture), !Impermeable);
            _propertyAndBrowsables.Add(GetPropertyName(() => SoilInfiltrationRate), !Impermeable);


            _propertyAndBrowsables.Add(GetPropertyName(() => OutflowInvert), SimulateOutflow);
            // Tests the field rather than the property, so the table stays hidden until something
            // has read DischargeStorage and created the default rows.
            _propertyAndBrowsables.Add(GetPropertyName(() => DischargeStorage),
                                       SimulateOutflow && _dischargeStorage != null && _dischargeStorage.Count > 0);
            _propertyAndBrowsables.Add(GetPropertyName(() => MajorFlow), SimulateOutflow);
            // MinorFlow is listed as visible whatever the flags are.
            _propertyAndBrowsables.Add(GetPropertyName(() => MinorFlow), true);
            _propertyAndBrowsables.Add(GetPropertyName(() => UnderdrainFlow), SimulateUnderdrain);

            return _propertyAndBrowsables;

        }

        #endregion

        public override Glyph ToContinuousOTTHYMO()
        {
            // Builds the COtthymo counterpart and copies the scalar inputs across.
            COtthymo.LID.Chamber chamber = new COtthymo.LID.Chamber();
            CopyBasicInformation(chamber);

            chamber.Porosity = Porosity;
            chamber.Company = this.Company;
            chamber.StormTechUnit = StormTechUnit;
            chamber.TotalEndCaps = TotalEndCaps;
            chamber.TritonUnit = TritonUnit;
            chamber.Base = Base;
            chamber.AboveDepth = AboveDepth;
            chamber.BelowDepth = BelowDepth;
            chamber.UnitRows = UnitRows;
            chamber.UnitFootPrint = UnitFootPrint;
            chamber.MaxStorage = MaxStorage;
            chamber.BottomArea = BottomArea;
            chamber.Texture = Texture;

            // Both tables are copied row by row into new row objects, so the counterpart does not
            // share row instances with this element.
            chamber.DischargeStorage = new ObservableCollection<DepthDischarge>();
           
            foreach (var discharge in DischargeStorage)
            {
                chamber.DischargeStorage.Add(new DepthDischarge { Depth = discharge.Depth, Discharge = discharge.Discharge});
            }

            chamber.DepthStorage = new ObservableCollection<DepthStorage>();

            // Reading DepthStorage here triggers a fresh curve computation.
            foreach (var depthStor in DepthStorage)
            {
                chamber.DepthStorage.Add(new DepthStorage {Storage = depthStor.Storage, Depth = depthStor.Depth});
            }

            // Pipe and orifice fields are copied only for an Orifice outlet; DepthCurve is
            // assigned in both branches.
            if (OutletType == LIDOutletType.Orifice)
            {
                chamber.Invert = this.Invert;
                chamber.Diameter = this.Diameter;
                chamber.ManningCoeff = this.ManningCoeff;
                chamber.PipeLength = this.PipeLength;
                chamber.Slope = this.Slope;
                chamber.XValue = this.XValue;
                chamber.DValue = this.DValue;
                chamber.OrificeCoeff = this.OrificeCoeff;
                chamber.PipeRows = this.PipeRows;
                chamber.SafteyFactor = this.SafteyFactor;
                chamber.YValue = this.YValue;
                chamber.DepthCurve = this.DepthCurve;
            }
            else
            {
                chamber.DepthCurve = this.DepthCurve;
            }

            return chamber;
        }

        /// <summary>
        /// Returns the minimum-depth text for the selected model when AboveDepth is below it, and
        /// empty otherwise, including for any model not listed. GetWarnings appends a resource
        /// message to this text. Example: SC740 with AboveDepth 120 gives "152 mm ".
        /// </summary>
        public string ValidateStoneAboveChambers()
        {
            string error = string.Empty;
            if (this.StormTechUnit == StormTechUnitType.SC160 && this.AboveDepth < 100)
            {
                 error = "100 mm ";
            }
            else if ((StormTechUnit == StormTechUnitType.SC310 || StormTechUnit == StormTechUnitType.SC740 || StormTechUnit == StormTechUnitType.DC780) && AboveDepth < 152)
            {

                error = "152 mm ";
            }
            else if((StormTechUnit == StormTechUnitType.MC4500 || StormTechUnit == StormTechUnitType.MC3500) && AboveDepth < 305)
            {
                error = "305 mm ";
              
            }

            return error;
        }

        public string ValidateStoneBelowChambers()
        {
            // Tests are checked in order, and the final branch applies to every model not caught
            // earlier. Example: the default DC780 with the default BelowDepth of 152 fails 152 <
            // 229 and returns the first message, so a new element shows this warning.
            string error = string.Empty;

        if ((StormTechUnit == StormTechUnitType.MC3500 || StormTechUnit == StormTechUnitType.DC780 || StormTechUnit == StormTechUnitType.MC4500) && BelowDepth < 229)
            {
                error = Resources.StormTechBelowDepth_MINMAX_MC3500_DC780_MC4500;
            }
        else if ((StormTechUnit == StormTechUnitType.SC310 || StormTechUnit == StormTechUnitType.SC740)&& BelowDepth < 152)
            {
                error = Resources.StormTechBelowDepth_MINMAX_SC310_SC740;
            }
            else if(BelowDepth < 100)
            {
                error = Resources.StormTechBelowDepth_MINMAX_SC160;
            }

        return error;
        }

        #region Override from BaseObject

        public override string this[string columnName]
        {
            get
            {
                // Empty columnName validates every rule; otherwise only rules tied to that name
                // run. The base message comes first, separated by a newline.
                string error = base[columnName];

                if (!string.IsNullOrEmpty(error))
                {
                    error += Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "DischargeStorage")
                {
                    // Reading DischargeStorage creates the defaults when the field is null, so
                    // this only fires when an empty collection was assigned.
                    if (DischargeStorage.Count == 0)
                    {
                        error += Resources.ROUTERESERVOIR_E_DISCHARGESTORAGE + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Porosity")
                {
                    // Valid range is above 0 and at most 1: 0.4 passes, while 0 and 1.2 fail.
                    if (Porosity <= 0 || Porosity > 1)
                    {
                        error += Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "XValue")
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Example: DValue 5, XValue 10, YValue 20 and PipeLength 0.2 give 5×10
                            // + 20×11 = 270, which exceeds 200, so the message is added.
                            if (DValue * XValue + YValue * (XValue + 1) > (double)(PipeLength * 1000))
                            {
                                error += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPELENGTH + Environment.NewLine;
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "PipeRows")
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Example: DValue 5, YValue 20, PipeRows 4 and Diameter 30 give (5 +
                            // 20) × 4 = 100, which exceeds π × 30 ≈ 94.2, so the message is added.
                            if (((DValue + YValue) * PipeRows) > (Math.PI * Diameter))
                            {
                                error += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPEDIAMETER + Environment.NewLine;

                            }
                        }

                    }


                }

                // ErrorFlag is set from whichever columns this call checked, so a single-column
                // query overwrites a flag set by a full check.
                error = error.TrimEnd();

                ErrorFlag = !string.IsNullOrEmpty(error);

                return error;
            }
        }

        /// <summary>
        /// Multiplies TotalUnits by a per-model factor and adds an end-cap term for MC3500 and
        /// MC4500. Any other model gives 0, so the area warning never fires for it. Examples: DC780
        /// with 900 units gives 2825.991; MC3500 with 10 units and 2 caps gives 47.7204 + 3.51785 =
        /// 51.23825.
        /// </summary>
        private double GetMinBottomArea(StormTechUnitType unitType) {
            var minBottomArea = 0.0;
            switch (unitType)
            {
                case StormTechUnitType.SC160:
                    minBottomArea = TotalUnits * 1.37795;
                    break;
                case StormTechUnitType.SC310:
                    minBottomArea = TotalUnits * 2.20472;
                    break;
                case StormTechUnitType.SC740:
                case StormTechUnitType.DC780:
                    minBottomArea = TotalUnits * 3.13999;
                    break;
                case StormTechUnitType.MC3500:
                    minBottomArea = TotalUnits * 4.77204 + TotalEndCaps * 1.758925;
                    break;
                case StormTechUnitType.MC4500:
                    minBottomArea = TotalUnits * 3.397563 + TotalEndCaps * 3.007134;
                    break;
            }
            return minBottomArea;
        }

        /// <summary>
        /// Uses the same column filter as the indexer, with empty meaning all checks, but it does
        /// not touch ErrorFlag.
        /// </summary>
        public override string GetWarnings(string columnName)
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(columnName) || columnName == "OrificeCoeff")
            {
                if (SimulateUnderdrain)
                {
                    if (OutletType.Equals(LIDOutletType.Orifice))
                    {
                        // Example: Diameter 30, PipeRows 4 and DValue 5 give (94.25 − 20) / 4 ≈
                        // 18.56, which is below YValue 20, so the warning is added.
                        if ((Math.PI * Diameter - PipeRows * DValue) / PipeRows < YValue)
                        {
                            error += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING + Environment.NewLine;
                        }

                    }
                }
            }

            if (string.IsNullOrEmpty(columnName) || columnName == "BottomArea")
            {
                    // Compares the backing field with the model minimum. With the defaults, an
                    // area of 100 against 2825.991 produces "Bottom Area must be greater than
                    // 2825.991", with the number formatted in the current culture.
                    if (_chamber_Area < GetMinBottomArea(StormTechUnit))
                    {
                        error += "Bottom Area must be greater than " + GetMinBottomArea(StormTechUnit) + Environment.NewLine;
                    }

            }

            if (string.IsNullOrEmpty(columnName) || columnName == "BelowDepth")
            {

                // Each stone validator is called twice, once to test and once to append; both
                // calls only read state.
                if (!string.IsNullOrEmpty(ValidateStoneBelowChambers()))
                {
                    error += ValidateStoneBelowChambers() + Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(columnName) || columnName == "AboveDepth")
            {
                if (!string.IsNullOrEmpty(ValidateStoneAboveChambers()))
                {
                    error += ValidateStoneAboveChambers() + Resources.StormTechAboveDepth_MIN + Environment.NewLine;
                }
            }

            // Removes only trailing newline characters, leaving other whitespace inside the
            // messages.
            error = error.TrimEnd(Environment.NewLine.ToCharArray());

            return error;
        }
        /// <summary>
        /// Produces an unlabeled float array, so the order of the Add calls and the count fields
        /// are what locate each section. The length is 16 + 2 × (depth–storage rows + discharge
        /// rows + depth-curve pairs written). Example: three storage rows, the six default
        /// discharge rows and an empty DepthCurve give 34 values.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> paramList = new List<float>();

            paramList.Add(1);

            // NHYD is written as an integer value.
            paramList.Add(Convert.ToInt32(NHYD));
            paramList.Add(2);
            paramList.Add((float)DT);
            paramList.Add((float)SoilInfiltrationRate);
            paramList.Add((float)BottomArea);
            paramList.Add((float)MaxStorage);

            // Every access to DepthStorage, including Count and each indexed read in the loop,
            // rebuilds the curve from the current inputs.
            paramList.Add(DepthStorage.Count);

            for (int i = 0; i < DepthStorage.Count; i++)
            {
                var ds = DepthStorage[i];
                paramList.Add(Convert.ToSingle(ds.Depth));
                paramList.Add(Convert.ToSingle(ds.Storage));
            }

            paramList.Add(DischargeStorage.Count);

            for (int i = 0; i < DischargeStorage.Count; i++)
            {
                var ds = DischargeStorage[i];
                paramList.Add(Convert.ToSingle(ds.Depth));
                paramList.Add(Convert.ToSingle(ds.Discharge));
            }

            // A StageDischarge outlet writes 0 in place of Invert, which keeps the slot count
            // fixed.
            paramList.Add(OutletType == LIDOutletType.StageDischarge ? 0 :(float)Invert);

            // At most 100 pairs follow, and the count written matches them.
            paramList.Add(Math.Min(100, DepthCurve.Count));
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                var ds = DepthCurve[i];
                paramList.Add(Convert.ToSingle(ds.Depth));
                paramList.Add(Convert.ToSingle(ds.Discharge));
            }

            paramList.Add((float)TSSRemovalEfficiency);
            paramList.Add((float)TPRemovalEfficiency);

            paramList.Add((float)Drawdown);
            paramList.Add((float)OutflowInvert);

            // -1 closes the array after the outflow invert.
            paramList.Add(-1);

            return paramList.ToArray();
        }
        #endregion
    }
}
