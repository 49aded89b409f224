/*
 * Represents a hidden hydrology glyph that points at one of its scenario's rain gauges by Guid and
 * carries a storm index. Only the Guid and the index are serialized, and the RainGauge getter
 * finds the live gauge in Scenario.RainGauges whenever the cached one is missing, has another id
 * or is no longer in the list. The glyph links to nothing and is never visible. Which of its two
 * properties is browsable depends on whether the active scenario is a SWMM scenario.
 */
using System;
using System.Collections.Generic;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;

namespace VO3.BusinessObjects.Common
{
    [DataContract]
    [GlyphGroup(GlyphGroupType.Hydrology)]
    public class Raingauge : Glyph, VO3.BusinessObjects.Interfaces.IRainGauge
    {
        [DataMember]
        private Guid _rainGaugeId;
        [DataMember]
        private Int32 _stormIndex;
        /// <summary>
        /// Cache of the resolved gauge. It is not a data member, so after deserialization it is
        /// null until the getter looks it up.
        /// </summary>
        private RainGauge _rainGauge;

        [Category("Parameter"), DisplayName("Raingauge"), Description("Raingauge")]
        [CustomEditors.ComboBoxEdit("RainGauges", true, false)]
        [PropertyUnits(false), PropertyOrder(0), Browsable(false)]
        public RainGauge RainGauge
        {
            get
            {
                if (Scenario != null)
                {
                    if (_rainGauge == null || _rainGauge.Id != _rainGaugeId ||
                        this.Scenario.RainGauges.IndexOf(_rainGauge) == -1)
                    {
                        _rainGauge = null;
                        // There is no break, so the last gauge with a matching id wins; if none
                        // matches, the cache stays null.
                        foreach (RainGauge rainGauge in Scenario.RainGauges)
                        {
                            if (rainGauge.Id == _rainGaugeId)
                                _rainGauge = rainGauge;
                        }
                    }
                }
                return _rainGauge;
            }
            set
            {
                // SetModified runs before the assignment so it gets the old value next to the new
                // one. A null gauge stores Guid.Empty.
                SetModified(this, "RainGauge", _rainGauge, value);
                _rainGauge = value;
                _rainGaugeId = value != null ? _rainGauge.Id : Guid.Empty;
                OnPropertyChanged("RainGauge");
            }
        }

        [DisplayName("Storm Index"), Description("The storm index of the storm to use with the raingauge group")]
        [Category("Parameter")]
        [NumberRange(1, 1000000, 0)]
        [PropertyOrder(1)]
        public int StormIndex
        {
            get 
            {
                // An unset index of 0 reads as 1 and is stored, so a new glyph reports storm 1.
                if (_stormIndex == 0)
                    _stormIndex = 1;

                return _stormIndex; 
            }
            set
            {
                // Assigning the current value neither marks the glyph modified nor raises
                // PropertyChanged.
                if (_stormIndex == value)
                    return;

                this.SetModified(this, "StormIndex");
                _stormIndex = value;
                OnPropertyChanged("StormIndex");
            }
        }

        [Browsable(false)]
        public override bool IsVisible
        {
            get
            {
                return false;
            }
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return false;
        }

        protected override bool ValidateParentLink(Glyph parentGlyph)
        {
            return false;
        }

        public override string GetDefaultPrefix()
        {
            if (Scenario is SWMM.ScenarioSWMM)
                return ((Scenario as ScenarioSWMM).DefaultValues.DefaultIDPrefix.RainGagesPrefix);
            else
                return string.Empty;
        }

        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> propAndBrow = base.GetPropertiesAndBrowsables() ?? new Dictionary<string, bool>();
            // RainGauge is browsable only outside SWMM and StormIndex only inside it, judged by
            // Scenario.ActiveScenario.
            propAndBrow.Add(GetPropertyName(() => RainGauge), !(Scenario.ActiveScenario is SWMM.ScenarioSWMM));
            propAndBrow.Add(GetPropertyName(() => this.StormIndex), (Scenario.ActiveScenario is SWMM.ScenarioSWMM));

            return propAndBrow;
        }
    }
}
