/*
 * Models a rain garden LID element whose geometry comes from an engineered soil layer (width,
 * length, depth, porosity, infiltration and initial moisture) plus a surface ponding depth-area
 * curve. The inherited Height, Porosity, Length, Width, DepthCurve, SimulateUnderdrain and Flow
 * are overridden only to hide them from the property grid, and their values stay with the base.
 * ValidateChildLink accepts a link only while there is no child, and that first child is reported
 * as MajorFlowGlyph. GenerateParameters writes the engineered values and the storage curve to a
 * float array, and ToContinuousOTTHYMO copies them onto a new COtthymo.LID.RainGarden.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Media;

using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;

using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Properties;

using GIS.BusinessObjects.Attributes;


namespace VO3.BusinessObjects.Otthymo.LID
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.LID)]
    public class RainGarden : LID, IEngineeredSoil
    {
        /// <summary>
        /// Defaults to a fraction of 0.3. EngineeredMoisture reads and writes it, and NumberRange
        /// limits the grid to values from 0 to 1.
        /// </summary>
        [DataMember]
        public decimal _initalSoilMoisture = 0.3m;

        /// <summary>
        /// Defaults to a depth of 1, in metres in the grid.
        /// </summary>
        [DataMember]
        public decimal _soil_depth = 1m;

        /// <summary>
        /// Defaults to 0.013 in m/hr. EngineeredInfil exposes it.
        /// </summary>
        [DataMember]
        private decimal _soil_infil = 0.013m;

        /// <summary>
        /// Defaults to a fraction of 0.463. EngineeredPorosity exposes it.
        /// </summary>
        [DataMember]
        private decimal _soil_total_porosity = 0.463m;

        /// <summary>
        /// Both engineered plan dimensions default to 10, so the default soil footprint is 10 × 10.
        /// </summary>
        [DataMember]
        private decimal _engineeredlength = 10m;

        [DataMember]
        private decimal _engineeredWidth = 10m;

        /// <summary>
        /// Stays null until the StorageCurve getter first reads it.
        /// </summary>
        [DataMember]
        private ObservableCollection<StageArea> _storageCurve;

        #region " Properties"


        /// <summary>
        /// Passes straight through to the base and only hides the flag from the property grid.
        /// GenerateParameters here never writes it.
        /// </summary>
        [Browsable(false)]
        public override bool SimulateUnderdrain
        {
            get
            {
                return base.SimulateUnderdrain;
            }
            set
            {
                base.SimulateUnderdrain = value;
            }
        }

        [Browsable(false)]
        public override bool Flow
        {
            get
            {
                return base.Flow;
            }
            set
            {
                base.Flow = value;
            }
        }

        /// <summary>
        /// Returns the first child glyph, or null when nothing is linked. Because ValidateChildLink
        /// stops a second link, this is the only downstream glyph.
        /// </summary>
        [Browsable(false)]
        public override Glyph MajorFlowGlyph
        {
            get
            {
                Glyph major = null;

                if (ChildGlyphs.Count > 0)
                {
                    major = ChildGlyphs[0];
                }

                return major;


            }
        }

		/// <summary>
		/// Always null. The rain garden routes all outflow through the single major link.
		/// </summary>
		[Browsable(false)]
        public override Glyph MinorFlowGlyph
        {
            get
            {
                Glyph minor = null;

                return minor;
            }
        }

        /// <summary>
        /// Always null, since this element reports no separate underdrain link.
        /// </summary>
        [Browsable(false)]
        public override Glyph UnderdrainFlowGlyph
        {
            get
            {
                Glyph major = null;

                return major;
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Depth-Area Curve")]
        [Description("Depth area curve for surface ponding area, depth is defined from the bottom of the ponding layer")]
        [MergableProperty(true)]
        [PropertyOrder(32)]
        [CollectionEditor("Storage Curve Editor", 0, "", false, "", "", "", false, true, MaxRows = 100,
            DisplayChart = true, ChartTitle = "Rain Garden", ChartXAxis = "Stage", ChartYAxis = "Area",
            SortedColumnName = "Stage")]


      
        public ObservableCollection<StageArea> StorageCurve
        {
            // An unset curve is built on first read as four rows at stages 0, 0.5, 1.0 and 1.5
            // with area 100 each. Reading the property therefore never returns null.
            get {
                if (_storageCurve == null)
                {
                    _storageCurve = new ObservableCollection<StageArea>();
                    _storageCurve.Add(new StageArea { Stage = 0.000m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 0.500m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 1.000m, Area = 100 });
                    _storageCurve.Add(new StageArea { Stage = 1.500m, Area = 100 });
                }

                return _storageCurve;
            }
            // There is no equality check, so every assignment records a change and raises the
            // event.
            set {
                SetModified(_storageCurve, value);
                _storageCurve = value;
                OnPropertyChanged("StorageCurve");
            }
        }

        /// <summary>
        /// Overridden only to place the value in the ponding category with its own label. Storage
        /// and behaviour stay in the base.
        /// </summary>
        [Category("Surface Ponding Layer")]
        [PropertyOrder(33)]
        [DisplayName("Min Drawdown Time [hr]")]
        public override decimal Drawdown
        {
            get
            {
                return base.Drawdown;
            }
            set
            {
                base.Drawdown = value;
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Infiltration")]
        [Description("The rate at which water on ponding surface enters the Engineered Soil")]
        [NumberRange(0, 1)]
      
        [PropertyOrder(36)]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal EngineeredInfil
        {
            get { return _soil_infil; }
            // The change is recorded and announced under the name "Infiltration" rather than the
            // property name.
            set
            {
                SetModified(this, "Infiltration", _soil_infil, value);
                _soil_infil = value;
                OnPropertyChanged("Infiltration");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Soil Moisture")]
        [Description("Initial soil moisture content of the engineered soil layer. (fraction)")]
        [NumberRange(0, 1)]

        [PropertyOrder(37)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal EngineeredMoisture
        {
            get { return _initalSoilMoisture; }
            // No equality or range check runs here. NumberRange on the property applies only
            // through the grid.
            set
            {
                SetModified(this, "EngineeredMoisture", _initalSoilMoisture, value);
                _initalSoilMoisture = value;
                OnPropertyChanged("EngineeredMoisture");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Depth")]
        [Description("Depth of Soil Layer")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [PropertyOrder(38)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
         public decimal EngineeredDepth
        {
            get { return _soil_depth; }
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
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(39)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal EngineeredWidth
        {
            get { return _engineeredWidth; }
            // An unchanged value returns before anything is recorded.
            set
            {
                if (_engineeredWidth == value) {
                    return;
                }
                SetModified(this, "EngineeredWidth", _engineeredWidth, value);

                // Only positive values are stored. Zero or a negative entry keeps the previous
                // width, while the recorded change and the notification still run, so the grid,
                // fully refreshed by RefreshProperties.All, reads back the kept value.
                if (value > 0)
                {
                    _engineeredWidth = value;
                }
                OnPropertyChanged("EngineeredWidth");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Length")]
        [Description("Length of Soil Layer")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(40)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal EngineeredLength
        {
            get { return _engineeredlength; }
            set
            {
                // Same rule as EngineeredWidth: equal values return early, and a non-positive
                // entry keeps the old length.
                if (_engineeredlength == value) {
                    return;
                }
                SetModified(this, "EngineeredLength", _engineeredlength, value);
                if (value > 0)
                {
                    _engineeredlength = value;
                }
                OnPropertyChanged("EngineeredLength");
            }
        }

        [Category("Engineered Soil Layer")]
        [DisplayName("Total Porosity")]
        [Description("Fraction of soil that is made up of spaces (pores) between particles")]
        [NumberRange(0, 1)]

        [PropertyOrder(35)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public decimal EngineeredPorosity
        {
            get { return _soil_total_porosity; }
            // The change is recorded and announced under "TotalPorosity".
            set
            {
                SetModified(this, "TotalPorosity", _soil_total_porosity, value);
                _soil_total_porosity = value;
                OnPropertyChanged("TotalPorosity");
            }
        }

        /// <summary>
		/// EngineeredSoil contains Height.
		/// </summary>
        [Browsable(false)]
        public override decimal Height     
        {
              get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }

        /// <summary>
		/// EngineeredSoil contains Porosity.
		/// </summary>
        [Browsable(false)]
        public override decimal Porosity
        {
            get
            {
                return base.Porosity;
            }
            set
            {
                base.Porosity = value;
            }
        }

        /// <summary>
		/// EngineeredSoil contains Length.
		/// </summary>
        [Browsable(false)]
        public override decimal Length
        {
            get
            {
                return base.Length;
            }
            set
            {
                base.Length = value;
            }
        }

        /// <summary>
        /// EngineeredSoil contains Width.
        /// </summary>
        [Browsable(false)]
        public override decimal Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        /// <summary>
        /// Hidden from the grid. GenerateParameters writes no depth-discharge table for this
        /// element.
        /// </summary>
        [Browsable(false)]
        public override System.Collections.ObjectModel.ObservableCollection<Schema.DepthDischarge> DepthCurve
        {
            get
            {
                return base.DepthCurve;
            }
            set
            {
                base.DepthCurve = value;
            }
        }
        #endregion

        #region Constructors
        /// <remarks>Implement TSS Removal Efficiency and TP Removal Efficiency requirement for the Raingarden</remarks>
        public RainGarden():base()
        {
            // These replace the base defaults after the base constructor has run, setting TSS to
            // 75 and TP to 25.
            this.TSSRemovalEfficiency = 75;
            this.TPRemovalEfficiency = 25;
        }
        #endregion

        #region " Extended Properties"

        /// <summary>
        /// The positional layout is marker 1 with NHYD, then marker 2 with DT, the six engineered
        /// soil values, SoilInfiltrationRate, the storage count and its stage/area pairs, and
        /// finally TSS, TP and Drawdown. There is no invert, no depth-discharge block and no
        /// closing -1. The consumer must read these positions in this exact order.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> param = new List<float>();

            //Land_use
            param.Add(1);
            // NHYD goes through an integer conversion, so any fraction is dropped.
            param.Add(Convert.ToInt32(this.NHYD));

            //Method_58
            param.Add(2);
            param.Add((float)this.DT);
            param.Add((float)this.EngineeredWidth);
            param.Add((float)this.EngineeredLength);
            param.Add((float)this.EngineeredDepth);
            param.Add((float)this.EngineeredPorosity);
            param.Add((float)this.EngineeredInfil);
            param.Add((float)this.EngineeredMoisture);
            param.Add((float)this.SoilInfiltrationRate);
 
            // The count uses the getter, so an unset curve is written as 4 rows, giving 9 values
            // in this block.
            param.Add((float)StorageCurve.Count);
            for (int i = 0; i < StorageCurve.Count; i++)
            {
                StageArea sa = StorageCurve[i];
                param.Add(Convert.ToSingle(sa.Stage));
                param.Add(Convert.ToSingle(sa.Area));
            }


            param.Add((float)this.TSSRemovalEfficiency);
            param.Add((float)this.TPRemovalEfficiency);
            param.Add((float)this.Drawdown);

            return param.ToArray();
        }

        /// <summary>
        /// Return the color of the link from the current object.
        /// </summary>
        public override Color GetLinkColor(IVisualObject childGlyph)
        {
            
            // Every link leaving a rain garden is drawn in black, whatever the child glyph.
            return Colors.Black;
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // Adds nothing. A null base result becomes an empty dictionary so callers can still
            // iterate.
            Dictionary<string, bool> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            return dict;

        }

        #endregion

        #region " Overriden Functions"

        protected override bool ValidateChildLink(Glyph childGlyph)
        {

            // A link is accepted only while there are no children, which allows a single child
            // through this check.
            return (ChildGlyphs.Count == 0);

        }

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            // originalGlyph is not used; only the new child is appended.
            ChildGlyphs.Add(childGlyph);
        }

        /// <summary>
        /// Removing a glyph that is not in the list leaves the children unchanged.
        /// </summary>
        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            ChildGlyphs.Remove(childGlyph);
        }
        #endregion

        #region " Methods"

        public override Glyph ToContinuousOTTHYMO()
        {
            // The local name aside, this builds a COtthymo.LID.RainGarden and copies the shared
            // glyph data into it through CopyBasicInformation.
            COtthymo.LID.RainGarden soakAwayPit = new COtthymo.LID.RainGarden();
            CopyBasicInformation(soakAwayPit);

            soakAwayPit.EngineeredWidth = this.EngineeredWidth;
            soakAwayPit.EngineeredLength = this.EngineeredLength;
            soakAwayPit.EngineeredPorosity = this.EngineeredPorosity;
            soakAwayPit.EngineeredDepth = this.EngineeredDepth;
            soakAwayPit.Texture = this.Texture;
            soakAwayPit.EngineeredMoisture = this.EngineeredMoisture;

            // The storage curve is read through the getter, so an unset curve arrives as the four
            // default rows.
            soakAwayPit.StorageCurve = this.StorageCurve;
            soakAwayPit.TPRemovalEfficiency = this.TPRemovalEfficiency;
            soakAwayPit.TSSRemovalEfficiency = this.TSSRemovalEfficiency;

            return soakAwayPit;
        }
        #endregion
    }
}
