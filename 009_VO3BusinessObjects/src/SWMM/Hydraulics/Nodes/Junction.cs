/*
 * Defines a junction node with maximum, initial and surcharge depths, a ponded area and an integer
 * roof-node flag. PopulateProperties fills the node from an import row in a fixed column order.
 * Each setter returns early when the value is unchanged, and otherwise records the change and
 * raises a notification. ConvertTo creates another node type under the same NHYD, copies the
 * shared settings and the depth fields that the target type has, and clones the point geometry
 * when the scenario uses GIS. The indexer adds a no-child error, and GetDefaultPrefix reads the
 * junction prefix from the scenario's defaults.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;
using VO3.BusinessObjects.Metadata;

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    /// <summary>
    /// Junction node serialized through its DataMember fields.
    /// </summary>
    [DataContract]
    public class Junction : Node
    {
        /// <summary>
        /// Backing fields for the depth and area properties, stored in scenario units.
        /// </summary>
        [DataMember]
        double _maxDepth;

        [DataMember]
        double _initialDepth;

        [DataMember]
        double _surchargeDepth;

        [DataMember]
        double _pondedArea;        

        /// <summary>
        /// The roof-node flag is kept as an int rather than a bool.
        /// </summary>
        [DataMember]
        int _isRoofNode;

        #region Properties

        #region Dynamic Subdivision

        /// <summary>
        /// MaxDepth is declared in range 0 to 1e6 through NumberRange, but the setter itself does
        /// no range check.
        /// </summary>
        [DisplayName("Max. Depth")]
        [Description("Maximum water depth (i.e., distance from invert to ground surface or 0 to use distance from invert to top of highest connecting link)")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft",3.28083990,3)]
        [NumberRange(0, 1e6, 0)]
        [PropertyOrder(5)]
        [ShowInAttributeTable("", "")]
                 [VisibleInFormula(true)]
        [RequiredImportLayer]     
        public double MaxDepth
        {
            get
            {
                return _maxDepth;
            }
            set
            {
                // Exact double equality skips SetModified and the notification. Setting 2.0 over
                // 2.0 does nothing, but 2.0 over 1.9999999 records a change.
                if (_maxDepth == value)
                    return;

                SetModified(this, "MaxDepth", _maxDepth, value);

                _maxDepth = value;

                OnPropertyChanged("MaxDepth");
            }
        }

        [DisplayName("Initial Depth")]
        [Description("Initial water depth in junction")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1e6, 0)]
        [PropertyOrder(6)]
        [ShowInAttributeTable("", "")]
                 [VisibleInFormula(true)]
        public double InitialDepth
        {
            get
            {
                return _initialDepth;
            }
            set
            {
                if (_initialDepth == value)
                    return;

                SetModified(this, "InitialDepth", _initialDepth, value);

                _initialDepth = value;

                OnPropertyChanged("InitialDepth");
            }
        }

        [DisplayName("Surcharge Depth")]
        [Description("Depth in excess of maximum depth before flooding occurs")]
        [Category("Parameter")]
        [PropertyUnits("m", "ft", 3.28083990, 3)]
        [NumberRange(0, 1e6, 0)]
        [PropertyOrder(7)]
        [ShowInAttributeTable("", "")]
                 [VisibleInFormula(true)]
        public double SurchargeDepth
        {
            get
            {
                return _surchargeDepth;
            }
            set
            {
                if (_surchargeDepth == value)
                    return;

                SetModified(this, "SurchargeDepth", _surchargeDepth, value);

                _surchargeDepth = value;

                OnPropertyChanged("SurchargeDepth");
            }
        }

        [DisplayName("Ponded Area")]
        [Description("Area of ponded water when flooded")]
        [Category("Parameter")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [NumberRange(0, 1e6, 0)]
        [PropertyOrder(8)]
        [ShowInAttributeTable("", "")]
                 [VisibleInFormula(true)]
        public double PondedArea
        {
            get
            {
                return _pondedArea;
            }
            set
            {
                if (_pondedArea == value)
                    return;

                SetModified(this, "PondedArea", _pondedArea, value);

                _pondedArea = value;

                OnPropertyChanged("PondedArea");
            }
        }

        [Description("If the junction represents a roof node.")]
        [PropertyOrder(57)]
        [Category("GIS Attributes")]
        [ShowInAttributeTable("", "")]
                 [VisibleInFormula(true)]
        public int IsRoofNode
        {
            get { return _isRoofNode; }
            set
            {
                if (_isRoofNode == value)
                    return;

                // Uses the two-argument SetModified form without a property name, unlike the depth
                // setters.
                SetModified(_isRoofNode, value);
                _isRoofNode = value;

                OnPropertyChanged("IsRoofNode");
            }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Adds nothing beyond the base Node constructor.
        /// </summary>
        public Junction():base()
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Converts the glyph to other type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>the converted glyph</returns>
        public override Glyph ConvertTo(Type type)
        {
            // The factory creates the target under this NHYD. A Divider receives all four depth
            // fields, a StorageUnit receives every depth field except SurchargeDepth, and other
            // types receive none. On any exception the error is logged and the method returns
            // whatever result holds at that point. That can be null, or a glyph filled up to the
            // failing step.
            Node result = null;

            try
            {
                result = GlyphFactory.CreateGlyphInstance(type, NHYD, null) as Node;

                // If the factory returns null or a non-Node for Divider or StorageUnit, the cast
                // below throws. The exception is caught, and the method returns null.
                if (type == typeof(Divider))
                {
                    ((Divider)result).MaxDepth = this.MaxDepth;
                    ((Divider)result).InitialDepth = this.InitialDepth;
                    ((Divider)result).SurchargeDepth = this.SurchargeDepth;
                    ((Divider)result).PondedArea = this.PondedArea;
                }
                else if (type == typeof(StorageUnit))
                {
                    ((StorageUnit)result).MaxDepth = this.MaxDepth;
                    ((StorageUnit)result).InitialDepth = this.InitialDepth;
                    ((StorageUnit)result).PondedArea = this.PondedArea;
                }
                

                
                if (result != null)
                {
                    result.Id = this.Id;
                    result.Left = this.Left;
                    result.Top = this.Top;
                    // For example, converting junction "J12" to Divider gives the name "Divider -
                    // J12".
                    result.Name = type.Name + " - " + this.NHYD;     // important don't use the same glyphname 
                    result.Tag = this.Tag;

                    result.Inflows = this.Inflows;
                    result.Treatment = this.Treatment;
                    result.InvertEl = this.InvertEl;
                    result.SystemType = this.SystemType;
                             

                    // clone geometry
                    if (this.Scenario.HasGIS)
                    {
                        if (this.Geometry != null)
                            result.Geometry = (this.Geometry as ESRI.ArcGIS.esriSystem.IClone).Clone() as IPoint;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return result;
        }
                
        /// <summary>
        /// parameters[0] sets both Name and NHYD, and parameters[1] is the invert elevation, which
        /// is required. Columns 2 to 5 are optional and default to 0. Parsing uses the invariant
        /// culture, so "100.5" reads the same in any locale. For example, ["J1","100.5","3"] gives
        /// InvertEl 100.5 and MaxDepth 3, with the rest 0. A failure is logged at debug level, and
        /// assignments made before the failing column are kept.
        /// </summary>
        public override void PopulateProperties(string[] parameters)
        {
            try
            {
                Name = NHYD = parameters[0];
                InvertEl = Convert.ToDouble(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
                MaxDepth = parameters.Length > 2 ? Convert.ToDouble(parameters[2], System.Globalization.CultureInfo.InvariantCulture) : 0;
                InitialDepth = parameters.Length > 3 ? Convert.ToDouble(parameters[3], System.Globalization.CultureInfo.InvariantCulture) : 0;
                SurchargeDepth = parameters.Length > 4 ? Convert.ToDouble(parameters[4], System.Globalization.CultureInfo.InvariantCulture) : 0;
                PondedArea = parameters.Length > 5 ? Convert.ToDouble(parameters[5], System.Globalization.CultureInfo.InvariantCulture) : 0;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

                 
               /// <summary>
               /// Returns the junction prefix from the scenario's default values, or an empty
               /// string when there is no scenario. Scenario must be a ScenarioSWMM for the cast to
               /// succeed.
               /// </summary>
               public override string GetDefaultPrefix()
               {
                   if (this.Scenario != null)
                       return (this.Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.JunctionsPrefix;

                   return String.Empty;
               }

        [Browsable(false)]
        public override string this[string columnName]
        {
            // The no-child error is added only for the whole-object query, meaning an empty column
            // name. Unlike Link, only trailing CR and LF characters are trimmed, and ErrorFlag is
            // not set here.
            get
            {
                string result = base[columnName];

                if (String.IsNullOrEmpty(columnName))
                {
                    if (this.ChildGlyphs.Count == 0)
                        result += VO3.BusinessObjects.Properties.Resources.NODE_E_NOCHILDOUTFALL + Environment.NewLine;
                }

                result = result.TrimEnd("\r\n".ToCharArray());

                return result;
            }
        }

        #endregion
    }
}
