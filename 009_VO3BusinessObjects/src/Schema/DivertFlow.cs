/*
 * Holds five diversion flows and their sum, which is computed lazily and cached. Each diversion
 * setter records the change, clears the cache and raises PropertyChanged both for itself and for
 * Total, so bound views re-read Total and get a fresh sum. Total can also be assigned directly,
 * and that value stands until the next diversion change clears it. Total has no DataMember, so it
 * is not serialized, and the cache is empty after loading and is recomputed on the first read.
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
    public class DivertFlow : VALRENOObject, INotifyPropertyChanged
    {
        #region Fields

        private decimal _diversion1Field;

        private decimal _diversion2Field;

        private decimal _diversion3Field;

        private decimal _diversion4Field;

        private decimal _diversion5Field;

        /// <summary>
        /// The cached sum; null marks it as stale and makes Total add up the five diversions on its
        /// next read.
        /// </summary>
        private decimal? _diversionTotal;

        #endregion

        #region Constructors
        public DivertFlow()
        {
            this._diversion1Field = 0;
            this._diversion2Field = 0;
            this._diversion3Field = 0;
            this._diversion4Field = 0;
            this._diversion5Field = 0;
        }

        #endregion

        #region Properties

        [DisplayName("QID 1")]
        [Description("QID 1")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Diversion1
        {
            get { return this._diversion1Field; }
            set
            {
                SetModified(_diversion1Field, value);
                this._diversion1Field = value;
                // The cache is cleared before Total's notification is raised, so a listener that
                // reads Total sees the new sum and not the old one.
                this._diversionTotal = null;
                OnPropertyChanged("Diversion1");
                OnPropertyChanged("Total");
            }
        }

        [DisplayName("QID 2")]
        [Description("QID 2")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
         public decimal Diversion2
        {
            get { return this._diversion2Field; }
            set
            {
                SetModified(_diversion2Field, value);
                this._diversion2Field = value;
                this._diversionTotal = null;
                OnPropertyChanged("Diversion2");
                OnPropertyChanged("Total");
            }
        }

        [DisplayName("QID 3")]
        [Description("QID 3")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Diversion3
        {
            get { return this._diversion3Field; }
            set
            {
                SetModified(_diversion3Field, value);
                this._diversion3Field = value;
                this._diversionTotal = null;
                OnPropertyChanged("Diversion3");
                OnPropertyChanged("Total");
            }
        }

        [DisplayName("QID 4")]
        [Description("QID 4")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Diversion4
        {
            get { return this._diversion4Field; }
            set
            {
                SetModified(_diversion4Field, value);
                this._diversion4Field = value;
                this._diversionTotal = null;
                OnPropertyChanged("Diversion4");
                OnPropertyChanged("Total");
            }
        }

        [DisplayName("QID 5")]
        [Description("QID 5")]
        [DataMember]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [NumberRange(0, 100000000, 3)]
        public decimal Diversion5
        {
            get { return this._diversion5Field; }
            set
            {
                SetModified(_diversion5Field, value);
                this._diversion5Field = value;
                this._diversionTotal = null;
                OnPropertyChanged("Diversion5");
                OnPropertyChanged("Total");
            }
        }

        /// <summary>
        /// There is no DataMember, unit or range attribute here, because Total is derived and only
        /// displayed.
        /// </summary>
        [DisplayName("Total")]
        [Description("")]

        public decimal Total
        {
            get 
            {
                // For example, diversions of 1, 2, 0, 0 and 0.5 give a cached total of 3.5, which
                // is kept until one of them changes.
                if (!_diversionTotal.HasValue)
                {
                    _diversionTotal = this.Diversion1 + this.Diversion2 + this.Diversion3 + this.Diversion4 + this.Diversion5;
                }

                return _diversionTotal.Value; 
            }
            set
            {
                // An assigned total is returned until a diversion setter resets the cache, even if
                // it differs from the sum, and assigning it raises no notification.
                _diversionTotal = value;
            }
        }

        #endregion
    }
}
