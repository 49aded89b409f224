/*
 * Pairs a month label with a coefficient that has no units; the month is shown read-only in the
 * grid, and neither setter records a modification or raises a change event.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class PanCoefficientEntry : VALRENOObject
    {
        /// <summary>
        /// Values pass straight to the fields, and a null month is stored as given.
        /// </summary>
        public PanCoefficientEntry(string month, double coefficient)
        {
            _month = month;
            _coefficient = coefficient;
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

        private double _coefficient;

        [DataMember]
        [DisplayName("Coefficient")]
        public double Coefficient
        {
            get { return _coefficient; }
            set { _coefficient = value; }
        }
    }
}
