/*
 * Holds a storage/outflow pair. Each setter records the old value through SetModified, stores the
 * new value and raises PropertyChanged. Both values are given a range from 0.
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
    public class StorageOutflow : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _storageField;

        private decimal _outflowField;

        #endregion

        #region Properties
        /// <summary>
        /// No PropertyUnits attribute is attached to this row; the bracketed unit tags in the
        /// display names are the only unit information.
        /// </summary>
        [DisplayName("STORAGE [CM]")]
        [Description("Storage")]
        [DataMember]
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

        [DisplayName("OUTFLOW [CMS]")]
        [Description("Outflow")]
        [DataMember]
        [NumberRange(0, 100000000, 3)]
        public decimal Outflow
        {
            get { return this._outflowField; }
            set
            {
                SetModified(_outflowField, value);
                this._outflowField = value;
                OnPropertyChanged("Outflow");
            }
        }

        #endregion
    }
}
