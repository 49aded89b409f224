/*
 * Holds one head/outflow point of a rating curve; both values are serialized, tracked and
 * change-notified, and X and Y forward to them for CurveEntryInterface.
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
    public class RatingCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _head;

        [DataMember]
        [DisplayName("Head")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Head
        {
            get { return _head; }
            // SetModified must see the previous head, so it runs before the field is assigned and
            // before OnPropertyChanged.
            set { SetModified(this, "Head", _head, value); _head = value; OnPropertyChanged("Head"); }
        }

        private double _outflow;

        [DataMember]
        [DisplayName("Outflow")]
        [PropertyUnits("CMS", "CFS", 35.31466621266132, 3)]
        public double Outflow
        {
            get { return _outflow; }
            set { SetModified(this, "Outflow", _outflow, value); _outflow = value; OnPropertyChanged("Outflow"); }
        }

        /// <summary>
        /// X is neither a data member nor browsable, so Head is serialized and shown only once.
        /// </summary>
        [Browsable(false)]
        public double X
        {
            get { return Head; }
            set { Head = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return Outflow; }
            set { Outflow = value; }
        }
    }
}
