/*
 * Holds the parameters of one groundwater aquifer as a serializable data object that a WPF
 * property grid can display, and builds one from the split values of an [AQUIFERS] line. Each
 * public property wraps a DataMember backing field. Its setter hands the old and new values to
 * SetModified, then stores the new value, then raises OnPropertyChanged with the property's name.
 * CreateAquifer assigns the properties in fixed column order, so every parsed value passes through
 * those setters. A parse or indexing failure is logged and swallowed, and the partly filled object
 * is still returned.
 */
using System;
using System.Globalization;
using VALRENO;
using System.Runtime.Serialization;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM.Hydrology
{
    /// <summary>
    /// Aquifer Object, organized using the WPF PropertyGrid
    /// </summary>
    [DataContract]
    [CategoryOrder("Aquifer Parameters", 100)]
    public class Aquifer : BaseDataObject
    {

        #region Members

        /// <summary>
        /// The initializers below set the values a new Aquifer starts with. CreateAquifer
        /// overwrites each one only when its column parses; columns after a failure keep these
        /// defaults.
        /// </summary>
        [DataMember]
        private double _porosity = .5;

        [DataMember]
        private double _wiltingPoint = .15;

        [DataMember]
        private double _fieldCapacity = .30;
        
        [DataMember]
        private double _conductivity = 5;

        [DataMember]
        private double _conductivitySlope = 10;

        [DataMember]
        private double _tensionSlope = 15;

        [DataMember]
        private double _upperEvapFraction = .35;

        [DataMember]
        private double _lowerEvapDepth = 14;

        [DataMember]
        private double _lowerGWLossRate = .002;

        /// <summary>
        /// Having no initializer, this starts at 0. The default water table of 10 therefore sits 10
        /// units above the default bottom.
        /// </summary>
        [DataMember]
        private double _bottomElevation;

        [DataMember]
        private double _waterTableElevation = 10;

        /// <summary>
        /// The default of .30 equals the default field capacity.
        /// </summary>
        [DataMember]
        private double _unsatZoneMoisture = .30;


        /// <summary>
        /// Category, DisplayName, Description and PropertyOrder feed the property grid. The orders
        /// run 2 through 13 in the same sequence that CreateAquifer reads columns 1 through 12.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Porosity")]
        [System.ComponentModel.Description("Volume of voids / total soil volume")]
        [PropertyOrder(2)]
        public double Porosity
        {
            get
            {
                return _porosity;
            }

            set
            {
                // SetModified receives the field's current value as the old value, so this call
                // must come before the assignment. Swapped, it would get the new value twice.
                SetModified(this, "Porosity", _porosity, value);
                _porosity = value;
                // The string passed here must match the property name exactly, since it is the
                // only link between the notification and this property.
                OnPropertyChanged("Porosity");
            }
        }


        [Category("Aquifer Parameters")]
        [DisplayName("Wilting Point")]
        [System.ComponentModel.Description("Soil moisture content at which plants cannot survive (fraction)")]
        [PropertyOrder(3)]
        public double WiltingPoint
        {
            get
            {
                return _wiltingPoint;
            }

            set
            {
                SetModified(this, "WiltingPoint", _wiltingPoint, value);
                _wiltingPoint = value;
                OnPropertyChanged("WiltingPoint");
            }
        }

        [Category("Aquifer Parameters")]
        [DisplayName("Field Capacity")]
        [System.ComponentModel.Description("Soil moisture content after all free water has drained off (fraction)")]
        [PropertyOrder(4)]
        public double FieldCapacity
        {
            get
            {
                return _fieldCapacity;
            }

            set
            {
                SetModified(this, "FieldCapacity", _fieldCapacity, value);
                _fieldCapacity = value;
                OnPropertyChanged("FieldCapacity");
            }
        }

        /// <summary>
        /// 0.0393700787 is 1/25.4, the number of inches in one millimetre, matching the "mm" and
        /// "in" labels. For example, the default 5 mm/hr corresponds to about 0.197 in/hr.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Conductivity")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("mm/hr", "in/hr", 0.0393700787, 3)]
        [System.ComponentModel.Description("Soil's saturated hydraulic conductivity")]
        [PropertyOrder(5)]
        public double Conductivity
        {
            get
            {
                return _conductivity;
            }

            set
            {
                SetModified(this, "Conductivity", _conductivity, value);
                _conductivity = value;
                OnPropertyChanged("Conductivity");
            }
        }

        [Category("Aquifer Parameters")]
        [DisplayName("Conductivity Slope")]
        [System.ComponentModel.Description("slope of log(conductivity) v. soil moisture deficit curve")]
        [PropertyOrder(6)]
        public double ConductivitySlope
        {
            get
            {
                return _conductivitySlope;
            }

            set
            {
                SetModified(this, "ConductivitySlope", _conductivitySlope, value);
                _conductivitySlope = value;
                OnPropertyChanged("ConductivitySlope");
            }
        }

        /// <summary>
        /// The same millimetre-to-inch factor as Conductivity; the default 15 mm is about 0.59 in.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Tension Slope")]
        [System.ComponentModel.Description("Slope of soil tension v. soil moisture content curve")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(7)]
        public double TensionSlope
        {
            get
            {
                return _tensionSlope;
            }

            set
            {
                SetModified(this, "TensionSlope", _tensionSlope, value);
                _tensionSlope = value;
                OnPropertyChanged("TensionSlope");
            }
        }

        [Category("Aquifer Parameters")]
        [DisplayName("Upper Evap. Fraction")]
        [System.ComponentModel.Description("Fraction of total evaporation available for evapotranspiration in the upper unsaturated zone")]
        [PropertyOrder(8)]
        public double UpperEvapFraction
        {
            get
            {
                return _upperEvapFraction;
            }

            set
            {
                SetModified(this, "UpperEvapFraction", _upperEvapFraction, value);
                _upperEvapFraction = value;
                OnPropertyChanged("UpperEvapFraction");
            }
        }

        /// <summary>
        /// 3.2808399 is the number of feet in one metre, matching the "m" and "ft" labels. For
        /// example, the default 14 m corresponds to about 45.9 ft.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Lower Evap. Depth")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        [System.ComponentModel.Description("Maximum depth into the lower saturated zone over which evapotranspiration can occue (ft or m)")]
        [PropertyOrder(9)]
        public double LowerEvapDepth
        {
            get
            {
                return _lowerEvapDepth;
            }

            set
            {
                SetModified(this, "LowerEvapDepth", _lowerEvapDepth, value);
                _lowerEvapDepth = value;
                OnPropertyChanged("LowerEvapDepth");
            }
        }

        /// <summary>
        /// Uses the same rate units and factor as Conductivity; the default .002 mm/hr is about
        /// 0.0000787 in/hr.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Lower GW Loss Rate")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("mm/hr", "in/hr", 0.0393700787, 3)]
        [System.ComponentModel.Description("Rate of percolation from saturated zone to deep groundwater")]
        [PropertyOrder(10)]
        public double LowerGWLossRate
        {
            get
            {
                return _lowerGWLossRate;
            }

            set
            {
                SetModified(this, "LowerGWLossRate", _lowerGWLossRate, value);
                _lowerGWLossRate = value;
                OnPropertyChanged("LowerGWLossRate");
            }
        }

        [Category("Aquifer Parameters")]
        [DisplayName("Bottom Elevation")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        [System.ComponentModel.Description("Elevation of the botton of the aquifer")]
        [PropertyOrder(11)]
        public double BottomElevation
        {
            get
            {
                return _bottomElevation;
            }

            set
            {
                SetModified(this, "BottomElevation", _bottomElevation, value);
                _bottomElevation = value;
                OnPropertyChanged("BottomElevation");
            }
        }

        /// <summary>
        /// This is the starting elevation, and it is expressed in the same units as
        /// BottomElevation.
        /// </summary>
        [Category("Aquifer Parameters")]
        [DisplayName("Water Table Elevation")]
        [VALRENO.Common.Metadata.PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        [System.ComponentModel.Description("Elevation of the water table in the aquifer at the start of the simulation")]
        [PropertyOrder(12)]
        public double WaterTableElevation
        {
            get
            {
                return _waterTableElevation;
            }

            set
            {
                SetModified(this, "WaterTableElevation", _waterTableElevation, value);
                _waterTableElevation = value;
                OnPropertyChanged("WaterTableElevation");
            }
        }

        [Category("Aquifer Parameters")]
        [DisplayName("Unsat. Zone Moisture")]
        [System.ComponentModel.Description("Moisture content of the unsaturated upper zone of the aquifer at the start of the simulation (fraction)")]
        [PropertyOrder(13)]
        public double UnsatZoneMoisture
        {
            get
            {
                return _unsatZoneMoisture;
            }

            set
            {
                SetModified(this, "UnsatZoneMoisture", _unsatZoneMoisture, value);
                _unsatZoneMoisture = value;
                OnPropertyChanged("UnsatZoneMoisture");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// All initial state comes from the field initializers; the constructor sets nothing else.
        /// </summary>
        public Aquifer()
        {
        }
        #endregion
        #region methods

        /// <summary>
        /// return the name for displaying in UI
        /// </summary>
        public override string ToString()
        {
            // Name is whatever CreateAquifer or a caller assigned; on a fresh object that never
            // had a Name set, this returns that unset value.
            return Name;
        }
        #endregion

        #region static methods
        /// <summary>
        /// Parses the parameters from an [AQUIFERS] section of an inp file line to create a new user aquifer
        /// </summary>
        /// <param name="parameters">string values to convert to double and populate members</param>
        public static Aquifer CreateAquifer(string[] parameters)
        {
            // The parameters array is expected to hold at least 13 entries: index 0 is the name,
            // and indexes 1 to 12 are the numbers in property-grid order. Extra entries are
            // ignored.
            Aquifer aquifer = new Aquifer();



            // Every assignment goes through a property setter rather than a field, so SetModified
            // and OnPropertyChanged fire once per column while parsing.
            try
            {
                aquifer.Name = parameters[0];
                // InvariantCulture makes "0.5" parse as 0.5 even on a machine whose culture uses a
                // comma as the decimal separator. Numeric text that fails to parse throws a
                // FormatException, which is caught below.
                aquifer.Porosity = Convert.ToDouble(parameters[1], CultureInfo.InvariantCulture);
                aquifer.WiltingPoint = Convert.ToDouble(parameters[2], CultureInfo.InvariantCulture);
                aquifer.FieldCapacity = Convert.ToDouble(parameters[3], CultureInfo.InvariantCulture);
                aquifer.Conductivity = Convert.ToDouble(parameters[4], CultureInfo.InvariantCulture);
                aquifer.ConductivitySlope = Convert.ToDouble(parameters[5], CultureInfo.InvariantCulture);
                aquifer.TensionSlope = Convert.ToDouble(parameters[6], CultureInfo.InvariantCulture);
                aquifer.UpperEvapFraction = Convert.ToDouble(parameters[7], CultureInfo.InvariantCulture);
                aquifer.LowerEvapDepth = Convert.ToDouble(parameters[8], CultureInfo.InvariantCulture);
                aquifer.LowerGWLossRate = Convert.ToDouble(parameters[9], CultureInfo.InvariantCulture);
                aquifer.BottomElevation = Convert.ToDouble(parameters[10], CultureInfo.InvariantCulture);
                aquifer.WaterTableElevation = Convert.ToDouble(parameters[11], CultureInfo.InvariantCulture);
                aquifer.UnsatZoneMoisture = Convert.ToDouble(parameters[12], CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                // The exception is only written to the debug log, and parsing stops at the failing
                // column. For example, an array of 8 entries fills Name through UpperEvapFraction;
                // index 8 then throws, so LowerEvapDepth and later properties keep their defaults.
                // A null array fails at index 0 and leaves every property at its initial value.
                Logger.Log.Debug(e);
            }




            // An Aquifer is returned whether or not parsing succeeded, so callers cannot detect a
            // bad line from the result alone.
            return aquifer;
        }
        #endregion
    }
}
