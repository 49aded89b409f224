/*
 * Models an enhanced swale as an LID element whose dimension properties feed two generated rating
 * curves and a flat parameter array. The geometry setters ignore unchanged or zero values, record
 * each change through SetModified and then raise OnPropertyChanged. The Depth-Storage and
 * Depth-Length tables are rebuilt on every read: CalculateDepths supplies the depth steps,
 * SwaleLengthCalculation the wetted lengths and SwaleVolumeCalculation the volumes.
 * GenerateParameters reads those tables along with inherited storage-layer, outlet and removal
 * values and writes them in a fixed order ending with -1.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Schema;
using System.ComponentModel.DataAnnotations;


namespace VO3.BusinessObjects.Otthymo.LID
{
    [DataContract, GlyphGroup(GlyphGroupType.LID)]
    public class EnhancedSwale : LID
    {
        /// <summary>
        /// Defaults for a new object; as DataMember fields they are serialized under their field
        /// names, so renaming one changes the stored form.
        /// </summary>
        [DataMember] private decimal _depth = 0.3M;
        [DataMember] private decimal _width = 1;
        [DataMember] private decimal _storage_depth = 1;
        [DataMember] decimal _ltcWidth = 3;
        [DataMember] decimal _rtcWidth = 4;
        [DataMember] decimal _surfaceRoughness = 0.05M;
        [DataMember] decimal _surfaceSlope = 0.001M;
        [DataMember] decimal _storage_infiltartion_rate = 0.051M;
        [DataMember] private ObservableCollection<DepthStorage> _depthStorage;
        [DataMember] private ObservableCollection<DepthLength> _depthLength;



        
        /// <summary>
        /// Replaces the inherited removal efficiencies with this type's own defaults of 75 and 60.
        /// </summary>
        public EnhancedSwale()
        {
            // Default Values;
            TSSRemovalEfficiency = 75;
            TPRemovalEfficiency = 60;
        }
        [Category("Surface Ponding Layer")]
        [DisplayName("Swale Depth")]
        [Description("Maximum depth of bioswale surface ponding area")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [PropertyOrder(30)]
        [ShowInAttributeTable]
        [NumberRange(0, 1000, 0)]
        public virtual decimal Depth
        {
            get { return _depth; }
            set
            {
                // An equal value returns before SetModified, so no change is recorded and no
                // notification fires.
                if (_depth == value)
                    return;

                // Zero is dropped silently; with Depth at 0, CalculateDepths would return only its
                // starting 0 entry.
                if (value == 0)
                    return;

                // SetModified gets the old value before the field is overwritten; swapping these
                // two lines would pass the new value as the old one.
                SetModified(this, "Depth", _depth, value);
                _depth = value;
                OnPropertyChanged("Depth");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Bottom Width")]
        [Description("Width of bioswale surface ponding area")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [PropertyOrder(31)]
        public override decimal Width
        {
            get { return _width; }
            set
            {
                if (_width == value)
                    return;

                // Width multiplies both the top and bottom terms in SwaleVolumeCalculation, so a
                // zero would make every storage volume zero.
                if (value == 0)
                    return;

                SetModified(this, "Width", _width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        [Category("Surface Ponding Layer")]
        [Description("Length of bioswale surface ponding area")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [PropertyOrder(32)]
        public override decimal Length
        {
            // Only the attributes differ from the base property; the value itself stays in the
            // base class. Length caps the wetted length and sets the slope drop in the rating
            // curves.
            get { return base.Length; }
            set
            {
                base.Length = value;
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Left Side Width")]
        [Description("Horizontal: Vertical left-side slope of bioswale (3:1)")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(33)]
        [VisibleInFormula]
        [ShowInAttributeTable]
        public virtual decimal LTCWidth
        {
            // Half of this width, and half of RTCWidth, is added to Width in each cross-section
            // term of SwaleVolumeCalculation. RefreshProperties.All makes the grid re-read every
            // property after a change, so the generated tables are shown again.
            get { return _ltcWidth; }
            set
            {
                if (_ltcWidth == value)
                    return;

                if (value == 0)
                    return;

                SetModified(this, "LTCWidth", _ltcWidth, value);
                _ltcWidth = value;
                OnPropertyChanged("LTCWidth");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Right Side Width")]
        [Description("Horizontal: Vertical right-side slope of bioswale (3:1)")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(34)]
        [VisibleInFormula]
        [ShowInAttributeTable]
        public virtual decimal RTCWidth
        {
            get { return _rtcWidth; }
            set
            {
                if (_rtcWidth == value)
                    return;

                if (value == 0)
                    return;

                SetModified(this, "RTCWidth", _rtcWidth, value);
                _rtcWidth = value;
                OnPropertyChanged("RTCWidth");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Surface Roughness")]
        [Description("Manning’s roughness coefficient")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(35)]
        [VisibleInFormula]
        [ShowInAttributeTable]
        public virtual decimal SRoughness
        {
            // Roughness is not used in either rating curve; it only reaches the model through
            // GenerateParameters.
            get { return _surfaceRoughness; }
            set
            {
                if (_surfaceRoughness == value)
                    return;

                if (value == 0)
                    return;

                SetModified(this, "SRoughness", _surfaceRoughness, value);
                _surfaceRoughness = value;
                OnPropertyChanged("SRoughness");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Surface Slope [%]")]
        [Description("Slope in the direction of the flow path (m/m)")]
        [RefreshProperties(RefreshProperties.All)]
        [PropertyOrder(36)]
        [VisibleInFormula]
        [ShowInAttributeTable]

        public virtual decimal SSlope
        {
            get { return _surfaceSlope; }
            set
            {
                if (_surfaceSlope == value)
                    return;


                // Zero is rejected because SwaleLengthCalculation divides by SSlope. The value is
                // treated as a percentage, which is why the calculations divide it into or by 100.
                if (value == 0)
                    return;

                SetModified(this, "SSlope", _surfaceSlope, value);
                _surfaceSlope = value;
                OnPropertyChanged("SSlope");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Depth-Storage Rating Curve")]
        [Description("Depth-Storage Table")]
        [MergableProperty(true)]
        [PropertyOrder(38)]
        [Browsable(true)]
        [CollectionEditor("Depth Storage Editor",
            ChartTitle = "Enhanced Swales", ChartXAxis = "Storage", ChartYAxis = "Depth", MaxRows = 300,
            SortedColumnName = "Depth", IsEditable = false, DisplayChart = true)]
        public virtual ObservableCollection<DepthStorage> DepthStorage
        {
            get
            {
                // Each read computes the table from the current Depth, widths, Length and SSlope.
                List<decimal> depths = CalculateDepths();
                List<decimal> storages = SwaleVolumeCalculation(depths);
                // A fresh collection replaces whatever the setter stored, so the next read
                // overwrites any assigned table.
                _depthStorage = new ObservableCollection<DepthStorage>();


                // Depths and storages pair by index; SwaleVolumeCalculation adds exactly one
                // volume per depth, so the counts match.
                for (int i = 0; i < depths.Count(); i++)
                {
                    _depthStorage.Add(new DepthStorage() { Depth = depths[i], Storage = storages[i] });
                }

                return _depthStorage;
            }
            set
            {
                SetModified(_depthStorage, value);
                _depthStorage = value;
                OnPropertyChanged("DepthStorage");
            }
        }

        [Category("Surface Ponding Layer")]
        [DisplayName("Depth-Length Rating Curve")]
        [Description("Depth-Length Table")]
        [MergableProperty(true)]
        [PropertyOrder(37)]
        [Browsable(true)]
        [CollectionEditor("Depth Length Editor",
            ChartTitle = "Enhanced Swales", ChartXAxis = "Length", ChartYAxis = "Depth", MaxRows = 300,
            SortedColumnName = "Depth", IsEditable = false, DisplayChart = true)]
        public virtual ObservableCollection<DepthLength> DepthLength
        {
            get
            {
                List<decimal> depths = CalculateDepths();
                List<decimal> lengths = SwaleLengthCalculation(depths);
                _depthLength = new ObservableCollection<DepthLength>();


                for (int i = 0; i < depths.Count(); i++)
                {
                    _depthLength.Add(new DepthLength() { Depth = depths[i], Length = lengths[i] });
                }

                return _depthLength;
            }
            set
            {
                SetModified(_depthLength, value);
                _depthLength = value;
                OnPropertyChanged("DepthLength");
            }
        }

        [Category("Storage Layer")]
        [DisplayName("Infiltration Rate")]
        [Description("Rate which water moves through porous material (m/hour)")]
        [NumberRange(0, 1, 0)]
        [PropertyOrder(51)]
        [PropertyUnits("m/hr", "ft/hr", 3.28084, 3)]
        [VisibleInFormula]
        [ShowInAttributeTable]
        public virtual decimal SLInfiltrationRate
        {
            get { return _storage_infiltartion_rate; }
            set
            {
                // Unlike the geometry setters there is no equality or zero check, so an equal
                // value still records a change and zero is accepted.
                SetModified(this, "SLInfiltrationRate", _storage_infiltartion_rate, value);
                _storage_infiltartion_rate = value;
                OnPropertyChanged("SLInfiltrationRate");
            }
        }

        public List<decimal> CalculateDepths()
        {
            // Builds the depth steps for both rating curves, always starting at 0.
            List<decimal> listOfValuesForDepthStorage = new List<decimal>();

            if (listOfValuesForDepthStorage.Count() > 0)
                listOfValuesForDepthStorage.Clear();

            listOfValuesForDepthStorage.Add(0M);

            decimal depth = 0.00M;
            // The inner check keeps a Depth that is not above 0 from adding anything, leaving the
            // list as just 0.
            do
            {
                if (depth < Depth)
                {
                    // In imperial, each pass adds a rounded +0.164 step and records it.
                    // From depth = 0, this records 0.2 and then depth becomes 0.2.
                    if (Settings.Singleton.Unit == VO3.BusinessObjects.Unit.Imperial)
                    {
                        listOfValuesForDepthStorage.Add(Math.Round(depth + 0.164M, 1));
                        depth = Math.Round(depth + 0.164M, 1);
                    }
                    else
                    {
                        // With the default Depth of 0.3 this yields 0, 0.05, 0.10 and so on up to
                        // 0.30, seven entries. With Depth at 0.32 the last step reaches 0.35, so
                        // the final entry can exceed Depth.
                        listOfValuesForDepthStorage.Add(Math.Round(depth + 0.05M, 2));
                        depth = Math.Round(depth + 0.05M, 2);
                    }
                }
            }
            while (depth < Depth);

            return listOfValuesForDepthStorage;
        }

        /// <summary>
        /// Returns one wetted length per depth, in the same order as the input.
        /// </summary>
        public List<decimal> SwaleLengthCalculation(List<decimal> depths)
        {
            List<decimal> wettedLengths = new List<decimal>();
            for (int i = 0; i < depths.Count; i++)
            {
                if (depths[i] == 0)
                {
                    // A zero depth gives a length of 0, though the division still needs a nonzero
                    // SSlope.
                    wettedLengths.Add(Length / SSlope * depths[i]);
                }
                else
                {
                    // Dividing 100 by the percent slope gives the run per unit of drop, so this is
                    // the distance over which the bed falls by this depth. For example, SSlope 0.5
                    // and depth 0.05 give 10, capped at Length.
                    wettedLengths.Add(Math.Min((Length), (100 / SSlope) * depths[i]));
                }
            }
            return wettedLengths;
        }



        /// <summary>
        /// Uses the prism-average method. At the inlet the ponded depth is the full depth; at the
        /// far end the bed has risen by the slope drop.
        /// </summary>
        public List<decimal> SwaleVolumeCalculation(List<decimal> depths)
        {
            List<decimal> answer = new List<decimal>();
            List<decimal> top = new List<decimal>();
            List<decimal> bottom = new List<decimal>();
            List<decimal> inFlood = new List<decimal>();
            List<decimal> wettedLengths = SwaleLengthCalculation(depths);

            for (int i = 0; i < depths.Count; i++)
            {
                // Top term: depth times (Width + LTCWidth/2 + RTCWidth/2). With the defaults and
                // depth 0.3 this is 0.3 × 4.5 = 1.35.
                top.Add(depths[i] * Width + (depths[i] * (LTCWidth / 2)) + (depths[i] * (RTCWidth / 2)));
                if (depths[i] == 0)
                    inFlood.Add(0);
                else
                    inFlood.Add(Math.Max(0, depths[i] - ((SSlope / 100) * Length)));
                bottom.Add((inFlood[i] * Width + inFlood[i] * LTCWidth / 2 + inFlood[i] * RTCWidth / 2));
                // The average of the two ends times the wetted length. With defaults, Length 100
                // and depth 0.3: bottom is 0.299 × 4.5 = 1.3455, length is min(100, 30000) = 100,
                // and volume is (1.35 + 1.3455) / 2 × 100 = 134.775.
                answer.Add((top[i] + bottom[i]) / 2 * wettedLengths[i]);
            }

            return answer;
        }


        /// <summary>
        /// Writes a flat array in which each value's position carries its meaning, so inserting or
        /// reordering entries shifts everything after it.
        /// </summary>
        public override float[] GenerateParameters()
        {
            List<float> template = new List<float>();

            // Header: the value 1, the hydrograph number, the Iacty value 2 and the time step.
            template.Add(1);
            template.Add(Convert.ToInt32(NHYD));
            template.Add(2); //For Iacty always 2
            template.Add((float)DT);

            //Specific Parameters

            template.Add((float)Depth);
            template.Add((float)Width);
            template.Add((float)Length);
            template.Add((float)LTCWidth);
            template.Add((float)RTCWidth);
            template.Add((float)SRoughness);
            template.Add((float)SSlope);
            template.Add((float)SLInfiltrationRate);

            // Inherited storage-layer values follow the surface-layer dimensions.
            template.Add((float)Height);
            template.Add((float)Porosity);
            template.Add((float)Drawdown);
            template.Add((float)SoilInfiltrationRate);

            // Each read of DepthStorage rebuilds the table, so the count and the pairs agree as
            // long as the dimensions don't change while this runs.
            template.Add(DepthStorage.Count);
            for (int i = 0; i < DepthStorage.Count; i++)
            {
                DepthStorage ds = DepthStorage[i];
                template.Add(Convert.ToSingle(ds.Depth));
                template.Add(Convert.ToSingle(ds.Storage));
            }

            // The Depth-Length table follows the same scheme: its count, then its depth and length
            // pairs.
            template.Add(DepthLength.Count);
            for (int i = 0; i < DepthLength.Count; i++)
            {
                DepthLength dl = DepthLength[i];
                template.Add(Convert.ToSingle(dl.Depth));
                template.Add(Convert.ToSingle(dl.Length));
            }

            // A stage-discharge outlet writes 0 in place of the invert.
            template.Add((OutletType == LIDOutletType.StageDischarge) ? 0 : (float)Invert);
            // At most 100 pairs follow, and the written count matches the pairs written.
            template.Add((float)Math.Min(100, DepthCurve.Count));
            for (int i = 0; i < Math.Min(100, DepthCurve.Count); i++)
            {
                DepthDischarge dd = DepthCurve[i];
                template.Add(Convert.ToSingle(dd.Depth));
                template.Add(Convert.ToSingle(dd.Discharge));
            }

            template.Add((float)TSSRemovalEfficiency);
            template.Add((float)TPRemovalEfficiency);
            // Drawdown appears a second time here, and -1 marks the end of the array.
            template.Add((float)Drawdown);
            template.Add(-1);

            return template.ToArray();
        }
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> list = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // Outlet is shown only without an underdrain and Flow only with one. Dictionary.Add
            // throws if the base already returned either key.
            list.Add(GetPropertyName(() => Outlet), !SimulateUnderdrain);
            list.Add(GetPropertyName(() => Flow), SimulateUnderdrain);
            return list;

        }
    }
}
