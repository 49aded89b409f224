/*
 * A depth/discharge row with metric units that map to feet and cubic feet per second, and with
 * both values given the same range from 0. The fields are protected, so derived types can read or
 * set them directly, which bypasses SetModified and the event.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.GIS.Calculation;

using VALRENO.Common.Metadata;
using VALRENO;

namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class DepthDischarge : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        protected decimal _depthField;

        protected decimal _dischargeField;

        #endregion

        #region Properties

        [DisplayName("Depth Above Subdrain")]
        [Description("Height of System")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [DataMember]
        [NumberRange(0, 100000000, 3)]
        public decimal Depth
        {
            get { return this._depthField; }
            set
            {
                SetModified(_depthField, value);
                this._depthField = value;
                OnPropertyChanged("Depth");
            }
        }

        [DisplayName("DISCH")]
        [Description("Outflow")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Discharge
        {
            get { return this._dischargeField; }
            set
            {
                SetModified(_dischargeField, value);
                this._dischargeField = value;
                OnPropertyChanged("Discharge");
            }
        }

        #endregion
    }
}
