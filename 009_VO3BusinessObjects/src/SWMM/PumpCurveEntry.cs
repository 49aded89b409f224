/*
 * Holds one depth/flow point of a pump curve, exposed as X and Y for CurveEntryInterface so shared
 * curve code can read and edit it through the tracked properties.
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
    public class PumpCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _depth;

        [DataMember]
        [DisplayName("Depth")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Depth
        {
            get { return _depth; }
            set { SetModified(this, "Depth", _depth, value); _depth = value; OnPropertyChanged("Depth"); }
        }

        private double _flow;

        [DataMember]
        [DisplayName("Flow")]
        [PropertyUnits("CMS", "CFS", 35.31466621266132, 3)]
        public double Flow
        {
            get { return _flow; }
            set { SetModified(this, "Flow", _flow, value); _flow = value; OnPropertyChanged("Flow"); }
        }

        [Browsable(false)]
        public double X
        {
            // Reading or writing X goes through Depth, and Y through Flow, so every write records
            // its modification.
            get { return Depth; }
            set { Depth = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return Flow; }
            set { Flow = value; }
        }
    }
}
