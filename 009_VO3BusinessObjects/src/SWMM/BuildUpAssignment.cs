/*
 * Pairs one pollutant with an initial buildup amount for editing in a property grid. The pollutant
 * is stored by id for serialization and resolved lazily against the pollutant list of the active
 * SWMM scenario. An assignment whose pollutant has left that list is cleared the next time it is
 * read.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common.Metadata;
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class BuildupAssignment : VALRENOObject
    {
        /// <summary>
        /// The id is the serialized link to the pollutant; _pollutant is not serialized and is
        /// rebuilt from this id on demand.
        /// </summary>
        [DataMember]
        private Guid _pollutantId;

        [DataMember]
        private double _buildupValue;

        private Quality.Pollutant _pollutant;
        [DisplayName("Pollutant")]
        [ReadOnly(true)]
        [PropertyOrder(1)]
        public Quality.Pollutant Pollutant
        {
            get
            {
                ScenarioSWMM scenario = Scenario.ActiveScenario as ScenarioSWMM;
                if (scenario != null)
                {
                    // An empty cache, as after deserialization, is filled by matching the stored
                    // id; if no pollutant matches it stays null.
                    if (_pollutant == null)
                    {
                        _pollutant = scenario.Pollutants.Where(item => item.Id == _pollutantId).FirstOrDefault();
                    }
                    else if (scenario.Pollutants.IndexOf(_pollutant) == -1)
                    {
                        // Clearing through the setter records the change and also resets
                        // _pollutantId to Guid.Empty, so the removed pollutant is not looked up
                        // again on later reads.
                        Pollutant = null;
                    }
                }
                return _pollutant;
            }
            set
            {
                SetModified(this, "Pollutant", _pollutant, value);
                _pollutant = value;
                _pollutantId = _pollutant != null ? _pollutant.Id : Guid.Empty;
                OnPropertyChanged("Pollutant");
            }
        }

        [DisplayName("Initial Buildup")]
        [PropertyUnits("kg/ha", "lbs/ac", 0.892179122, 3)]
        [PropertyOrder(2)]
        public double BuildupValue
        {
            get
            {
                return _buildupValue;
            }
            set
            {
                SetModified(this, "BuildupValue", _buildupValue, value);
                _buildupValue = value;
                OnPropertyChanged("BuildupValue");
            }
        }

        /// <summary>
        /// pollutant must be non-null because its Id is read at once; the fields are set directly,
        /// so construction neither marks the object modified nor raises change notifications.
        /// </summary>
        public BuildupAssignment(Quality.Pollutant pollutant, double buildup)
        {
            _pollutant = pollutant;
            _pollutantId = pollutant.Id;
            _buildupValue = buildup;
        }
    }
}
