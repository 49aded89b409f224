/*
 * Data-contract value objects for model parameters and curve points, each deriving from
 * VALRENOObject. Most setters follow one pattern: they pass the old and new values to SetModified,
 * assign the field, and then call OnPropertyChanged with the C# property name. Only the properties
 * are marked DataMember, so serialization uses those member names and not the DisplayName strings.
 * Evaporation and GrowthIndex get their starting values through a constructor, while the SEDSETS
 * and SEDDISS setters only store the value. PropertyUnits attributes pair a metric unit with an
 * imperial unit and a factor between them.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using VALRENO;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.Schema
{
    /// <summary>
    /// Holds the coefficient, minimum and exponent of a shear-depth power function as three
    /// independent decimals; the setters check no relation among them.
    /// </summary>
    [DataContract]
    public class SHEARDEPTHPOWER : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _aCOEFField;
        private decimal _xMINField;
        private decimal _aEXPOField;
        #endregion

        #region Public Properties
        [DisplayName("ACOEF")]
        [Description("Coefficient in the shear-dept power function")]
        [DataMember]
        public decimal ACOEF
        {
            get { return _aCOEFField; }
            set
            {
                // SetModified receives the old value, so it must stay ahead of the assignment; if
                // it were moved after the assignment, both of its arguments would be the new
                // value.
                SetModified(_aCOEFField, value);
                _aCOEFField = value; OnPropertyChanged("ACOEF");
            }
        }
        /// <summary>
        /// By its description, XMIN may hold either a depth or a flow; nothing in this type records
        /// which one it is.
        /// </summary>
        [DisplayName("XMIN")]
        [Description("Minimum depth or minimum flow")]
        [DataMember]
        public decimal XMIN
        {
            get { return _xMINField; }
            set
            {
                SetModified(_xMINField, value);
                _xMINField = value; OnPropertyChanged("XMIN");
            }
        }
        [DisplayName("AEXPO")]
        [Description("Exponent in the shear-depth power function")]
        [DataMember]
        public decimal AEXPO
        {
            get { return _aEXPOField; }
            set
            {
                SetModified(_aEXPOField, value);
                _aEXPOField = value; OnPropertyChanged("AEXPO");
            }
        }
        #endregion
    }


    /// <summary>
    /// A single-value wrapper around a storage content decimal, with an empty Description.
    /// </summary>
    [DataContract]
    public class SK1 : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _storageContentField;
        #endregion

        #region Public Properties
        [DisplayName("StorageContent")]
        [Description("")]
        [DataMember]
        public decimal StorageContent
        {
            get { return _storageContentField; }
            set
            {
                SetModified(_storageContentField, value);
                _storageContentField = value; OnPropertyChanged("StorageContent");
            }
        }
        #endregion
    }

    /// <summary>
    /// A single-value wrapper around a baseflow coefficient decimal.
    /// </summary>
    [DataContract]
    public class SK2 : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _baseflowCoefficientField;
        #endregion

        #region Public Properties
        [DisplayName("BaseflowCoefficient")]
        [Description("")]
        [DataMember]
        public decimal BaseflowCoefficient
        {
            get { return _baseflowCoefficientField; }
            set
            {
                SetModified(_baseflowCoefficientField, value);
                _baseflowCoefficientField = value; OnPropertyChanged("BaseflowCoefficient");
            }
        }
        #endregion
    }

    /// <summary>
    /// A single-value wrapper around a reservoir content decimal.
    /// </summary>
    [DataContract]
    public class SVOL : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _reservoirContentField;
        #endregion

        #region Public Properties
        [DisplayName("ReservoirContent")]
        [Description("")]
        [DataMember]
        public decimal ReservoirContent
        {
            get { return _reservoirContentField; }
            set
            {
                SetModified(_reservoirContentField, value);
                _reservoirContentField = value; OnPropertyChanged("ReservoirContent");
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the flow arriving at a split and the part diverted to outflow; nothing here keeps
    /// Diverted at or below Arriving.
    /// </summary>
    [DataContract]
    public class SplitFlow : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _arrivingField;
        private decimal _divertedField;
        #endregion

        #region Public Properties
        /// <summary>
        /// The display name ARIV differs from the property name, and both change notification and
        /// the serialized member use Arriving. The factor is cubic feet per cubic metre: 2 m³/s ×
        /// 35.31466672 = 70.629 ft³/s.
        /// </summary>
        [DisplayName("ARIV")]
        [Description("Flow arriving at split")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [DataMember]
        public decimal Arriving
        {
            get { return _arrivingField; }
            set
            {
                SetModified(_arrivingField, value);
                _arrivingField = value; OnPropertyChanged("Arriving");
            }
        }
        [DisplayName("DIV")]
        [Description("Flow diverted to outflow")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [DataMember]
        public decimal Diverted
        {
            get { return _divertedField; }
            set
            {
                SetModified(_divertedField, value);
                _divertedField = value; OnPropertyChanged("Diverted");
            }
        }
        #endregion
    }

    /// <summary>
    /// One point of a stage-area curve; an instance holds a single pair and keeps no ordering or
    /// link to other points.
    /// </summary>
    [DataContract]
    public class StageArea : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _stageField;
        private decimal _areaField;
        #endregion

        #region Public Properties
        /// <summary>
        /// The factor is feet per metre, so 1.5 m × 3.28084 = 4.921 ft.
        /// </summary>
        [DisplayName("STAGE")]
        [Description("Stage on curve")]
        [PropertyUnits("m", "ft", 3.28084, 3)]
        [DataMember]
        public decimal Stage
        {
            get { return _stageField; }
            set
            {
                SetModified(_stageField, value);
                _stageField = value; OnPropertyChanged("Stage");
            }
        }
        /// <summary>
        /// The factor is square feet per square metre, so 100 m² × 10.7639104 = 1076.391 ft².
        /// </summary>
        [DisplayName("AREA")]
        [Description("Area in Area curve")]
        [PropertyUnits("m²", "ft²", 10.7639104, 3)]
        [DataMember]
        public decimal Area
        {
            get { return _areaField; }
            set
            {
                SetModified(_areaField, value);
                _areaField = value; OnPropertyChanged("Area");
            }
        }
        #endregion
    }

    /// <summary>
    /// One point of a stage-flow curve, holding a single pair.
    /// </summary>
    [DataContract]
    public class StageFlow : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _stageField;
        private decimal _flowField;
        #endregion

        #region Public Properties
        [DisplayName("STAGE")]
        [Description("Stage on curve")]
        [DataMember]
        public decimal Stage
        {
            get { return _stageField; }
            set
            {
                SetModified(_stageField, value);
                _stageField = value; OnPropertyChanged("Stage");
            }
        }
        /// <summary>
        /// Uses the same cubic-metre-to-cubic-foot factor as SplitFlow: 0.5 m³/s gives 17.657
        /// ft³/s.
        /// </summary>
        [DisplayName("FLOW")]
        [Description("Flow in flow curve")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [DataMember]
        public decimal Flow
        {
            get { return _flowField; }
            set
            {
                SetModified(_flowField, value);
                _flowField = value; OnPropertyChanged("Flow");
            }
        }
        #endregion
    }

    /// <summary>
    /// One point of a stage-volume curve; the display name is VOL, but change notification and
    /// serialization use the name Volume.
    /// </summary>
    [DataContract]
    public class StageVolume : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _stageField;
        private decimal _volumeField;
        #endregion

        #region Public Properties
        [DisplayName("STAGE")]
        [Description("Stage on curve")]
        [DataMember]
        public decimal Stage
        {
            get { return _stageField; }
            set
            {
                SetModified(_stageField, value);
                _stageField = value; OnPropertyChanged("Stage");
            }
        }
        [DisplayName("VOL")]
        [Description("Volumn in volume curve")]
        [PropertyUnits("m³/s", "ft³/s", 35.31466672, 3)]
        [DataMember]
        public decimal Volume
        {
            get { return _volumeField; }
            set
            {
                SetModified(_volumeField, value);
                _volumeField = value; OnPropertyChanged("Volume");
            }
        }
        #endregion
    }

    /// <summary>
    /// The class and display name are TAUCRT, but the property, its serialized member and its
    /// change notification are all named CriticalShearStress.
    /// </summary>
    [DataContract]
    public class TAUCRT : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _criticalShearStressField;
        #endregion

        #region Public Properties
        [DisplayName("TAUCRT")]
        [Description("The critial shear stress at ISTAT(x)")]
        [DataMember]
        public decimal CriticalShearStress
        {
            get { return _criticalShearStressField; }
            set
            {
                SetModified(_criticalShearStressField, value);
                _criticalShearStressField = value; OnPropertyChanged("CriticalShearStress");
            }
        }
        #endregion
    }

    /// <summary>
    /// The class and display name are VEXPO, while the property, its serialized member and its
    /// notification name are Exponent.
    /// </summary>
    [DataContract]
    public class VEXPO : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _exponent;
        #endregion

        #region Public Properties
        [DisplayName("VEXPO")]
        [Description("Exponent in the power function of average stream flow velocity vs flow")]
        [DataMember]
        public decimal Exponent
        {
            get { return _exponent; }
            set
            {
                SetModified(_exponent, value);
                _exponent= value; OnPropertyChanged("Exponent");
            }
        }
        #endregion
    }

    /// <summary>
    /// A month label paired with a monthly evaporation value. Only the two-argument constructor is
    /// declared, so code that creates an instance must supply both values.
    /// </summary>
    [DataContract]
    public class Evaporation : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private string _month;
        private decimal _evap;
        /// <summary>
        /// Assigns the fields directly, so building an instance calls neither SetModified nor
        /// OnPropertyChanged; only later changes made through the properties do.
        /// </summary>
        public Evaporation(string month, decimal value)
        {
            _month = month;
            _evap = value;
        }

        #endregion

        #region Public Properties
        [DisplayName("Month")]
        [Description("Month")]
        [DataMember]
        public string MONTH
        {
            get { return _month; }
            set
            {
                SetModified(_month, value);
                _month = value; OnPropertyChanged("MONTH");
            }
        }
        /// <summary>
        /// The mm in the display name is only text; no PropertyUnits attribute is attached to
        /// convert this value.
        /// </summary>
        [DisplayName("Monthly Evaporation (mm)")]
        [Description("Monthly Evaporation (mm)")]
        [DataMember]

        public decimal EVAP
        {
            get { return _evap; }
            set
            {
                SetModified(_evap, value);
                _evap = value; OnPropertyChanged("EVAP");
            }
        }
       
        #endregion


    }
    /// <summary>
    /// Same shape as Evaporation: a month label plus a decimal growth index, whose change
    /// notification uses the name GI.
    /// </summary>
    [DataContract]
    public class GrowthIndex : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private string _month;
        private decimal _growthIndex;


        /// <summary>
        /// Like the Evaporation constructor, this sets the fields without SetModified or any change
        /// notification.
        /// </summary>
        public GrowthIndex(string month, decimal value)
        {
            _month = month;
            _growthIndex = value;
        }

        #endregion

        #region Public Properties
        [DisplayName("Month")]
        [Description("Month")]
        [DataMember]
        public string MONTH
        {
            get { return _month; }
            set
            {
                SetModified(_month, value);
                _month = value; OnPropertyChanged("MONTH");
            }
        }
        [DisplayName("Growth Index")]
        [Description("Growth Index")]
        [DataMember]
        public decimal GI
        {
            get { return _growthIndex; }
            set
            {
                SetModified(_growthIndex, value);
                _growthIndex = value; OnPropertyChanged("GI");
            }
        }
        #endregion
    }
    
    /// <summary>
    /// A single decimal wrapper serialized under the member name SEDSET.
    /// </summary>
    [DataContract]
    public class SEDSETS : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _sedset;
        #endregion


        #region Public Properties
        [DisplayName("SEDSET")]
        [Description("Sedset")]
        [DataMember]
        public decimal SEDSET
        {
            get { return _sedset; }
            set
            {
                // Only stores the value; unlike the other setters here, it makes no SetModified or
                // OnPropertyChanged call, so changes to SEDSET are not passed to either.
                _sedset = value;
            }
        }
        #endregion
    }
    /// <summary>
    /// A single decimal wrapper serialized under the member name SEDDIS.
    /// </summary>
    [DataContract]
    public class SEDDISS : VALRENOObject, INotifyPropertyChanged
    {
        #region Private Variable Declaration
        private decimal _seddis;
        #endregion


        #region Public Properties
        [DisplayName("SEDDIS")]
        [Description("Seddis")]
        [DataMember]
        public decimal SEDDIS
        {
            get { return _seddis; }
            set
            {
                // As with SEDSET, this only assigns the field, so changes are neither passed to
                // SetModified nor announced through OnPropertyChanged.
                _seddis = value;
            }
        }
        #endregion
    }


}
