/*
 * Models a bioretention cell as an LID element. It holds the surface ponding curve, mulch,
 * engineered soil and storage layer parameters, and it manages up to three downstream child
 * connections: a major outflow, a minor overflow and an underdrain. The SimulateOutflow and
 * SimulateUnderdrain flags drive most of the behaviour. Turning a flag on creates a junction, and
 * turning it off removes that connection. The flags also decide how many child links
 * ValidateChildLink accepts and which flow properties GetPropertiesAndBrowsables reports as
 * browsable. The indexer and GetWarnings check underdrain pipe geometry against the soil layer.
 * GenerateParameters flattens every value into one float array in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.WpfPropertyGrid;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Otthymo.Operation;
using VALRENO.Common;
using System.Runtime.Serialization;
using VALRENO;
using System.Linq.Expressions;

namespace VO3.BusinessObjects.Otthymo.LID
{
    /// <summary>
    /// Serialized with data contracts, so only the fields marked DataMember below are persisted.
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.LID)]
    public class Bioretention : LID, IEngineeredSoil
    {
        #region Constructor

        /// <summary>
        /// Sets the pollutant removal defaults to 75 and 25. GenerateParameters writes them near
        /// the end of the array, just before Drawdown.
        /// </summary>
        public Bioretention()
            : base()
        {
            TSSRemovalEfficiency = 75;
            TPRemovalEfficiency = 25;
        }

        #endregion

        #region DataMembers
        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers when it
        /// deserializes. Any member missing from stored data therefore comes back as null, false or
        /// 0 rather than the defaults shown here. The two null collections are rebuilt lazily by
        /// their property getters.
        /// </summary>
        [DataMember]
        private ObservableCollection<StageArea> _storageCurve = null;

        [DataMember]
        private ObservableCollection<DischargeStorage> _dischargeStorage = null;

        [DataMember]
        private bool _outflow = false;

        [DataMember]
        private bool _underdrain = false;

        /// <summary>
        /// This backing field is overwritten on every read of MinorFlowGlyph, so a value assigned
        /// through the setter does not last beyond the next get.
        /// </summary>
        [DataMember]
        private Glyph _MinorFlowGlyph;

        [DataMember]
        private Glyph _underdrainFlowGlyph;
        [DataMember]
        private Glyph _majorFlowGlyph;
        /// <summary>
        /// Layer defaults used until the user edits them. MulchDepth, EngineeredDepth and the other
        /// properties below read and write these fields directly.
        /// </summary>
        [DataMember]
        public decimal _mulch_depth = 0.3m;

        [DataMember]
   public decimal _surface_depth = 1;

        [DataMember]
        private decimal _mulch_porosity = 0.4m;

        [DataMember]
        public decimal _initalSoilMoisture = 0.3m;

        [DataMember]
        public decimal _totalporosity = 0.467m;

        [DataMember]
        public decimal _soil_depth = 1m;

        [DataMember]
        public decimal _storagelayer_depth = 1m;

        [DataMember]
        public decimal _storagelayer_seepage = 0.001m;

    [DataMember]
    public decimal _engLayer_Infiltration = 0.005m;

        [DataMember]
        private decimal _engineeredWidth = 10m;

        [DataMember]
        private decimal _engineeredlength = 10m;
        #endregion
      
       
        #region PropertyOverrides



        /// <summary>
        /// Gets or sets if outlet is enabled for underdrain flow.
        /// </summary>
        [PropertyOrder(6)]
        [Description("If subdrain will be simulated when rating curve is exceeded.")]
        public override bool SimulateUnderdrain
        {
            get { return _underdrain; }
            set
            {
                // Returning early on an unchanged value avoids a second junction, a modification
                // record and a change notification.
                if (_underdrain == value)
                    return;

                // The old and new values are recorded before the field is assigned, so SetModified
                // still sees the previous state.
                SetModified(this, "SimulateUnderdrain", _underdrain, value);
                _underdrain = value;


                // A junction is created only when the underdrain is being enabled and no
                // underdrain target exists yet. An existing connection is reused.
                if (_underdrain && UnderdrainFlowGlyph == null)
                    UnderdrainFlowGlyph = AddJunctionCommand(this);

           
                // When the flag has just been turned off, this call removes the underdrain
                // connection.
                ValidateConnection();

                OnPropertyChanged("SimulateUnderdrain");
            }
        }

        /// <summary>
        /// Does something only when the underdrain flag is off. A Junction target is deleted as a
        /// whole glyph, and any other target only has its link removed, so the downstream element
        /// survives.
        /// </summary>
        public override void ValidateConnection()
        {
            if (!_underdrain)
            {
                if (UnderdrainFlowGlyph.GetType() == typeof(Junction))
                    DeleteGlyph(UnderdrainFlowGlyph);
                else
                    DeleteLink(UnderdrainFlowGlyph);
            }
        }



        /// <summary>
        /// Gets or set if major flow address is flagged for outflow.
        /// </summary>
        [Category("General")]
        [DisplayName("Outflow ?")]
        [Description("If outflow will be simulated when rating curve is exceeded.")]
        [PropertyOrder(7)]
		[global::GIS.BusinessObjects.Attributes.ShowInAttributeTable("", "")]
		[VisibleInFormulaAttribute(true)]
		[Browsable(true)]
        public virtual bool SimulateOutflow
        {
            get { return _outflow; }
            set
            {
                if (_outflow == value)
                    return;

                SetModified(this, "SimulateOutflow", _outflow, value);
                _outflow = value;


                // Unlike the underdrain, enabling outflow assigns a newly created junction every
                // time, without checking whether MajorFlowGlyph is already set.
                if (_outflow)
                    MajorFlowGlyph = AddJunctionCommand(this);

                ValidateOutflowConnections();

                OnPropertyChanged("SimulateOutflow");
            }
        }

        /// <summary>
        /// Removes the major flow connection only when outflow is off and there is more than one
        /// child. With a single child, that child stays connected, since it is then the only
        /// downstream path.
        /// </summary>
        public void ValidateOutflowConnections()
        {
            if (ChildGlyphs.Count > 1 && !_outflow)
            {
                if (MajorFlowGlyph.GetType() == typeof(Junction))
                    DeleteGlyph(MajorFlowGlyph);
                else
                    DeleteLink(MajorFlowGlyph);

            }
        }

        /// <summary>
        /// Flag for illustrating outflow (Copied from the ROUTERESERVOIR)
        /// </summary>
        [Browsable(false)]
        public override bool Flow
        {
            // Passes straight through to the base. It is overridden only so that Browsable(false)
            // can hide it from the property grid.
            get { return base.Flow; }
            set { base.Flow = value; }
        }

        [Browsable(false)]
        public override string Outlet
        {
            get
            {
                // This element exposes no single outlet, because its destinations are the three
                // flow properties. Reads always return null, and writes are ignored.
                return null;
            }
            set { }
        }

        /// <summary>
        /// Gets or sets flow destination if outlet flow rate is exceeded.
        /// </summary>
        [Category("Parameter")]
        [Description("MajorFlow")]
        [DisplayName("OutFlow")]
        [PropertyOrder(20)]
        [Browsable(false)]
        public override string MajorFlow
        {
            get
            {
                // The value is the NHYD of the major flow child, or null when no major target is
                // set.
                return MajorFlowGlyph == null ? null : MajorFlowGlyph.NHYD;
            }
            set
            {
                // When the connection helper reports success, the child whose NHYD matches the
                // typed value becomes the new target. If none matches, FirstOrDefault gives null.
                if (ConnectGlyphChildViaProperty<Glyph>(MajorFlowGlyph, value, "MajorFlow"))
                    MajorFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override Glyph MajorFlowGlyph
        {
            get
            {
                return _majorFlowGlyph;
            }
            set
            {
                _majorFlowGlyph = value;
                OnPropertyChanged("MajorFlowGlyph");
            }
        }

        /// <summary>
        /// Gets or sets flow destination if inflow rate is exceeded.
        /// </summary>
        [Category("Parameter")]
        [Description("MinorFlow")]
        [DisplayName("OverFlow")]
        [PropertyOrder(21)]
        [Browsable(false)]
        public override string MinorFlow
        {
            get
            {
                // The minor NHYD comes from the derived MinorFlowGlyph, so it reflects the current
                // children rather than a stored value.
                return MinorFlowGlyph == null ? null : MinorFlowGlyph.NHYD;
            }
            set
            {
                // The major glyph is captured before the connection attempt so that MajorFirst can
                // be set from it afterwards.
                Glyph old = MajorFlowGlyph;
                if (ConnectGlyphChildViaProperty<Glyph>(MinorFlowGlyph, value, "MinorFlow"))
                    MinorFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();

                // MajorFirst is true when the glyph held in old is the first child. Whether or not
                // the connection succeeds, old holds the major flow glyph.
                MajorFirst = old == ChildGlyphs.FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override Glyph MinorFlowGlyph
        {
            get
            {
                // The minor target is derived on each read as the first child that is neither the
                // major nor the underdrain glyph. For example, with children [J1, J2] where J1 is
                // major and no underdrain is set, the minor target is J2. With no such child, it
                // is null.
                _MinorFlowGlyph = ChildGlyphs.Where(x => x != MajorFlowGlyph && x != UnderdrainFlowGlyph).FirstOrDefault();
                return _MinorFlowGlyph;
            }
            set
            {
                _MinorFlowGlyph = value;
                OnPropertyChanged("MinorFlowGlyph");
            }
        }

        /// <summary>
        /// Gets or sets flow destination if outlet flow rate is exceeded.
        /// </summary>
        [Category("Parameter")]
        [Description("UnderdrainFlow")]
        [DisplayName("UnderdrainFlow")]
        [PropertyOrder(22)]
        [Browsable(false)]
        public virtual string UnderdrainFlow
        {
            get
            {
                return UnderdrainFlowGlyph == null ? null : UnderdrainFlowGlyph.NHYD;
            }
            set
            {
                // Uses the same connect-then-lookup pattern as MajorFlow. On success, the child
                // whose NHYD equals the value becomes the underdrain target.
                if (ConnectGlyphChildViaProperty<Glyph>(UnderdrainFlowGlyph, value, "UnderdrainFlow"))
                    UnderdrainFlowGlyph = ChildGlyphs.Where(item => item.NHYD == value).FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override Glyph UnderdrainFlowGlyph
        {
            get
            {
                return _underdrainFlowGlyph;
            }
            set
            {
                _underdrainFlowGlyph = value;
                OnPropertyChanged("UnderdrainFlowGlyph");
            }
        }
        #endregion
        #region Subdrain Properties

        /// <summary>
        /// Gets or sets the depth area curve.
        /// </summary>
        [Category("Surface Ponding Layer")]
        [DisplayName("Depth-Area Curve")]
        [Description("Depth-Area Curve")]
        [MergableProperty(true)]
        [PropertyOrder(8)]
        [CollectionEditor("Storage Curve Editor", MaxRows = 100, DisplayChart = true, ChartTitle = "Bioretention", ChartXAxis = "Stage", ChartYAxis = "Area", SortedColumnName = "Stage")]
        public ObservableCollection<StageArea> StorageCurve
        {
            get
            {
                // A missing curve is created lazily with four stages from 0 to 1.5, each with an
                // area of 100, so it is never null for editors or GenerateParameters.
                if (_storageCurve == null)
                {
                    _storageCurve =
                        new ObservableCollection<StageArea>
                            {
                                new StageArea {Stage = 0.000m, Area = 100m},
                                new StageArea {Stage = 0.500m, Area = 100m},
                                new StageArea {Stage = 1.000m, Area = 100m},
                                new StageArea {Stage = 1.500m, Area = 100m}
                            };
                }

                return _storageCurve;
            }
            set
            {
                // The two-argument SetModified overload records the old and new collection
                // objects, not individual rows.
                SetModified(_storageCurve, value);
                _storageCurve = value;
                OnPropertyChanged("StorageCurve");
            }
        }


        [Category("Mulch Layer")]
        [DisplayName("Depth")]
        [Description("Depth of mulch layer")]
        [PropertyUnits("m","ft",3.2808399,3)]
        [PropertyOrder(9)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal MulchDepth
        {
            get
            {
                return _mulch_depth;
            }
            set
            {
                // Unlike MulchPorosity, this setter has no equality check, so assigning the same
                // value still records a change and raises a notification.
                SetModified(this, "MulchDepth", _mulch_depth, value);
                _mulch_depth = value;
                OnPropertyChanged("MulchDepth");
            }
        }



        [Category("Mulch Layer")]
        [DisplayName("Porosity")]
        [Description("Fraction of soil that is made up of spaces (pores) between particles")]        
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(10)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal MulchPorosity
        {
            get
            {
                return _mulch_porosity;
            }
            set
            {
                if (_mulch_porosity == value)
                {
                    return;
                }
                SetModified(this, "MulchPorosity", _mulch_porosity, value);
                _mulch_porosity = value;
                OnPropertyChanged("MulchPorosity");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Soil Moisture")]
        [Description(" Initial soil moisture content of the engineered soil layer (fraction)")]
        [NumberRange(0,1,0)]    
        [PropertyOrder(11)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal EngineeredMoisture
        {
            get
            {
                return _initalSoilMoisture;
            }
            set
            {
                // NumberRange on this property constrains grid input to the range 0 to 1. Values
                // assigned in code reach the field unchecked.
                SetModified(this, "EngineeredMoisture", _initalSoilMoisture, value);
                _initalSoilMoisture = value;
                OnPropertyChanged("EngineeredMoisture");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Depth")]
        [Description("Depth of Soil Layer")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(12)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal EngineeredDepth
        {
            get
            {
                return _soil_depth;
            }
            set
            {
                SetModified(this, "EngineeredDepth", _soil_depth, value);
                _soil_depth = value;
                OnPropertyChanged("EngineeredDepth");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Width")]
        [Description("Width of Soil Layer")]
        [PropertyUnits("m","ft",3.2808399,3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(13)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal EngineeredWidth
        {
            get
            {
                return _engineeredWidth;
            }
            set
            {
                if (_engineeredWidth == value)
                    return;

                SetModified(this, "EngineeredWidth", _engineeredWidth, value);
                // Only positive values replace the width. Zero or a negative value leaves the
                // previous width in place, though the change is still recorded and notified.
                if (value > 0)
                    _engineeredWidth = value;
                OnPropertyChanged("EngineeredWidth");
            }
        }


        [Category("Engineered Soil Layer")]
        [DisplayName("Length")]
        [Description("Length of Soil Layer")]
        [PropertyUnits("m","ft",3.2808399,3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(14)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal EngineeredLength
        {
            get
            {
                return _engineeredlength;
            }
            set
            {
                if (_engineeredlength == value)
                    return;

                SetModified(this, "EngineeredLength", _engineeredlength, value);
                // Uses the same rule as the width. For example, assigning -5 keeps the stored
                // length at 10 under the default.
                if (value > 0)
                    _engineeredlength = value;
                OnPropertyChanged("EngineeredLength");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Infiltration")]
        [Description("Rate which water moves through porous material (m/hour)")]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(15)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public decimal EngineeredInfil
        {
            get
            {
                return _engLayer_Infiltration;
            }
            set
            {
                // This value goes into GenerateParameters right after MulchPorosity, ahead of
                // EngineeredMoisture.
                SetModified(this, "EngineeredInfil", _engLayer_Infiltration, value);
                _engLayer_Infiltration = value;
                OnPropertyChanged("EngineeredInfil");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Porosity")]
        [Description("Fraction of soil that is made up of spaces (pores) between particles")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(16)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal EngineeredPorosity
        {
            get
            {
                return _totalporosity;
            }
            set
            {
                // The equality check skips recording and notification when the porosity is
                // unchanged.
                if (_totalporosity == value)
                    return;

                SetModified(this, "EngineeredPorosity", _totalporosity, value);
                _totalporosity = value;
                OnPropertyChanged("EngineeredPorosity");
            }
        }


        /// <summary>
        /// Gets or sets the discharge storage table.
        /// </summary>
        [Category("Engineered Soil Layer")]
        [DisplayName("Rating Curve")]
        [Description("Discharge-Storage Table")]
        [MergableProperty(true)]
        [PropertyOrder(17)]
        [CollectionEditor("Discharge Storage Editor", MaxRows = 20, DisplayChart = true, ChartTitle = "Bioretention", ChartXAxis = "Storage", ChartYAxis = "Discharge", SortedColumnName = "Storage")]
        public virtual ObservableCollection<DischargeStorage> DischargeStorage
        {
            get
            {
                // A missing table is created lazily with six rows, where discharge equals storage
                // from 0 to 0.05 in steps of 0.01. Note that GetPropertiesAndBrowsables reads the
                // field and not this property, so the table stays hidden until it is created here
                // or assigned.
                if (_dischargeStorage == null)
                {
                    //fill with initial collection values
                    _dischargeStorage =
                        new ObservableCollection<DischargeStorage>
                            {
                                new DischargeStorage {Discharge = 0.000m, Storage = 0.0000m},
                                new DischargeStorage {Discharge = 0.010m, Storage = .010m},
                                new DischargeStorage {Discharge = 0.020m, Storage = .020m},
                                new DischargeStorage {Discharge = 0.030m, Storage = .030m},
                                new DischargeStorage {Discharge = 0.040m, Storage = .040m},
                                new DischargeStorage {Discharge = 0.050m, Storage = .050m}
                            };
                }

                return _dischargeStorage;
            }
            set
            {
                SetModified(_dischargeStorage, value);
                _dischargeStorage = value;
                OnPropertyChanged("DischargeStorage");
            }
        }

        #endregion
        #region Storage Layer Properties


        /// <summary>
        /// Gets or sets Soil Infiltration Rate specific to the subdrain design (between ponding to storage layer).
        /// </summary>
        [Category("Storage Layer")]
        [DisplayName("Seepage")]
        [Description("Saturated hydraulic conductivity for soils in areas with ponded water, represent the ease at which moisture can move through a soil (m/hour)")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(18)]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable("", "")]
        public virtual decimal StorageSeepage
        {
            get { return _storagelayer_seepage; }
            set
            {
                // There is no equality check here, so every assignment is recorded.
                SetModified(this, "StorageSeepage", _storagelayer_seepage, value);
                _storagelayer_seepage = value;
                OnPropertyChanged("StorageSeepage");
            }
        }

        #endregion




        [Browsable(false)]
        public override decimal Width
        {
            get
            {
                // Hidden from the grid, because the engineered width and length are edited and
                // exported instead.
                return base.Width;                
            }
            set { base.Width = value; }
        }

        [Browsable(false)]
        public override decimal Length
        {
            get
            {
                return base.Length;                
            }
            set { base.Length = value; }
        }


        #region Overrides

        /// <summary>
        /// Adds the child glyph.
        /// </summary>
        /// <param name="childGlyph">The child glyph.</param>
        /// <param name="originalGlyph">The original glyph.</param>
        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // The base call runs first, so the child is attached before the flow references are
            // compared with it.
            base.AddChildGlyph(childGlyph, originalGlyph);

            if (originalGlyph != null)
            {
                // When a child replaces an existing glyph, matched by NHYD, the major or
                // underdrain reference is moved to the new child. The major target is checked
                // first. The minor target needs no update because it is derived from ChildGlyphs
                // on each read.
                if (MajorFlowGlyph != null && MajorFlowGlyph.NHYD == originalGlyph.NHYD)
                    MajorFlowGlyph = childGlyph;
                else if (UnderdrainFlowGlyph != null && UnderdrainFlowGlyph.NHYD == originalGlyph.NHYD)
                    UnderdrainFlowGlyph = childGlyph;               
            }

            // All flow names and glyph references are raised as changed, so bindings refresh
            // whichever connection the new child took.
            OnPropertyChanged("MajorFlow");
            OnPropertyChanged("MinorFlow");
            OnPropertyChanged("UnderdrainFlow");


            OnPropertyChanged("MajorFlowGlyph");
            OnPropertyChanged("UnderdrainFlowGlyph");
        } 

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            var minorflow = MinorFlowGlyph;
            var underdrainflow = UnderdrainFlowGlyph;

            // The base removal runs before the references are compared with the deleted child.
            base.DeleteChildGlyph(childGlyph);

            // Minor is tested first, then underdrain, then major, and only the first match is
            // cleared.
            if (MinorFlowGlyph == childGlyph)
            {
                MinorFlowGlyph = null;
                MinorFlow = "";
            }

            else if (UnderdrainFlowGlyph == childGlyph)
            {
                // Clearing the flag first goes through the SimulateUnderdrain setter, which calls
                // ValidateConnection while the reference is still set. Only then is the reference
                // cleared and the NHYD emptied.
                SimulateUnderdrain = false;
                UnderdrainFlowGlyph = null;
                UnderdrainFlow = "";
            }

            else if (MajorFlowGlyph == childGlyph)
            {
                // Clearing the flag runs ValidateOutflowConnections through the setter before the
                // major reference and its NHYD are reset.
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
            //if outflow flag is on, up to 2 connections
            if (SimulateOutflow && ChildGlyphs.Count < 2)
                return true;

            //if underdrain flag is on, up to 2 connections
            if (SimulateUnderdrain && ChildGlyphs.Count < 2)
                return true;

            //if 2 flags are on, up to 3 connections
            if (SimulateOutflow && SimulateUnderdrain && ChildGlyphs.Count < 3)
                return true;

            //otherwise only 1 connection allowed
            return ChildGlyphs.Count < 1;
        }
       

        /// <summary>
        /// Link colours depend on the role of the child. The minor overflow link is red, the
        /// underdrain link is orange, and every other link, including the major outflow link, is
        /// black. Minor is tested first.
        /// </summary>
        public override System.Windows.Media.Color GetLinkColor(IVisualObject childGlyph)
        {
            if (childGlyph == MinorFlowGlyph)
                return System.Windows.Media.Colors.Red;
            else if (childGlyph == UnderdrainFlowGlyph)
                return System.Windows.Media.Colors.Orange;
            else
                return System.Windows.Media.Colors.Black;
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
		{
			// When the base returns null, a new dictionary is used instead. Dictionary.Add throws
			// if the base has already added any of these keys.
			var properties = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // The rating curve is shown only while outflow is simulated and the table has at least
            // one row. MinorFlow is always shown, and MajorFlow and UnderdrainFlow follow their
            // flags.
            properties.Add(GetPropertyName(() => DischargeStorage), SimulateOutflow && _dischargeStorage != null && _dischargeStorage.Count > 0);
            properties.Add(GetPropertyName(() => MajorFlow), SimulateOutflow);
            properties.Add(GetPropertyName(() => MinorFlow), true);
            properties.Add(GetPropertyName(() => UnderdrainFlow), SimulateUnderdrain);

            return properties;
		}


        /// <summary>
        /// Validates the object.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get
            {
                // Base errors come first. A newline is appended so that errors added here start on
                // their own line, and the final TrimEnd removes the trailing newline.
                string error = base[columnName];
                if (!string.IsNullOrEmpty(error))
                    error += Environment.NewLine;

                // An empty columnName validates every rule at once. A specific name runs only the
                // block for that name.
                if (string.IsNullOrEmpty(columnName) || columnName == "DischargeStorage")
                {
                    if (DischargeStorage.Count == 0)
                        error += Properties.Resources.ROUTERESERVOIR_E_DISCHARGESTORAGE + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Porosity") 
                {
                    // Porosity must be greater than 0 and at most 1. For example, 0 and 1.2 both
                    // fail, and 1 passes.
                    if (Porosity <= 0 || Porosity>1)
                        error += Properties.Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "XValue")
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // Only the orifice underdrain is checked. For example, with DValue 10,
                            // XValue 5 and YValue 20, the total is 10×5 + 20×6 = 170. A PipeLength
                            // of 0.1 scales to 100, so 170 exceeds it and the error is added.
                            if ((DValue * XValue) + (YValue * (XValue + 1)) > (double)PipeLength * 1000)
                                error += Properties.Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPELENGTH + Environment.NewLine;
                        }
                    }
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "PipeRows")
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // For example, with DValue 10, YValue 20 and PipeRows 4, the total is
                            // (10 + 20)×4 = 120. With Diameter 30, π×30 is about 94.2, so the
                            // error is added.
                            if ((DValue + YValue) * PipeRows > Math.PI * Diameter)
                                error += Properties.Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPEDIAMETER + Environment.NewLine;
                        }
                    }
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "PipeLength")
                {
                    if (SimulateUnderdrain)
                    {
                        if (OutletType.Equals(LIDOutletType.Orifice))
                        {
                            // An orifice underdrain pipe may not be longer than the engineered
                            // soil layer. With the default length of 10, a PipeLength of 12 fails.
                            if (PipeLength > EngineeredLength)
                                error += Properties.Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN + Environment.NewLine;
                        }
                    }
                }



                error = error.TrimEnd();
                // ErrorFlag is set on every evaluation, including single-column ones, so it
                // reflects only the rules run by the most recent call.
                ErrorFlag = !string.IsNullOrEmpty(error);

                return error;
            }
        }

            public override string GetWarnings(string columnName)
        {
            // Warnings never block anything. They are collected separately from the indexer
            // errors.
            string warning = string.Empty;

            if (string.IsNullOrEmpty(columnName) || columnName == "OrificeCoeff")
            {
                if (SimulateUnderdrain)
                {
                    if (OutletType.Equals(LIDOutletType.Orifice))
                    {
                        // The spacing left per row is compared with YValue. For example, with
                        // Diameter 100, PipeRows 4 and DValue 10, (314.16 − 40) / 4 is about 68.5,
                        // so a YValue of 80 triggers the warning.
                        if (((Math.PI * Diameter) - (PipeRows * DValue)) / PipeRows < YValue)
                            warning += Properties.Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
                    }
                }
            }

            // The trailing CR and LF characters are removed so that the result carries no blank
            // final line.
            warning = warning.TrimEnd("\r\n".ToCharArray());
            return warning;
        }

          /// <summary>
          /// The order of entries is fixed: a header, the bioretention layers, the inherited
          /// geometry, then counted tables of stage-area, discharge-storage and depth-discharge
          /// pairs, followed by the removal efficiencies and Drawdown. The array ends with -1.
          /// </summary>
          public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();

            parameters.Add(1); // incidence
            // NHYD must convert to an integer here, because a non-numeric value makes Convert
            // throw.
            parameters.Add(System.Convert.ToInt32(NHYD)); // NHYD hydrograph identifier
            parameters.Add(2); // action code            
            parameters.Add((float)DT);

            //BIO
            parameters.Add((float)MulchDepth);
            // The layer values follow in a fixed order: MulchDepth, MulchPorosity,
            // EngineeredInfil, EngineeredMoisture, EngineeredDepth, EngineeredWidth,
            // EngineeredLength, EngineeredPorosity and StorageSeepage. Any consumer that reads the
            // array by position depends on this order.
            parameters.Add((float)MulchPorosity);
            parameters.Add((float)EngineeredInfil);
            parameters.Add((float)EngineeredMoisture);
            parameters.Add((float)EngineeredDepth);
            parameters.Add((float)EngineeredWidth);
            parameters.Add((float)EngineeredLength);
            parameters.Add((float)EngineeredPorosity);
            parameters.Add((float)StorageSeepage);


            // These inherited values come after the bioretention block. The base Width and Length
            // are not written, because the engineered dimensions above take their place.
            parameters.Add((float)Height);
            parameters.Add((float)Porosity);
            parameters.Add((float)SoilInfiltrationRate);
         
            // Each table is preceded by its row count. With the default curve, this writes 4
            // followed by 8 floats of stage and area.
            parameters.Add(StorageCurve.Count); // number of stage-storage pairs

            // stage-storage body
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                // Decimals are narrowed to single precision, so very precise stage or area values
                // lose digits.
                var data = StorageCurve[i];
                parameters.Add(Convert.ToSingle(data.Stage));
                parameters.Add(Convert.ToSingle(data.Area));
            }

            // discharge-storage pairs
            parameters.Add(DischargeStorage.Count); //number of discharge-storage pairs
            // With the default table, this writes 6 followed by 12 floats. An empty table writes
            // only the count 0.
            for (int i = 0; i < DischargeStorage.Count; i++)
            {
                var data = DischargeStorage[i];
                parameters.Add(Convert.ToSingle(data.Discharge));
                parameters.Add(Convert.ToSingle(data.Storage));
            }

            // initial storage
            parameters.Add(OutletType == LIDOutletType.StageDischarge ? 0 : (float)Invert);

            //START: GENERATED DEPTH-DISCHARGE VALUES
            parameters.Add((float)Math.Min(100, DepthCurve.Count)); //number of depth-discharge pairs
            // The loop writes at most 100 depth-discharge pairs, and the count written just above
            // is capped the same way, so it matches the number of pairs that follow.
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                // DepthCurve rows are written as depth then discharge, the reverse of the
                // discharge-then-storage order used above.
                var data = DepthCurve[i];
                parameters.Add(Convert.ToSingle(data.Depth));
                parameters.Add(Convert.ToSingle(data.Discharge));
            }
            //END

            parameters.Add((float)TSSRemovalEfficiency);
            // The efficiencies set in the constructor (75 and 25, unless edited) are written here.
            parameters.Add((float)TPRemovalEfficiency);

            parameters.Add((float)Drawdown);

            parameters.Add(-1);
            
            return parameters.ToArray();
        }

        #endregion
    }
}
