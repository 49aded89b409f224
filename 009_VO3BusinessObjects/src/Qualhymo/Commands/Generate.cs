/*
 * Holds the runoff settings of one hydrograph-generating zone (basin, impervious and pervious
 * surfaces, base flow, snowmelt, snow removal) and converts them to and from a flat numeric list.
 * GenerateParameters fills Parameters and a readable listing in Builder. It picks blocks by FRIMP,
 * the scenario's ICASE and Temperature, the reservoir count, KFLAG, ISNOW and IZFLAG.
 * PopulateProperties reads a list in that same order through one advancing index, so both must
 * test identical switches. GetPropertiesAndBrowsables reuses KFLAG, ISNOW and IZFLAG to show or
 * hide snow properties. Each setter passes the old and new value to SetModified and raises a
 * change notification.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using ThirdParty.Logger;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// Only the fields marked DataMember are persisted. DataContractSerializer runs no constructor
    /// and no field initializer, so the defaults below apply only to objects made with new. A
    /// member absent from stored data comes back as zero, false or null, which is why the two
    /// collection getters guard against null. The CategoryOrder names must match the Category
    /// strings on the properties character for character, or those properties fall outside the
    /// ordered groups 100 to 150.
    /// </summary>
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [CategoryOrder("Impervious", 110)]
    [CategoryOrder("Pervious", 120)]
    [CategoryOrder("Base Flow", 130)]
    [CategoryOrder("Snowmelt", 140)]
    [CategoryOrder("Snow Removal", 150)]
    [GlyphGroup(GlyphGroupType.Hydrographs)]
    public class Generate : Zone
    {
        #region Members

        /// <summary>
        /// Time step in hours. It is the third value in the parameter list, after the two entries
        /// that both carry NHYD.
        /// </summary>
        [DataMember]
        private decimal _dt = 0.25M;

        /// <summary>
        /// Basin area held in hectares. With the PropertyUnits factor on DA, the default 2492 ha
        /// appears as about 6157.87 acres when the grid shows acres.
        /// </summary>
        [DataMember]
        private decimal _da = 2492;

        [DataMember]
        private bool _printHydrograph;

        /// <summary>
        /// The default of 0.5 lies strictly between 0 and 1, so a new zone writes both the
        /// impervious block and the pervious block. The list is therefore at its longest for the
        /// surface part.
        /// </summary>
        [DataMember]
        private decimal _frimp = .5M;

        /// <summary>
        /// Impervious hydrograph type. It selects how XK and TP below are read, and it is written
        /// first in the impervious block as its enum value.
        /// </summary>
        [DataMember]
        private AA _imperviousAa = AA.Williams;

        [DataMember]
        private decimal _imperviousXk = .76M;

        [DataMember]
        private decimal _imperviousTp = .9M;

        /// <summary>
        /// SLPI, LGI, MNI and SCI, declared here down to _ImperviousSci, are neither written by
        /// GenerateParameters nor read by PopulateProperties. GetPropertiesAndBrowsables also hides
        /// them, so they change only through serialization or formula use.
        /// </summary>
        [DataMember]
        private decimal _imperviousSlpi = 2;

        [DataMember]
        private decimal _imperviousLgi = 258.2M;

        [DataMember]
        private decimal _imperviousMni = .013M;

        [DataMember]
        private decimal _ImperviousSci = .0M;

        /// <summary>
        /// Impervious initial abstraction in millimetres, 0.8 mm by default. It follows TP in the
        /// impervious block.
        /// </summary>
        [DataMember]
        private decimal _imperviousAbsimp = .8M;

        [DataMember]
        private decimal _imperviousRimp = 1;

        /// <summary>
        /// Written and read only when the scenario's Start.ICASE is not NotUsed. Toggling ICASE
        /// between an export and an import therefore shifts every later value by one.
        /// </summary>
        [DataMember]
        private decimal _imperviousCetimp = 1;

        /// <summary>
        /// Pervious hydrograph type. Unlike the impervious one, it is written under the fixed name
        /// "AA" as an explicit integer, and the reader takes its absolute value.
        /// </summary>
        [DataMember]
        private AA _perviousAa = AA.Williams;

        [DataMember]
        private decimal _perviousXk = 1.42M;

        [DataMember]
        private decimal _perviousTp = 1.2M;

        /// <summary>
        /// SLPP, LGP, MNP, SCP and TIMP, down to _perviousTimp, are not part of the parameter list
        /// and are hidden in the grid. They persist only through serialization.
        /// </summary>
        [DataMember]
        private decimal _perviousSlpp = 2;

        [DataMember]
        private decimal _perviousLgp = 40M;

        [DataMember]
        private decimal _perviousMnp = 0.25M;

        [DataMember]
        private decimal _perviousScp = 0.0M;

        [DataMember]
        private decimal _perviousTimp = 0.4M;

        /// <summary>
        /// F0, FC, DCAY, F and DRY TIME form a Horton infiltration set that this file neither
        /// writes nor reads back, and the grid hides them. The S and API values below are the
        /// pervious-loss inputs that actually go into the list.
        /// </summary>
        [DataMember]
        private decimal _perviousFo = 50M;

        [DataMember]
        private decimal _PerviousFc = 7.5M;

        [DataMember]
        private decimal _perviousDcay = 2;

        [DataMember]
        private decimal _perviousF = 50M;

        [DataMember]
        private decimal _perviousDryTime = 7;

        /// <summary>
        /// The defaults of 30.48 mm and 203.18 mm keep SMIN below SMAX. Nothing in this file checks
        /// that order when either value is set.
        /// </summary>
        [DataMember]
        private decimal _perviousSmin = 30.48M;

        [DataMember]
        private decimal _perviousSmax = 203.18M;

        [DataMember]
        private decimal _perviousSk = 0.03M;

        [DataMember]
        private decimal _perviousApik = 0.9M;

        [DataMember]
        private decimal _perviousApi = 12;

        [DataMember]
        private decimal _perviousAbser = 1.5M;

        [DataMember]
        private decimal _perviousCepter = 1;

        /// <summary>
        /// This field has no initializer and stays null until BaseflowNSVOL is first read. An empty
        /// collection selects the recession-curve block, and each entry adds three values to the
        /// list.
        /// </summary>
        [DataMember]
        private ObservableCollection<BaseFlow> _baseflowLinearReservoirs;

        /// <summary>
        /// The default of 1 equals the lower bound in BFACR's NumberRange.
        /// </summary>
        [DataMember]
        private decimal _baseflowBfacr = 1;

        /// <summary>
        /// Defaults to zero. It is written after the reservoir values whatever the reservoir count
        /// is.
        /// </summary>
        [DataMember]
        private decimal _baseflowBasmin;

        [DataMember]
        private decimal _baseflowSvol = 175;

        [DataMember]
        private decimal _baseflowSwilt = 0.01M;

        [DataMember]
        private decimal _baseflowSfield = 10;

        /// <summary>
        /// Recession constant, default 0.00000065. It is written only when there are no linear
        /// reservoirs.
        /// </summary>
        [DataMember]
        private decimal _baseflowSloska = 0.00000065M;

        [DataMember]
        private decimal _baseflowSloskb = .15M;

        [DataMember]
        private decimal _baseflowCET = 0.005M;

        /// <summary>
        /// With the annual method, PSTATE through CMELTF are neither written, read nor shown.
        /// Switching to the other method adds at least six values to the snow section.
        /// </summary>
        [DataMember]
        private SnowMeltCofficientISNOW _snowmeltcofficientIsnow = SnowMeltCofficientISNOW.AnnualCofficientMethod;

        [DataMember]
        private decimal _snowmeltcofficientBaset;

        [DataMember]
        private decimal _snowmeltcofficientSnofac = 1;

        [DataMember]
        private decimal _snowmeltcofficientPacdep;

        [DataMember]
        private decimal _snowmeltcofficientAlphaa = 2.5M;

        [DataMember]
        private decimal _snowmeltcofficientXkl = 15;

        [DataMember]
        private decimal _snowmeltcofficientBcoef = 1.1M;

        [DataMember]
        private decimal _snowmeltcofficientXncoef = 150;

        /// <summary>
        /// This field has no initializer, so it starts at the enum's zero member.
        /// </summary>
        [DataMember]
        private SnowRemovalKFLAG _snowremovalKflag;

        [DataMember]
        private decimal _snowremovalXn = .8M;

        [DataMember]
        private decimal _snowremovalDepth = 100;

        [DataMember]
        private decimal _snowremovalAread = 10;

        /// <summary>
        /// PSTATE, CFACTR and CFACTS start at zero. COEFD and COEFE carry non-zero defaults.
        /// </summary>
        [DataMember]
        private decimal _pState;

        [DataMember]
        private decimal _coefd = .012M;

        [DataMember]
        private decimal _coefe = 1.2M;

        [DataMember]
        private decimal _cfactr;

        [DataMember]
        private decimal _cfacts;

        /// <summary>
        /// Because this default asks for user values, switching ISNOW away from the annual method
        /// also makes the writer emit the twelve monthly CMELTF values unless IZFLAG is changed
        /// too.
        /// </summary>
        [DataMember]
        private IZFLAG _izflag = IZFLAG.UserProvidesCMELTFValues; // Default

        /// <summary>
        /// Starts empty. The CMELTF getter pads it to exactly twelve entries on first read.
        /// </summary>
        [DataMember]
        private ObservableCollection<CMELTF> _cmeltf = new ObservableCollection<CMELTF>();
        #endregion

        #region Properties

        [Category("Parameter")]
        [DisplayName("DT [hr]")]
        [Description("Time step")]
        [PropertyOrder(2)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal DT
        {
            get
            {
                return _dt;
            }
            // The setter does not enforce the NumberRange bounds: the attribute is metadata for
            // the editor, and a negative DT assigned in code is stored as is.
            set
            {
                // Every setter in this class follows this order. SetModified gets the property
                // name, the current field value and the new value before the field is overwritten.
                // Assigning first would hand SetModified the new value twice. There is no equality
                // check, so assigning an unchanged value still calls SetModified and raises the
                // notification.
                SetModified(this, "DT", _dt, value);
                _dt = value;
                OnPropertyChanged("DT");
            }
        }

        /// <summary>
        /// PropertyUnits pairs the stored hectares with acres at 2.47105381 acres per hectare. For
        /// example, 10 ha displays as 24.71 acres.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("DA")]
        [Description("Basin Area")]
        [PropertyOrder(3)]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal DA
        {
            get
            {
                return _da;
            }
            set
            {
                SetModified(this, "DA", _da, value);
                _da = value;
                OnPropertyChanged("DA");
            }
        }

        [Category("Parameter")]
        [DisplayName("AB")]
        [Description("Print Unit Hydorgraph")]
        [PropertyOrder(4)]
        [FrequentlyModified(false)]
        public bool PrintHydrograph
        {
            get
            {
                return _printHydrograph;
            }
            set
            {
                SetModified(this, "PrintHydrograph", _printHydrograph, value);
                _printHydrograph = value;
                OnPropertyChanged("PrintHydrograph");
            }
        }

        /// <summary>
        /// The exact values 0 and 1 each drop a whole block from both writer and reader. Moving
        /// FRIMP from 0.5 to 1 removes the pervious block and shortens the list. Values between the
        /// bounds keep both blocks.
        /// </summary>
        [Category("Parameter")]
        [DisplayName("FRIMP")]
        [Description("Fraction of direcly connected imperviousness area")]
        [PropertyOrder(5)]
        [NumberRange(0, 1, double.MaxValue)]
        public decimal FRIMP
        {
            get
            {
                return _frimp;
            }
            set
            {
                SetModified(this, "FRIMP", _frimp, value);
                _frimp = value;
                OnPropertyChanged("FRIMP");
            }
        }

        /// <summary>
        /// Written through ProcessProperty by property name. Its pervious counterpart is written
        /// under the literal name "AA".
        /// </summary>
        [Category("Impervious")]
        [DisplayName("AA")]
        [Description("Hydrograph Type (Nash or Willams)")]
        [PropertyOrder(100)]
        public AA ImperviousAA
        {
            get
            {
                return _imperviousAa;
            }
            set
            {
                SetModified(this, "ImperviousAA", _imperviousAa, value);
                _imperviousAa = value;
                OnPropertyChanged("ImperviousAA");
            }
        }
        [Category("Impervious")]
        [DisplayName("XK")]
        [Description("Hydrograph Shape Parameter\r\nIf XK > 0:\r\n\tXK =  Nash 'n' or Williams 'k' depending on AA\r\nOtherwise:\r\n\tHeight (m) in Williams hydrograph parameter equation.")]
        [PropertyOrder(110)]
        public decimal ImperviousXK
        {
            get
            {
                return _imperviousXk;
            }
            set
            {
                SetModified(this, "ImperviousXK", _imperviousXk, value);
                _imperviousXk = value;
                OnPropertyChanged("ImperviousXK");
            }
        }

        [Category("Impervious")]
        [DisplayName("TP")]
        [Description("Hydrograph Shape Parameter\r\nIf TP > 0:\r\n    TP = Nash or Williams 'Tp'  time in hours\r\nOtherwise:\r\n    Length XL (km) for use in Williams hydrograph parameter equation")]
        [PropertyOrder(111)]
        public decimal ImperviousTP
        {
            get
            {
                return _imperviousTp;
            }
            set
            {
                SetModified(this, "ImperviousTP", _imperviousTp, value);
                _imperviousTp = value;
                OnPropertyChanged("ImperviousTP");
            }
        }

        [Category("Impervious")]
        [DisplayName("SLPI [%]")]
        [Description("Impervious area ground slope.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(120)]
        [VisibleInFormula(true)]
        public decimal ImperviousSlpi
        {
            get
            {
                return _imperviousSlpi;
            }
            set
            {
                SetModified(this, "ImperviousSlpi", _imperviousSlpi, value);
                _imperviousSlpi = value;
                OnPropertyChanged("ImperviousSlpi");
            }
        }
        /// <summary>
        /// The lower bound of 0.0001 keeps a flow length of zero out of the editor. LGP on the
        /// pervious side uses the same range.
        /// </summary>
        [Category("Impervious")]
        [DisplayName("LGI")]
        [Description("Flow length of impervious area.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0001, 100000000, 1)]
        [PropertyOrder(121)]
        [VisibleInFormula(true)]
        public decimal ImperviousLgi
        {
            get
            {
                return _imperviousLgi;
            }
            set
            {
                SetModified(this, "ImperviousLgi", _imperviousLgi, value);
                _imperviousLgi = value;
                OnPropertyChanged("ImperviousLgi");
            }
        }
        [Category("Impervious")]
        [DisplayName("MNI")]
        [Description("Impervious area Manning's roughness (Channel Flow).")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(122)]
        [VisibleInFormula(true)]
        public decimal ImperviousMni
        {
            get
            {
                return _imperviousMni;
            }
            set
            {
                SetModified(this, "ImperviousMni", _imperviousMni, value);
                _imperviousMni = value;
                OnPropertyChanged("ImperviousMni");
            }
        }
        [Category("Impervious")]
        [DisplayName("SCI [hr]")]
        [Description("Impervious area storage coefficient.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(123)]
        [VisibleInFormula(true)]
        public decimal ImperviousSci
        {
            get
            {
                return _ImperviousSci;
            }
            set
            {
                SetModified(this, "ImperviousSci", _ImperviousSci, value);
                _ImperviousSci = value;
                OnPropertyChanged("ImperviousSci");
            }
        }

        [Category("Impervious")]
        [DisplayName("ABSIMP")]
        [Description("Imperviousness area initial abstraction")]
        [PropertyOrder(130)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal ImperviousABSIMP
        {
            get
            {
                return _imperviousAbsimp;
            }
            set
            {
                SetModified(this, "ImperviousABSIMP", _imperviousAbsimp, value);
                _imperviousAbsimp = value;
                OnPropertyChanged("ImperviousABSIMP");
            }
        }

        [Category("Impervious")]
        [DisplayName("RIMP")]
        [Description("Volumetric runoff coefficient for directly connected imperviousness area")]
        [PropertyOrder(131)]
        [FrequentlyModified(false)]
        [NumberRange(0, 1, double.MaxValue)]
        public decimal ImperviousRIMP
        {
            get
            {
                return _imperviousRimp;
            }
            set
            {
                SetModified(this, "ImperviousRIMP", _imperviousRimp, value);
                _imperviousRimp = value;
                OnPropertyChanged("ImperviousRIMP");
            }
        }

        [Category("Impervious")]
        [DisplayName("CETIMP")]
        [Description("Evaporation correction coefficeient for impervious area initial abstraction")]
        [PropertyOrder(132)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal ImperviousCETIMP
        {
            get
            {
                return _imperviousCetimp;
            }
            set
            {
                SetModified(this, "ImperviousCETIMP", _imperviousCetimp, value);
                _imperviousCetimp = value;
                OnPropertyChanged("ImperviousCETIMP");
            }
        }
        [Category("Pervious")]
        [DisplayName("AA")]
        [Description("Hydrograph Type")]
        [PropertyOrder(200)]
        public AA PerviousAA
        {
            get
            {
                return _perviousAa;
            }
            set
            {
                SetModified(this, "PerviousAA", _perviousAa, value);
                _perviousAa = value;
                OnPropertyChanged("PerviousAA");
            }
        }
        [Category("Pervious")]
        [DisplayName("XK")]
        [Description("Hydrograph Shape Parameter\r\nIf XK > 0:\r\n\tXK =  Nash 'n' or Williams 'k' depending on AA\r\nOtherwise:\r\n\tHeight (m) in Williams hydrograph parameter equation.")]
        [PropertyOrder(210)]
        public decimal PerviousXK
        {
            get
            {
                return _perviousXk;
            }
            set
            {
                SetModified(this, "PerviousXK", _perviousXk, value);
                _perviousXk = value;
                OnPropertyChanged("PerviousXK");
            }
        }
        [Category("Pervious")]
        [DisplayName("TP")]
        [Description("Hydrograph Shape Parameter\r\nIf TP > 0:\r\n    TP = Nash or Williams 'Tp'  time in hours\r\nOtherwise:\r\n    Length XL (km) for use in Williams hydrograph parameter equation")]
        [PropertyOrder(211)]
        public decimal PerviousTP
        {
            get
            {
                return _perviousTp;
            }
            set
            {
                SetModified(this, "PerviousTP", _perviousTp, value);
                _perviousTp = value;
                OnPropertyChanged("PerviousTP");
            }
        }

        /// <summary>
        /// The slope range here stops at 100 percent, while the impervious slope allows up to
        /// 10000.
        /// </summary>
        [Category("Pervious")]
        [DisplayName("SLPP [%]")]
        [Description("Pervious area ground slope.")]
        [NumberRange(0, 100, 1)]
        [PropertyOrder(220)]
        [VisibleInFormula(true)]
        public decimal PerviousSlpp
        {
            get
            {
                return _perviousSlpp;
            }
            set
            {
                SetModified(this, "PerviousSlpp", _perviousSlpp, value);
                _perviousSlpp = value;
                OnPropertyChanged("PerviousSlpp");
            }
        }
        [Category("Pervious")]
        [DisplayName("LGP")]
        [Description("Flow length of pervious area.")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [NumberRange(0.0001, 100000000, 1)]
        [PropertyOrder(221)]
        [VisibleInFormula(true)]
        public decimal PerviousLgp
        {
            get
            {
                return _perviousLgp;
            }
            set
            {
                SetModified(this, "PerviousLgp", _perviousLgp, value);
                _perviousLgp = value;
                OnPropertyChanged("PerviousLgp");
            }
        }
        [Category("Pervious")]
        [DisplayName("MNP")]
        [Description("Pervious area Manning's roughness (Channel Flow).")]
        [NumberRange(0, 10000, 3)]
        [PropertyOrder(222)]
        [VisibleInFormula(true)]
        public decimal PerviousMnp
        {
            get
            {
                return _perviousMnp;
            }
            set
            {
                SetModified(this, "PerviousMnp", _perviousMnp, value);
                _perviousMnp = value;
                OnPropertyChanged("PerviousMnp");
            }
        }
        [Category("Pervious")]
        [DisplayName("SCP [hr]")]
        [Description("Pervious area storage coefficient.")]
        [NumberRange(0, 10000, 1)]
        [PropertyOrder(223)]
        [VisibleInFormula(true)]
        public decimal PerviousScp
        {
            get
            {
                return _perviousScp;
            }
            set
            {
                SetModified(this, "PerviousScp", _perviousScp, value);
                _perviousScp = value;
                OnPropertyChanged("PerviousScp");
            }
        }
        [Category("Pervious")]
        [DisplayName("TIMP")]
        [Description("Impervious Area Fraction.")]
        [NumberRange(0, 1, 2)]
        [PropertyOrder(224)]
        [VisibleInFormula(true)]
        public decimal PerviousTimp
        {
            get
            {
                return _perviousTimp;
            }
            set
            {
                SetModified(this, "PerviousTimp", _perviousTimp, value);
                _perviousTimp = value;
                OnPropertyChanged("PerviousTimp");
            }
        }

        /// <summary>
        /// Horton maximum rate in mm/hr. The factor 0.0393700787 converts millimetres to inches, so
        /// the default 50 mm/hr shows as about 1.969 in/hr.
        /// </summary>
        [Category("Pervious")]
        [DisplayName("F₀")]
        [Description("Maximum intial infiltration rate.")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormula(true)]
        [PropertyOrder(251)]
        public decimal PerviousFo
        {
            get
            {
                return _perviousFo;
            }
            set
            {
                SetModified(this, "PerviousFo", _perviousFo, value);
                _perviousFo = value;
                OnPropertyChanged("PerviousFo");
            }
        }
        [Category("Pervious")]
        [DisplayName("FC")]
        [Description("Minimum intial infiltration rate.")]
        [PropertyUnits("mm/hr", "in/hr", 0.0393700787, 3)]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormula(true)]
        [PropertyOrder(252)]
        public decimal PerviousFc
        {
            get
            {
                return _PerviousFc;
            }
            set
            {
                SetModified(this, "PerviousFc", _PerviousFc, value);
                _PerviousFc = value;
                OnPropertyChanged("PerviousFc");
            }
        }
        [Category("Pervious")]
        [DisplayName("DCAY [1/hr]")]
        [Description("Decay rate of infiltration in Horton's Equation.")]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormula(true)]
        [PropertyOrder(253)]
        public decimal PerviousDcay
        {
            get
            {
                return _perviousDcay;
            }
            set
            {
                SetModified(this, "PerviousDcay", _perviousDcay, value);
                _perviousDcay = value;
                OnPropertyChanged("PerviousDcay");
            }
        }
        [Category("Pervious")]
        [DisplayName("F")]
        [Description("Accumulated soil moisture at begining of storm.")]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormula(true)]
        [PropertyOrder(254)]
        public decimal PerviousF
        {
            get
            {
                return _perviousF;
            }
            set
            {
                SetModified(this, "PerviousF", _perviousF, value);
                _perviousF = value;
                OnPropertyChanged("PerviousF");
            }
        }
        [Category("Pervious")]
        [DisplayName("DRY TIME [day]")]
        [Description("# of days for saturated soil to completely dry")]
        [NumberRange(0, 10000, 0)]
        [VisibleInFormula(true)]
        [PropertyOrder(255)]
        public decimal PerviousDryTime
        {
            get
            {
                return _perviousDryTime;
            }
            set
            {
                SetModified(this, "PerviousDryTime", _perviousDryTime, value);
                _perviousDryTime = value;
                OnPropertyChanged("PerviousDryTime");
            }
        }
        /// <summary>
        /// SMIN, SMAX, SK, APIK and API are written in this order after TP in the pervious block,
        /// and PopulateProperties reads them in the same order.
        /// </summary>
        [Category("Pervious")]
        [DisplayName("SMIN")]
        [Description("Minimum value for S")]
        [PropertyOrder(260)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousSMIN
        {
            get
            {
                return _perviousSmin;
            }
            set
            {
                SetModified(this, "PerviousSMIN", _perviousSmin, value);
                _perviousSmin = value;
                OnPropertyChanged("PerviousSMIN");
            }
        }

        [Category("Pervious")]
        [DisplayName("SMAX")]
        [Description("Maximum value for S")]
        [PropertyOrder(261)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousSMAX
        {
            get
            {
                return _perviousSmax;
            }
            set
            {
                SetModified(this, "PerviousSMAX", _perviousSmax, value);
                _perviousSmax = value;
                OnPropertyChanged("PerviousSMAX");
            }
        }

        [Category("Pervious")]
        [DisplayName("SK")]
        [Description("Variable relating S to API, SMIN, SMAX")]
        [PropertyOrder(262)] 
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousSK
        {
            get
            {
                return _perviousSk;
            }
            set
            {
                SetModified(this, "PerviousSK", _perviousSk, value);
                _perviousSk = value;
                OnPropertyChanged("PerviousSK");
            }
        }

        /// <summary>
        /// The default of 0.9 per day matches the figure given in the description.
        /// </summary>
        [Category("Pervious")]
        [DisplayName("APIK [1/day]")]
        [Description("API calculation parameter = 0.9 per day")]
        [PropertyOrder(263)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousAPIK
        {
            get
            {
                return _perviousApik;
            }
            set
            {
                SetModified(this, "PerviousAPIK", _perviousApik, value);
                _perviousApik = value;
                OnPropertyChanged("PerviousAPIK");
            }
        }

        [Category("Pervious")]
        [DisplayName("API")]
        [Description("Starting anticedent moisture API")]
        [PropertyOrder(264)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousAPI
        {
            get
            {
                return _perviousApi;
            }
            set
            {
                SetModified(this, "PerviousAPI", _perviousApi, value);
                _perviousApi = value;
                OnPropertyChanged("PerviousAPI");
            }
        }

        [Category("Pervious")]
        [DisplayName("ABSER")]
        [Description("Pervious area initial abstraction")]
        [PropertyOrder(270)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousABSER
        {
            get
            {
                return _perviousAbser;
            }
            set
            {
                SetModified(this, "PerviousABSER", _perviousAbser, value);
                _perviousAbser = value;
                OnPropertyChanged("PerviousABSER");
            }
        }

        [Category("Pervious")]
        [DisplayName("CEPTER")]
        [Description("Evaporation correction coefficeient for pervious area initial abstraction")]
        [PropertyOrder(271)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal PerviousCEPTER
        {
            get
            {
                return _perviousCepter;
            }
            set
            {
                SetModified(this, "PerviousCEPTER", _perviousCepter, value);
                _perviousCepter = value;
                OnPropertyChanged("PerviousCEPTER");
            }
        }

        /// <summary>
        /// The grid edits the reservoirs through this collection. Its Count is the NSVOL value
        /// written to the list, followed by three values per reservoir.
        /// </summary>
        [Category("Base Flow")]
        [DisplayName("NSVOL")]
        [Description("Number of groundwater reservoirs\r\n0 - Recession Curve method\r\nn - 'n' linear reservoirs assumed")]
        [PropertyOrder(300)]
        [FrequentlyModified(false)]
        [CollectionEditor("Groundwater Reservoir Content Editor", 0, "", false, "", "", "", false, true)]
        public ObservableCollection<BaseFlow> BaseflowNSVOL
        {
            get
            {
                // The getter creates the collection lazily so that callers get an empty collection
                // instead of null, even after deserialization skipped the initializer.
                // GenerateParameters and PopulateProperties call Count and Clear on it directly
                // and rely on this.
                if (_baseflowLinearReservoirs == null)
                {
                    _baseflowLinearReservoirs = new ObservableCollection<BaseFlow>();
                }
                return _baseflowLinearReservoirs;
            }
            set
            {
                // A null assigned here is stored, but the next read replaces it with a new empty
                // collection.
                SetModified(this, "NSVOL", _baseflowLinearReservoirs, value);
                _baseflowLinearReservoirs = value;
                OnPropertyChanged("NSVOL");
            }
        }

        /// <summary>
        /// Minimum base flow in m³/s. The factor 35.3146667 converts to ft³/s, so 1 m³/s shows as
        /// about 35.315 ft³/s.
        /// </summary>
        [Category("Base Flow")]
        [DisplayName("BASMIN")]
        [Description("Minimum base flow rate")]
        [PropertyOrder(301)]
        [FrequentlyModified(false)]
        [PropertyUnits("m³/s", "ft³/s", 35.3146667, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseFlowBASMIN
        {
            get
            {
                return _baseflowBasmin;
            }
            set
            {
                SetModified(this, "BaseFlowBASMIN", _baseflowBasmin, value);
                _baseflowBasmin = value;
                OnPropertyChanged("BaseFlowBASMIN");
            }
        }

        /// <summary>
        /// The NumberRange lower bound of 1 matches the "&gt;= 1.0" rule in the description. Like
        /// every range here, it is enforced only by the editor.
        /// </summary>
        [Category("Base Flow")]
        [DisplayName("BFACR")]
        [Description("Baseflow calibration factor (>= 1.0)")]
        [PropertyOrder(302)]
        [FrequentlyModified(false)]
        [NumberRange(1, double.MaxValue, double.MaxValue)]
        public decimal BaseflowBFACR
        {
            get
            {
                return _baseflowBfacr;
            }
            set
            {
                SetModified(this, "BaseflowBFACR", _baseflowBfacr, value);
                _baseflowBfacr = value;
                OnPropertyChanged("BaseflowBFACR");
            }
        }
        [Category("Base Flow")]
        [DisplayName("SVOL")]
        [Description("Starting groundwater reservoir content")]
        [PropertyOrder(303)]
        [FrequentlyModified(false)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowSVOL
        {
            get
            {
                return _baseflowSvol;
            }
            set
            {
                SetModified(this, "BaseflowSVOL", _baseflowSvol, value);
                _baseflowSvol = value;
                OnPropertyChanged("BaseflowSVOL");
            }
        }
        [Category("Base Flow")]
        [DisplayName("SWILT")]
        [Description("Value of SVOL for which BASFLO is zero")]
        [PropertyOrder(304)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowSWILT
        {
            get
            {
                return _baseflowSwilt;
            }
            set
            {
                SetModified(this, "BaseflowSWILT", _baseflowSwilt, value);
                _baseflowSwilt = value;
                OnPropertyChanged("BaseflowSWILT");
            }
        }
        [Category("Base Flow")]
        [DisplayName("SFIELD")]
        [Description("Value of SVOL corresponding to field capacity soil moisture condition aggregated over the waterbed")]
        [PropertyOrder(305)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowSFIELD
        {
            get
            {
                return _baseflowSfield;
            }
            set
            {
                SetModified(this, "BaseflowSFIELD", _baseflowSfield, value);
                _baseflowSfield = value;
                OnPropertyChanged("BaseflowSFIELD");
            }
        }
        [Category("Base Flow")]
        [DisplayName("SLOSKA")]
        [Description("Base flow recession constant")]
        [PropertyOrder(306)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowSLOSKA
        {
            get
            {
                return _baseflowSloska;
            }
            set
            {
                SetModified(this, "BaseflowSLOSKA", _baseflowSloska, value);
                _baseflowSloska = value;
                OnPropertyChanged("BaseflowSLOSKA");
            }
        }
        [Category("Base Flow")]
        [DisplayName("SLOSKB")]
        [Description("Base flow reduction factor (no units)")]
        [PropertyOrder(307)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowSLOSKB
        {
            get
            {
                return _baseflowSloskb;
            }
            set
            {
                SetModified(this, "BaseflowSLOSKB", _baseflowSloskb, value);
                _baseflowSloskb = value;
                OnPropertyChanged("BaseflowSLOSKB");
            }
        }
        [Category("Base Flow")]
        [DisplayName("CET")]
        [Description("Evapotranspiration correction coefficient for soil reservoir")]
        [PropertyOrder(308)]
        [FrequentlyModified(false)]
        [NumberRange(0, double.MaxValue, double.MaxValue)]
        public decimal BaseflowCET
        {
            get
            {
                return _baseflowCET;
            }
            set
            {
                SetModified(this, "BaseflowCET", _baseflowCET, value);
                _baseflowCET = value;
                OnPropertyChanged("BaseflowCET");
            }
        }
        /// <summary>
        /// This choice gates PSTATE through CMELTF in the writer, the reader and
        /// GetPropertiesAndBrowsables alike.
        /// </summary>
        [Category("Snowmelt")]
        [DisplayName("ISNOW")]
        [Description("Calculation Method:\r\n1 - Annual coefficient method\r\n2- A variable coefficient wet/dry degree-day method")]
        [PropertyOrder(400)]
        public SnowMeltCofficientISNOW SnowmeltcoefficientISNOW
        {
            get
            {
                return _snowmeltcofficientIsnow;
            }
            set
            {
                SetModified(this, "SnowmeltcofficientISNOW", _snowmeltcofficientIsnow, value);
                _snowmeltcofficientIsnow = value;
                OnPropertyChanged("SnowmeltcofficientISNOW");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("BASET")]
        [Description("Temperature at which snowmelt will begin (degrees Celsius)")]
        [PropertyOrder(401)]
        [NumberRange(0, 1000, double.MaxValue)]
        public decimal SnowmeltcoefficientBASET
        {
            get
            {
                return _snowmeltcofficientBaset;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientBASET", _snowmeltcofficientBaset, value);
                _snowmeltcofficientBaset = value;
                OnPropertyChanged("SnowmeltcoefficientBASET");
            }
        }
        /// <summary>
        /// The writer emits SNOFAC in every snow section regardless of ISNOW, so a value must be
        /// present even when the chosen method does not use it.
        /// </summary>
        [Category("Snowmelt")]
        [DisplayName("SNOFAC")]
        [Description("Coefficient of calibration. Specify a dummy value if ISNOW = 2.")]
        [PropertyOrder(402)]
        public decimal SnowmeltcoefficientSNOFAC
        {
            get
            {
                return _snowmeltcofficientSnofac;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientSNOFAC", _snowmeltcofficientSnofac, value);
                _snowmeltcofficientSnofac = value;
                OnPropertyChanged("SnowmeltcoefficientSNOFAC");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("PACDEP")]
        [Description("Initial snow pack depth in water equivalents")]
        [PropertyOrder(403)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        public decimal SnowmeltcoefficientPACDEP
        {
            get
            {
                return _snowmeltcofficientPacdep;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientPACDEP", _snowmeltcofficientPacdep, value);
                _snowmeltcofficientPacdep = value;
                OnPropertyChanged("SnowmeltcoefficientPACDEP");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("ALPHAA")]
        [Description("Coefficient of calibration for upward ground heat flux")]
        [PropertyOrder(404)]
        public decimal SnowmeltcoefficientALPHAA
        {
            get
            {
                return _snowmeltcofficientAlphaa;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientALPHAA", _snowmeltcofficientAlphaa, value);
                _snowmeltcofficientAlphaa = value;
                OnPropertyChanged("SnowmeltcoefficientALPHAA");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("XKL")]
        [Description("Ratio of soil thermal conductivity over the soil depth for which it applies")]
        [PropertyOrder(405)]
        public decimal SnowmeltcoefficientXKL
        {
            get
            {
                return _snowmeltcofficientXkl;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientXKL", _snowmeltcofficientXkl, value);
                _snowmeltcofficientXkl = value;
                OnPropertyChanged("SnowmeltcoefficientXKL");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("BCOEF")]
        [Description("Proportionality constant for downward daily average soil heat flux.")]
        [PropertyOrder(406)]
        public decimal SnowmeltcoefficientBCOEF
        {
            get
            {
                return _snowmeltcofficientBcoef;
            }
            set
            {
                SetModified(this, "SnowmeltcoefficientBCOEF", _snowmeltcofficientBcoef, value);
                _snowmeltcofficientBcoef = value;
                OnPropertyChanged("SnowmeltcoefficientBCOEF");
            }
        }
        [Category("Snowmelt")]
        [DisplayName("XNCOEF")]
        [Description("Thermal insulation factor for the snow pack.")]
        [PropertyOrder(407)]
        public decimal SnowmeltcoefficientXNCOEF
        {
            get
            {
                return _snowmeltcofficientXncoef;
            }
            set
            {
                SetModified(this, "XNCOEF", _snowmeltcofficientXncoef, value);
                _snowmeltcofficientXncoef = value;
                OnPropertyChanged("XNCOEF");
            }
        }


        /// <summary>
        /// Any value other than NoSnowRemoval adds XN, DEPTH and AREAD to the list and makes them
        /// visible in the grid.
        /// </summary>
        [Category("Snow Removal")]
        [DisplayName("KFLAG")]
        [Description("Snow Removal Type:\r\n0 - No snow removal\r\n1 - Inter-basin snow transfer simulated\r\n2 - extra-basin snow removal simulated")]
        [PropertyOrder(500)]
        public SnowRemovalKFLAG SnowremovalKFLAG
        {
            get
            {
                return _snowremovalKflag;
            }
            set
            {
                SetModified(this, "SnowremovalKFLAG", _snowremovalKflag, value);
                _snowremovalKflag = value;
                OnPropertyChanged("SnowremovalKFLAG");
            }
        }
        /// <summary>
        /// A fraction from 0 to 1 of the total depth. For example, 0.8 removes four fifths.
        /// </summary>
        [Category("Snow Removal")]
        [DisplayName("XN")]
        [Description("Fraction of total snow depth removed")]
        [PropertyOrder(501)]
        [NumberRange(0, 1, 0)]
        public decimal SnowremovalXN
        {
            get
            {
                return _snowremovalXn;
            }
            set
            {
                SetModified(this, "SnowremovalXN", _snowremovalXn, value);
                _snowremovalXn = value;
                OnPropertyChanged("SnowremovalXN");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("DEPTH")]
        [Description("Maximum depth of accumulation before removal(mm)")]
        [PropertyOrder(502)]
        [PropertyUnits("mm", "in", 0.0393700787, 3)]
        public decimal SnowremovalDEPTH
        {
            get
            {
                return _snowremovalDepth;
            }
            set
            {
                SetModified(this, "SnowremovalDEPTH", _snowremovalDepth, value);
                _snowremovalDepth = value;
                OnPropertyChanged("SnowremovalDEPTH");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("AREAD")]
        [Description("Drainage area of the donor watershed(ha)")]
        [PropertyOrder(503)]
        [PropertyUnits("ha", "acres", 2.47105381, 3)]
        public decimal SnowremovalAREAD
        {
            get
            {
                return _snowremovalAread;
            }
            set
            {
                SetModified(this, "SnowremovalAREAD", _snowremovalAread, value);
                _snowremovalAread = value;
                OnPropertyChanged("SnowremovalAREAD");
            }
        }
        /// <summary>
        /// PSTATE through CMELTF sit in the Snow Removal category, but they are written, read and
        /// shown only when ISNOW is not the annual coefficient method.
        /// </summary>
        [Category("Snow Removal")]
        [DisplayName("PSTATE")]
        [Description("Temperature (degree celsius) above which precipitation will occur as rain")]
        [PropertyOrder(504)]
        public decimal PSTATE
        {
            get
            {
                return _pState;
            }
            set
            {
                SetModified(this, "PSTATE", _pState, value);
                _pState = value;
                OnPropertyChanged("PSTATE");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("COEFD")]
        [Description("Wet day coefficient of calibration")]
        [PropertyOrder(505)]
        public decimal COEFD
        {
            get
            {
                return _coefd;
            }
            set
            {
                SetModified(this, "COEFD", _coefd, value);
                _coefd = value;
                OnPropertyChanged("COEFD");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("COEFE")]
        [Description("Wet day calibration of coefficient")]
        [PropertyOrder(506)]
        public decimal COEFE
        {
            get
            {
                return _coefe;
            }
            set
            {
                SetModified(this, "COEFE", _coefe, value);
                _coefe = value;
                OnPropertyChanged("COEFE");
            }
        }
        /// <summary>
        /// Both the raingauge and snowgauge factors default to zero.
        /// </summary>
        [Category("Snow Removal")]
        [DisplayName("CFACTR")]
        [Description("Raingauge catch correction factor")]
        [PropertyOrder(506)]
        public decimal CFACTR
        {
            get
            {
                return _cfactr;
            }
            set
            {
                SetModified(this, "CFACTR", _cfactr, value);
                _cfactr = value;
                OnPropertyChanged("CFACTR");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("CFACTS")]
        [Description("Snowgauge catch correction factor")]
        [PropertyOrder(507)]
        public decimal CFACTS
        {
            get
            {
                return _cfacts;
            }
            set
            {
                SetModified(this, "CFACTS", _cfacts, value);
                _cfacts = value;
                OnPropertyChanged("CFACTS");
            }
        }
        /// <summary>
        /// Only UserProvidesCMELTFValues makes the twelve monthly coefficients part of the list and
        /// visible in the grid.
        /// </summary>
        [Category("Snow Removal")]
        [DisplayName("IZFLAG")]
        [Description("Seasonal Melt Coefficient Type: \r\n1 - Use Custom Values (CMELTF)\r\n2 - Anderson-Gray Seasonal Melt Coefficients\r\n3 - Dorset, Ontario Values")]
        [PropertyOrder(508)]
        public IZFLAG IZFLAG
        {
            get
            {
                return _izflag;
            }
            set
            {
                SetModified(this, "IZFLAG", _izflag, value);
                _izflag = value;
                OnPropertyChanged("IZFLAG");
            }
        }
        [Category("Snow Removal")]
        [DisplayName("CMELTF")]
        [Description("Custom Melt Coefficient for each Month")]
        [PropertyOrder(509)]
        [CollectionEditor("Snow Melt Coefficient Editor", -1, "", false, "", "", "", false, true)]
        public ObservableCollection<CMELTF> CMELTF
        {
            get
            {
                // This guard covers a deserialized object whose field initializer did not run, or
                // a null passed to the setter.
                if (_cmeltf == null)
                {
                    _cmeltf = new ObservableCollection<CMELTF>();
                }
                // The getter pads to twelve monthly entries with MC set to 0. For example, a
                // collection holding 3 entries receives 9 new ones on the next read.
                for (int i = _cmeltf.Count; i < 12; i++)
                {
                    _cmeltf.Add(new CMELTF() { MC = 0});
                }
                // Extra entries are trimmed from the end, so a collection of 14 loses its last two
                // and keeps the first twelve months.
                while (_cmeltf.Count > 12)
                {
                    _cmeltf.RemoveAt(_cmeltf.Count - 1);
                }
                // Reading the property can modify the collection, and an ObservableCollection
                // raises change events for each added or removed entry. Code that indexes
                // CMELTF[0] through CMELTF[11] depends on this normalization.
                return _cmeltf;
            }
            set
            {
                // The setter accepts a collection of any length. It is normalized to twelve only
                // on the next read, and the value recorded by SetModified is the collection as
                // passed in.
                SetModified(this, "CMELTF", _cmeltf, value);
                _cmeltf = value;
                OnPropertyChanged("CMELTF");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// All starting values come from the field initializers above, so this constructor needs no
        /// body.
        /// </summary>
        public Generate()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the flat parameter list for this zone. The order is identifiers, basin values and
        /// FRIMP, then the impervious and pervious blocks, base flow, and finally the snow section.
        /// Each ProcessProperty call is expected to add to Parameters and Builder. The returned
        /// array is a copy of Parameters at the end of the call.
        /// </summary>
        public override float[] GenerateParameters()
        {
            // Both buffers are shared members. Clearing them first makes each call start fresh;
            // otherwise a second call would append a second copy of the list after the first.
            Parameters.Clear();
            Builder.Clear();

            // NHYD is written twice, once under ID and once under ISER. PopulateProperties takes
            // the first value as the glyph id for glyphIdBlocks and turns the second into the NHYD
            // name.
            ProcessProperty("ID", NHYD);
            ProcessProperty("ISER", NHYD);
            // The lambda names the property through the compiler rather than a string literal, so
            // renaming a property keeps this call in step.
            ProcessProperty(GetPropertyName(() => this.DT));
            ProcessProperty(GetPropertyName(() => this.DA));
            ProcessProperty(GetPropertyName(() => this.PrintHydrograph));
            ProcessProperty(GetPropertyName(() => this.FRIMP));
            // For example, FRIMP 0 writes only the pervious block, FRIMP 1 only the impervious
            // block, and FRIMP 0.5 writes both, impervious first.
            if (FRIMP != 0)
            {
                Builder.AppendLine("IMPERVIOUS DATA******************************");
                // The header text goes only into Builder; it adds nothing to Parameters, so it has
                // no effect on the value positions the reader expects.
                Builder.AppendLine(ResourceEnumConverter.ConvertToString(ImperviousAA).ToUpper() + " PARAMETERS");
                ProcessProperty(GetPropertyName(() => this.ImperviousAA));
                ProcessProperty(GetPropertyName(() => this.ImperviousXK));
                ProcessProperty(GetPropertyName(() => this.ImperviousTP));
                ProcessProperty(GetPropertyName(() => this.ImperviousABSIMP));
                ProcessProperty(GetPropertyName(() => this.ImperviousRIMP));
                // This assumes the zone's Scenario is a ScenarioQualhymo with a Start object: the
                // as-cast yields null for any other type, and the member access then throws.
                if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                {
                    ProcessProperty(GetPropertyName(() => this.ImperviousCETIMP));
                }
            }
            if (FRIMP != 1)
            {
                Builder.AppendLine("PERVIOUS DATA********************************");
                Builder.AppendLine(ResourceEnumConverter.ConvertToString(PerviousAA).ToUpper() + " PARAMETERS");
                // The enum is written as its integer value under the name "AA". The reader applies
                // Math.Abs to this value before casting it back.
                ProcessProperty("AA", Convert.ToInt32(PerviousAA));
                ProcessProperty(GetPropertyName(() => this.PerviousXK));
                ProcessProperty(GetPropertyName(() => this.PerviousTP));
                // Only the S-API loss values are written here; the Horton and slope fields of the
                // pervious surface stay out of the list.
                ProcessProperty(GetPropertyName(() => this.PerviousSMIN));
                ProcessProperty(GetPropertyName(() => this.PerviousSMAX));
                ProcessProperty(GetPropertyName(() => this.PerviousSK));
                ProcessProperty(GetPropertyName(() => this.PerviousAPIK));
                ProcessProperty(GetPropertyName(() => this.PerviousAPI));
                ProcessProperty(GetPropertyName(() => this.PerviousABSER));
                if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                {
                    ProcessProperty(GetPropertyName(() => this.PerviousCEPTER));
                }
            }
            Builder.AppendLine("BASE FLOW DATA*******************************");
            // The reservoir count goes into Parameters as a single float, and its text line is
            // built by hand. The following ProcessProperty on the collection must then add three
            // values per reservoir, because the reader expects start content, storage content and
            // coefficient for each one.
            Parameters.Add(Convert.ToSingle(BaseflowNSVOL.Count));
            Builder.AppendFormat("{0} = {1}", "NSVOL", BaseflowNSVOL.Count);
            Builder.AppendLine();
            ProcessProperty(GetPropertyName(() => this.BaseflowNSVOL));
            ProcessProperty(GetPropertyName(() => this.BaseFlowBASMIN));
            // The recession-curve values are written only when there are no linear reservoirs.
            // With two reservoirs, BASMIN directly follows the six reservoir values and the snow
            // section comes next.
            if (BaseflowNSVOL.Count == 0)
            {
                ProcessProperty(GetPropertyName(() => this.BaseflowBFACR));
                ProcessProperty(GetPropertyName(() => this.BaseflowSVOL));
                ProcessProperty(GetPropertyName(() => this.BaseflowSWILT));
                ProcessProperty(GetPropertyName(() => this.BaseflowSFIELD));
                ProcessProperty(GetPropertyName(() => this.BaseflowSLOSKA));
                ProcessProperty(GetPropertyName(() => this.BaseflowSLOSKB));
                if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                {
                    ProcessProperty(GetPropertyName(() => this.BaseflowCET));
                }
            }
            // When the scenario has no temperature series, the list ends after base flow and no
            // snow value is written.
            if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Temperature != null)
            {
                Builder.AppendLine("SNOWMELT DATA********************************");
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientISNOW));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientBASET));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientSNOFAC));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientPACDEP));
                Builder.AppendLine("SOIL FREEZE-THAW PARAMETERS");
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientALPHAA));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientXKL));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientBCOEF));
                ProcessProperty(GetPropertyName(() => this.SnowmeltcoefficientXNCOEF));
                Builder.AppendLine("SNOW REMOVAL PARAMETERS");
                ProcessProperty(GetPropertyName(() => this.SnowremovalKFLAG));
                // For NoSnowRemoval, only KFLAG itself is written and the three removal values are
                // left out.
                if (SnowremovalKFLAG != SnowRemovalKFLAG.NoSnowRemoval)
                {
                    ProcessProperty(GetPropertyName(() => this.SnowremovalXN));
                    ProcessProperty(GetPropertyName(() => this.SnowremovalDEPTH));
                    ProcessProperty(GetPropertyName(() => this.SnowremovalAREAD));
                }
                // This adds a blank line to Builder only and does not change Parameters.
                Builder.AppendLine();
                // With the variable method, PSTATE, COEFD, COEFE, CFACTR, CFACTS and IZFLAG follow
                // in this order, which PopulateProperties reads one for one.
                if (SnowmeltcoefficientISNOW != SnowMeltCofficientISNOW.AnnualCofficientMethod)
                {
                    ProcessProperty(GetPropertyName(() => this.PSTATE));
                    ProcessProperty(GetPropertyName(() => this.COEFD));
                    ProcessProperty(GetPropertyName(() => this.COEFE));
                    ProcessProperty(GetPropertyName(() => this.CFACTR));
                    ProcessProperty(GetPropertyName(() => this.CFACTS));
                    ProcessProperty(GetPropertyName(() => this.IZFLAG));
                    // Reading CMELTF through its getter guarantees twelve entries, so exactly
                    // twelve monthly values follow IZFLAG here.
                    if (IZFLAG == IZFLAG.UserProvidesCMELTFValues)
                    {
                        ProcessProperty(GetPropertyName(() => this.CMELTF));
                    }
                }
            }
            // ToArray copies the list, so a later call that clears Parameters does not alter an
            // array already returned.
            return Parameters.ToArray();
        }
        /// <summary>
        /// Reads back a parameter list in the same order GenerateParameters writes it. Every read
        /// advances one shared index, so each condition here must match the writer exactly: FRIMP
        /// not 0 or 1, ICASE, the reservoir count, a non-null Temperature, KFLAG, ISNOW and IZFLAG.
        /// If one branch differs, every later value lands in the wrong property. Any exception,
        /// such as running past the end of the list, is logged at debug level and passed on to the
        /// importer, which reports the import as failed. A list that ends after base flow, as
        /// written without temperature data, leaves the snow values as they are.
        /// </summary>
        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            // A single cursor moves through the list. Each parameters[index++] consumes one value,
            // so skipping or adding one read moves every later property onto its neighbour's
            // value.
            int index = 0;
            try
            {
                // The first value is consumed as the glyph id and recorded in glyphIdBlocks. It
                // matches the ID entry that GenerateParameters writes first.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]), -1);
                // decimal.ToString keeps the value's scale, so 12M becomes "12" while a value
                // parsed as 12.0 becomes "12.0". The name therefore depends on how the list was
                // parsed.
                string nhyd = parameters[index++].ToString();
                // Appends the smallest count that gives a name no other glyph uses. For example,
                // if "12" and "121" already exist, "12" becomes "122"; a free id stays unchanged.
                NHYD = UniqueImportedNHYD(nhyd);

                DT = parameters[index++]; // DT
                DA = parameters[index++]; // DA
                // The value is rounded to an integer before the boolean test. For example, 1 gives
                // true, 0 gives false, and 0.4 rounds to 0 and gives false.
                PrintHydrograph = Convert.ToBoolean(Convert.ToInt32(parameters[index++]));
                FRIMP = parameters[index++];
                // FRIMP is assigned before the test, so the imported value, not the previous one,
                // decides which blocks follow, matching the writer.
                if (FRIMP != 0)
                {
                    ImperviousAA = (AA)Convert.ToInt32(parameters[index++]);
                    ImperviousXK = parameters[index++];
                    ImperviousTP = parameters[index++];
                    ImperviousABSIMP = parameters[index++];
                    ImperviousRIMP = parameters[index++];
                    // ICASE comes from the current scenario, not from the list. The scenario must
                    // carry the same setting it had when the list was written.
                    if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                        ImperviousCETIMP = parameters[index++];
                }
                if (FRIMP != 1)
                {
                    // Math.Abs maps a negative code to its positive counterpart before the cast.
                    // For example, -2 and 2 both give member 2.
                    int aa = Convert.ToInt32(parameters[index++]);
                    PerviousAA = (AA)Math.Abs(aa);
                    PerviousXK = parameters[index++];
                    PerviousTP = parameters[index++];
                    PerviousSMIN = parameters[index++];
                    PerviousSMAX = parameters[index++];
                    PerviousSK = parameters[index++];
                    PerviousAPIK = parameters[index++];
                    PerviousAPI = parameters[index++];
                    PerviousABSER = parameters[index++];
                    if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                        PerviousCEPTER = parameters[index++];
                }
                // The count is compared as a decimal, so 2 reads two reservoirs and six values,
                // while 2.5 runs three times (i = 0, 1, 2) and reads nine values. A count of 0
                // skips the loop.
                decimal nsvol = parameters[index++];
                // The collection is cleared first so that an import replaces the reservoirs
                // instead of appending to those already present.
                BaseflowNSVOL.Clear();
                for (int i = 0; i < nsvol; i++)
                {
                    BaseflowNSVOL.Add(new BaseFlow()
                    {
                        StartReservoirContent = parameters[index++],
                        StorageContent = parameters[index++],
                        BaseflowCoefficient = parameters[index++]
                    });
                }
                BaseFlowBASMIN = parameters[index++];
                // This test uses the count just rebuilt from the list, so it mirrors the writer's
                // test against the same number.
                if (BaseflowNSVOL.Count == 0)
                {
                    BaseflowBFACR = parameters[index++];
                    BaseflowSVOL = parameters[index++];
                    BaseflowSWILT = parameters[index++];
                    BaseflowSFIELD = parameters[index++];
                    BaseflowSLOSKA = parameters[index++];
                    BaseflowSLOSKB = parameters[index++];
                    if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Start.ICASE != ICase.NotUsed)
                        BaseflowCET = parameters[index++];
                }
                if ((Scenario as VO3.BusinessObjects.Qualhymo.ScenarioQualhymo).Temperature != null && index < parameters.Count)
                {
                    SnowmeltcoefficientISNOW = (SnowMeltCofficientISNOW)Convert.ToInt32(parameters[index++]);
                    SnowmeltcoefficientBASET = parameters[index++];
                    SnowmeltcoefficientSNOFAC = parameters[index++];
                    SnowmeltcoefficientPACDEP = parameters[index++];
                    SnowmeltcoefficientALPHAA = parameters[index++];
                    SnowmeltcoefficientXKL = parameters[index++];
                    SnowmeltcoefficientBCOEF = parameters[index++];
                    SnowmeltcoefficientXNCOEF = parameters[index++];
                    // This second guard lets a list stop right after XNCOEF. KFLAG and every later
                    // snow value then keep their current settings.
                    if (index < parameters.Count)
                    {
                        SnowremovalKFLAG = (SnowRemovalKFLAG)Convert.ToInt32(parameters[index++]);
                        if (SnowremovalKFLAG != SnowRemovalKFLAG.NoSnowRemoval)
                        {
                            SnowremovalXN = parameters[index++];
                            SnowremovalDEPTH = parameters[index++];
                            SnowremovalAREAD = parameters[index++];
                        }
                        // This touches only Builder, not the cursor, so the next read continues at
                        // the value after the removal block.
                        Builder.AppendLine();
                        if (SnowmeltcoefficientISNOW != SnowMeltCofficientISNOW.AnnualCofficientMethod)
                        {
                            PSTATE = parameters[index++];
                            COEFD = parameters[index++];
                            COEFE = parameters[index++];
                            CFACTR = parameters[index++];
                            CFACTS = parameters[index++];
                            // IZFLAG is assigned before its test, so the imported flag decides
                            // whether the twelve monthly values follow.
                            IZFLAG = (IZFLAG)Convert.ToInt32(parameters[index++]);
                            if (IZFLAG == IZFLAG.UserProvidesCMELTFValues)
                            {
                                // Each CMELTF[...] access runs the getter, which keeps twelve
                                // entries, so indices 0 to 11 exist. MC is set on the existing
                                // entries, which means the CMELTF setter and its SetModified call
                                // are not involved.
                                for (int tempCounter = 0; tempCounter < 12; tempCounter++)
                                {
                                    CMELTF[tempCounter].MC = parameters[index++];
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // throw without an argument rethrows the same exception with its original stack
                // trace. Properties assigned before the failure keep their new values, so a failed
                // import can leave the zone partly updated.
                Logger.Log.Debug(error);
                throw;
            }
        }
        /// <summary>
        /// Accepts every child glyph without checking its type.
        /// </summary>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return true;
        }

        /// <summary>
        /// Maps property names to grid visibility, adding this zone's entries to whatever the base
        /// class returns. The geometry and Horton entries are fixed, while the snow entries follow
        /// the current KFLAG, ISNOW and IZFLAG, so the result reflects the state at call time.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            // A null from the base class is replaced by an empty dictionary. Dictionary.Add throws
            // ArgumentException on a duplicate key, so the base result must not already contain
            // any of the names added below.
            Dictionary<string, bool> dict = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();

            // With visible false, !visible is true, so XK and TP are shown while the four geometry
            // values are hidden. This matches the writer, which emits XK and TP but none of the
            // geometry values.
            bool visible = false;
            dict.Add(GetPropertyName(() => ImperviousXK), !visible);
            dict.Add(GetPropertyName(() => ImperviousTP), !visible);
            dict.Add(GetPropertyName(() => ImperviousSlpi), visible);
            dict.Add(GetPropertyName(() => ImperviousLgi), visible);
            dict.Add(GetPropertyName(() => ImperviousMni), visible);
            dict.Add(GetPropertyName(() => ImperviousSci), visible);

            visible = false;
            dict.Add(GetPropertyName(() => PerviousXK), !visible);
            dict.Add(GetPropertyName(() => PerviousTP), !visible);
            dict.Add(GetPropertyName(() => PerviousSlpp), visible);
            dict.Add(GetPropertyName(() => PerviousLgp), visible);
            dict.Add(GetPropertyName(() => PerviousMnp), visible);
            dict.Add(GetPropertyName(() => PerviousScp), visible);
            dict.Add(GetPropertyName(() => PerviousTimp), visible);

            // The Horton values are hidden and the S-API values shown, which matches the pervious
            // fields GenerateParameters actually writes.
            visible = false;
            dict.Add(GetPropertyName(() => PerviousFo), visible);
            dict.Add(GetPropertyName(() => PerviousFc), visible);
            dict.Add(GetPropertyName(() => PerviousF), visible);
            dict.Add(GetPropertyName(() => PerviousDcay), visible);
            dict.Add(GetPropertyName(() => PerviousDryTime), visible);
            dict.Add(GetPropertyName(() => PerviousSMIN), !visible);
            dict.Add(GetPropertyName(() => PerviousSMAX), !visible);
            dict.Add(GetPropertyName(() => PerviousSK), !visible);
            dict.Add(GetPropertyName(() => PerviousAPIK), !visible);
            dict.Add(GetPropertyName(() => PerviousAPI), !visible);

            // This uses the same test as the writer's KFLAG branch, so the grid shows exactly the
            // removal values that would be exported.
            visible = SnowremovalKFLAG != SnowRemovalKFLAG.NoSnowRemoval;
            dict.Add(GetPropertyName(() => SnowremovalXN), visible);
            dict.Add(GetPropertyName(() => SnowremovalDEPTH), visible);
            dict.Add(GetPropertyName(() => SnowremovalAREAD), visible);
            visible = (SnowmeltcoefficientISNOW != SnowMeltCofficientISNOW.AnnualCofficientMethod);
            dict.Add(GetPropertyName(() => PSTATE), visible);
            dict.Add(GetPropertyName(() => COEFD), visible);
            dict.Add(GetPropertyName(() => COEFE), visible);
            dict.Add(GetPropertyName(() => CFACTR), visible);
            dict.Add(GetPropertyName(() => CFACTS), visible);
            dict.Add(GetPropertyName(() => IZFLAG), visible);
            // CMELTF needs both conditions, mirroring the writer, where the IZFLAG test sits
            // inside the ISNOW branch. For example, the annual method with user-provided CMELTF
            // values still hides CMELTF.
            visible = (SnowmeltcoefficientISNOW != SnowMeltCofficientISNOW.AnnualCofficientMethod && IZFLAG == IZFLAG.UserProvidesCMELTFValues);
            dict.Add(GetPropertyName(() => CMELTF), visible);
            return dict;
        }
        #endregion
    }
}
