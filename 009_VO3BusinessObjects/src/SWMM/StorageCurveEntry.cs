/*
 * Holds one depth/area point of a storage curve, with both values tracked and serialized and
 * exposed as X and Y for CurveEntryInterface.
 */
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using VALRENO;
using System.ComponentModel.DataAnnotations;
using VALRENO.Common.Metadata;
using VALRENO.Common;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class StorageCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _depth;

        [DataMember]
        [DisplayName("Depth")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Depth
        {
            get { return _depth; }
            // Order matters here: SetModified receives the old depth before it is overwritten.
            set { SetModified(this, "Depth", _depth, value); _depth = value; OnPropertyChanged("Depth"); }
        }

        private double _area;

        [DataMember]
        [DisplayName("Area")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        public double Area
        {
            get { return _area; }
            set { SetModified(this, "Area", _area, value); _area = value; OnPropertyChanged("Area"); }
        }

        [Browsable(false)]
        public double X
        {
            get { return Depth; }
            set { Depth = value; }
        }

        /// <summary>
        /// Y forwards to Area, so a write through the interface records the change like a direct
        /// edit.
        /// </summary>
        [Browsable(false)]
        public double Y
        {
            get { return Area; }
            set { Area = value; }
        }
    }
}
