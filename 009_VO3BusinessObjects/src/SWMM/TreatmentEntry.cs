/*
 * Links a treatment expression to one pollutant, keeping only the pollutant's Guid and the
 * expression as data members. The Pollutant getter resolves the object lazily from the active SWMM
 * scenario's pollutant list and clears it once that list no longer holds it.
 */
using VALRENO;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.SWMM
{
    [DataContract]
    public class TreatmentEntry : VALRENOObject
    {
        /// <summary>
        /// pollutant must not be null, since its Id is read here.
        /// </summary>
        public TreatmentEntry(VO3.BusinessObjects.SWMM.Quality.Pollutant pollutant, string expression)
        {
            _pollutant = pollutant;
            _pollutantId = pollutant.Id;
            _expression = expression;
        }

        [DataMember]
        private Guid _pollutantId;

        [DataMember]
        private string _expression;

        /// <summary>
        /// This field is not serialized, so after deserialization it starts null and is looked up
        /// again by _pollutantId.
        /// </summary>
        private VO3.BusinessObjects.SWMM.Quality.Pollutant _pollutant;

        [DisplayName("Pollutant")]
        [ReadOnly(true)]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(1)]
        public VO3.BusinessObjects.SWMM.Quality.Pollutant Pollutant
        {
            get
            {
                ScenarioSWMM scenario = Scenario.ActiveScenario as ScenarioSWMM;

                if (scenario != null)
                {
                    if (_pollutant == null)
                    {
                        // An entry restored with only its Guid finds the matching pollutant on
                        // first read and caches it; if nothing matches, null is returned.
                        _pollutant = (scenario.Pollutants.Where(item => item.Id == _pollutantId)).FirstOrDefault();
                    }
                    else if (scenario.Pollutants.IndexOf(_pollutant) == -1)
                    {
                        // This goes through the setter, so the removal is recorded by SetModified,
                        // the stored Guid is reset to Guid.Empty and a change event fires.
                        this.Pollutant = null;
                    }
                }

                // Without an active ScenarioSWMM, the cached object is returned unchecked and may
                // be null.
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

        [DisplayName("Treatment Expression")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(2)]
        public string Expression
        {
            get { return _expression; }
            set
            {
                SetModified(this, "Expression", _expression, value);
                _expression = value;
                OnPropertyChanged("Expression");
            }
        }
    }
}
