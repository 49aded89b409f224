/*
 * Holds the parameters of the curve-number infiltration model as serializable properties that a
 * property grid can edit, on top of BaseInfiltration. Each property wraps a private DataMember
 * field. Each setter passes the old and new value to SetModified, then stores the new value and
 * raises a change notification. ToString returns a fixed keyword for the model rather than a
 * display name.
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
    /// Curve Number Class
    /// </summary>
    [DataContract]
	public class CurveNumber : BaseInfiltration
	{
	    /// <summary>
	    /// Starts at 3 for a newly constructed object, and the setter applies no range of its own.
	    /// </summary>
	    [DataMember]
        private double _number = 3;
        /// <summary>
        /// Number
        /// </summary>
        /// <value>The number.</value>
        [DisplayName("Curve Number")]
        [Description("SCS runoff curve number")]
        [PropertyOrder(1)]
        public double Number
        {
            get { return _number; }
            set
            {
                // SetModified is handed the field's old value, so this call must come before the
                // assignment. There is no equality check, so assigning the current value still
                // calls it and raises the notification.
                SetModified(this, "Number", _number, value);
                _number = value;
                OnPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Defaults to 2, inside the 1 to 3 range named by NumberRange. The setter does not check
        /// that range itself, so a value such as 5 is stored as given.
        /// </summary>
        [DataMember]
        private int _condition = 2;
        /// <summary>
        /// Condition
        /// </summary>
        /// <value>The condition.</value>
        [DisplayName("Curve Number Condition")]
        [Description("CN₁/CN₂/CN₃")]
        [PropertyOrder(2)]
        [NumberRange(1, 3)]
        public int Condition
        {
            get { return _condition; }
            set
            {
                SetModified(this, "Condition", _condition, value);
                _condition = value;
                OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// The 0.5 default is still kept and serialized, although the property's description says
        /// its value is ignored.
        /// </summary>
        [DataMember]
        private double _conductivity = 0.5;
        /// <summary>
        /// Conductivity
        /// </summary>
        /// <value>The conductivity.</value>
        [DisplayName("Conductivity")]
        [Description("This property has been deprecated and its value is ignored")]
        [PropertyOrder(3)]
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
        /// Defaults to 4 days.
        /// </summary>
        [DataMember]
        private double _dryingTime = 4;
        /// <summary>
        /// Drying Time
        /// </summary>
        /// <value>The drying time.</value>
        [DisplayName("Drying Time")]
        [Description("Time for a fully saturated soil to completely dry (days)")]
        [PropertyOrder(4)]
        public double DryingTime
        {
            get { return _dryingTime; }
            set
            {
                SetModified(this, "DryingTime", _dryingTime, value);
                _dryingTime = value;
                OnPropertyChanged("DryingTime");
            }
        }
        
        /// <summary>
        /// Gets the name of the equation type.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // A fixed keyword naming the equation type, independent of every property value.
            return "CURVE_NUMBER";
        }
	}
}
