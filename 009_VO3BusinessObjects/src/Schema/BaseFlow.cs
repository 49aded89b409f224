/*
 * Holds three decimal groundwater parameters for a data-contract object. Each setter records the
 * change through SetModified with the old value, stores the new value and raises PropertyChanged
 * for that property alone. None of the setters compares the old and new value, so assigning the
 * same number still calls SetModified and raises the event.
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
    public class BaseFlow : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _startReservoirContentField;

        private decimal _storageContentField;

        private decimal _baseflowCoefficientField;

        #endregion

        #region Properties

        [DisplayName("SVOL")]
        [Description("Starting groundwater reservoir content")]
        [DataMember]
        [PropertyUnitsAttribute("mm", "in", 0.0393700787, 3)]
        public decimal StartReservoirContent
        {
            get { return this._startReservoirContentField; }
            set
            {
                SetModified(_startReservoirContentField, value);
                this._startReservoirContentField = value;
                OnPropertyChanged("StartReservoirContent");
            }
        }

        /// <summary>
        /// Unlike StartReservoirContent, neither this property nor BaseflowCoefficient carries a
        /// unit or range attribute.
        /// </summary>
        [DisplayName("SK1")]
        [Description("Storage constant.")]
        [DataMember]
        public decimal StorageContent
        {
            get { return this._storageContentField; }
            set
            {
                SetModified(_storageContentField, value);
                this._storageContentField = value;
                OnPropertyChanged("StorageContent");
            }
        }

        [DisplayName("SK2")]
        [Description("Baseflow coefficient")]
        [DataMember]
        public decimal BaseflowCoefficient
        {
            get { return this._baseflowCoefficientField; }
            set
            {
                SetModified(_baseflowCoefficientField, value);
                this._baseflowCoefficientField = value;
                OnPropertyChanged("BaseflowCoefficient");
            }
        }

        #endregion
    }
}
