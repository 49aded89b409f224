/*
 * Holds one hour-of-day/stage point of a tidal curve; both values are tracked, serialized and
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
    public class TidalCurveEntry : VALRENOObject, CurveEntryInterface
    {
        private double _hourOfDay;

        [DataMember]
        [DisplayName("Hour of Day")]
        public double HourOfDay
        {
            // HourOfDay has no range check, so any double is stored and tracked.
            get { return _hourOfDay; }
            set { SetModified(this, "HourOfDay", _hourOfDay, value); _hourOfDay = value; OnPropertyChanged("HourOfDay"); }
        }

        private double _stage;

        [DataMember]
        [DisplayName("Stage")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        public double Stage
        {
            get { return _stage; }
            set { SetModified(this, "Stage", _stage, value); _stage = value; OnPropertyChanged("Stage"); }
        }

        [Browsable(false)]
        public double X
        {
            // X forwards to HourOfDay and Y to Stage, so interface writes go through the same
            // setters.
            get { return HourOfDay; }
            set { HourOfDay = value; }
        }

        [Browsable(false)]
        public double Y
        {
            get { return Stage; }
            set { Stage = value; }
        }
    }
}
