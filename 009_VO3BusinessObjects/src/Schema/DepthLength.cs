/*
 * A depth/length row in metres, with feet as the paired unit and both values given a range from 0.
 * Each setter calls SetModified with the old value, stores the new one and raises PropertyChanged.
 * The fields are protected, so derived types can set them without any tracking.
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
   public class DepthLength : VALRENOObject, INotifyPropertyChanged
   {
        #region Fields

        protected decimal _depthField;

        protected decimal _lengthField;

        #endregion

        #region Properties

        [DisplayName("Depth")]
        [Description("Height of System")]
        [PropertyUnits("m", "ft", 3.28084, 3)]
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

        [DisplayName("LENGTH")]
        [Description("Effective Length")]
        [PropertyUnits("m", "ft", 3.28084, 3)]
        [DataMember]
        [NumberRange(0, 100000000, 3)]
        public decimal Length
        {
            get { return this._lengthField; }
            set
            {
                SetModified(_lengthField, value);
                this._lengthField = value;
                OnPropertyChanged("Length");
            }
        }

        #endregion
    }
}
