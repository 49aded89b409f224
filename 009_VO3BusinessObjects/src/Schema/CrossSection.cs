/*
 * One cross-section point given as Y and Z decimals, both tied to a metre/foot unit pair. Each
 * setter calls SetModified with the old and new value, stores the new value and raises
 * PropertyChanged for that coordinate.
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
    public class CrossSection : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _yField;

        private decimal _zField;

        #endregion

        #region Properties

        [DisplayName("Y")]
        [Description("The y-coordinate of the cross section")]
        [DataMember]
        [PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        public decimal Y
        {
            get { return this._yField; }
            set
            {
                SetModified(_yField, value);
                this._yField = value;
                OnPropertyChanged("Y");
            }
        }

        [DisplayName("Z")]
        [Description("The z-coordinate of the cross section")]
        [DataMember]
        [PropertyUnitsAttribute("m", "ft", 3.2808399, 3)]
        public decimal Z
        {
            get { return this._zField; }
            set
            {
                SetModified(_zField, value);
                this._zField = value;
                OnPropertyChanged("Z");
            }
        }

        #endregion
    }
}
