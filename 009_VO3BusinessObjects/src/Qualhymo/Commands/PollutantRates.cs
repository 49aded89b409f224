/*
 * Holds one pollutant's washoff and build-up settings and converts them to and from flat numeric
 * lists. GenerateParameters emits the values in a fixed order and skips those that JCase, IWM and
 * IBM make irrelevant. PopulateProperties reads a list back in that same order, so both must
 * select the same fields. Each setter calls SetModified with the old and new value and then calls
 * OnPropertyChanged. The link rules allow no parent and at most one child, which must be a Zone.
 */
using VALRENO.Common.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.Metadata;
using EL = ThirdParty.Logger;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// Defines a pollutant (e.g. TSS, TKN)
    /// </summary>
    [DataContract]
    [CategoryOrder("Parameter", 100)]
    [GlyphGroup(GlyphGroupType.Utility)]
    public class PollutantRates : Glyph
    {
        #region Private

        /// <summary>
        /// The field initializers give defaults to new objects. DataContractSerializer does not run
        /// them when deserializing, so saved values come from the stream.
        /// </summary>
        [DataMember]
        private JCase _jcase = JCase.SedimentImperviousArea;
        [DataMember]
        private WashOffMethod _iwm = WashOffMethod.BuildupWashoff;
        [DataMember]
        private Decimal _pco = 0.45M;
        [DataMember]
        private Decimal _pex = 0.85M;
        [DataMember]
        private ChosenBuildupMethod _ibm = ChosenBuildupMethod.PowerLinear;
        [DataMember]
        private Decimal _daysin = 30;
        [DataMember]
        private Decimal _pmax = 500;
        [DataMember]
        private Decimal _pk1 = 10;
        [DataMember]
        private Decimal _pk2 = 1;

        #endregion

        #region Public

        [Category("Parameter")]
        [DisplayName("JCASE")]
        [Description("Identifies the type of pollutant and the applicable source")]
        [PropertyOrder(2)]
        public JCase JCase
        {
            get
            {
                return _jcase;
            }
            set
            {
                SetModified(this, "JCase", _jcase, value);
                _jcase = value;
                OnPropertyChanged("JCase");
            }
        }

        [Category("Parameter")]
        [DisplayName("IWM")]
        [Description("Chosen Washoff Method")]
        [PropertyOrder(3)]
        public WashOffMethod IWM
        {
            get
            {
                return _iwm;
            }
            set
            {
                SetModified(this, "IWM", _iwm, value);
                _iwm = value;
                OnPropertyChanged("IWM");
            }
        }

        [Category("Parameter")]
        [DisplayName("PCO")]
        [Description("Washoff Coefficient")]
        [PropertyOrder(4)]
        public Decimal PCO
        {
            get
            {
                return _pco;
            }
            set
            {
                SetModified(this, "PCO", _pco, value);
                _pco = value;
                OnPropertyChanged("PCO");
            }
        }

        [Category("Parameter")]
        [DisplayName("PEX")]
        [Description("Washoff Exponent")]
        [PropertyOrder(5)]
        public Decimal PEX
        {
            get
            {
                return _pex;
            }
            set
            {
                SetModified(this, "PEX", _pex, value);
                _pex = value;
                OnPropertyChanged("PEX");
            }
        }

        [Category("Parameter")]
        [DisplayName("IBM")]
        [Description("Chosen build-up method")]
        [PropertyOrder(6)]
        public ChosenBuildupMethod IBM
        {
            get
            {
                return _ibm;
            }
            set
            {
                SetModified(this, "IBM", _ibm, value);
                _ibm = value;
                OnPropertyChanged("IBM");
            }
        }

        [Category("Parameter")]
        [DisplayName("DAYSIN")]
        [Description("Equivalent time, representing pollutant build-up at start of simulation(days)")]
        [PropertyOrder(7)]
        public Decimal DAYSIN
        {
            get
            {
                return _daysin;
            }
            set
            {
                SetModified(this, "DAYSIN", _daysin, value);
                _daysin = value;
                OnPropertyChanged("DAYSIN");
            }
        }

        [Category("Parameter")]
        [DisplayName("PMAX")]
        [Description("Limiting amount of build-up on surface")]
        [PropertyOrder(8)]
        public Decimal PMAX
        {
            get
            {
                return _pmax;
            }
            set
            {
                SetModified(this, "PMAX", _pmax, value);
                _pmax = value;
                OnPropertyChanged("PMAX");
            }
        }

        [Category("Parameter")]
        [DisplayName("PK1")]
        [Description("Buildup rate parameter no.1")]
        [PropertyOrder(9)]
        public Decimal PK1
        {
            get
            {
                return _pk1;
            }
            set
            {
                SetModified(this, "PK1", _pk1, value);
                _pk1 = value;
                OnPropertyChanged("PK1");
            }
        }

        [Category("Parameter")]
        [DisplayName("PK2")]
        [Description("Buildup rate paramter No.2")]
        [PropertyOrder(10)]
        public Decimal PK2
        {
            get
            {
                return _pk2;
            }
            set
            {
                SetModified(this, "PK2", _pk2, value);
                _pk2 = value;
                OnPropertyChanged("PK2");
            }
        }

        #endregion

        /// <summary>
        /// Accepts a Zone only while no child is linked, so a pollutant links to at most one zone;
        /// Zone in turn accepts only a PollutantRates parent.
        /// </summary>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return (ChildGlyphs.Count == 0 && (childGlyph is Zone));
        }

        /// <summary>
        /// Returns false, so this glyph never takes a parent.
        /// </summary>
        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            return false;
        }

        /// <summary>
        /// Clears Parameters and Builder first, so repeated calls do not accumulate. With the
        /// defaults (SedimentImperviousArea, BuildupWashoff, PowerLinear) it emits 9 values: JCASE,
        /// IWM, PCO, PEX, IBM, DAYSIN, PMAX, PK1 and PK2. A baseflow JCase gives only JCASE, PCO
        /// and PEX.
        /// </summary>
        public override Single[] GenerateParameters()
        {
            Parameters.Clear();
            Builder.Clear();

            ProcessProperty(GetPropertyName(() => this.JCase));

            // This relies on JCase's numeric order placing the four surface cases at or below
            // SedimentPerviousArea. PopulateProperties makes the same split by testing for a code
            // below 5.
            if (this.JCase <= JCase.SedimentPerviousArea)
            {
                ProcessProperty(GetPropertyName(() => this.IWM));
            }

            ProcessProperty(GetPropertyName(() => this.PCO));
            ProcessProperty(GetPropertyName(() => this.PEX));

            if (this.JCase <= JCase.SedimentPerviousArea && this.IWM == WashOffMethod.BuildupWashoff)
            {
                ProcessProperty(GetPropertyName(() => this.IBM));
                ProcessProperty(GetPropertyName(() => this.DAYSIN));
                ProcessProperty(GetPropertyName(() => this.PMAX));
                ProcessProperty(GetPropertyName(() => this.PK1));

                // PK2 is emitted only for the power-linear build-up, so an exponential build-up
                // gives 8 values instead of 9.
                if (this.IBM == ChosenBuildupMethod.PowerLinear)
                {
                    ProcessProperty(GetPropertyName(() => this.PK2));
                }
            }

            return Parameters.ToArray();
        }

        /// <summary>
        /// Reads the parameters in sequence through propertyIndex, in the order GenerateParameters
        /// writes them. The branches test the raw JCASE code, not the enum. A code outside 1-6
        /// leaves JCase unchanged, yet a code below 5, such as 0, still reads IWM and the build-up
        /// fields.
        /// </summary>
        public override void PopulateProperties(List<Decimal> parameters, Dictionary<Int32, Tuple<Glyph, Int32>> glyphIdBlocks, Boolean hasRainfall, Boolean hasTemperature)
        {
            Int32 propertyIndex = 0;
            Int32 jcaseInt = -1;

            try
            {
                Int32 jcase = jcaseInt = Convert.ToInt32(parameters[propertyIndex++]);

                switch (jcase)
                {
                    case 1:
                        JCase = JCase.FirstOrderImperviousArea;
                        break;

                    case 2:
                        JCase = JCase.FirstOrderPerviousArea;
                        break;

                    case 3:
                        JCase = JCase.SedimentImperviousArea;
                        break;

                    case 4:
                        JCase = JCase.SedimentPerviousArea;
                        break;

                    case 5:
                        JCase = JCase.FirstOrderBaseflow;
                        break;

                    case 6:
                        JCase = JCase.SedimentBaseflow;
                        break;

                    default:
                        break;
                }

                // An IWM code of 1 means RatingCurve; any other value means BuildupWashoff.
                if (jcaseInt < 5)
                {
                    IWM = Convert.ToInt32(parameters[propertyIndex++]) == 1 ? WashOffMethod.RatingCurve : WashOffMethod.BuildupWashoff;
                }

                PCO = parameters[propertyIndex++];
                PEX = parameters[propertyIndex++];

                if (jcaseInt < 5)
                {
                    // IWM was assigned just above, so this test sees the value read from the list.
                    if (IWM == WashOffMethod.BuildupWashoff)
                    {
                        // An IBM code of 1 means PowerLinear and anything else means Exponential;
                        // the PK2 test below depends on this assignment.
                        IBM = Convert.ToInt32(parameters[propertyIndex++]) == 1 ? ChosenBuildupMethod.PowerLinear : ChosenBuildupMethod.Exponential;
                        DAYSIN = parameters[propertyIndex++];
                        PMAX = parameters[propertyIndex++];
                        PK1 = parameters[propertyIndex++];

                        if (IBM == ChosenBuildupMethod.PowerLinear)
                        {
                            PK2 = parameters[propertyIndex++];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EL.Logger.Log.Debug(ex);
                // A list too short for the fields raises ArgumentOutOfRangeException. The
                // exception is logged and rethrown, and any properties assigned before it keep
                // their new values.
                throw;
            }
        }
    }
}
