/*
 * Holds one row of impervious and pervious values keyed by a depth-ratio label, all three tracked
 * with SetModified and change notification and serialized by data contract.
 */
using System.Runtime.Serialization;
using VALRENO;
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class PerviousnessEntry : VALRENOObject
    {
        /// <summary>
        /// The fields are assigned directly, so building a row neither marks it modified nor raises
        /// events; later edits through the properties do both.
        /// </summary>
        public PerviousnessEntry(string depthRatio, double impervious, double pervious)
        {
            _depthRatio = depthRatio;
            _impervious = impervious;
            _pervious = pervious;
        }

        private string _depthRatio;

        [DataMember]
        [DisplayName("Depth Ratio")]
        [ReadOnly(true)]
        public string DepthRatio
        {
            get { return _depthRatio; }
            set { SetModified(this, "DepthRatio", _depthRatio, value); _depthRatio = value; OnPropertyChanged("DepthRatio"); }
        }

        private double _impervious;

        [DataMember]
        [DisplayName("Impervious")]
        public double Impervious
        {
            get { return _impervious; }
            set { SetModified(this, "Impervious", _impervious, value); _impervious = value; OnPropertyChanged("Impervious"); }
        }

        private double _pervious;

        [DataMember]
        [DisplayName("Pervious")]
        public double Pervious
        {
            get { return _pervious; }
            set { SetModified(this, "Pervious", _pervious, value); _pervious = value; OnPropertyChanged("Pervious"); }
        }
    }
}
