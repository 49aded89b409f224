/*
 * One roughness segment, holding a cumulative distance in metres and a Manning roughness value.
 * Each setter records the old value through SetModified, stores the new value and raises
 * PropertyChanged for that property.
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
    public class RoughnessSegment : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _segmentDistanceField;

        private decimal _roughField;

        #endregion

        #region Properties

        [DisplayName("SEGDIST")]
        [Description("Cumulative Distance across segment")]
        [DataMember]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal SegmentDistance
        {
            get { return this._segmentDistanceField; }
            set
            {
                SetModified(_segmentDistanceField, value);
                this._segmentDistanceField = value;
                OnPropertyChanged("SegmentDistance");
            }
        }

        [DisplayName("ROUGH")]
        [Description("Manning's 'n' Roughness Co-efficient")]
        [DataMember]
        [NumberRange(-2, 2, 3)]
        public decimal Rough
        {
            get { return this._roughField; }
            set
            {
                SetModified(_roughField, value);
                this._roughField = value;
                OnPropertyChanged("Rough");
            }
        }

        #endregion
    }

}
