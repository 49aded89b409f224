/*
 * Stores one point of a control curve as a controller value and a control setting. The pair is
 * serialized by data contract and edited in a property grid, and X and Y map onto the same two
 * properties for CurveEntryInterface.
 */
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using VALRENO;
using System.ComponentModel.DataAnnotations;
using VALRENO.Common.Metadata;
using VALRENO.Common;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class ControlCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _controllerValue;

        [DataMember]
        [DisplayName("Controller Value")]
        public double ControllerValue
        {
            get { return _controllerValue; }
            // The old value is passed to SetModified before the field is overwritten, and the
            // change event fires only after the assignment.
            set { SetModified(this, "ControllerValue", _controllerValue, value); _controllerValue = value; OnPropertyChanged("ControllerValue"); }
        }

        private double _controlSetting;

        [DataMember]
        [DisplayName("Control Setting")]
        public double ControlSetting
        {
            get { return _controlSetting; }
            set { SetModified(this, "ControlSetting", _controlSetting, value); _controlSetting = value; OnPropertyChanged("ControlSetting"); }
        }

        /// <summary>
        /// X and Y are hidden from the grid and are not data members, so the pair is neither shown
        /// nor serialized twice.
        /// </summary>
        [Browsable(false)]
        public double X
        {
            get { return ControllerValue; }
            set { ControllerValue = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return ControlSetting; }
            set { ControlSetting = value; }
        }
    }
}
