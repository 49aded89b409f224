/*
 * Holds a time/intensity pair, with intensity in millimetres per hour paired with inches per hour.
 * Each setter records the old value through SetModified, stores the new value and raises
 * PropertyChanged.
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
    public class TimeIntensity : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _time;

        private decimal _intensity;

        #endregion

        #region Properties

        [DisplayName("TIME")]
        [Description("Time")]
        [DataMember]
        [NumberRange(1, 100000000, 3)]
        public decimal Time
        {
            get { return this._time; }
            set
            {
                SetModified(_time, value);
                this._time = value;
                OnPropertyChanged("Time");
            }
        }

        [DisplayName("INTENSITY")]
        [Description("Intensity")]
        [DataMember]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [NumberRange(0.0001, 1000, 3)]
        public decimal Intensity
        {
            get { return this._intensity; }
            set
            {
                SetModified(_intensity, value);
                this._intensity = value;
                OnPropertyChanged("Intensity");
            }
        }

        #endregion

    }

}
