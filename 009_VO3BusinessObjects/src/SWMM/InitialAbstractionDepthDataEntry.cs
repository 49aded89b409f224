/*
 * Holds the three depth parameters Dmax, Drec and Do for one named response, each tracked through
 * SetModified and change notification and serialized by data contract. The response label is fixed
 * at construction and shown read-only in the grid, and the three depths carry millimetre/inch unit
 * metadata.
 */
using VALRENO;
using VALRENO.Common.Metadata;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class InitialAbstractionDepthDataEntry : VALRENOObject
    {
        public InitialAbstractionDepthDataEntry(string response)
        {
            // The field is set directly, so construction records no modification and raises no
            // event.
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

        private double _dmax;

        [DataMember]
        [DisplayName("Dmax")]
        [Description("maximum depth")]
        [PropertyUnits("mm", "inches", 0.0393700787, 3)]
        public double Dmax
        {
            get { return _dmax; }
            set { SetModified(this, "Dmax", _dmax, value); _dmax = value; OnPropertyChanged("Dmax"); }
        }

        private double _drec;

        [DataMember]
        [DisplayName("Drec")]
        [Description("recovery rate")]
        [PropertyUnits("mm/day", "in/day", 0.0393700787, 3)]
        public double Drec
        {
            get { return _drec; }
            set { SetModified(this, "Drec", _drec, value); _drec = value; OnPropertyChanged("Drec"); }
        }

        private double _do;

        [DataMember]
        [DisplayName("Do")]
        [Description("starting depth")]
        [PropertyUnits("mm", "inches", 0.0393700787, 3)]
        public double Do
        {
            get { return _do; }
            set { SetModified(this, "Do", _do, value); _do = value; OnPropertyChanged("Do"); }
        }
    }
}
