/*
 * Holds three numeric values for one surface type label: Plowable, Impervious and Pervious. The
 * property grid shows them in that order after the label. Each setter reports the old and new
 * value to SetModified and then raises a property-changed notification.
 */
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class SnowPackParameter : VALRENOObject
    {
        private string _subcatchmentSurfaceType;
        private double _plowable, _impervious, _pervious;

        /// <summary>
        /// The backing fields carry no DataMember, so serialization goes through the properties.
        /// The grid shows this property read-only, but code can still set it.
        /// </summary>
        [DataMember]
        [DisplayName("Subcatchment Surface Type")]
        [ReadOnly(true)]
        [PropertyOrder(1)]
        public string SubcatchmentSurfaceType
        {
            get { return _subcatchmentSurfaceType; }
            set
            {
                SetModified(this, "SubcatchmentSurfaceType", _subcatchmentSurfaceType, value);
                _subcatchmentSurfaceType = value;
                OnPropertyChanged("SubcatchmentSurfaceType");
            }
        }

        [DataMember]
        [PropertyOrder(2)]
        [DisplayName("Plowable")]
        public double Plowable
        {
            get { return _plowable; }
            set
            {
                SetModified(this, "Plowable", _plowable, value);
                _plowable = value;
                OnPropertyChanged("Plowable");
            }
        }

        [DataMember]
        [PropertyOrder(3)]
        [DisplayName("Impervious")]
        public double Impervious
        {
            get { return _impervious; }
            set
            {
                SetModified(this, "Impervious", _impervious, value);
                _impervious = value;
                OnPropertyChanged("Impervious");
            }
        }

        [DataMember]
        [PropertyOrder(4)]
        [DisplayName("Pervious")]
        public double Pervious
        {
            get { return _pervious; }
            set
            {
                SetModified(this, "Pervious", _pervious, value);
                _pervious = value;
                OnPropertyChanged("Pervious");
            }
        }
        /// <summary>
        /// All three values start equal to value; for example, new SnowPackParameter(label, 0.5)
        /// gives 0.5 for Plowable, Impervious and Pervious until each is set on its own. Assigning
        /// the fields directly skips SetModified and OnPropertyChanged.
        /// </summary>
        public SnowPackParameter(string type, double value)
        {
            _subcatchmentSurfaceType = type;
            _plowable = value;
            _impervious = value;
            _pervious = value;
        }
    }
}
