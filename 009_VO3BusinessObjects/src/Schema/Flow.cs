/*
 * Holds one decimal flow value in cubic metres per second, paired with cubic feet per second. Its
 * setter records the old value through SetModified, stores the new value and raises
 * PropertyChanged.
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
    public class Flow : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _flowLevelField;

        #endregion

        #region Properties

        [DisplayName("FLOW")]
        [Description("Flow Value")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 10000, 3)]
        public decimal FlowLevel
        {
            get { return this._flowLevelField; }
            set
            {
                SetModified(_flowLevelField, value);
                this._flowLevelField = value;
                OnPropertyChanged("FlowLevel");
            }
        }

        #endregion
    }
}
