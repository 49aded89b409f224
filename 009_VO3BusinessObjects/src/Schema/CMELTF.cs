/*
 * Wraps a single decimal melt coefficient that is exposed as MC and labelled CMELTF, with
 * SetModified change tracking and a PropertyChanged event named MC.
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
    public class CMELTF : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _cmeltf;

        #endregion

        #region Properties

        [DisplayName("CMELTF")]
        [Description("Melt Coefficient")]
        [DataMember]
        public decimal MC
        {
            get { return this._cmeltf; }
            set
            {
                // SetModified must see the old value, so it runs before the assignment.
                SetModified(_cmeltf, value);
                this._cmeltf = value;
                OnPropertyChanged("MC");
            }
        }

        #endregion
    }
}
