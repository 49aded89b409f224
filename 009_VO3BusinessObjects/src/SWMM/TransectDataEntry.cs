/*
 * Holds one station/elevation point of a transect, both in metres with feet as the other unit,
 * each tracked through SetModified and change notification and serialized by data contract.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class TransectDataEntry : VALRENOObject
    {
        private double _station;

        [DataMember]
        [DisplayName("Stage")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Station
        {
            get { return _station; }
            // The previous station is passed to SetModified before the field changes; no order
            // between points is checked here.
            set { SetModified(this, "Station", _station, value); _station = value; OnPropertyChanged("Station"); }
        }

        private double _elevation;

        [DataMember]
        [DisplayName("Elevation")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Elevation
        {
            get { return _elevation; }
            set { SetModified(this, "Elevation", _elevation, value); _elevation = value; OnPropertyChanged("Elevation"); }
        }
    }
}
