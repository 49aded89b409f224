/*
 * Holds one labelled multiplier of a time pattern, together with a flag telling whether the
 * multiplier is still its default of 1.0. The private fields, not the properties, are the data
 * members, and no setter calls SetModified.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class TimePatternDataEntry : VALRENOObject
    {
        [DataMember]
        private string _label;

        [DisplayName("Label")]
        [ReadOnly(true)]
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        [DataMember]
        private double _value = 1.0;

        [DisplayName("Multiplier")]
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Any write clears the flag, even one that stores 1.0 again: setting Value to 1.0
                // leaves the multiplier unchanged but makes IsDefaultValue false.
                IsDefaultValue = false;
                OnPropertyChanged("Value");
            }
        }

        [DataMember]
        private bool _isDefaultValue = true;

        [Browsable(false)]
        public bool IsDefaultValue
        {
            get { return _isDefaultValue; }
            set { _isDefaultValue = value; }
        }
    }
}
