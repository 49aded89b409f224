/*
 * Holds the snow settings of a continuous run and flattens them into a float array. Each scalar
 * lives in a serialized private field with a default value. Its property setter reports the old
 * and new values through SetModified, stores the value, then raises a change notification. The
 * three composite settings are created with defaults the first time they are read.
 * GenerateParameters resets the inherited Parameters and Builder, then hands each setting with its
 * tag to ProcessProperty in a fixed sequence.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
    [DataContract]
    public class SnowParameters : EngineParameters
    {
        /// <summary>
        /// These defaults come from field initializers. A DataContract serializer does not run
        /// initializers, so a member missing from stored data comes back as zero or null.
        /// </summary>
        [DataMember]
        private decimal _newSnowRelativeDensity = 0.1M;
        [DataMember]
        private decimal _newSnowLiquidWaterRatio;
        [DataMember]
        private decimal _newSnowRelativeDensityIce = 0.92M;
        [DataMember]
        private decimal _snowDividingTemperature = 0.0M;
        [DataMember]
        private decimal _snowPackCompactionCoefficientA = 0.1M;
        [DataMember]
        private decimal _snowPackCompactionCoefficientB = 5;
        [DataMember]
        private decimal _releaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume = 0.05M;

        /// <summary>
        /// The three composite fields have no initializer; their getters fill them on demand.
        /// </summary>
        [DataMember]
        private SnowMeltTemperature _snowMeltTemperature;

        [DataMember]
        private SnowMeltFactor _snowMeltFactor;
        [DataMember]
        private SnowPackMaxRelativeDryDensity _snowPackMaxRelativeDryDensity;

        [Category("New Snow")]
        [DisplayName("Relative Density of New Snow (vol/vol)")]
        [Description("The ratio of snow water equivalent to snow depth for new snow. It's used to determine the snow water equivalent.")]
        [PropertyOrder(1)]
        [NumberRange(0, 1, 0)]
        public decimal NewSnowRelativeDensity
        {
            get { return _newSnowRelativeDensity; }
            set
            {
                // SetModified receives the field's current value as the old value, so it must run
                // before the assignment overwrites it.
                SetModified(this,"NewSnowRelativeDensity",_newSnowRelativeDensity,value);
                _newSnowRelativeDensity = value; OnPropertyChanged("NewSnowRelativeDensity");

            }
        }
        [Category("New Snow")]
        [DisplayName("Fraction of Liquid Water in New Snow (0 - 1)")]
        [Description("There may be liquid water in new snow. By default, the fraction is set to 0, i.e. no liquid water in the new snow.")]
        [PropertyOrder(2)]
        [NumberRange(0, 1, 0)]
        public decimal NewSnowLiquidWaterRatio
        {
            get { return _newSnowLiquidWaterRatio; }
            set
            {
                SetModified(this,"NewSnowLiquidWaterRatio",_newSnowLiquidWaterRatio,value);
                _newSnowLiquidWaterRatio = value; OnPropertyChanged("NewSnowLiquidWaterRatio");
            }
        }

        [Category("New Snow")]
        [DisplayName("Relative Density of Ice")]
        [Description("The ratio of ice density to water density, usually taken as 0.92.")]
        [PropertyOrder(3)]
        [NumberRange(0, 1, 0)]
        public decimal NewSnowRelativeDensityIce
        {
            get { return _newSnowRelativeDensityIce; }
            set
            {
                SetModified(this,"NewSnowRelativeDensityIce",_newSnowRelativeDensityIce,value);
                _newSnowRelativeDensityIce = value; OnPropertyChanged("NewSnowRelativeDensityIce");
            }
        }

        /// <summary>
        /// PropertyOrder 0 sorts this ahead of the other New Snow entries, which start at 1. The
        /// property is backed by _snowDividingTemperature but notifies under its own property name.
        /// </summary>
        [Category("New Snow")]
        [DisplayName("Snowfall Temperature")]
        [Description("The dividing temperature for snowfall and rainfall.")]
        [PropertyOrder(0)]
        public decimal SnowFallTemperature
        {
            get { return _snowDividingTemperature; }
            set
            {
                SetModified(this,"SnowFallTemperature", _snowDividingTemperature, value);
                _snowDividingTemperature = value; OnPropertyChanged("SnowFallTemperature");
            }
        }

        public SnowMeltTemperature SnowMeltTemperature
        {
            get
            {
                // A null field is rebuilt here on first read, whether it was never set, left null
                // by deserialization or assigned null through the setter. This write bypasses the
                // setter, so no modification or change notification is raised.
                if (_snowMeltTemperature == null)
                {
                    _snowMeltTemperature = new SnowMeltTemperature(-0.2, -0.2, 12);
                }
                return _snowMeltTemperature;
            }
            set
            {
                SetModified(this,"SnowMeltTemperature", _snowMeltTemperature, value);
                _snowMeltTemperature = value; OnPropertyChanged("SnowMeltTemperature");
            }
        }
        public SnowMeltFactor SnowMeltFactor
        {
            get
            {
                if (_snowMeltFactor == null)
                {
                    // This uses the same on-demand default as SnowMeltTemperature, so
                    // GenerateParameters can always read Max, Min and MinMonth from it.
                    _snowMeltFactor = new SnowMeltFactor(2.9, 6.2, 12);
                }
                return _snowMeltFactor;
            }
            set {
                SetModified(this,"SnowMeltFactor", _snowMeltFactor, value);
                _snowMeltFactor = value; OnPropertyChanged("SnowMeltFactor");
            }
        }
        public SnowPackMaxRelativeDryDensity SnowPackMaxRelativeDryDensity
        {
            get
            {
                if (_snowPackMaxRelativeDryDensity == null)
                {
                    // This is the same lazy default again; the getter never returns null.
                    _snowPackMaxRelativeDryDensity = new SnowPackMaxRelativeDryDensity(0.35,0.35,12);
                }
                return _snowPackMaxRelativeDryDensity;
            }
            set
            {
                SetModified(this,"SnowPackMaxRelativeDryDensity", _snowPackMaxRelativeDryDensity, value);
                _snowPackMaxRelativeDryDensity = value; OnPropertyChanged("SnowPackMaxRelativeDryDensity");
            }
        }

        /// <summary>
        /// A and B enter the compaction formula in the description. With the defaults A = 0.1 and B
        /// = 5, KC = 5 * exp(0) = 5 at 0 °C, and 5 * exp(-1) ≈ 1.84 at 10 °C.
        /// </summary>
        [Category("Snowpack Compaction")]
        [DisplayName("Snow Pack Compaction Coefficient A (1/oC)")]
        [Description("KC = B * EXP (-A * TAIR), TAIR is the air temperature.")]
        [PropertyOrder(13)]
        public decimal SnowPackCompactionCoefficientA
        {
            get { return _snowPackCompactionCoefficientA; }
            set
            {
                SetModified(this,"SnowPackCompactionCoefficientA",_snowPackCompactionCoefficientA,value);
                _snowPackCompactionCoefficientA = value; OnPropertyChanged("SnowPackCompactionCoefficientA");
            }
        }

        [Category("Snowpack Compaction")]
        [DisplayName("Snow Pack Compaction Coefficient B")]
        [Description("KC = B * EXP (-A * TAIR), TAIR is the air temperature.")]
        [PropertyOrder(14)]
        public decimal SnowPackCompactionCoefficientB
        {
            get { return _snowPackCompactionCoefficientB; }
            set
            {
                SetModified(this,"SnowPackCompactionCoefficientB",_snowPackCompactionCoefficientB,value);
                _snowPackCompactionCoefficientB = value; OnPropertyChanged("SnowPackCompactionCoefficientB");
            }
        }

        [Category("Release of Liquid Water")]
        [DisplayName("Irreducible-water Saturation")]
        [Description("Fraction of the total pore volume where the liquid water could be held in the snow.")]
        [PropertyOrder(15)]
        [NumberRange(0, 1, 0)]
        public decimal ReleaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume
        {
            get { return _releaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume; }
            set {
                SetModified(this,"ReleaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume",_releaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume,value);
                _releaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume
                         = value; OnPropertyChanged("ReleaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume");
            }
        }

        public override float[] GenerateParameters()
        {
            // Both collections are inherited state; clearing them first keeps values from an
            // earlier call out of this result.
            Parameters.Clear();
            Builder.Clear();


			// The values are passed in this fixed sequence, each with its tag. The composite
			// settings are read through their getters, so Max, Min and MinMonth are supplied even
			// if those settings were never set.
			ProcessProperty("TSNOW", SnowFallTemperature); // SNOWFALL TEMP
			ProcessProperty("RNEWDEN", NewSnowRelativeDensity); // DENSITY OF SNOW RELATIVE TO H2O, 1.0 IS WATER EQUIVALENCE, SO ~0.1 IS 10:1
			ProcessProperty("RLWCNS", NewSnowLiquidWaterRatio); // FRACTION WATER CONTENT IN SNOW
			ProcessProperty("RHOICE", NewSnowRelativeDensityIce);
			ProcessProperty("TBASMX", SnowMeltTemperature.Max);
			ProcessProperty("TBASMN", SnowMeltTemperature.Min);
			ProcessProperty("TBASMM", SnowMeltTemperature.MinMonth);


			ProcessProperty("RKMMX", SnowMeltFactor.Max);
			ProcessProperty("RKMMN", SnowMeltFactor.Min);
			ProcessProperty("KMMM", SnowMeltFactor.MinMonth);

			ProcessProperty("RMRHOMX", SnowPackMaxRelativeDryDensity.Max);
			ProcessProperty("RMRHOMN", SnowPackMaxRelativeDryDensity.Min);
			ProcessProperty("MRHOMM", SnowPackMaxRelativeDryDensity.MinMonth);

			ProcessProperty("ACOMP", SnowPackCompactionCoefficientA);
			ProcessProperty("BCOMP", SnowPackCompactionCoefficientB);

			ProcessProperty("SWI", ReleaseOfLiquidWaterIrreducibleWaterSaturationFractionOfTotalPoreVolume);

            // The result holds whatever the ProcessProperty calls above placed in Parameters.
            return Parameters.ToArray();
        }
    }
	
}
