/*
 * Extends the discharge/storage row with stage and surface area, so one row carries four values.
 * Discharge and Storage, with their units and ranges, are inherited from DischargeStorage. The two
 * new setters follow the same pattern: call SetModified with the old value, assign the new value,
 * then notify.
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
    public class StageAreaStorageDischarge : DischargeStorage
    {
        #region Fields

        protected decimal _stageField;

        protected decimal _surfaceAreaField;

        #endregion

        #region Properties

        [System.ComponentModel.DisplayName("Stage")]
        [System.ComponentModel.Description("Stage")]
        [DataMember]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Stage
        {
            get { return this._stageField; }
            set
            {
                SetModified(_stageField, value);
                this._stageField = value;
                OnPropertyChanged("Stage");
            }
        }

        [System.ComponentModel.DisplayName("Surface Area")]
        [System.ComponentModel.Description("Surface Area")]
        [PropertyUnits("ha", "acre", 2.47105, 3)]
        [DataMember]
        [NumberRange(0, 100000000, 3)]
        public decimal SurfaceArea
        {
            get { return this._surfaceAreaField; }
            set
            {
                SetModified(_surfaceAreaField, value);
                this._surfaceAreaField = value;
                OnPropertyChanged("SurfaceArea");
            }
        }

        #endregion
    }
}
