/*
 * Holds groundwater-flow parameters as an editable, serializable object for a property grid. Each
 * setter passes the property name, old value and new value to SetModified before storing the
 * value, then raises OnPropertyChanged. The aquifer is persisted only as its Id and is turned back
 * into an Aquifer object on first read, which needs Scenario to be set to a ScenarioSWMM.
 * CreateGroundwaterFlow fills a new instance from the tokens of one input line. Clone copies an
 * instance while the copy shares the same Aquifer reference.
 */
using System;
using System.Linq;
using System.Globalization;

using VALRENO;
using VALRENO.Common.Metadata;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using ThirdParty.Logger;
using System.Runtime.Serialization;
using System.ComponentModel;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.SWMM.Hydrology;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class GroundwaterFlow : VALRENOObject
    {
        #region instance variables
        /// <summary>
        /// Only the aquifer's Id is serialized. The _aquifer field below has no DataMember, so
        /// after deserialization it is null until the Aquifer getter resolves it.
        /// </summary>
        [DataMember] private Guid _aquiferId;
        [DataMember] private string _receivingNode = "*";
        [DataMember] private double _surfaceElevation;
        [DataMember] private double _groundwaterFlowCoeff;
        [DataMember] private double _groundwaterFlowExpon;
        [DataMember] private double _surfaceWaterFlowCoeff;
        [DataMember] private double _surfaceWaterFlowExpon;
        [DataMember] private double _surfaceGWInteractionCoeff;
        [DataMember] private double _fixedSurfaceWaterDepth;
        /// <summary>
        /// Nullable so that an unset threshold stays distinct from zero; CreateGroundwaterFlow
        /// leaves it null when the line has no eleventh token.
        /// </summary>
        [DataMember] private double? _thresholdGroundwaterElev;

        private Aquifer _aquifer;
        #endregion

        #region properties

        /// <summary>
        /// Not serialized and hidden from the grid. It must be assigned after loading, or the
        /// Aquifer getter never looks the aquifer up.
        /// </summary>
        [Browsable(false)]
        public Scenario Scenario { get; set; }

        /// <summary>
        /// Gets or sets the aquifer.
        /// </summary>
        /// <value>
        /// The aquifer.
        /// </value>
        [DisplayName("Aquifer")]
        [Description("Aquifer object that lies below subcatchment (leave blank for no groundwater)")]
        [ComboBoxEdit("Aquifers", true, true, "", "")]
        [PropertyOrder(1)]
        public Aquifer Aquifer
        {
            get
            {
                // The lookup runs only while nothing is cached, a Scenario is present and an Id is
                // stored. If no aquifer has that Id, the field stays null and the search repeats
                // on every read. Scenario must be a ScenarioSWMM, because the as cast gives null
                // for any other type.
                if (this._aquifer == null && this.Scenario != null && this._aquiferId != Guid.Empty)
                {
                    this._aquifer = (this.Scenario as ScenarioSWMM).Aquifers.Where(item => item.Id == this._aquiferId).FirstOrDefault();
                }
                return this._aquifer;
            }
            set
            {
                // This is a reference comparison: assigning the same aquifer again records no
                // modification and raises no events.
                if (this._aquifer == value) return;

                // Called before the field changes, so SetModified receives the old aquifer.
                SetModified(this, "Aquifer", this._aquifer, value);
                this._aquifer = value;
                // Keeps the serialized Id in step with the object. Clearing the aquifer stores
                // Guid.Empty, which the getter treats as "no aquifer".
                this._aquiferId = this._aquifer == null ? Guid.Empty : this._aquifer.Id;
                OnPropertyChanged("Aquifer");
                // ToString depends on Aquifer, so the display text is refreshed as well.
                OnPropertyChanged("ToStringProperty");
            }
        }

        /// <summary>
        /// Gets or sets the receiving node.
        /// </summary>
        /// <value>
        /// The receiving node.
        /// </value>
        [DisplayName("Receiving Node")]
        [Description("Name of node that receives groundwater from the aquifer")]
        [PropertyOrder(1)]
        public string ReceivingNode
        {
            get
            {
                return _receivingNode;
            }
            set
            {
                // Unlike Aquifer, this setter and the numeric setters below have no equality
                // check, so assigning an unchanged value still calls SetModified and raises the
                // event.
                SetModified(this, "ReceivingNode", _receivingNode, value);
                _receivingNode = value;
                OnPropertyChanged("ReceivingNode");
            }
        }

        /// <summary>
        /// Gets or sets the surface elevation.
        /// </summary>
        /// <value>
        /// The surface elevation.
        /// </value>
        [DisplayName("Surface Elevation")]
        [Description("Elevation of ground surface for the subcatchment (m or ft)")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(2)]
        public double SurfaceElevation
        {
            get
            {
                return _surfaceElevation;
            }
            set
            {
                SetModified(this, "SurfaceElevation", _surfaceElevation, value);
                _surfaceElevation = value;
                OnPropertyChanged("SurfaceElevation");
            }
        }

        /// <summary>
        /// Gets or sets the groundwater flow coefficient.
        /// </summary>
        /// <value>
        /// The groundwater flow coefficient.
        /// </value>
        [DisplayName("Groundwater Flow Coeff.")]
        [Description("Multiplier of distance between actual and threshhold GW levels")]
        [PropertyOrder(3)]
        public double GroundwaterFlowCoefficient
        {
            get
            {
                return _groundwaterFlowCoeff;
            }
            set
            {
                SetModified(this, "GroundwaterFlowCoefficient", _groundwaterFlowCoeff, value);
                _groundwaterFlowCoeff = value;
                OnPropertyChanged("GroundwaterFlowCoefficient");
            }
        }

        /// <summary>
        /// Gets or sets the groundwater flow exponint.
        /// </summary>
        /// <value>
        /// The groundwater flow exponint.
        /// </value>
        [DisplayName("Groundwater Flow Expon.")]
        [Description("Exponent of distance between actual and threshhold level GW levels")]
        [PropertyOrder(4)]
        public double GroundwaterFlowExponent
        {
            get
            {
                return _groundwaterFlowExpon;
            }
            set
            {
                SetModified(this, "GroundwaterFlowExponent", _groundwaterFlowExpon, value);
                _groundwaterFlowExpon = value;
                OnPropertyChanged("GroundwaterFlowExponent");
            }
        }

        /// <summary>
        /// Gets or sets the surface water flow coefficient.
        /// </summary>
        /// <value>
        /// The surface water flow coefficient.
        /// </value>
        [DisplayName("Surface Water Flow Coeff.")]
        [Description("Multiplier of distance between surface water level and threshold GW level")]
        [PropertyOrder(5)]
        public double SurfaceWaterFlowCoefficient
        {
            get
            {
                return _surfaceWaterFlowCoeff;
            }
            set
            {
                SetModified(this, "SurfaceWaterFlowCoefficient", _surfaceWaterFlowCoeff, value);
                _surfaceWaterFlowCoeff = value;
                OnPropertyChanged("SurfaceWaterFlowCoefficient");
            }
        }

        /// <summary>
        /// Gets or sets the surface water flow exponent.
        /// </summary>
        /// <value>
        /// The surface water flow exponent.
        /// </value>
        [DisplayName("Surface Water Flow Expon.")]
        [Description("Exponent of distance between surface water level and threshold GW level")]
        [PropertyOrder(6)]
        public double SurfaceWaterFlowExponent
        {
            get
            {
                return _surfaceWaterFlowExpon;
            }
            set
            {
                SetModified(this, "SurfaceWaterFlowExponent", _surfaceWaterFlowExpon, value);
                _surfaceWaterFlowExpon = value;
                OnPropertyChanged("SurfaceWaterFlowExponent");
            }
        }

        /// <summary>
        /// Gets or sets the surface GW interaction coefficient.
        /// </summary>
        /// <value>
        /// The surface GW interaction coefficient.
        /// </value>
        [DisplayName("Surface-GW Interaction Coeff.")]
        [Description("Multiplier of product of GW height and surface water height above aquifer bottom")]
        [PropertyOrder(7)]
        public double SurfaceGWInteractionCoefficient
        {
            get
            {
                return _surfaceGWInteractionCoeff;
            }
            set
            {
                SetModified(this, "SurfaceGWInteractionCoefficient", _surfaceGWInteractionCoeff, value);
                _surfaceGWInteractionCoeff = value;
                OnPropertyChanged("SurfaceGWInteractionCoefficient");
            }
        }

        /// <summary>
        /// Gets or sets the fixed surface water depth.
        /// </summary>
        /// <value>
        /// The fixed surface water depth.
        /// </value>
        [DisplayName("Fixed Surface Water Depth")]
        [Description("Fixed depth of surface water at receiving node (ft or m) (set to zero if surface water depth will vary as computed by flow routing)")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(8)]
        public double FixedSurfaceWaterDepth
        {
            get
            {
                return _fixedSurfaceWaterDepth;
            }
            set
            {
                SetModified(this, "FixedSurfaceWaterDepth", _fixedSurfaceWaterDepth, value);
                _fixedSurfaceWaterDepth = value;
                OnPropertyChanged("FixedSurfaceWaterDepth");
            }
        }


        /// <summary>
        /// Gets or sets the threshold groundwater elevation.
        /// </summary>
        /// <value>
        /// The threshold groundwater elevation.
        /// </value>
        [DisplayName("Threshold Groundwater Elev.")]
        [Description("Groundwater elevation that must be reached before any flow occurs (feet or meters). Leave blank to use the recieving node's invert elevation")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(9)]
        public double? ThresholdGroundwaterElevation
        {
            get
            {
                return _thresholdGroundwaterElev;
            }
            set
            {
                // The nullable value is passed on unchanged, so SetModified sees null when the
                // threshold is cleared.
                SetModified(this, "ThresholdGroundwaterElevation", _thresholdGroundwaterElev, value);
                _thresholdGroundwaterElev = value;
                OnPropertyChanged("ThresholdGroundwaterElevation");
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Clears _aquifer while base.Clone runs, so the base copy is made without the aquifer
        /// object attached, then restores it on this instance. The clone receives the same Aquifer
        /// reference through its setter, which also sets the clone's Id and calls SetModified on
        /// the clone. This object's State is read first and written back last, so after the call it
        /// equals its State before the call.
        /// </summary>
        public override VALRENOObject Clone()
        {
            State state = this.State;
            Aquifer aquifer = this._aquifer;
            this._aquifer = null;
            GroundwaterFlow gf = (GroundwaterFlow)base.Clone();
            this._aquifer = aquifer;
            gf.Aquifer = aquifer;
            this.State = state;
            return gf;

        }

        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Reading Aquifer here can trigger the lazy lookup by Id.
            if (this.Aquifer == null) return "NO";
            return "YES";
        }

        /// <summary>
        /// Token layout: index 1 is the aquifer name, index 2 the receiving node, indexes 3 to 9
        /// the numeric values in property order, and optional index 10 the threshold elevation;
        /// index 0 is not read. Numbers are parsed with the invariant culture, so "12.5" always
        /// parses with a dot as the decimal separator.
        /// </summary>
        public static GroundwaterFlow CreateGroundwaterFlow(string[] parameters, ScenarioSWMM scenario)
        {
            GroundwaterFlow gw = new GroundwaterFlow();
            try
            {
                // Matched by exact name. An unknown name leaves Aquifer null, so ToString reports
                // "NO".
                gw.Aquifer = scenario.Aquifers.Where(item => item.Name == parameters[1]).FirstOrDefault();
                gw.ReceivingNode = parameters[2];
                gw.SurfaceElevation = Convert.ToDouble(parameters[3], CultureInfo.InvariantCulture);
                gw.GroundwaterFlowCoefficient = Convert.ToDouble(parameters[4], CultureInfo.InvariantCulture);
                gw.GroundwaterFlowExponent = Convert.ToDouble(parameters[5], CultureInfo.InvariantCulture);
                gw.SurfaceWaterFlowCoefficient = Convert.ToDouble(parameters[6], CultureInfo.InvariantCulture);
                gw.SurfaceWaterFlowExponent = Convert.ToDouble(parameters[7], CultureInfo.InvariantCulture);
                gw.SurfaceGWInteractionCoefficient = Convert.ToDouble(parameters[8], CultureInfo.InvariantCulture);
                gw.FixedSurfaceWaterDepth = Convert.ToDouble(parameters[9], CultureInfo.InvariantCulture);
                // A line with exactly ten tokens leaves the threshold null.
                if (parameters.Length > 10) gw.ThresholdGroundwaterElevation = Convert.ToDouble(parameters[10], CultureInfo.InvariantCulture);                
            }
            catch (Exception ex)
            {
                // A short array or a bad number stops filling at that point. The object is still
                // returned, with the properties set before the failure and defaults for the rest,
                // for example the receiving node stays "*".
                Logger.Log.Debug(ex);
            }
            return gw;
        }
        /// <summary>
        /// Leaves every number at zero, the receiving node at "*" and the threshold null.
        /// </summary>
        public GroundwaterFlow()
        { }
        #endregion
    }
}
