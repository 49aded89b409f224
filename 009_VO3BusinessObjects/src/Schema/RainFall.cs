/*
 * Holds one rainfall rate in millimetres per hour, paired with inches per hour. Its setter records
 * the old value through SetModified, stores the new value and raises PropertyChanged.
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
    public class RainFall : VALRENOObject, INotifyPropertyChanged
    {

        #region Fields

        private decimal _rainField;


        #endregion

        #region Properties

        [DisplayName("Rain")]
        [Description("Rainfall")]
        [DataMember]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [NumberRange(0, 100, 3)]
        public decimal Rain
        {
            get { return this._rainField; }
            set
            {
                SetModified(_rainField, value);
                this._rainField = value;
                OnPropertyChanged("Rain");
            }
        }


        #endregion
    }
}
