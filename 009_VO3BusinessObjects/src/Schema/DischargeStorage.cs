/*
 * A discharge/storage row that is the base type for StageAreaStorageDischarge. Its protected
 * fields and its two tracked, notifying properties are inherited there. Both values are given a
 * range from 0 with metric units.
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
    public class DischargeStorage : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        protected decimal _dischargeField;

        protected decimal _storageField;

        #endregion

        #region Properties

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

        [DisplayName("STORAGE")]
        [Description("Cumulative Storage")]
        [DataMember]
        [PropertyUnits("ha.m", "ac.ft", 8.1, 3)]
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
