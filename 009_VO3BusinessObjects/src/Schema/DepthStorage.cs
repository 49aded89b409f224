/*
 * A depth/storage row, with depth in millimetres and storage in cubic metres, and both values
 * given a range from 0. Setters track the old value through SetModified and then notify. The
 * fields are protected, so subclasses can write them directly.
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
    public class DepthStorage : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        protected decimal _depthField;

        protected decimal _storageField;

        #endregion

        #region Properties

        [System.ComponentModel.DisplayName("Depth")]
        [System.ComponentModel.Description("Height of System")]
        [PropertyUnits("mm", "ft", 0.00328084, 3)]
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

        [DisplayName("STORAGE")]
        [Description("Cumulative Storage")]
        [DataMember]
        [PropertyUnits("m³", "ft³", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Storage
        {
            get { return this._storageField; }
            set
            {
                SetModified(_storageField, value);
                this._storageField = value;
                OnPropertyChanged("Storage");
            }
        }

        #endregion
    }

}
