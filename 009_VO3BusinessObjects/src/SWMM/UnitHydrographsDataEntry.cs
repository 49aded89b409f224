/*
 * Holds the R, T and K parameters of one unit hydrograph response, all tracked with SetModified
 * and change notification and serialized by data contract. The response label is set once at
 * construction and shown read-only.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class UnitHydrographsDataEntry : VALRENOObject
    {
        public UnitHydrographsDataEntry(string response)
        {
            // Assigning the field skips tracking, so a new entry starts unmodified.
            _response = response;
        }

        private string _response;

        [DataMember]
        [DisplayName("Response")]
        [ReadOnly(true)]
        public string Response
        {
            get { return _response; }
            set { SetModified(this, "Response", _response, value); _response = value; OnPropertyChanged("Response"); }
        }

        private double _r;

        [DataMember]
        [DisplayName("R")]
        [Description("fraction of rainfall that becomes I&I")]
        public double R
        {
            get { return _r; }
            // There is no range check, so R, T and K accept any double, including zero or
            // negatives.
            set { SetModified(this, "R", _r, value); _r = value; OnPropertyChanged("R"); }
        }

        private double _t;

        [DataMember]
        [DisplayName("T")]
        [Description("time to hydrograph peak (hours)")]
        public double T
        {
            get { return _t; }
            set { SetModified(this, "T", _t, value); _t = value; OnPropertyChanged("T"); }
        }

        private double _k;

        [DataMember]
        [DisplayName("K")]
        [Description("falling limb duration / rising limb duration")]
        public double K
        {
            get { return _k; }
            set { SetModified(this, "K", _k, value); _k = value; OnPropertyChanged("K"); }
        }
    }
}
