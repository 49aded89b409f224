/*
 * Holds one inflow/outflow point of a diversion curve, with both values tracked, serialized and
 * unit-labelled, and exposed as X and Y for CurveEntryInterface.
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
    public class DiversionCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _inflow;

        [DataMember]
        [DisplayName("Inflow")]
        [PropertyUnits("CMS", "CFS", 35.31466621266132, 3)]
        public double Inflow
        {
            get { return _inflow; }
            set { SetModified(this, "Inflow", _inflow, value); _inflow = value; OnPropertyChanged("Inflow"); }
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
        /// Setting X goes through the Inflow setter, so change tracking still runs.
        /// </summary>
        [Browsable(false)]
        public double X
        {
            get { return Inflow; }
            set { Inflow = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return Outflow; }
            set { Outflow = value; }
        }
    }
}
