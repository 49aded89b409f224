/*
 * Stores defaults for a subcatchment: area, flow path width, slope, imperviousness, roughness and
 * depression storage values, plus an infiltration parameter object. Each numeric setter passes the
 * object, the property name and the old and new value to SetModified before overwriting the field,
 * then calls OnPropertyChanged. The Infiltration getter is the exception. It reads the active
 * scenario's infiltration model and replaces the stored object with a new instance of the matching
 * type when the two disagree.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM.Infiltration;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Every setter here uses the four-argument SetModified form, and its name string matches the
    /// one passed to OnPropertyChanged.
    /// </summary>
    public class DefaultSubcatchmentValues : VALRENOObject
    {
        #region [Properties]
        [DataMember]
        private double _area = 5.0;
        [DisplayName("Area")]
        [Description("Area of subcatchment")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(0)]
        public double Area
        {
            get { return _area; }
            set
            {
                // Both string literals repeat the property name, not the field name, so a rename
                // must update both.
                SetModified(this, "Area", _area, value);
                _area = value;
                OnPropertyChanged("Area");
            }
        }

        [DataMember]
        private double _width = 500.0;
        [DisplayName("Width")]
        [Description("Width of overland flow path (m or ft)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(1)]
        public double Width
        {
            get { return _width; }
            set
            {
                SetModified(this, "Width", _width, value);
                _width = value;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// The field is _slope, but both strings say PercentSlope. The default 0.5 is a percentage,
        /// meaning half a percent rather than the fraction 0.5.
        /// </summary>
        [DataMember]
        private double _slope = 0.5;
        [DisplayName("% Slope")]
        [Description("Average surface slope (%)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(2)]
        public double PercentSlope
        {
            get { return _slope; }
            set
            {
                SetModified(this, "PercentSlope", _slope, value);
                _slope = value;
                OnPropertyChanged("PercentSlope");
            }
        }

        /// <summary>
        /// 25.0 means 25 %. The setter accepts any double, so values below 0 or above 100 are not
        /// rejected here.
        /// </summary>
        [DataMember]
        private double _imperv = 25.0;
        [DisplayName("% Imperv")]
        [Description("Percent of impervious area (%)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(3)]
        public double PercentImperv
        {
            get { return _imperv; }
            set
            {
                SetModified(this, "PercentImperv", _imperv, value);
                _imperv = value;
                OnPropertyChanged("PercentImperv");
            }
        }

        [DataMember]
        private double _nImperv = 0.013;
        [DisplayName("N-Imperv")]
        [Description("Mannings N for impervious area")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(4)]
        public double NImperv
        {
            get { return _nImperv; }
            set
            {
                SetModified(this, "NImperv", _nImperv, value);
                _nImperv = value;
                OnPropertyChanged("NImperv");
            }
        }

        [DataMember]
        private double _nPerv = 0.1;
        [DisplayName("N-Perv")]
        [Description("Mannings N for pervious area")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(5)]
        public double NPerv
        {
            get { return _nPerv; }
            set
            {
                SetModified(this, "NPerv", _nPerv, value);
                _nPerv = value;
                OnPropertyChanged("NPerv");
            }
        }

        [DataMember]
        private double _dstoreImperv = 1.5;
        [DisplayName("Dstore-Imperv")]
        [Description("Depth of depression storage on impervious area (mm or in)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(6)]
        public double DstoreImperv
        {
            get { return _dstoreImperv; }
            set
            {
                SetModified(this, "DstoreImperv", _dstoreImperv, value);
                _dstoreImperv = value;
                OnPropertyChanged("DstoreImperv");
            }
        }

        [DataMember]
        private double _dstorePerv = 5.0;
        [DisplayName("Dstore-Perv")]
        [Description("Depth of depression storage on pervious area (mm or in)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(7)]
        public double DstorePerv
        {
            get { return _dstorePerv; }
            set
            {
                SetModified(this, "DstorePerv", _dstorePerv, value);
                _dstorePerv = value;
                OnPropertyChanged("DstorePerv");
            }
        }

        /// <summary>
        /// This is a share of the impervious part only. With the defaults, 25 % of the 25 %
        /// impervious area is 6.25 % of the whole subcatchment with no depression storage.
        /// </summary>
        [DataMember]
        private double _zeroImperv = 25.0;
        [DisplayName("%Zero-Imperv")]
        [Description("Percent of impervious area with no depression storage (%)")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(8)]
        public double ZeroImperv
        {
            get { return _zeroImperv; }
            set
            {
                SetModified(this, "ZeroImperv", _zeroImperv, value);
                _zeroImperv = value;
                OnPropertyChanged("ZeroImperv");
            }
        }

        /// <summary>
        /// There is no initializer, so this stays null until it is set, deserialized or replaced by
        /// the getter.
        /// </summary>
        [DataMember]
        private BaseInfiltration _infiltration;
        [DisplayName("Infiltration")]
        [Description("Infiltration parameters")]
        [System.ComponentModel.Category("Parameter")]
        [WPGEdit()]
        [PropertyOrder(9)]
        public BaseInfiltration Infiltration
        {
            get
            {
                // The as cast gives null when there is no active scenario or it is not a
                // ScenarioSWMM. The next line would then throw NullReferenceException.
                ScenarioSWMM scenario = Scenario.ActiveScenario as ScenarioSWMM;
                // A branch creates a new object only when the stored one is not of the model's
                // type. For example, a stored Horton becomes a fresh GreenAmpt after the model
                // changes to GreenAmpt, and switching back creates a new Horton, so the earlier
                // values are lost. These swaps bypass SetModified and OnPropertyChanged. Any other
                // model returns the field unchanged, which may be null.
                if(scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.Horton && !(_infiltration is Horton))
                    _infiltration = new Horton();
                else if(scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.GreenAmpt && !(_infiltration is GreenAmpt))
                    _infiltration = new GreenAmpt();
                else if(scenario.SwmmOptions.InfiltrationModel == InfiltrationModel.CurveNumber && !(_infiltration is CurveNumber))
                    _infiltration = new CurveNumber();
                return _infiltration; }
            set
            {
                // SetModified runs only when the value differs under !=, but OnPropertyChanged
                // below is raised even for the same instance. A value whose type disagrees with
                // the scenario model is stored, then swapped out on the next get.
                if (_infiltration != value)
                {
                    SetModified(this, "Infiltration", _infiltration, value);
                    _infiltration = value;
                }
                OnPropertyChanged("Infiltration");
            }
        }
        #endregion
    }
}
