/*
 * Holds a pollutant's water-quality settings as a serializable object edited in a property grid,
 * and fills them from one parsed input record. Each setter passes the old and new value to
 * SetModified and then raises a change notification. While a record is read, a co-pollutant is
 * resolved by name through BaseQuality.GetOrCreate. GetOrCreate searches the scenario's pollutant
 * or land-use list, and creates and registers a new object when no name matches. Parse failures
 * are logged and swallowed, and whatever was set before the failure stays set.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using VALRENO;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects.CustomEditors;

using ThirdParty.Logger;

namespace VO3.BusinessObjects.SWMM.Quality
{
    [DataContract]
    public class Pollutant : BaseQuality
    {
        [DataMember]
        private ConcentrationUnit _units;

        [DataMember]
        private Double _rainConcentration;

        [DataMember]
        private Double _gwConcentration;

        [DataMember]
        private Double _iiConcentration;

        [DataMember]
        private Double _dwfConcentration;

        [DataMember]
        private Double _decayCoeff;

        [DataMember]
        private Boolean _snowOnly;

        /// <summary>
        /// Refers to another Pollutant object rather than storing its name; PopulateProperties
        /// fills it through GetOrCreate, so it points at the instance held by the scenario.
        /// </summary>
        [DataMember]
        private Pollutant _coPollutant;

        [DataMember]
        private Double _coFraction;

        [DisplayName("Units")]
        [Description("Concentration units for the pollutant")]
        [PropertyOrder(2)]
        public ConcentrationUnit Units
        {
            get { return _units; }
            set 
            {
                // SetModified takes the old value from the field, so it must run before the
                // assignment below overwrites it; every setter in this class keeps this order.
                SetModified(this, "Units", _units, value);
                _units = value; 
                OnPropertyChanged("Units");  
            }
        }

        [DisplayName("Rain Concen.")]
        [Description("Concentration of the pollutant in rain water")]
        [PropertyOrder(3)]
        public Double RainConcentration
        {
            get { return _rainConcentration; }
            set 
            { 
                SetModified(this,"RainConcentration", _rainConcentration, value);
                _rainConcentration = value;
                OnPropertyChanged("RainConcentration"); 
            }
        }

        [DisplayName("GW Concen.")]
        [Description("Concentration of the pollutant in ground water")]
        [PropertyOrder(4)]
        public Double GWConcentration
        {
            get { return _gwConcentration; }
            set 
            {
                SetModified(this, "GWConcentration", _gwConcentration, value);
                _gwConcentration = value; 
                OnPropertyChanged("GWConcentration"); 
            }
        }

        [DisplayName("I&I Concen.")]
        [Description("Concentration of the pollutant in I&I flow")]
        [PropertyOrder(5)]
        public Double IAndIConcentration
        {
            get { return _iiConcentration; }
            set 
            {
                SetModified(this, "IAndIConcentration", _iiConcentration, value);
                _iiConcentration = value; 
                OnPropertyChanged("IAndIConcentration"); 
            }
        }

        [DisplayName("DWF Concen.")]
        [Description("Concentration of the pollutant in dry weather sanitary flow")]
        [PropertyOrder(6)]
        public Double DWFConcentration
        {
            get { return _dwfConcentration; }
            set 
            {
                SetModified(this, "DWFConcentration", _dwfConcentration, value);
                _dwfConcentration = value; 
                OnPropertyChanged("DWFConcentration"); 
            }
        }

        [DisplayName("Decay Coeff.")]
        [Description("First-order decay coefficient of the pollutant (1/days)")]
        [PropertyOrder(7)]
        public Double DecayCoefficient
        {
            get { return _decayCoeff; }
            set 
            {
                SetModified(this, "DecayCoefficient", _decayCoeff, value);
                _decayCoeff = value; 
                OnPropertyChanged("DecayCoefficient"); 
            }
        }

        [DisplayName("Snow Only")]
        [Description("Does the pollutant buildup only during snowfall events?")]
        [PropertyOrder(8)]
        public Boolean SnowOnly
        {
            get { return _snowOnly; }
            set 
            {
                SetModified(this, "SnowOnly", _snowOnly, value);
                _snowOnly = value; 
                OnPropertyChanged("SnowOnly"); 
            }
        }

        [DisplayName("Co-Pollutant")]
        [Description("Name of another pollutant whose runoff concentration the current pollutant is dependent on")]
        [ComboBoxEdit("Pollutants", true, true, "", "")]
        [PropertyOrder(9)]
        public Pollutant CoPollutant
        {
            get { return _coPollutant; }
            set 
            {
                SetModified(this, "CoPollutant", _coPollutant, value);
                _coPollutant = value; 
                OnPropertyChanged("CoPollutant"); 
            }
        }

        [DisplayName("Co-Fraction")]
        [Description("Fraction of the co-pollutant's runoff concentration that contributes to the runoff concentration of the current pollutant")]
        [PropertyOrder(10)]
        public Double CoFraction
        {
            get { return _coFraction; }
            set 
            {
                SetModified(this, "CoFraction", _coFraction, value);
                _coFraction = value; 
                OnPropertyChanged("CoFraction"); 
            }
        }

        public Pollutant()
        {

        }

        //Method to populate the properties of Data Model using array of strings
        //and a variable of Class Scenario
        public override void PopulateProperties(String[] parameters, ScenarioSWMM scenario)
        {
            try
            {
                Name = parameters[0];

                // Matching ignores case; any text other than MG/L or UG/L, for example #/L,
                // selects CountsLiter.
                if (parameters[1].ToUpper() == "MG/L")
                { Units = ConcentrationUnit.MilligramsLiter; }
                else if (parameters[1].ToUpper() == "UG/L")
                { Units = ConcentrationUnit.MicrogramsLiter; }
                else
                { Units = ConcentrationUnit.CountsLiter; }

                RainConcentration = Convert.ToDouble(parameters[2]);
                GWConcentration = Convert.ToDouble(parameters[3]);
                IAndIConcentration = Convert.ToDouble(parameters[4]);
                DecayCoefficient = Convert.ToDouble(parameters[5]);

                // Only YES, in any letter case, gives true; NO or any other word gives false.
                SnowOnly = parameters[6].ToUpper() == "YES";

                // A co-pollutant named later in the input is created here empty, with only its
                // name set. That placeholder is added to the scenario before its own line is read.
                if (parameters.Length > 7 && parameters[7] != "*")
                {
                    CoPollutant = BaseQuality.GetOrCreate(parameters[7], typeof(Pollutant), scenario) as Pollutant;
                    // GetOrCreate returns an unnamed object when it has just created one, so the
                    // name is written here; an existing match already carries this name and is
                    // left alone.
                    if (CoPollutant != null && CoPollutant.Name != parameters[7])
                    { CoPollutant.Name = parameters[7]; }
                }

                // A record without a fraction leaves CoFraction at its previous value, which is
                // zero for a new object.
                if (parameters.Length > 8)
                { CoFraction = Convert.ToDouble(parameters[8]); }
            }
            catch (Exception ex)
            {
                // Any failure, including an index past the end of a short record, is only logged;
                // the caller gets no signal, and the object may be left partly filled.
                Logger.Log.Debug(ex);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Base for the quality objects; the CategoryOrder attributes set the order of the property
    /// grid groups, and Misc at 999 places that group after the others.
    /// </summary>
    [DataContract]
    [CategoryOrder("General", 0)]
    [CategoryOrder("Street Sweeping", 1)]
    [CategoryOrder("Buildup", 2)]
    [CategoryOrder("Washoff", 3)]
    [CategoryOrder("Misc", 999)]
    public class BaseQuality : BaseDataObject
    {
        //Class constructor
        public BaseQuality() { }

        /// <summary>
        /// Looks up an object by exact, case-sensitive name in the list chosen by the type's short
        /// name: Pollutant searches Pollutants and LandUse searches LandUses, while any other type
        /// skips the search. With no match, a new instance is built through the type's
        /// parameterless constructor and passed to scenario.AddQuality without a name, so callers
        /// must set Name. Example: asking for TSS twice returns the object made on the first call,
        /// provided its Name was set in between.
        /// </summary>
        public static BaseQuality GetOrCreate(String name, Type type, ScenarioSWMM scenario)
        {
            BaseQuality quality = null;
            try
            {
                switch (type.Name)
                {
                    case "Pollutant":
                        quality = scenario.Pollutants.Where(item => item.Name == name).FirstOrDefault();
                        break;
                    case "LandUse":
                        quality = scenario.LandUses.Where(item => item.Name == name).FirstOrDefault();
                        break;
                }
                if (quality == null)
                {
                    quality = Activator.CreateInstance(type) as BaseQuality;
                    scenario.AddQuality(quality);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged, and the method returns whatever was assigned before it,
                // possibly null.
                Logger.Log.Debug(ex);
            }

            return quality;
        }

        /// <summary>
        /// Does nothing in the base; Pollutant overrides it, so calling it on a plain BaseQuality
        /// leaves the object unchanged.
        /// </summary>
        public virtual void PopulateProperties(String[] parameters, ScenarioSWMM scenario) { }

        public override string ToString()
        {
            return Name;
        }
    }
}
