/*
 * Holds one use of an LID control in a subcatchment: the control, the number of identical units,
 * each unit's area and outflow width, the initial saturation and the share of impervious area
 * treated. Only the control's id is serialized; the LID property resolves it against the active
 * scenario's controls on first read and caches it. Each setter calls SetModified with the
 * instance, the property name, and the old and new values before overwriting, then raises a change
 * notification. The attributes carry display names, order, ranges and metric/imperial units for a
 * property grid.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using VO3.BusinessObjects.CustomEditors;
using System.Windows.Controls.WpfPropertyGrid;


namespace VO3.BusinessObjects.LID
{
    [DataContract]
    public class LIDUsageBase : VALRENOObject
    {
        /// <summary>
        /// This id is what gets serialized; the control object itself is found again from it after
        /// loading.
        /// </summary>
        [DataMember]
        private Guid _lidId = new Guid();
        /// <summary>
        /// A new usage starts with one unit.
        /// </summary>
        [DataMember]
        private int _numReplicateUnits = 1;
        [DataMember]
        private decimal _areaOfEach = 0;
        [DataMember]
        private decimal _topWidthOfEach = 0;
        [DataMember]
        private decimal _percentInitiallySaturated = 0;
        [DataMember]
        private decimal _percentImpervTreated = 0;

        /// <summary>
        /// This caches the resolved control and is not a data member.
        /// </summary>
        private LIDControl _lid;
        [DisplayName("Control Name")]
        [Description("The name of a previously defined LID control to be used in the subcatchment.")]
        [ComboBoxEdit("LIDControls", true, true, "", "")]
        [PropertyOrder(1)]
        public LIDControl LID
        {
            // The control is looked up by id in Scenario.ActiveScenario on first read and then
            // cached. If nothing matches, the cache stays null and the lookup repeats on the next
            // read.
            get
            {
                if (_lid == null)
                {
                    _lid = (from item in Scenario.ActiveScenario.LIDControls where item.Id == _lidId select item).FirstOrDefault();
                }
                return _lid;
            }
            set
            {
                SetModified(this, "LID", _lid, value);
                _lid = value;
                if (_lid != null)
                {
                    // The id is copied from the assigned control so that serialization keeps the
                    // choice.
                    _lidId = _lid.Id;
                }
                OnPropertyChanged("LID");
            }
        }

        /// <summary>
        /// The 0 to 9999 range comes from the attribute only; the setter stores any value.
        /// </summary>
        [DisplayName("# of Units")]
        [Description("The number of equal size units of the LID practice deployed within the subcatchment.")]
        [NumberRange(0, 9999, 1)]
        [PropertyOrder(2)]
        public int NumberofReplicateUnits
        {
            get { return _numReplicateUnits; }
            set
            {
                SetModified(this, "NumberofReplicateUnits", _numReplicateUnits, value);
                _numReplicateUnits = value;
                OnPropertyChanged("NumberofReplicateUnits");
            }
        }

        [DisplayName("Unit Area")]
        [Description("Area of Each unit)")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [PropertyOrder(4)]
        [NumberRange(0, Double.MaxValue, 0)]
        public decimal AreaOfEachUnit
        {
            get { return _areaOfEach; }
            set
            {
                SetModified(this, "AreaOfEachUnit", _areaOfEach, value);
                _areaOfEach = value;
                OnPropertyChanged("AreaOfEachUnit");
            }
        }

        [DisplayName("Overland Flow Width")]
        [Description("The width of the outflow face of each identical LID unit (m or ft)")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(6)]
        [NumberRange(0, Double.MaxValue, 0)]
        public decimal TopWidthOfOverlandFlowSurface
        {
            get { return _topWidthOfEach; }
            set
            {
                SetModified(this, "TopWidthOfOverlandFlowSurface", _topWidthOfEach, value);
                _topWidthOfEach = value;
                OnPropertyChanged("TopWidthOfOverlandFlowSurface");
            }
        }

        /// <summary>
        /// The value is a percentage, limited to 0 to 100 by the attribute rather than by the
        /// setter.
        /// </summary>
        [DisplayName("Initial Saturation %")]
        [Description("Degree to which the unit's soil is initially filled with water")]
        [PropertyOrder(7)]
        [NumberRange(0d, 100d, 0d, 2)]
        public decimal PercentInitiallySaturated
        {
            get { return _percentInitiallySaturated; }
            set
            {
                SetModified(this, "PercentInitiallySaturated", _percentInitiallySaturated, value);
                _percentInitiallySaturated = value;
                OnPropertyChanged("PercentInitiallySaturated");
            }
        }

        [DisplayName("% of Imp. Area Treated")]
        [Description("The percent of the impervious portion of the subcatchment's non-LID area whose runoff is treated by the LID practice")]
        [PropertyOrder(8)]
        [NumberRange(0d, 100d, 0d, 2)]
        public decimal PercentOfImperviousAreaTreated
        {
            get { return _percentImpervTreated; }
            set
            {
                SetModified(this, "PercentOfImperviousAreaTreated", _percentImpervTreated, value);
                _percentImpervTreated = value;
                OnPropertyChanged("PercentOfImperviousAreaTreated");
            }
        }
    }
}
