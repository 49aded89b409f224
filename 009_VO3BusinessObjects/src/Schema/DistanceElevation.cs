/*
 * One point on a segment profile, with its cumulative distance and its elevation, both in metres
 * paired with feet. Each setter records the old value through SetModified, stores the new value
 * and raises PropertyChanged for that property.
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
    public class DistanceElevation : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields
        private decimal _distanceField;

        private decimal _elevationField;

        #endregion

        #region Constructors
        public DistanceElevation()
        {
            // These explicit zeros apply only to objects built with new. DataContractSerializer
            // does not run this constructor, and members missing from the data stay at the decimal
            // default, which is also zero.
            this._distanceField = 0;
            this._elevationField = 0;
        }

        #endregion

        #region Properties

        [DisplayName("DIST")]
        [Description("Cumulative Distance across segment")]
        [DataMember]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Distance
        {
            get { return this._distanceField; }
            set
            {
                SetModified(_distanceField, value);
                this._distanceField = value;
                OnPropertyChanged("Distance");
            }
        }

        [DisplayName("ELEV")]
        [Description("Elevation")]
        [DataMember]
         [PropertyUnits("m", "ft", 3.2808399, 3)]
       [NumberRange(0, 100000000, 3)]
        public decimal Elevation
        {
            get { return this._elevationField; }
            set
            {
                SetModified(_elevationField, value);
                this._elevationField = value;
                OnPropertyChanged("Elevation");
            }
        }

        #endregion
    }
}
