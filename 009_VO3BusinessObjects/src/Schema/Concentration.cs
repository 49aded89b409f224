/*
 * Holds one decimal concentration level. Its setter calls SetModified with the old and new value,
 * stores the new value and raises PropertyChanged.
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
    public class Concentration : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _concentrationLevelField;

        #endregion

        #region Properties

        /// <summary>
        /// A grid shows the label EXES, while binding and the change notification both use the name
        /// ConcentrationLevel.
        /// </summary>
        [DisplayName("EXES")]
        [Description("Concentration Level")]
        [DataMember]
        public decimal ConcentrationLevel
        {
            get { return this._concentrationLevelField; }
            set
            {
                SetModified(_concentrationLevelField, value);
                this._concentrationLevelField = value;
                OnPropertyChanged("ConcentrationLevel");
            }
        }

        #endregion
    }
}
