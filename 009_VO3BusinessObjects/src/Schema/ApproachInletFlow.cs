/*
 * A data-contract row holding two decimal flow points. Each setter passes the old and new value to
 * SetModified, stores the new value and raises PropertyChanged under the property's own name, even
 * when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.GIS.Calculation;

using VALRENO.Common.Metadata;
using VALRENO;



namespace VO3.BusinessObjects.Schema
{
    [DataContract]
    public class ApproachInletFlow : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _approachFlowPointField;

        private decimal _inletFlowPointField;

        #endregion

        #region Properties

        /// <summary>
        /// A grid shows the label QQ1, while the data member and the change notification both use
        /// the name ApproachFlowPoint.
        /// </summary>
        [DisplayName("QQ1")]
        [Description("Approach flow point")]
        [DataMember]
        public decimal ApproachFlowPoint
        {
            get { return this._approachFlowPointField; }
            set
            {
                // The field is read before it is overwritten so that SetModified gets the previous
                // value; reversing these lines would hand it the new value twice.
                SetModified(_approachFlowPointField, value);
                this._approachFlowPointField = value;
                OnPropertyChanged("ApproachFlowPoint");
            }
        }

        [DisplayName("QQ2")]
        [Description("Inelet approach flow point")]
        [DataMember]

        public decimal InletFlowPoint
        {
            get { return this._inletFlowPointField; }
            set
            {
                SetModified(_inletFlowPointField, value);
                this._inletFlowPointField = value;
                OnPropertyChanged("InletFlowPoint");
            }
        }

        #endregion
    }
}
