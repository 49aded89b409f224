/*
 * Holds the settings for a pond step in a Qualhymo scenario and converts them to and from a flat
 * list of numbers. Each setting is a serialized field behind a property that records the change
 * and raises a notification. Property-grid attributes group and order the settings for editing.
 * GenerateParameters walks the properties in a fixed order, with three switches between table
 * input and formula input. PopulateProperties reads an imported list back in that same order, so
 * the two methods must change together, and the indexer reports a missing upstream glyph as a
 * validation error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Metadata;
using VALRENO.Common.Metadata;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// Serialized through DataContract, so only the [DataMember] fields persist and the properties
    /// are what the grid edits. The CategoryOrder values sort the grid groups from Parameter at 100
    /// up to Pond Rating Curve at 150.
    /// </summary>
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [CategoryOrder("Operated Outflow Curve", 110)]
    [CategoryOrder("Pipe Parameter", 120)]
    [CategoryOrder("Overflow Curve", 130)]
    [CategoryOrder("Outflow Curve", 140)]
    [CategoryOrder("Pond Rating Curve", 150)]
    [GlyphGroup(GlyphGroupType.Operations)]    
    public class Pond : Glyph
    {
        /// <summary>
        /// Has no initializer, so the detention time starts at 0 on a new pond, which the TDET
        /// description treats as a continuous pond.
        /// </summary>
        [DataMember]
        int _tdet;

        /// <summary>
        /// The four curve tables from here to _pondRatingSA have no initializer. Their getters
        /// create them on first read, and the SQ2 and SV getters also seed default points.
        /// </summary>
        [DataMember]
        ObservableCollection<StageFlow> _operatedFlowSQ2;

        [DataMember]
        ObservableCollection<StageFlow> _overflowSQV;

        [DataMember]
        ObservableCollection<StageVolume> _pondRatingSV;

        [DataMember]
        ObservableCollection<StageArea> _pondRatingSA;

        [DataMember]
        decimal _sbegin;

        /// <summary>
        /// Starts at 1, the lowest value the NELS range attribute allows.
        /// </summary>
        [DataMember]
        int _nels = 1;

        [DataMember]
        decimal _rtinc = 0.25m;

        [DataMember]
        decimal _qbas = 0.00986m;

        [DataMember]
        decimal _cpan = 1m;

        [DataMember]
        PondDryWeatherFlow _ifqby = PondDryWeatherFlow.ByPassPond;

        /// <summary>
        /// DataContractSerializer builds objects without running constructors or field
        /// initializers. After deserializing data that lacks this member the field is null, and the
        /// getter recreates it; any other initialized field here falls back to its type's default
        /// in the same case.
        /// </summary>
        [DataMember]
        ObservableCollection<ApproachInletFlow> _approachFlowQQ = new ObservableCollection<ApproachInletFlow>();

        [DataMember]
        ObservableCollection<StageFlow> _continuousFlowSQ1 = new ObservableCollection<StageFlow>();

        /// <summary>
        /// Three CalulcationType switches (operated outflow, overflow, pond rating) each choose
        /// between a point table and a set of formula inputs when parameters are written or read.
        /// </summary>
        [DataMember]
        CalulcationType _operatedflowISIG = CalulcationType.Formula;

        [DataMember]
        decimal _operatedFlowSTHD = 1.181m;

        [DataMember]
        decimal _operatedFlowBHE = 2.5m;

        [DataMember]
        decimal _operatedFlowDIAM = .6096m;

        [DataMember]
        decimal _operatedFlowGRAV = 9.81m;

        [DataMember]
        decimal _operatedFlowVISC = 1.007E-06m;

        [DataMember]
        decimal _operatedFlowXLENG = 5m;

        [DataMember]
        decimal _operatedFlowROUGH = 0.00012m;

        [DataMember]
        decimal _operatedFlowCD = 0.75m;

        [DataMember]
        CalulcationType _overflowISIG = CalulcationType.Formula;

        [DataMember]
        decimal _overflowSTHD = 2m;

        [DataMember]
        decimal _overflowBHE = 2.5m;

        [DataMember]
        decimal _overflowXLENG = 4m;

        [DataMember]
        CalulcationType _pondRatingType = CalulcationType.Formula;

        [DataMember]
        decimal _pondRatingBWIDTH = 10m;

        [DataMember]
        int _pondRatingBSLOPE = 3;

        [DataMember]
        decimal _pondRatingBLEN = 2150m;

        [DataMember]
        decimal _pondRatingBHEIGHT = 2.5m;

        [DataMember]
        int _femult = 1;

        [DataMember]
        int _semult = 1;

        [DataMember]
        decimal _spill = 2m;

        /// <summary>
        /// The field initializers supply the defaults, and the constructor adds nothing.
        /// </summary>
        public Pond()
        {
        }

        #region Properties
        [Category("Parameter")]
        [DisplayName("TDET (hr)")]
        [Description("Detention time for batch pond operation. Set to 0 if a continuous pond is simulated.")]
        [PropertyOrder(10)]
        [FrequentlyModified(false)]
        public int TDET
		{
            get { return _tdet; }
            set
			{
                // The old and new values go to SetModified before the field is overwritten. The
                // notification follows the assignment, so a listener that reads TDET sees the new
                // value; every setter in this class keeps this same order.
                SetModified(this, "TDET", _tdet, value);
                _tdet = value;
                OnPropertyChanged("TDET");
            }
        }

        [Category("Parameter")]
        [DisplayName("TDET")]
        [Description("Number of CSTRs used in routing pollutants (range 1 to 99). Set to 0 if a continuous pond is simulated")]
        [PropertyOrder(11)]
        [NumberRangeAttribute(1, 99, 0)]
        [FrequentlyModified(false)]
        public int NELS
        {
            get { return _nels; }
            set
            {
                SetModified(this, "NELS", _nels, value);
                // Import fills this through Convert.ToInt32, so a fractional value in the list is
                // rounded before it reaches the setter.
                _nels = value;
                OnPropertyChanged("NELS");
            }
        }
 
        [Category("Parameter")]
        [DisplayName("RTINC (hr)")]
        [NumberRangeAttribute(0, Int32.MaxValue, 2)]
        [Description("Time increment (hrs) for use in flow (but not pollutant) routing. Note: Should be less than 1 hour for continuous flow through ponds.")]
        [PropertyOrder(13)]
        [FrequentlyModified(false)]
        public decimal RTINC
        {
            get { return _rtinc; }
            set
            {
                SetModified(this, "RTINC", _rtinc, value);
                _rtinc = value;
                OnPropertyChanged("RTINC");
            }
        }

        [Category("Parameter")]
        [DisplayName("QBAS (cu.m/s)")]
        [Description("Base flow value allowed through the pond unhindered in batch operation.")]
        [PropertyOrder(14)]
        [NumberRange(0, Int32.MaxValue, 0)]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [FrequentlyModified(false)]
        public decimal QBAS
        {
            get { return _qbas; }
            set
            {
                SetModified(this, "QBAS", _qbas, value);
                _qbas = value;
                OnPropertyChanged("QBAS");
            }
        }

        [Category("Parameter")]
        [DisplayName("CPAN")]
        [Description("Evaporation correction coefficient.")]
        [PropertyOrder(15)]
        [NumberRange(0, Int32.MaxValue, 0)]
        [FrequentlyModified(false)]
        public decimal CPAN
		{
            get { return _cpan; }
            set
			{
                SetModified(this, "CPAN", _cpan, value);
                _cpan = value;
                OnPropertyChanged("CPAN");
            }
        }

        [Category("Parameter")]
        [DisplayName("IFQBY")]
        [Description("Dry weather flow flag(all flows less than or equal to base flow)")]
        [PropertyOrder(16)]
        [FrequentlyModified(false)]
        public PondDryWeatherFlow IFQBY
		{
            get { return _ifqby; }
            set
			{
                SetModified(this, "IFQBY", _ifqby, value);
                _ifqby = value;
                OnPropertyChanged("IFQBY");
            }
        }

        [Category("Parameter")]
        [DisplayName("QQ")]
        [Description("Approach Flow Curve.")]
        [PropertyOrder(17)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [CollectionEditor("Approach Flow Curve Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<ApproachInletFlow> ApproachFlowQQ
        {
            get 
           	{ 
           		// The getter never returns null. A null field, left by deserialization or by
           		// assigning null through the setter, is replaced with an empty collection that the
           		// field then keeps.
           		if (_approachFlowQQ == null) {
					_approachFlowQQ = new ObservableCollection<ApproachInletFlow>();
           		}
           		return _approachFlowQQ;	
           	}
            set
                {
                    // Assigning here replaces the collection instance, whereas PopulateProperties
                    // clears and refills the existing one.
                    SetModified(this, "ApproachFlowQQ", _approachFlowQQ, value);
                    _approachFlowQQ = value;
                    OnPropertyChanged("ApproachFlowQQ");
                }
        }

        [Category("Parameter")]
        [DisplayName("SQ1")]
        [Description("Continuous Outflow Curve.")]
        [PropertyOrder(18)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [CollectionEditor("Continuous Outflow Curve Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<StageFlow> ContinuousFlowSQ1 
        {
            get 
           	{ 
           		if (_continuousFlowSQ1 == null) {
					_continuousFlowSQ1 = new ObservableCollection<StageFlow>();
           		}
           		return _continuousFlowSQ1;	
           	}
            set
                {
                    SetModified(this, "ContinuousFlowSQ1", _continuousFlowSQ1, value);
                    _continuousFlowSQ1 = value;
                    OnPropertyChanged("ContinuousFlowSQ1");
                }
        }

        /// <summary>
        /// Only Formula selects the pipe inputs below; any other value selects the SQ2 table, both
        /// when exporting and when importing.
        /// </summary>
        [Category("Operated Outflow Curve")]
        [DisplayName("ISIG")]
        [Description("Operated Outflow Curve Calulation.")]
        [PropertyOrder(19)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [FrequentlyModified(false)]
        public CalulcationType OperatedFlowISIG
		{
            get { return _operatedflowISIG; }
            set
			{
                SetModified(this, "OperatedFlowISIG", _operatedflowISIG, value);
                _operatedflowISIG = value;
                OnPropertyChanged("OperatedFlowISIG");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("SQ2")]
        [Description("Operated Outflow Curve Table.")]
        [PropertyOrder(20)]
        [CollectionEditor("Operated Outflow Curve Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<StageFlow> OperatedFlowSQ2
		{
			get
			{ 
				// Unlike the other tables, a null field is seeded with five stage–flow points,
				// running from stage 0 to 6.2 and flow 0 to 7. Switching OperatedFlowISIG away
				// from Formula on a new pond therefore exports a count of 5 followed by those
				// points, rather than an empty table.
				if(_operatedFlowSQ2 == null)
				{
					_operatedFlowSQ2 = new ObservableCollection<StageFlow>();
					_operatedFlowSQ2.Add(new StageFlow{Flow = 0, Stage = 0});
					_operatedFlowSQ2.Add(new StageFlow{Flow = 1, Stage = 0.5m});
					_operatedFlowSQ2.Add(new StageFlow{Flow = 3, Stage = 1.2m});
					_operatedFlowSQ2.Add(new StageFlow{Flow = 4, Stage = 3.4m});
					_operatedFlowSQ2.Add(new StageFlow{Flow = 7, Stage = 6.2m});
				}
	           return _operatedFlowSQ2;
			}
            set
                {
                    SetModified(this, "OperatedFlowSQ2", _operatedFlowSQ2, value);
                    _operatedFlowSQ2 = value;
                    OnPropertyChanged("OperatedFlowSQ2");
                }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("STHD")]
        [Description("Pipe Invert.")]
        [PropertyOrder(21)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OperatedFlowSTHD
		{
            get { return _operatedFlowSTHD; }
            set
			{
                SetModified(this, "OperatedFlowSTHD", _operatedFlowSTHD, value);
                _operatedFlowSTHD = value;
                OnPropertyChanged("OperatedFlowSTHD");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("BHE")]
        [Description("Height of pond.")]
        [PropertyOrder(21)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OperatedFlowBHE
		{
            get { return _operatedFlowBHE; }
            set
			{
                SetModified(this, "OperatedFlowBHE", _operatedFlowBHE, value);
                _operatedFlowBHE = value;
                OnPropertyChanged("OperatedFlowBHE");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("DIAM")]
        [Description("Diameter of pipe.")]
        [PropertyOrder(22)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OperatedFlowDIAM
		{
            get { return _operatedFlowDIAM; }
            set
			{
                SetModified(this, "OperatedFlowDIAM", _operatedFlowDIAM, value);
                _operatedFlowDIAM = value;
                OnPropertyChanged("OperatedFlowDIAM");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("GRAV")]
        [Description("Gravity.")]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m/s²", "ft/s²", 3.2808399, 3)]
        [PropertyOrder(23)]
        public decimal OperatedFlowGRAV
		{
            get { return _operatedFlowGRAV; }
            set
			{
                SetModified(this, "OperatedFlowGRAV", _operatedFlowGRAV, value);
                _operatedFlowGRAV = value;
                OnPropertyChanged("OperatedFlowGRAV");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("VISC")]
        [Description("Viscosity of fluid.")]
        [PropertyOrder(24)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public decimal OperatedFlowVISC
		{
            get { return _operatedFlowVISC; }
            set
			{
                SetModified(this, "OperatedFlowVISC", _operatedFlowVISC, value);
                _operatedFlowVISC = value;
                OnPropertyChanged("OperatedFlowVISC");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("XLENG (m)")]
        [Description("Length of pipe.")]
        [PropertyOrder(25)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OperatedFlowXLENG
		{
            get { return _operatedFlowXLENG; }
            set
			{
                SetModified(this, "OperatedFlowXLENG", _operatedFlowXLENG, value);
                _operatedFlowXLENG = value;
                OnPropertyChanged("OperatedFlowXLENG");
            }
        }

        [Category("Operated Outflow Curve")]
        [DisplayName("ROUGH")]
        [Description("Roughness of pipe.")]
        [PropertyOrder(26)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public decimal OperatedFlowROUGH
		{
            get { return _operatedFlowROUGH; }
            set
			{
                SetModified(this, "OperatedFlowROUGH", _operatedFlowROUGH, value);
                _operatedFlowROUGH = value;
                OnPropertyChanged("OperatedFlowROUGH");
            }
        }
        
        /// <summary>
        /// CD is written and read as the last of the eight formula inputs of the operated outflow,
        /// even though it is shown under its own grid category.
        /// </summary>
        [Category("Pipe Parameter")]
        [DisplayName("CD")]
        [Description("Discharge coefficient.")]
        [PropertyOrder(27)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public decimal OperatedFlowCD
		{
            get { return _operatedFlowCD; }
            set
			{
                SetModified(this, "OperatedFlowCD", _operatedFlowCD, value);
                _operatedFlowCD = value;
                OnPropertyChanged("OperatedFlowCD");
            }
        }
        
        /// <summary>
        /// Works like OperatedFlowISIG: Formula selects the three weir inputs, and any other value
        /// selects the SQV table.
        /// </summary>
        [Category("Overflow Curve")]
        [DisplayName("ISIG")]
        [Description("Calulation Type.")]
        [PropertyOrder(30)]
        [FrequentlyModified(false)]
        public CalulcationType OverFlowISIG
		{
            get { return _overflowISIG; }
            set
			{
                SetModified(this, "OverFlowISIG", _overflowISIG, value);
                _overflowISIG = value;
                OnPropertyChanged("OverFlowISIG");
            }
        }

        [Category("Overflow Curve")]
        [DisplayName("SQV")]
        [Description("Overflow Curve Table.")]
        [PropertyOrder(31)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [CollectionEditor("Overflow Curve Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<StageFlow> OverflowSQV
        {
            get 
           	{ 
           		if (_overflowSQV == null) {
					_overflowSQV = new ObservableCollection<StageFlow>();
           		}
           		return _overflowSQV;	
           	}
            set
                {
                    SetModified(this, "OverflowSQV", _overflowSQV, value);
                    _overflowSQV = value;
                    OnPropertyChanged("OverflowSQV");
                }
        }

        [Category("Overflow Curve")]
        [DisplayName("STHD")]
        [Description("Weir invert.")]
        [PropertyOrder(32)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OverflowSTHD
		{
            get { return _overflowSTHD; }
            set
			{
                SetModified(this, "OverflowSTHD", _overflowSTHD, value);
                _overflowSTHD = value;
                OnPropertyChanged("OverflowSTHD");
            }
        }

        [Category("Overflow Curve")]
        [DisplayName("BHE")]
        [Description("Height of pond.")]
        [PropertyOrder(33)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OverflowBHE
		{
            get { return _overflowBHE; }
            set
			{
                SetModified(this, "OverflowBHE", _overflowBHE, value);
                _overflowBHE = value;
                OnPropertyChanged("OverflowBHE");
            }
        }

        [Category("Outflow Curve")]
        [DisplayName("XLENG")]
        [Description("Length of weir.")]
        [PropertyOrder(34)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal OverflowXLENG
		{
            get { return _overflowXLENG; }
            set
			{
                SetModified(this, "OverflowXLENG", _overflowXLENG, value);
                _overflowXLENG = value;
                OnPropertyChanged("OverflowXLENG");
            }
        }

        /// <summary>
        /// Formula selects the four geometry inputs. Any other value selects both the volume table
        /// and the area table.
        /// </summary>
        [Category("Pond Rating Curve")]
        [DisplayName("Calculation Type")]
        [Description("Stage Area/Stage Volume Calculation Type.")]
        [PropertyOrder(35)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public CalulcationType PondRatingType
		{
            get { return _pondRatingType; }
            set
			{
                SetModified(this, "PondRatingType", _pondRatingType, value);
                _pondRatingType = value;
                OnPropertyChanged("PondRatingType");
            }
        }

        [Category("Pond Rating Curve")]
        [DisplayName("SV")]
        [Description("Arbitary Pond Volume Curve.")]
        [PropertyOrder(36)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [CollectionEditor("Arbitary Pond Volume Curve Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<StageVolume> PondRatingSV
        {
            get 
           	{
				// A null field is seeded with three points, at stages 0, 1.5 and 3. PondRatingSA
				// has no seed, so a new pond in table mode exports three volume rows and an area
				// count of 0.
				if (_pondRatingSV == null) {
					_pondRatingSV = new ObservableCollection<StageVolume>();
					_pondRatingSV.Add(new StageVolume{Stage = 0, Volume = 0});
					_pondRatingSV.Add(new StageVolume{Stage = 1.5m, Volume = 11000});
					_pondRatingSV.Add(new StageVolume{Stage = 3, Volume = 45000});
				}
	           return _pondRatingSV;
	        } 
            set
                {
                    SetModified(this, "PondRatingSV", _pondRatingSV, value);
                    _pondRatingSV = value;
                    OnPropertyChanged("PondRatingSV");
                }
        }

        [Category("Pond Rating Curve")]
        [DisplayName("SA")]
        [Description("Arbitary Pond Horizontal Area.")]
        [PropertyOrder(37)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [CollectionEditor("Arbitary Pond Horizontal Area Editor", 25 , null, false, null, null, null, false, true)]        
        public ObservableCollection<StageArea> PondRatingSA
        {
            get 
           	{ 
           		if (_pondRatingSA == null) {
					_pondRatingSA = new ObservableCollection<StageArea>();
           		}
           		return _pondRatingSA;	
           	}
            set
                {
                    SetModified(this, "PondRatingSA", _pondRatingSA, value);
                    _pondRatingSA = value;
                    OnPropertyChanged("PondRatingSA");
                }
        }

        [Category("Pond Rating Curve")]
        [DisplayName("BWIDTH ")]
        [Description("Base width of pond.")]
        [PropertyOrder(38)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal PondRatingBWIDTH
		{
            get { return _pondRatingBWIDTH; }
            set
			{
                SetModified(this, "PondRatingBWIDTH", _pondRatingBWIDTH, value);
                _pondRatingBWIDTH = value;
                OnPropertyChanged("PondRatingBWIDTH");
            }
        }

        /// <summary>
        /// Held as a whole number, so a wall slope can only be a whole ratio. An imported 2.5 is
        /// rounded to 2 by Convert.ToInt32.
        /// </summary>
        [Category("Pond Rating Curve")]
        [DisplayName("BSLOPE")]
        [Description("Slope of wall (ex: 3:1 enter 3).")]
        [PropertyOrder(39)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits(":1", ":1", 1.0, 0)]
        public int PondRatingBSLOPE
		{
            get { return _pondRatingBSLOPE; }
            set
			{
                SetModified(this, "PondRatingBSLOPE", _pondRatingBSLOPE, value);
                _pondRatingBSLOPE = value;
                OnPropertyChanged("PondRatingBSLOPE");
            }
        }

        [Category("Pond Rating Curve")]
        [DisplayName("BLEN")]
        [Description("Length of pond.")]
        [PropertyOrder(40)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal PondRatingBLEN
		{
            get { return _pondRatingBLEN; }
            set
			{
                SetModified(this, "PondRatingBLEN", _pondRatingBLEN, value);
                _pondRatingBLEN = value;
                OnPropertyChanged("PondRatingBLEN");
            }
        }

        [Category("Pond Rating Curve")]
        [DisplayName("BHEIGHT")]
        [Description("Base width of pond.")]
        [PropertyOrder(41)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public decimal PondRatingBHEIGHT
		{
            get { return _pondRatingBHEIGHT; }
            set
			{
                SetModified(this, "PondRatingBHEIGHT", _pondRatingBHEIGHT, value);
                _pondRatingBHEIGHT = value;
                OnPropertyChanged("PondRatingBHEIGHT");
            }
        }

        [Category("Parameter")]
        [DisplayName("SBEGIN (m)")]
        [Description("Starting stage in pond.")]
        [PropertyOrder(42)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public decimal SBEGIN
		{
            get { return _sbegin; }
            set
			{
                SetModified(this, "SBEGIN", _sbegin, value);
                _sbegin = value;
                OnPropertyChanged("SBEGIN");
            }
        }

        [Category("Parameter")]
        [DisplayName("FEMULT")]
        [Description("Multiplication factor for first order pollutant. Use 1 if not required.")]
        [PropertyOrder(43)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public int FEMULT
		{
            get { return _femult; }
            set
			{
                SetModified(this, "FEMULT", _femult, value);
                _femult = value;
                OnPropertyChanged("FEMULT");
            }
        }

        [Category("Parameter")]
        [DisplayName("SEMULT")]
        [Description("Multiplication factor for sedimentation. Use 1 if not required.")]
        [PropertyOrder(44)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public int SEMULT
		{
            get { return _semult; }
            set
			{
                SetModified(this, "SEMULT", _semult, value);
                _semult = value;
                OnPropertyChanged("SEMULT");
            }
        }

        /// <summary>
        /// Written and read last in both pond rating modes, after SBEGIN, FEMULT and SEMULT.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("SPILL (m)")]
        [Description("Starting stage of overflow (m). If using curves for volume and area, use last stage on volume curve or last stage on area curve if no overflow. If using formula, use height of pond if not required.")]
        [PropertyOrder(45)]
        [NumberRangeAttribute(0, Int32.MaxValue, 0)]
        public decimal SPILL
		{
            get { return _spill; }
            set
			{
                SetModified(this, "SPILL", _spill, value);
                _spill = value;
                OnPropertyChanged("SPILL");
            }
        }
		
        public override string this[string columnName]
        {
            get
            {
                // Starts from the base class's messages for the same column, so errors from Glyph
                // are kept and this check only adds to them.
                string result = string.Empty;
                result += base[columnName];
                // Only a request for the whole object (a null or empty name) or for ParentGlyphs
                // checks the parent count. Any other column returns the base text, trimmed.
                if (string.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                    if (ParentGlyphs.Count == 0)
                        result += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                // TrimEnd strips the trailing newline added above. With an empty base result and
                // no parents, the text is just the resource message.
                result = result.TrimEnd();
                // ErrorFlag follows whichever column was queried last, so a query for a valid
                // column clears a flag that an earlier query set.
                ErrorFlag = !string.IsNullOrEmpty(result);
                return result;
            }
        }



        #endregion

        public override float[] GenerateParameters()
        {
            // Parameters and Builder are reused between calls, and clearing both first keeps
            // output from a previous call out of this one.
            Parameters.Clear();
            Builder.Clear();
            // IDOUT and ISER both take this glyph's NHYD, and IDIN takes the NHYD of the first
            // parent. At least one parent must therefore be connected before this runs, which is
            // the condition the indexer reports.
            ProcessProperty("IDOUT", NHYD);
            ProcessProperty("ISER", NHYD);
            ProcessProperty("IDIN", ParentGlyphs[0].NHYD);
            ProcessProperty(GetPropertyName(() => TDET));
            ProcessProperty(GetPropertyName(() => NELS));
            ProcessProperty(GetPropertyName(() => RTINC));
            ProcessProperty(GetPropertyName(() => QBAS));
            // CPAN is written only when the scenario start's ICASE is not NotUsed, and
            // PopulateProperties applies the same test so both sides agree on whether the slot
            // exists. The cast expects Scenario to be a ScenarioQualhymo.
            if ((this.Scenario as ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                ProcessProperty(GetPropertyName(() => CPAN));
            ProcessProperty(GetPropertyName(() => IFQBY));
            // These headings go to Builder between the groups and mark where each block of values
            // begins.
            Builder.Append("APPROACH CURVE *************************");
            // Each table is written as its row count followed by the collection.
            // PopulateProperties reads the count first and then two values per row.
            ProcessProperty(".NPTQQ", ApproachFlowQQ.Count);
            ProcessProperty(GetPropertyName(() => ApproachFlowQQ));
            Builder.Append("CONTINUOUS OUTFLOW CURVE DATA **********");
            ProcessProperty("NPTSQ1", ContinuousFlowSQ1.Count);
            ProcessProperty(GetPropertyName(() => ContinuousFlowSQ1));
            Builder.Append("OPERATED OUTFLOW CURVE DATA ************");
            ProcessProperty(GetPropertyName(() => OperatedFlowISIG));
            // Formula writes eight pipe inputs, STHD through CD, in a fixed order that
            // PopulateProperties reads back one for one. The table path writes NPTSQ2 and the SQ2
            // rows instead.
            if (OperatedFlowISIG != CalulcationType.Formula)
            {
                ProcessProperty("NPTSQ2", OperatedFlowSQ2.Count);
                ProcessProperty(GetPropertyName(() => OperatedFlowSQ2));
            }
            else
            {
                ProcessProperty(GetPropertyName(() => OperatedFlowSTHD));
                ProcessProperty(GetPropertyName(() => OperatedFlowBHE));
                ProcessProperty(GetPropertyName(() => OperatedFlowDIAM));
                ProcessProperty(GetPropertyName(() => OperatedFlowGRAV));
                ProcessProperty(GetPropertyName(() => OperatedFlowVISC));
                ProcessProperty(GetPropertyName(() => OperatedFlowXLENG));
                ProcessProperty(GetPropertyName(() => OperatedFlowROUGH));
                ProcessProperty(GetPropertyName(() => OperatedFlowCD));
            }
            Builder.Append("OVERFLOW OUTFLOW CURVE *****************");
            ProcessProperty(GetPropertyName(() => OverFlowISIG));
            // The formula path here writes three weir inputs, STHD, BHE and XLENG, which is fewer
            // than the operated outflow block.
            if (OverFlowISIG != CalulcationType.Formula)
            {
                ProcessProperty("NPTSQV", OverflowSQV.Count);
                ProcessProperty(GetPropertyName(() => OverflowSQV));
            }
            else
            {
                ProcessProperty(GetPropertyName(() => OverflowSTHD));
                ProcessProperty(GetPropertyName(() => OverflowBHE));
                ProcessProperty(GetPropertyName(() => OverflowXLENG));
            }
            Builder.Append("POND DATA ******************************");

            ProcessProperty(GetPropertyName(() => PondRatingType));
            // Table mode writes both the volume table and the area table, each with its own count.
            // With the default tables that gives NPTSV = 3 followed by three rows, then NPTSA = 0
            // with no rows.
            if (PondRatingType != CalulcationType.Formula)
            {
                ProcessProperty("NPTSV", PondRatingSV.Count);
                ProcessProperty(GetPropertyName(() => PondRatingSV));
                ProcessProperty("NPTSA", PondRatingSA.Count);
                ProcessProperty(GetPropertyName(() => PondRatingSA));
            }
            else
            {
                ProcessProperty(GetPropertyName(() => PondRatingBWIDTH));
                ProcessProperty(GetPropertyName(() => PondRatingBSLOPE));
                ProcessProperty(GetPropertyName(() => PondRatingBLEN));
                ProcessProperty(GetPropertyName(() => PondRatingBHEIGHT));
            }
            // These four come after the pond block in both modes and are not switched.
            ProcessProperty(GetPropertyName(() => SBEGIN));
            ProcessProperty(GetPropertyName(() => FEMULT));
            ProcessProperty(GetPropertyName(() => SEMULT));
            ProcessProperty(GetPropertyName(() => SPILL));
            // The returned array is float, so decimal settings such as VISC leave this method at
            // single precision.
            return Parameters.ToArray();
        }

        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            // index walks the list in the order GenerateParameters writes it. Every read advances
            // it, so one missed or extra read shifts every later value into the wrong property.
            int index = 0;
            // If the list is too short or a value does not convert, the exception is logged at
            // debug level and passed on to the importer, which reports the import as failed.
            try
            {
                // The first three values sit in the positions of IDOUT, ISER and IDIN. The first
                // is registered in glyphIdBlocks, the second becomes the name, and the third is
                // handed to ConnectGlyphBlocks.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]), 0);
                // decimal.ToString keeps the scale stored in the value, so 3 and 3.0 give the base
                // names "3" and "3.0".
                string nhyd = parameters[index++].ToString();
                // Appends the smallest count that gives a name no other glyph uses, so that base
                // "3" with "3" and "31" present becomes "32". A base not in use stays unchanged.
                NHYD = UniqueImportedNHYD(nhyd);
                ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]));

                // Convert.ToInt32 on a decimal rounds to the nearest integer with ties to even, so
                // 2.5 becomes 2 and 3.5 becomes 4. It throws OverflowException outside the int
                // range.
                TDET = Convert.ToInt32(parameters[index++]);
                NELS = Convert.ToInt32(parameters[index++]);
                RTINC = parameters[index++];
                QBAS = parameters[index++];
                // This mirrors the CPAN test in GenerateParameters. If the scenario's ICASE
                // differs between export and import, every later value shifts by one.
                if ((this.Scenario as ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                    CPAN = parameters[index++];
                // Casting an int to an enum accepts any value, so an unknown IFQBY code is stored
                // as it is rather than rejected.
                IFQBY = (PondDryWeatherFlow)Convert.ToInt32(parameters[index++]);
                var appFlowCount = Convert.ToInt32(parameters[index++]);
                // Clearing keeps the same collection instance. ObservableCollection raises a Reset
                // for the Clear and one Add notification per imported row.
                ApproachFlowQQ.Clear();

                {
                    // Each row uses two values, approach flow then inlet flow. A count of 0 leaves
                    // the table empty, and a negative count adds nothing.
                    for (int inx = 0; inx < appFlowCount; inx++)
                    {
                        ApproachFlowQQ.Add(new ApproachInletFlow()
                        {
                            ApproachFlowPoint = parameters[index++],
                            InletFlowPoint = parameters[index++],
                        });
                    }
                }
                {
                    var count = Convert.ToInt32(parameters[index++]);
                    ContinuousFlowSQ1.Clear();

                    // Continuous outflow rows are read as stage then flow, two values per row.
                    for (int inx = 0; inx < count; inx++)
                    {
                        ContinuousFlowSQ1.Add(new StageFlow()
                        {
                            Stage = parameters[index++],
                            Flow = parameters[index++],
                        });
                    }
                }

                // The switch read here decides which block follows, just as in GenerateParameters.
                // A block that does not match the exported layout makes every later value land in
                // the wrong property.
                OperatedFlowISIG = (CalulcationType)Convert.ToInt32(parameters[index++]);
                if (OperatedFlowISIG != CalulcationType.Formula)
                {
                    var count = Convert.ToInt32(parameters[index++]);
                    // If the field is null, the getter first seeds the five default points and
                    // Clear then removes them, so only the imported rows remain.
                    OperatedFlowSQ2.Clear();

                    for (int inx = 0; inx < count; inx++)
                    {
                        OperatedFlowSQ2.Add(new StageFlow()
                        {
                            Stage = parameters[index++],
                            Flow = parameters[index++],
                        });
                    }
                }
                else
                {
                    // Formula mode reads the eight pipe inputs in export order. The SQ2 table is
                    // not touched and keeps its previous rows.
                    OperatedFlowSTHD = parameters[index++];
                    OperatedFlowBHE = parameters[index++];
                    OperatedFlowDIAM = parameters[index++];
                    OperatedFlowGRAV = parameters[index++];
                    OperatedFlowVISC = parameters[index++];
                    OperatedFlowXLENG = parameters[index++];
                    OperatedFlowROUGH = parameters[index++];
                    OperatedFlowCD = parameters[index++];
                }


                // Overflow uses the same pattern: the ISIG code, then either a counted SQV table
                // or three weir values.
                OverFlowISIG = (CalulcationType)Convert.ToInt32(parameters[index++]);
                if (OverFlowISIG != CalulcationType.Formula)
                {
                    var count = Convert.ToInt32(parameters[index++]);
                    // SQV has no seed, so Clear starts from either the earlier rows or an empty
                    // table.
                    OverflowSQV.Clear();

                    for (int inx = 0; inx < count; inx++)
                    {
                        OverflowSQV.Add(new StageFlow()
                        {
                            Stage = parameters[index++],
                            Flow = parameters[index++],
                        });
                    }
                }
                else
                {
                    // Weir inputs in export order: invert, pond height, weir length.
                    OverflowSTHD = parameters[index++];
                    OverflowBHE = parameters[index++];
                    OverflowXLENG = parameters[index++];
                }

                // Pond rating comes last among the switched blocks. In table mode two tables
                // follow, each with its own count.
                PondRatingType = (CalulcationType)Convert.ToInt32(parameters[index++]);
                if (PondRatingType != CalulcationType.Formula)
                {
                    {
                        var count = Convert.ToInt32(parameters[index++]);
                        // A null field is first given the three seeded volume points, which Clear
                        // removes before the import fills the table.
                        PondRatingSV.Clear();

                        for (int inx = 0; inx < count; inx++)
                        {
                            PondRatingSV.Add(new StageVolume()
                            {
                                Stage = parameters[index++],
                                Volume = parameters[index++],
                            });
                        }
                    }
                    {
                        // The area count follows the last volume row directly. For example, 3
                        // volume rows use seven values (the count plus three pairs) before this
                        // read.
                        var count = Convert.ToInt32(parameters[index++]);
                        PondRatingSA.Clear();

                        for (int inx = 0; inx < count; inx++)
                        {
                            PondRatingSA.Add(new StageArea()
                            {
                                Stage = parameters[index++],
                                Area = parameters[index++],
                            });
                        }
                    }
                }
                else
                {
                    // Formula mode reads width, slope, length and height in export order, and the
                    // slope is rounded to a whole number.
                    PondRatingBWIDTH = parameters[index++];
                    PondRatingBSLOPE = Convert.ToInt32(parameters[index++]);
                    PondRatingBLEN = parameters[index++];
                    PondRatingBHEIGHT = parameters[index++];
                }

                // The four trailing values are read in both modes, in the same order
                // GenerateParameters writes them.
                SBEGIN = parameters[index++];
                FEMULT = Convert.ToInt32(parameters[index++]);
                SEMULT = Convert.ToInt32(parameters[index++]);
                SPILL = parameters[index++];

            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace. Properties assigned before the
                // failure are not rolled back and keep their imported values.
                Logger.Log.Debug(ex);
                throw;
            }
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // Any child glyph is accepted, and no type or count limit applies to child links.
            return true;
        }

    }
}
