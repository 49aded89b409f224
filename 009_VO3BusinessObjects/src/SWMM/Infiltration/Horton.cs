/*
 * Holds the parameters of the Horton infiltration curve. These are the starting and limiting
 * rates, the decay constant, the drying time and an optional cap on total volume. Each setter
 * records the change with SetModified and then raises PropertyChanged, and ToString returns a
 * fixed tag.
 */
using System.ComponentModel;
using VALRENO.Common.Metadata;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.SWMM.Infiltration
{
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class Horton : BaseInfiltration
    {
        /// <summary>
        /// A new instance starts at 76 mm/hr maximum and 2.5 mm/hr minimum. It also starts with a
        /// decay constant of 2 per hour, a drying time of 7 days and a volume cap of 0.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private double _maxInfilRate = 76;
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private double _minInfilRate = 2.5;
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private double _decayConstant = 2;
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private double _dryingTime = 7;
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        private double _maxVolume = 0;

        /// <summary>
        /// The factor 0.0393700787 is inches per millimetre, so the default 76 mm/hr corresponds to
        /// about 2.99 in/hr and 2.5 mm/hr to about 0.098 in/hr.
        /// </summary>
        [DisplayName("Max. Infil. Rate"), Description("Maximum infiltration rate on the Horton curve (mm/hr or in/hr)"), PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [PropertyOrder(1)]
        public double MaxInfiltrationRate
        {
            get { return this._maxInfilRate; }
            set
            {
                this.SetModified(this, "MaxInfiltrationRate", this._maxInfilRate, value);
                this._maxInfilRate = value;
                this.OnPropertyChanged("MaxInfiltrationRate");
            }
        }

        [DisplayName("Min. Infil. Rate"), Description("Minimum infiltration rate on the Horton curve (mm/hr or in/hr)"), PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [PropertyOrder(2)]
        public double MinInfiltrationRate
        {
            get { return this._minInfilRate; }
            set
            {
                this.SetModified(this, "MinInfiltrationRate", this._minInfilRate, value);
                this._minInfilRate = value;
                this.OnPropertyChanged("MinInfiltrationRate");
            }
        }

        /// <summary>
        /// This property and DryingTime carry no unit attribute, since per hour and days are the
        /// same in both unit systems.
        /// </summary>
        [DisplayName("Decay Constant"), Description("Infiltration rate decay constant for the Horton curve (1/hours)")]
        [PropertyOrder(3)]
        public double DecayConstant
        {
            get { return this._decayConstant; }
            set
            {
                this.SetModified(this, "_decayConstant", this._decayConstant, value);
                this._decayConstant = value;
                this.OnPropertyChanged("DecayConstant");
            }
        }

        [DisplayName("Drying Time"), Description("Time in days for a fully saturated soil to dry completely (days)")]
        [PropertyOrder(4)]
        public double DryingTime
        {
            get { return this._dryingTime; }
            set
            {
                this.SetModified(this, "DryingTime", this._dryingTime, value);
                this._dryingTime = value;
                this.OnPropertyChanged("DryingTime");
            }
        }

        /// <summary>
        /// The same factor applies to depth, so 25.4 mm is 1 inch. The description treats 0 as no
        /// cap.
        /// </summary>
        [DisplayName("Max. Volume"), Description("Maximum infiltration volume possible (mm or inches, 0 if not applicable)"), PropertyUnits("mm", "in", 0.0393700787, 3)]
        [PropertyOrder(5)]
        public double MaxInfiltrationVolume
        {
            get { return this._maxVolume; }
            set
            {
                this.SetModified(this, "MaxInfiltrationVolume", this._maxVolume, value);
                this._maxVolume = value;
                this.OnPropertyChanged("MaxInfiltrationVolume");
            }
        }

        /// <summary>
        /// Returns the same tag for every instance, whatever its parameter values.
        /// </summary>
        public override string ToString()
        {
            return "HORTON";
        }
    }
}
