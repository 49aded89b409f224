/*
 * Pairs a month label with an evaporation rate for a monthly table; unlike the curve entries, both
 * setters only assign their field, with no SetModified call or change event.
 */
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class MonthlyEvaporationEntry : VALRENOObject
    {
        public MonthlyEvaporationEntry(string month, double evaporation)
        {
            _month = month;
            _evaporation = evaporation;
        }

        private string _month;

        [DataMember]
        [DisplayName("Month")]
        [ReadOnly(true)]
        public string Month
        {
            get { return _month; }
            set { _month = value; }
        }

        private double _evaporation;

        [DataMember]
        [DisplayName("Evaporation")]
        [PropertyUnits("mm/day", "in/day", 0.0393700787, 3)]
        public double Evaporation
        {
            get { return _evaporation; }
            set { _evaporation = value; }
        }
    }
}
