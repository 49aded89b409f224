/*
 * A data-contract land-use entry holding a land-cover name, a percentage and an area. Each setter
 * passes the old and new values to the inherited SetModified, then stores the value and calls
 * OnPropertyChanged with the property's own name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class LandUseGroup : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private string _landCover;
        private double _percentage;
        private decimal _area;
        #endregion

        #region Public Properties
        [DisplayName("LandCover")]
        [Description("LandCover")]
        [DataMember]
        public string LandCover
        {
            get { return _landCover; }
            set
            {
                // SetModified has to run before the assignment, because afterwards the field
                // already holds the new value and both arguments would be equal.
                SetModified(_landCover, value);
                _landCover = value; OnPropertyChanged("LandCover");
            }
        }
        /// <summary>
        /// NumberRange declares 0 to 100 as metadata only; the setter stores any value without
        /// checking it.
        /// </summary>
        [DisplayName("Percentage")]
        [Description("Percentage")]
        [NumberRange(0, 100, 0)]
        [DataMember]
        public double Percentage
        {
            get { return _percentage; }
            set
            {
                SetModified(_percentage, value);
                _percentage = value; OnPropertyChanged("Percentage");
            }
        }
        /// <summary>
        /// The factor is acres per hectare, so 10 ha × 2.47105381 = 24.711 acres.
        /// </summary>
        [DisplayName("AREA")]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        [Description("Area of Land Cover")]
        [NumberRange(0, 100000, 3)]
        [DataMember]
        public decimal Area
        {
            get { return _area; }
            set
            {
                SetModified(_area, value);
                _area = value; OnPropertyChanged("Area");
            }
        }
        #endregion
    }
    
}
