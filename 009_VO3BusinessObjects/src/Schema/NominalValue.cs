/*
 * Holds one decimal nominal value. Its setter records the old value through SetModified, stores
 * the new value and raises PropertyChanged.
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
    public class NominalValue : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _valueField;

        #endregion

        #region Properties

        /// <summary>
        /// A grid shows the label ISTAT, while binding and the notification use the name Value;
        /// there is no unit or range attribute.
        /// </summary>
        [DisplayName("ISTAT")]
        [Description("Nominal Value")]
        [DataMember]
        public decimal Value
        {
            get { return this._valueField; }
            set
            {
                SetModified(_valueField, value);
                this._valueField = value;
                OnPropertyChanged("Value");
            }
        }

        #endregion
    }
}
