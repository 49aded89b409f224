/*
 * Pairs a month label with a wind speed for a monthly table; the constructor and both setters
 * assign fields directly, so no modification is recorded and no change event is raised.
 */
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class MonthlyWindSpeedEntry : VALRENOObject
    {
        public MonthlyWindSpeedEntry(string month, double windSpeed)
        {
            _month = month;
            _windSpeed = windSpeed;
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

        private double _windSpeed;

        [DataMember]
        [DisplayName("Wind Speed")]
        [PropertyUnits("km/hr", "mph", 0.621371192, 3)]
        public double WindSpeed
        {
            get { return _windSpeed; }
            set { _windSpeed = value; }
        }
    }
}
