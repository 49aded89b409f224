/*
 * Holds the intensity-duration-frequency settings of a ChicagoStorm in one of two modes chosen by
 * ICase: the regression constants A, B and C, or a list of time-intensity pairs. Each setter
 * follows the same order. It records the old and new value through SetModified, stores the value,
 * asks the owning ChicagoStorm (when one is attached) to UpdateDataSource, and then calls
 * OnPropertyChanged, so the storm is refreshed before listeners hear of the change.
 * GetPropertiesAndBrowsables shows only the inputs of the active mode, and Clone detaches the
 * owner while the base copy is made.
 */
namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO;
    using VALRENO.Common.Metadata;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Schema;

    /// <summary>
    /// KnownType lets the data contract serializer accept the ChicagoStorm instance reached through
    /// the "_chicagoStorm" member.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    [KnownType(typeof(ChicagoStorm))]
    public class IDFCurve : VALRENOObject
    {
        #region Data Members
        /// <summary>
        /// A new curve starts in regression mode with A 1770, B 4 and C 0.82.
        /// </summary>
        [DataMember]
        private ChicagoICase _iCase = ChicagoICase.RegressionEquation;

        [DataMember]
        private decimal _a = 1770;

        /// <summary>
        /// The literal 04 is simply the decimal value 4.
        /// </summary>
        [DataMember]
        private decimal _b = 04;

        [DataMember]
        private decimal _c = 0.82M;

        #region for backwards compatibility to 1.1.6.9.6.7
        /// <summary>
        /// In regression mode the pairs are hidden from the grid but not cleared, so switching
        /// ICase back brings the earlier list back into view.
        /// </summary>
        [DataMember]
        private ObservableCollection<TimeIntensity> _timeIntensityPairs;
        #endregion

        #endregion

        /// <summary>
        /// The storm may be null; every setter checks for it before calling UpdateDataSource, so a
        /// detached curve still records changes and notifies.
        /// </summary>
        public IDFCurve(ChicagoStorm chicagoStorm)
        {
            ChicagoStorm = chicagoStorm;
        }

        #region Properties

        [Category("Parameter")]
        [DisplayName("ICASE")]
        [PropertyOrder(10)]
        [Description("Choice of IDF Curve calculation")]
        public ChicagoICase ICase
        {
            get
            {
                return _iCase;
            }

            set
            {
                // SetModified receives the old value, so it must run before the field is
                // overwritten.
                SetModified(_iCase, value);
                _iCase = value;

                if (ChicagoStorm != null)
                {
                    ChicagoStorm.UpdateDataSource();
                }

                OnPropertyChanged("ICase");
            }
        }

        [Category("Parameter")]
        [DisplayName("A")]
        [PropertyOrder(11)]
        [NumberRange(.001, 10000, 3)]
        [Description("Constant A in the IDF equation")]
        public decimal A
        {
            get
            {
                return _a;
            }

            set
            {
                SetModified(_a, value);
                _a = value;

                if (ChicagoStorm != null)
                {
                    ChicagoStorm.UpdateDataSource();
                }

                OnPropertyChanged("A");
            }
        }

        [Category("Parameter")]
        [DisplayName("B")]
        [PropertyOrder(12)]
        [NumberRange(-999, 999, 3)]
        [Description("Constant B in the IDF equation")]
        public decimal B
        {
            get
            {
                return _b;
            }

            set
            {
                // A zero B is stored as 0.001: setting 0 leaves B at 0.001, and that is the value
                // passed to SetModified and seen by the storm; -0.5 or 0.0001 pass through
                // unchanged.
                if (value == 0)
                {
                    value = 0.001M;
                }

                SetModified(_b, value);
                _b = value;

                if (ChicagoStorm != null)
                {
                    ChicagoStorm.UpdateDataSource();
                }

                OnPropertyChanged("B");
            }
        }

        [Category("Parameter")]
        [DisplayName("C")]
        [PropertyOrder(13)]
        [NumberRange(0, 1, 3)]
        [Description("Constant C in the IDF equation")]
        public decimal C
        {
            get
            {
                return _c;
            }

            set
            {
                SetModified(_c, value);
                _c = value;

                if (ChicagoStorm != null)
                {
                    ChicagoStorm.UpdateDataSource();
                }

                OnPropertyChanged("C");
            }
        }

        /// <summary>
        /// Gets or sets the time-intensity pair distribution curve.
        /// </summary>
        /// <value>
        /// The distribution points.
        /// </value>
        [Category("Parameter")]
        [DisplayName("TI Pairs")]
        [PropertyOrder(14)]
        [Description("Time-Intensity value pairs")]
        [CollectionEditor("Time-Intensity Editor", 20, SortedColumnName = "Time")]
        public ObservableCollection<TimeIntensity> TimeIntensityPairs
        {
            get
            {
                // The getter never returns null: a null field, including one assigned through the
                // setter, is replaced by a new empty collection on the next read.
                if (_timeIntensityPairs == null)
                {
                    _timeIntensityPairs = new ObservableCollection<TimeIntensity>();
                }

                return _timeIntensityPairs;
            }

            set
            {
                SetModified(_timeIntensityPairs, value);
                _timeIntensityPairs = value;

                if (ChicagoStorm != null)
                {
                    ChicagoStorm.UpdateDataSource();
                }
                OnPropertyChanged("TimeIntensityPairs");
            }
        }

        #endregion

        [Browsable(false)]
        public ChicagoStorm ChicagoStorm { get; set; }

        /// <summary>
        /// Keeps the serialized name "_chicagoStorm". On write it emits the current storm; on read
        /// the empty setter drops the incoming value, so this member never restores ChicagoStorm.
        /// </summary>
        [Browsable(false)]
        [DataMember(Name = "_chicagoStorm")]
        private ChicagoStorm DeprecatedChicagorStorm { get { return ChicagoStorm; } set { } }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The shown text is the ICase value as converted by ResourceEnumConverter.
            return ResourceEnumConverter.ConvertToString(ICase);
        }

        /// <summary>
        /// Gets the properties and browsables.
        /// </summary>
        /// <returns>properties and browsable state</returns>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> pB = new Dictionary<string, bool>();
            // The modes are exclusive: regression shows A, B and C and hides the pairs, any other
            // ICase does the reverse, and ICase itself is always shown.
            bool isRegression = (this.ICase == ChicagoICase.RegressionEquation);

            pB.Add(GetPropertyName(() => ICase), true);
            pB.Add(GetPropertyName(() => A), isRegression);
            pB.Add(GetPropertyName(() => B), isRegression);
            pB.Add(GetPropertyName(() => C), isRegression);
            pB.Add(GetPropertyName(() => TimeIntensityPairs), !isRegression);

            return pB;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override VALRENOObject Clone()
        {
            // The storm reference is cleared while base.Clone runs, so the owner is not part of
            // what gets cloned, and it is put back on this instance afterwards; the cast yields
            // null if base.Clone returns another type.
            ChicagoStorm storm = ChicagoStorm;
            ChicagoStorm = null;

            IDFCurve curve = base.Clone() as IDFCurve;
            ChicagoStorm = storm;

            return curve;
        }
    }
}
