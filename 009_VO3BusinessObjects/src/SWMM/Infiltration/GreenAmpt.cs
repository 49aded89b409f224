/*
 * Holds the Green-Ampt infiltration parameters as serializable properties that a property grid can
 * edit, on top of BaseInfiltration. Each setter passes the old and new value to SetModified before
 * storing the value and raising a change notification. ToString returns a fixed keyword naming the
 * model.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using Pri.LongPath;

namespace VO3.BusinessObjects.SWMM.Infiltration
{
    /// <summary>
    /// Green Ampt Class
    /// </summary>
    [DataContract]
	public class GreenAmpt : BaseInfiltration
	{
	    /// <summary>
	    /// Has no initializer, so a new object starts at 0. The PropertyUnits factor 0.0393700787
	    /// equals 1/25.4, the number of inches in one millimetre.
	    /// </summary>
	    [DataMember]
        private double _suctionHead;
        /// <summary>
        /// Suction Head
        /// </summary>
        /// <value>The suction head.</value>
        [DisplayName("Suction Head")]
        [Category("Parameter")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, 10000, 0)]
        [Description("Soil capillary suction head (inches or mm)")]
        [PropertyOrder(1)]
        public double SuctionHead
        {
            get { return _suctionHead; }
            set
            {
                // SetModified gets the old value, so it must run before the assignment. With no
                // equality check, setting the same value still calls it and notifies.
                SetModified(this, "SuctionHead", _suctionHead, value);
                _suctionHead = value;
                OnPropertyChanged("SuctionHead");
            }
        }

        /// <summary>
        /// Starts at 0, and its mm/hr and in/hr units pair through the same 1/25.4 factor.
        /// </summary>
        [DataMember]
        private double _conductivity;
        /// <summary>
        /// Conductivity
        /// </summary>
        /// <value>The conductivity.</value>
        [DisplayName("Conductivity")]
        [Category("Parameter")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [Description("Soil saturated hydraulic conductivity (in/hr or mm/hr)")]
        [PropertyOrder(2)]
        public double Conductivity
        {
            get { return _conductivity; }
            set
            {
                SetModified(this, "Conductivity", _conductivity, value);
                _conductivity = value;
                OnPropertyChanged("Conductivity");
            }
        }

        /// <summary>
        /// Starts at 0 and carries no unit or range attribute, although its description calls it a
        /// fraction.
        /// </summary>
        [DataMember]
        private double _initialDeficit;
        /// <summary>
        /// Initial Deficit
        /// </summary>
        /// <value>The initial deficit.</value>
        [DisplayName("Initial Deficit")]
        [Category("Parameter")]
        [Description("Initial soil moisture deficit (a fraction)")]
        [PropertyOrder(3)]
        public double InitialDeficit
        {
            get { return _initialDeficit; }
            set
            {
                SetModified(this, "InitialDeficit", _initialDeficit, value);
                _initialDeficit = value;
                OnPropertyChanged("InitialDeficit");
            }
        }

        /// <summary>
        /// Gets the name of the equation type.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // A fixed keyword, independent of the parameter values.
            return "GREEN_AMPT";
        }
	}
}
