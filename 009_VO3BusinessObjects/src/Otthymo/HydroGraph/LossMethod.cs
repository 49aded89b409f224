/*
 * Holds the parameters of one rainfall loss method and decides which of them the property grid
 * shows. Type is compared against Horton, SCS and Proportional, and GetPropertiesAndBrowsables
 * maps each parameter name to a visibility flag taken from that comparison, so only the inputs of
 * the chosen method appear. Every setter hands the current field value and the new one to
 * SetModified, stores the new value, then raises a change notification under the property's name.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Controls.WpfPropertyGrid;
using System.ComponentModel;
using System.Runtime.Serialization;

using VALRENO;
using VALRENO.Common.Metadata;
namespace VO3.BusinessObjects.Otthymo.HydroGraph
{
    /// <summary>
    /// With the defaults Type is SCS, so a fresh instance exposes only Type, Cn (85) and Ia (1.5);
    /// the Horton and proportional defaults are kept but hidden.
    /// </summary>
    public class LossMethod : VALRENOObject
    {
        #region Properties
        //Loss Method Property(s)
        LossMethodType _type = LossMethodType.SCS; // The type of the loss method     
        decimal _fo = 50.0m;  // Maximum initial infiltration rate    
        decimal _fc = 7.5m; // Minimum initial infiltration rate                                 
        decimal _dcay = 2.0m; // Decay Rate
        /// <summary>
        /// _f has no initializer, so F starts at 0 while the other Horton inputs start at non-zero
        /// defaults.
        /// </summary>
        decimal _f;   // Accumulated soil moisture at beginning of storm (FCO, F, IAC)                                                                                                     
        decimal _dpsp = 1.5m; // Previous area of depression storage (DWF, DPSP, DPIMP)
        decimal _cn = 85.0m; // CN procedure curve number (CN*, CNIII)
        /// <summary>
        /// Both CN flags start false and change only through IsCNStar and IsCNIII.
        /// </summary>
        bool _isCNStar;
        bool _isCNIII;
        decimal _c = 0.5m; // Proportional loss coefficient    
        decimal _ia = 1.5m; // Previous area of depression storage

        [DisplayName("Type")]
        [Description("Choice of infiltration equation")]
        [Category("Parameter")]
        [DataMember]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(10)]
        public LossMethodType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // SetModified is given the value still held in _type, so the call has to come
                // before the assignment; listeners are notified only once the field holds the new
                // value.
                SetModified(_type, value);
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// 0.0393700787 is the inch-per-millimetre ratio, matching the mm/hr and in/hr unit names;
        /// the same factor appears on every mm-based property here.
        /// </summary>
        [DisplayName("F₀")]
        [Description("Maximum intial infiltration rate.")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(11)]
        public decimal Fo
        {
            get { return _fo; }
            set { SetModified(_fo, value);_fo = value;OnPropertyChanged("Fo"); }
        }

        [DisplayName("FC")]
        [Description("Minimum intial infiltration rate.")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(12)]
        public decimal Fc
        {
            get { return _fc; }
            set { SetModified(_fc, value); _fc = value; OnPropertyChanged("Fc"); }
        }

        [DisplayName("DCAY [1/hr]")]
        [Description("Decay rate of infiltration in Horton's Equation.")]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(13)]
        public decimal Dcay
        {
            get { return _dcay; }
            set { SetModified(_dcay, value); _dcay = value; OnPropertyChanged("Dcay"); }
        }

        [DisplayName("F")]
        [Description("Accumulated soil moisture at begining of storm.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(14)]
        public decimal F
        {
            get { return _f; }
            set { SetModified(_f, value); _f = value; OnPropertyChanged("F"); }
        }

        [DisplayName("DPSP")]
        [Description("Previous area of depression storage.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(15)]
        public decimal Dpsp
        {
            get { return _dpsp; }
            set { SetModified(_dpsp, value); _dpsp = value; OnPropertyChanged("Dpsp"); }
        }

        /// <summary>
        /// The CheckBoxEditor attribute names IsCNStar and IsCNIII alongside Cn; those two flags
        /// are hidden from the grid by Browsable(false) and are absent from
        /// GetPropertiesAndBrowsables.
        /// </summary>
        [DisplayName("CN")]
        [Description("CN procedure curve number.")]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(2, 100, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(16)]
        [VO3.BusinessObjects.CustomEditors.CheckBoxEditor("IsCNStar", "CN*", "IsCNIII", "CNIII")]
        public decimal Cn
        {
            get { return _cn; }
            set { SetModified(_cn, value); _cn = value; OnPropertyChanged("Cn"); }
        }
        [Browsable(false)]
        public bool IsCNStar
        {
            get
            {
                return _isCNStar;
            }
            set
            {
                // Unlike the numeric setters, the flag setters use the SetModified overload that
                // also receives this object and the property name.
                SetModified(this, "IsCNStar",_isCNStar, value);
                _isCNStar = value;
                OnPropertyChanged("IsCNStar");
            }
        }
        [Browsable(false)]
        public bool IsCNIII
        {
            get
            {
                return _isCNIII;
            }
            set
            {
                SetModified(this, "IsCNIII", _isCNIII, value);
                _isCNIII = value;
                OnPropertyChanged("IsCNIII");
            }
        }

        /// <summary>
        /// NumberRange(0, 1, 0) declares C as a fraction between 0 and 1, unlike the 0 to 10000
        /// range of the depth and rate inputs.
        /// </summary>
        [DisplayName("C")]
        [Description("Proportional loss coefficient.")]
        [Category("Parameter")]
        [DataMember]
        [NumberRange(0, 1, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(17)]
        public decimal C
        {
            get { return _c; }
            set { SetModified(_c, value); _c = value; OnPropertyChanged("C"); }
        }

        [DisplayName("IA")]
        [Description("Previous area depression storage.")]
        [Category("Parameter")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [DataMember]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormulaAttribute(true)]
        [PropertyOrder(18)]
        public decimal Ia
        {
            get { return _ia; }
            set { SetModified(_ia, value); _ia = value; OnPropertyChanged("Ia"); }
        }

        #endregion

        #region Overriden Functions

        public override string ToString()
        {
            // The text depends only on the loss method type, so two instances with the same Type
            // but different parameters print identically.
            return ResourceEnumConverter.ConvertToString(_type);
        }

        /// <summary>
        /// The flags are a snapshot of Type at call time; after Type changes, the map has to be
        /// requested again to reflect the new method.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // A null base result becomes an empty dictionary; because entries are added with Add,
            // a base result that already holds any of these names makes the call throw
            // ArgumentException.
            var list = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            var isHorton = Type == LossMethodType.Horton;
            var isProp = Type == LossMethodType.Proportional;
            var isSCS = Type == LossMethodType.SCS;


            // Type stays visible for every method; for example Horton turns on Fo, Fc, Dcay, F and
            // Dpsp and turns off Cn, C and Ia.
            list.Add(GetPropertyName(() => Type), true);
            list.Add(GetPropertyName(() => Fo), isHorton);
            list.Add(GetPropertyName(() => Fc), isHorton);
            list.Add(GetPropertyName(() => Dcay), isHorton);
            list.Add(GetPropertyName(() => F), isHorton);
            list.Add(GetPropertyName(() => Dpsp), isHorton);
            list.Add(GetPropertyName(() => Cn), isSCS);
            list.Add(GetPropertyName(() => C), isProp);
            // Ia is shared by SCS and Proportional; a Type matching none of the three compared
            // values leaves every parameter except Type hidden.
            list.Add(GetPropertyName(() => Ia), isSCS|| isProp);
            return list;
        }

        #endregion 
    }
}
