/*
 * Holds the layered inputs of a green roof, a kind of LID element: engineered soil, storage layer,
 * a depth-area ponding curve and a depth-discharge underdrain curve. A property grid edits these
 * values. Each setter first records the change through SetModified while the old value is still in
 * the field, then raises OnPropertyChanged. The string indexer and GetWarnings validate the
 * values, either one column at a time or all together when given an empty name. GenerateParameters
 * flattens everything into a float array in a fixed order. Reading SimulateUnderdrain always
 * yields true and also repositions the second child glyph, so validation and browsability checks
 * that read it run the underdrain rules every time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;

#endregion

namespace VO3.BusinessObjects.Otthymo.LID
{
    /// <summary>
    /// Both private and public fields marked DataMember are serialized, so the defaults assigned to
    /// them below apply only to objects built by the constructor path.
    /// </summary>
    [System.Runtime.Serialization.DataContract()]
    public class GreenRoof : LID
    {
        /// <summary>
        /// Overrides the inherited removal-efficiency defaults; both values are written near the
        /// end of GenerateParameters.
        /// </summary>
        public GreenRoof()
        {
            TSSRemovalEfficiency = 0;
            TPRemovalEfficiency = -45;
        }
        #region VO3.GreenRoof Common Attributes

        #region Engineered Soil Layer
        // 
        //GreenRoof.EngineeredSoilLayer.InitalMoisture attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        public decimal _initalSoilMoisture = 0.3m;

        //
        //GreenRoof.StorageLayer.Depth attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        public decimal _storagelayer_depth = 1m;
        //
        //GreenRoof.EngineeredSoilLayer.SoilDepth attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        public decimal _soil_depth = 1m;

        //
        //GreenRoof.EngineeredSoilLayer.Seepage attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        private decimal _soil_seepage = 0.3m;

        //
        //GreenRoof.EngineeredSoilLayer.TotalPorosity attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        private decimal _soil_total_porosity = 0.463m;

        //
        //GreenRoof.EngineeredSoilLayer.Infiltration attribute.
        //
        [System.Runtime.Serialization.DataMember()] private decimal _soil_infil = 0.5m;
        #endregion

        #endregion

        #region Storage Pondin Laye
        //
        //VO3.GreenRoof.StorageCurve attribute.
        //
        [System.Runtime.Serialization.DataMember()]
        private ObservableCollection<StageArea> _storageCurve;
        /// <summary>
        /// The editor allows at most 100 rows, the same cap GenerateParameters applies when it
        /// writes the curve.
        /// </summary>
        [System.ComponentModel.Category("Surface Ponding Layer")]
        [System.ComponentModel.DisplayName("Depth-Area Curve")]
        [System.ComponentModel.Description("Depth-Area Curve")]
        [System.ComponentModel.MergableProperty(true)]
        [PropertyOrder(6)]
        [CollectionEditor("Storage Curve Editor",
            MaxRows = 100, DisplayChart = true, ChartTitle = "Bioretention", ChartXAxis = "Stage", ChartYAxis = "Area",
            SortedColumnName = "Stage")]
        public ObservableCollection<StageArea> StorageCurve
        {
            get
            {
                // Lazy default: a null field, including one set to null through the setter, is
                // replaced on the next read by four rows at stages 0, 0.5, 1 and 1.5, each with
                // area 100.
                if( _storageCurve == null )
                {
                    _storageCurve = new ObservableCollection<StageArea>();
                    _storageCurve.Add( new StageArea { Stage = 0m, Area = 100m } );
                    _storageCurve.Add( new StageArea { Stage = 0.5m, Area = 100m } );
                    _storageCurve.Add( new StageArea { Stage = 1m, Area = 100m } );
                    _storageCurve.Add( new StageArea { Stage = 1.5m, Area = 100m } );
                }
                return _storageCurve;
            }
            set
            {
                // SetModified runs before the assignment so it still sees the previous collection
                // instance.
                this.SetModified( _storageCurve, value );
                _storageCurve = value;
                this.OnPropertyChanged( "StorageCurve" );
            }
        }

        //
        //GreenRoof.StorageLayer.Depth attribute.
        //
        [System.ComponentModel.Category("Storage Layer")]
        [System.ComponentModel.DisplayName("Depth")]
        [System.ComponentModel.Description("Depth of the storage layer")]
        [PropertyUnits("m","ft",3.2808399,3)]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(14)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal Depth
        {
            // Backed by _storagelayer_depth, not _soil_depth; the grid shows both properties as
            // "Depth" but in different categories.
            get { return this._storagelayer_depth; }
            set
            {
                // Passing the old field value before overwriting it lets the modification record
                // hold both old and new values.
                this.SetModified( this, "Depth", _storagelayer_depth, value );
                this._storagelayer_depth = value;
                this.OnPropertyChanged( "Depth" );
            }
        }
        /// <summary>
        /// Re-declared only to set its grid position to 15, right after the storage layer Depth
        /// (14); the value itself is kept by the base class.
        /// </summary>
        [PropertyOrder(15)]
        public override decimal Porosity
        {
            get { return base.Porosity; }
            set { base.Porosity = value; }
        }

        #endregion

        #region Storage Layer
        //
        //VO3.GreenRoof.DepthCurve attribute.
        //
        [System.ComponentModel.Category( "Storage Layer" )]
        [System.ComponentModel.DisplayName( "Discharge Curve" )]
        [System.ComponentModel.Description( "Depth discharge curve for the underdrain, depth is defined from the bottom of the storage layer. Users can enter 0 discharge up to the invert of the subdrain, if perched." )]
        [System.ComponentModel.MergableProperty( true )]
        [PropertyOrder( 16 )]
        [System.ComponentModel.Browsable( true )]
        [CollectionEditor( "Discharge Curve Editor",
            MaxRows = 100, DisplayChart = true, ChartTitle = "LID", ChartXAxis = "Depth", ChartYAxis = "Discharge",
            SortedColumnName = "Depth" )]
        public override ObservableCollection<DepthDischarge> DepthCurve
        {
            get
            {
                // Default underdrain curve of five rows at depths 0, 0.5, 1, 1.5 and 2 with
                // discharge rising from 0 to 0.05, rebuilt whenever the field is null at read
                // time.
                if( _depthCurve == null )
                {
                    _depthCurve = new ObservableCollection<DepthDischarge>();
                    _depthCurve.Add( new DepthDischarge { Depth = 0m, Discharge = 0m } );
                    _depthCurve.Add( new DepthDischarge { Depth = 0.5m, Discharge = 0.02m } );
                    _depthCurve.Add( new DepthDischarge { Depth = 1m, Discharge = 0.03m } );
                    _depthCurve.Add( new DepthDischarge { Depth = 1.5m, Discharge = 0.04m } );
                                         _depthCurve.Add(new DepthDischarge { Depth = 2m, Discharge = 0.05m });
                }
                return _depthCurve;
            }
            set
            {
                // Same order as the other setters: record the change, replace the collection, then
                // notify.
                this.SetModified(_depthCurve, value );
                _depthCurve = value;
                this.OnPropertyChanged( "DepthCurve" );
            }
        }

        #endregion

        #region Engineered Soil Layer
        //
        //GreenRoof.EngineeredSoilLayer.Seepage attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.DisplayName("Seepage")]
        [System.ComponentModel.Description("Seepage")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(12)]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal Seepage
        {
            // Seepage, like the infiltration rate, is shown in m/hr, with 3.28084 converting it to
            // ft/hr.
            get { return this._soil_seepage; }
            set
            {
                this.SetModified( this, "Seepage", _soil_seepage, value );
                this._soil_seepage = value;
                this.OnPropertyChanged( "Seepage" );
            }
        }

        //
        //VO3.GreenRoof.EngineeredSoilLayer.TotalPorousity attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.DisplayName("Total Porosity")]
        [System.ComponentModel.Description("The volumetric water content of a soil (volume of water per total volume) when its pore spaces are at saturated, vol/vol.")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(11)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
                  public virtual decimal TotalPorosity
        {
            get { return this._soil_total_porosity; }
            set
            {
                // Validation in the indexer requires this value to lie in (0, 1] and to be at
                // least Moisture.
                this.SetModified(this, "TotalPorosity", _soil_total_porosity,  value );
                this._soil_total_porosity =  value;
                this.OnPropertyChanged( "TotalPorosity" );
            }
        }
        //
        //VO3.GreenRoof.EngineeredSoilLayer.Moisture attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.DisplayName("Soil Moisture")]
        [System.ComponentModel.Description("Initial soil moisture content of the engineered soil layer. (fraction)")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(10)]
        [VisibleInFormula(true)]
       [ShowInAttributeTable]
        public virtual decimal Moisture
        {
            get { return this._initalSoilMoisture; }
            set
            {
                // Changing Moisture can make the Moisture rule fail without any change to
                // TotalPorosity, since that rule compares the two.
                this.SetModified( this, "Moisture", _initalSoilMoisture, value );
                this._initalSoilMoisture = value;
                this.OnPropertyChanged( "Moisture" );
            }
        }
        //
        //VO3.GreenRoof.EngineeredSoilLayer.Depth attribute.
        //
   
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.DisplayName("Depth")]
        [System.ComponentModel.Description("Depth of Soil Layer")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(9)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal SoilDepth
        {
            get { return this._soil_depth; }
            set
            {
                // PropertyOrder 9 places the soil depth after Width (7) and Length (8) in the same
                // category.
                this.SetModified( this, "SoilDepth", _soil_depth, value );
                this._soil_depth = value;
                this.OnPropertyChanged( "SoilDepth" );
            }
        }
        //
        //VO3.GreenRoof.Width attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.Description("Width of Soil Layer")]
        [PropertyOrder(7)]
        public override decimal Width {
            // Overridden only to move Width into the Engineered Soil Layer category at position 7;
            // storage stays in the base class.
            get { return base.Width;}
            set { base.Width = value;}
        }
        //
        //VO3.GreenRoof.Length attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.Description("Length of LID")]
        [PropertyOrder(8)]
        public override decimal Length {
            get { return base.Length; }
            set { base.Length = value; }
        }

        /// <summary>
        /// Hidden from the grid; the value is still held by the base and is not written by
        /// GenerateParameters.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override decimal Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        //
        //VO3.GreenRoof.EngineeredSoilLayer.Infiltration attribute.
        //
        [System.ComponentModel.Category("Engineered Soil Layer")]
        [System.ComponentModel.DisplayName("Infiltration")]
        [System.ComponentModel.Description("The rate at which water on ponding surface enters the Engineered Soil")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(13)]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [VisibleInFormula(true)]
        [ShowInAttributeTable]
        public virtual decimal EngineeredInfil
        {
            get { return this._soil_infil; }
            set
            {
                // The modification record and change notification use the name "Infiltration", not
                // "EngineeredInfil".
                this.SetModified( this, "Infiltration", _soil_infil, value );
                this._soil_infil = value;
                this.OnPropertyChanged( "Infiltration" );
            }
        }

        /// <summary>
        /// Hidden because the engineered soil rates above take the place of texture-based input in
        /// this element's grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override SoilTextureType Texture
        {
            get { return base.Texture; }
            set { base.Texture = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public override decimal SoilInfiltrationRate
        {
            get { return base.SoilInfiltrationRate; }
            set { base.SoilInfiltrationRate = value; }
        }



        #endregion

        #region Underdrain

        [System.ComponentModel.Browsable(false)]
        public override bool SimulateUnderdrain
        {
            get
            {
                // Runs on every read, so any validation or browsability check that touches
                // SimulateUnderdrain may move a child glyph.
                UpdateChildLocation();
                // Assigns true to the base property and returns that value, so this getter never
                // yields false.
                return base.SimulateUnderdrain = true;
            }
            // The setter discards its value, keeping the underdrain permanently on for a green
            // roof.
            set
            { }
        }

        [System.ComponentModel.Browsable(false)]
        public override Glyph UnderdrainFlowGlyph
        {
            // Returning null means no separate underdrain flow glyph exists for this element.
            get { return null; }
        }

        #endregion

        [System.ComponentModel.Browsable(false)]
        public override string EditorMinorLabel
        {
            get { return "Roof Drain:"; }
        }

        [System.ComponentModel.Browsable(false)]
        public override string EditorMajorToolTip
        {
            get { return "HydroGraph Number of RoofDrain"; }
        }

        public override string this[string columnName]
        {
            get
            {
                // Starts from the base class errors; a non-empty base message gets a newline so
                // the messages added below start on their own lines.
                var columnNameError = base[columnName];
                if (!string.IsNullOrEmpty(columnNameError))
                    columnNameError += Environment.NewLine;
                // An empty columnName runs every rule below and concatenates all messages; a
                // specific name runs only its matching rule.
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => ChildGlyphs)))
                {
                    if (SimulateUnderdrain)
                    {
                        // Needs at least two child glyphs; the Count == 0 test is already covered
                        // by Count < 2.
                        if (ChildGlyphs.Count == 0 || ChildGlyphs.Count < 2)
                            columnNameError += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => TotalPorosity)))
                {
                    // Porosity must be greater than 0 and at most 1; 0 fails, and so does 1.2.
                    if (this.TotalPorosity <= 0m || this.TotalPorosity > 1m)
                        columnNameError += Resources.SOAKAWAYPIT_VALIDATE_Porosity + Environment.NewLine;
                }
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => Moisture)))
                {
                    // With the defaults, Moisture 0.3 against TotalPorosity 0.463 passes; Moisture
                    // 0.5 would add the message.
                    if (Moisture > TotalPorosity)
                        columnNameError += Resources.SOAKAWAYPIT_VALIDATE_Moisture + Environment.NewLine;
                }
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => XValue)))
                {
                    if (SimulateUnderdrain)
                    {
                        // For orifice outlets, checks that the row layout fits the pipe length
                        // scaled by 1000, computed in double. Example: DValue 10, XValue 50,
                        // YValue 5 gives 500 + 255 = 755, which passes against PipeLength 1
                        // (1000).
                        if (OutletType.Equals(LIDOutletType.Orifice) && ((DValue*XValue) + (YValue*(XValue + 1.0))) > ((double) PipeLength*1000d))
                            columnNameError += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPELENGTH + Environment.NewLine;
                    }
                }
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => PipeRows)))
                {
                    if (SimulateUnderdrain)
                    {
                        // Checks that PipeRows openings plus spacings fit around the pipe
                        // circumference. Example: DValue 10, YValue 5, PipeRows 4 gives 60, which
                        // passes when Diameter is 20 (about 62.8).
                        if (OutletType.Equals(LIDOutletType.Orifice) &&
                            (((DValue + YValue)*PipeRows) > (Math.PI*Diameter)))
                            columnNameError += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_PIPEDIAMETER + Environment.NewLine;
                    }
                }
                if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => PipeLength)))
                {
                    if (SimulateUnderdrain)
                    {
                        // The underdrain pipe may not be longer than the element Length.
                        if (OutletType.Equals(LIDOutletType.Orifice) && (PipeLength > Length))
                            columnNameError += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN +
                                               Environment.NewLine;
                    }
                }
                // An empty trim-character array makes TrimEnd strip trailing white space, which
                // removes the final Environment.NewLine.
                columnNameError = columnNameError.TrimEnd(new char[] {});
                // ErrorFlag is overwritten on every indexer call, so after a single-column query
                // it reflects only that column.
                ErrorFlag = !string.IsNullOrEmpty(columnNameError);
                return columnNameError;
            }
        }

        /// <summary>
        /// Reports non-blocking warnings, keyed on OrificeCoeff rather than the pipe fields it
        /// reads.
        /// </summary>
        public override String GetWarnings(string columnName)
        {
            var columnNameError = string.Empty;
            if (string.IsNullOrEmpty(columnName) || string.Equals(columnName, GetPropertyName(() => OrificeCoeff)))
            {
                if (SimulateUnderdrain)
                {
                    // Warns when the circumference left per row after the openings is less than
                    // the spacing. Example: Diameter 20, PipeRows 4, DValue 10 gives (62.83 - 40)
                    // / 4 ≈ 5.71, so YValue 6 warns and YValue 5 does not.
                    if (OutletType.Equals(LIDOutletType.Orifice) && (((Math.PI * Diameter) - PipeRows * DValue) / PipeRows) < YValue)
                        columnNameError += Resources.SOAKAWAYPIT_VALIDATE_UNDERDRAIN_WARNING;
                }

            }
            // Only CR and LF are trimmed here, unlike the whitespace trim in the indexer.
            columnNameError = columnNameError.TrimEnd('\r', '\n');
            return columnNameError;
        }
        /// <summary>
        /// Order is fixed: header values, nine layer values, storage count and pairs, discharge
        /// count and pairs, removal efficiencies, drawdown, then two trailing constants. With
        /// default curves (4 and 5 rows) this gives 4 + 9 + 9 + 11 + 3 + 2 = 38 floats.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> parameters = new List<float>();
            parameters.Add(1f);
            // NHYD passes through Convert.ToInt32 before the float cast, so only an integer value
            // is written.
            parameters.Add((float)System.Convert.ToInt32(NHYD));
            parameters.Add(2f);
            parameters.Add((float)DT);

            parameters.Add((float)this.SoilDepth);
            parameters.Add((float)this.Width);
            parameters.Add((float)this.Length);
            parameters.Add((float)this.TotalPorosity);
            parameters.Add((float)this.Moisture);
            parameters.Add((float)this.EngineeredInfil);
            parameters.Add((float)this.Seepage);
            parameters.Add((float)this.Depth);
            parameters.Add((float)this.Porosity);

            // storage 
            parameters.Add((float)Math.Min(100, this.StorageCurve.Count));
            // The count written just above uses the same Math.Min cap, so the count always matches
            // the number of stage/area pairs. Rows after the hundredth are dropped, and rows go
            // out in collection order with no sorting.
            for (int index = 0; index < Math.Min(100, this.StorageCurve.Count); index++)
            {
                var stageVolume = this.StorageCurve[index];
                parameters.Add(System.Convert.ToSingle(stageVolume.Stage));
                parameters.Add(System.Convert.ToSingle(stageVolume.Area));
            }

            // depth discharge
            parameters.Add((float)Math.Min(100, DepthCurve.Count));
            // Same count-then-pairs layout as the storage curve, again capped at 100 rows.
            for (int index = 0; index < Math.Min(100, this.DepthCurve.Count); index++)
            {
                var depthDischarge = DepthCurve[index];
                parameters.Add(System.Convert.ToSingle(depthDischarge.Depth));
                parameters.Add(System.Convert.ToSingle(depthDischarge.Discharge));
            }

            // With the constructor defaults these are 0 and -45, unless they have been changed
            // since.
            parameters.Add((float)this.TSSRemovalEfficiency);
            parameters.Add((float)this.TPRemovalEfficiency);
            parameters.Add((float)Drawdown);


            // Fixed trailing values written for every green roof regardless of its settings.
            parameters.Add(1);//path
            parameters.Add(-1);//path remark

            return parameters.ToArray();
        }

        #region Dynamic visibility/browsability

        /// <summary>
        /// Builds the dynamic visibility map: Outlet is always hidden, and Flow follows
        /// SimulateUnderdrain. Because that getter returns true, Flow is always shown, and reading
        /// it may move a glyph.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            var propertiesAndBrowsables = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // Dictionary.Add throws if the base map already contains either key.
            propertiesAndBrowsables.Add(GetPropertyName(() => Outlet), false);
            propertiesAndBrowsables.Add(GetPropertyName(() => Flow), SimulateUnderdrain);
            return propertiesAndBrowsables;
        }

        #endregion

        private void UpdateChildLocation()
        {
            // Acts only when the first two child glyphs share the same Left. Once they are
            // separated, repeated calls from the SimulateUnderdrain getter leave them alone.
            if (ChildGlyphs.Count > 1 && ChildGlyphs[0].Left == ChildGlyphs[1].Left)
            {
                // Example: child 0 at Left 200, Top 300 and this glyph at Top 100 moves child 1 to
                // Left 300, Top 200.
                ChildGlyphs[1].Left = ChildGlyphs[0].Left + 100;
                ChildGlyphs[1].Top = (ChildGlyphs[0].Top + Top)/2;
            }
        }
    }
}
