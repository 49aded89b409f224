/*
 * Describes one calibration pairing. It links observed data to a simulation run, a map glyph, a
 * rain-gauge subcatchment, a storm and an observed-data type, and stays serializable by storing
 * only Ids, the storm index, type, child index and time offset. The object-valued fields are
 * caches. Each getter resolves its cache lazily from Scenario.ActiveScenario by Id, and drops it
 * when the cached object has left that scenario's collection. Setters store the object and its Id
 * together and raise change notifications. The indexer reports missing required selections, and
 * reading it runs the same getters and their lookups.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.Route;

using System.Runtime.Serialization;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// The KnownType list lets the serializer accept these concrete types wherever a member is
    /// declared with a base type, such as the Enum-typed _type field.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SubcatchmentFields))]
    [KnownType(typeof(NodeFields))]
    [KnownType(typeof(LinkFields))]
    [KnownType(typeof(ContinuousOtthymoCalibrationDataType))]
    public class CalibrationConfig : VALRENO.VALRENOObject
    {
        /// <summary>
        /// Id of the glyph returned by Subcatchment; Guid.Empty when none is set.
        /// </summary>
        [DataMember]
        private Guid _subcatchmentId;

        /// <summary>
        /// 1-based position of the chosen storm in the run's rain group; 0 or less means no storm.
        /// Example: the first storm in Storms is stored as 1 and later fetched with GetStorm(1).
        /// </summary>
        [DataMember]
        private int _hyetographIndex;

        [DataMember]
        private Guid _calibrationDataId;

        [DataMember]
        private Guid _simulationRunId;

        [DataMember]
        private Guid _glyphId;

        /// <summary>
        /// Declared as Enum so any enum type can be stored; the constructor and IsWetlandWaterLevel
        /// work with ContinuousOtthymoCalibrationDataType values.
        /// </summary>
        [DataMember]
        private Enum _type;

        [DataMember]
        private int _childIndex;

        /// <summary>
        /// DateTime.MinValue, the value when never assigned, is treated as unset by the
        /// DateTimeOffset getter.
        /// </summary>
        [DataMember]
        private DateTime _dateTimeOffset;

        /// <summary>
        /// This and the following reference fields are caches, not data members; each is rebuilt
        /// from its matching Id field on first read.
        /// </summary>
        private IRun _simulationRun;

        private CalibrationData _calibrationData;

        private Glyph _glyph;

        private Glyph _catchment;

        private Storm _hyetograph;

        public CalibrationData CalibrationData
        {
            get
            {
                // With no active scenario, the cache is returned as it stands, with no lookup and
                // no removal check.
                var scenario = Scenario.ActiveScenario;
                if (scenario != null)
                {
                    if (_calibrationData == null)
                    {
                        _calibrationData = (from item in scenario.CalibrationData
                                            where item.Id == _calibrationDataId
                                            select item).FirstOrDefault();
                    }
                    else if (scenario.CalibrationData.IndexOf(_calibrationData) == -1)
                    {
                        // The cached object is no longer in the scenario, so null is returned. The
                        // Id is kept, so a later read searches again by that Id.
                        _calibrationData = null;
                    }
                }

                return _calibrationData;
            }
            set
            {
                _calibrationData = value;
                _calibrationDataId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("CalibrationData");

                // Choosing data moves the offset to the time of its first entry; a null or empty
                // collection leaves the offset unchanged.
                if (_calibrationData != null && _calibrationData.Collection != null && _calibrationData.Collection.Count > 0)
                {
                    DateTimeOffset = _calibrationData.Collection.FirstOrDefault().DateTime;
                }
            }
        }

        public IRun SimulationRun
        {
            get
            {
                var scenario = Scenario.ActiveScenario;
                if (scenario != null)
                {
                    if (_simulationRun == null)
                    {
                        _simulationRun = (from item in scenario.ScenarioRuns.OfType<IRun>()
                                          where item.Id == _simulationRunId
                                          select item).FirstOrDefault();
                    }
                    else if (scenario.ScenarioRuns.IndexOf(_simulationRun) == -1)
                    {
                        _simulationRun = null;
                    }
                }

                // Falls back to the first run of the active scenario whenever no run resolves and
                // the active scenario has at least one run.
                if (_simulationRun == null && scenario != null && scenario.ScenarioRuns.Count > 0)
                    this.SimulationRun = scenario.ScenarioRuns.GetItemAt(0) as IRun;
                return _simulationRun;
            }
            set
            {
                // Also reached from the getter's fallback, so merely reading SimulationRun can
                // raise the SimulationRun and Hyetographs notifications.
                _simulationRun = value;
                _simulationRunId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("SimulationRun");
                // Hyetographs is derived from the run's rain group, so it must be refreshed
                // whenever the run changes.
                OnPropertyChanged("Hyetographs");
            }
        }

        public Glyph Glyph
        {
            get
            {
                var scenario = Scenario.ActiveScenario;
                if (scenario != null)
                {
                    if (_glyph == null)
                    {
                        _glyph = (from item in scenario.Glyphs
                                  where item.Id == _glyphId
                                  select item).OfType<Glyph>().FirstOrDefault();
                    }
                    else if (scenario.Glyphs.IndexOf(_glyph) == -1)
                    {
                        _glyph = null;
                    }
                }

                return _glyph;
            }
            set
            {
                _glyph = value;
                _glyphId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("Glyph");
            }
        }

        public ObservableCollection<Storm> Hyetographs
        {
            get
            {
                // Only a run implementing IRunSimulationSummary exposes a rain group. Any other
                // run, or no run, yields a new empty collection on each read rather than a shared
                // one.
                if (this.SimulationRun != null && this.SimulationRun is IRunSimulationSummary)
                {
                    return ((this.SimulationRun as IRunSimulationSummary).RainGroup.Storms);
                }

                return new ObservableCollection<Storm>();
            }
        }

        public Storm Hyetograph
        {
            get
            {
                // Once resolved, the storm stays cached. Changing the run does not clear it; only
                // setting Hyetograph to null does.
                if (_hyetograph == null)
                {
                    if (this.SimulationRun == null)
                    {
                        return null;
                    }

                    if (_hyetographIndex <= 0)
                    {
                        return null;
                    }
                    _hyetograph = this.SimulationRun.GetStorm(_hyetographIndex);
                }
                return _hyetograph;
            }
            set
            {
                _hyetograph = value;
                // A null, as the combo box sends when the run changes its list, keeps the index,
                // so the getter picks the storm at the same place in the new run.
                if (value != null && this.SimulationRun != null && this.SimulationRun is IRunSimulationSummary)
                {
                    var rainGroup = (this.SimulationRun as IRunSimulationSummary).RainGroup;
                    // With no rain group, the storm is still cached, but the index is kept and no
                    // notification is raised.
                    if (rainGroup == null)
                        return;
                    // Stored 1-based: list position 0 becomes 1. A storm not in the list gives
                    // IndexOf -1, so the index becomes 0 and a later uncached read returns null.
                    _hyetographIndex = rainGroup.Storms.IndexOf(value) + 1;
                }
                OnPropertyChanged("Hyetograph");
            }
        }

        public Glyph Subcatchment
        {
            get
            {
                var scenario = Scenario.ActiveScenario;
                if (scenario != null)
                {
                    if (_catchment == null)
                    {
                        // Only glyphs implementing IRainGauge qualify; an Id matching any other
                        // kind of glyph resolves to null.
                        _catchment = (from item in scenario.Glyphs
                                      where item.Id == _subcatchmentId
                                      select item).OfType<IRainGauge>().FirstOrDefault() as Glyph;
                    }
                    else if (scenario.Glyphs.IndexOf(_catchment) == -1)
                    {
                        _catchment = null;
                    }
                }

                return _catchment;
            }
            set
            {
                _catchment = value;
                _subcatchmentId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("Subcatchment");
            }
        }

        public Array ObservedDataTypes
        {
            get
            {
                // Choices for Type. These are always the values of
                // ContinuousOtthymoCalibrationDataType, whatever enum Type currently holds.
                return Enum.GetValues(typeof (ContinuousOtthymoCalibrationDataType));
            }
        }

        public Enum Type
        {
            get { return _type; }
            set
            {
                _type = value;

                OnPropertyChanged("Type");
            }
        }

        public int ChildIndex
        {
            get { return _childIndex; }
            set
            {
                _childIndex = value;

                OnPropertyChanged("ChildIndex");
            }
        }

        public DateTime DateTimeOffset
        {
            get
            {
                if (_dateTimeOffset == DateTime.MinValue)
                {
                    // The unset offset becomes today's date at midnight and is stored, so later
                    // reads return that same value.
                    _dateTimeOffset = DateTime.Today;
                }

                return _dateTimeOffset;
            }
            set
            {
                _dateTimeOffset = value; 
                
                OnPropertyChanged("DateTimeOffset");
            }
        }

        public bool IsWetlandWaterLevel
        {
            get
            {
                // The is check on Type keeps the cast from failing when Type holds some other enum
                // type or null.
                return this.Glyph is RouteWetland && this.Type is ContinuousOtthymoCalibrationDataType && (ContinuousOtthymoCalibrationDataType)this.Type == ContinuousOtthymoCalibrationDataType.WaterLevel;
            }
        }

        /// <summary>
        /// Requires Scenario.ActiveScenario and its Project to be set. CalibrationData is assigned
        /// first because that also sets DateTimeOffset. The defaults are the first run, the first
        /// flow gauge glyph and, only in ContinuousOtthymo projects, the Flow type.
        /// </summary>
        public CalibrationConfig(CalibrationData calibrationData)
        {
            this.CalibrationData = calibrationData;
            if (Scenario.ActiveScenario.ScenarioRuns.Count > 0)
            {
                this.SimulationRun = Scenario.ActiveScenario.ScenarioRuns.GetItemAt(0) as IRun;
            }

            if (Scenario.ActiveScenario.FlowGaugeGlyphs.Count > 0)
            {
                this.Glyph = Scenario.ActiveScenario.FlowGaugeGlyphs.FirstOrDefault() as Glyph;
            }
            if (Scenario.ActiveScenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                this.Type = ContinuousOtthymoCalibrationDataType.Flow;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Messages accumulate, each ending with a newline. A null or empty columnName
                // applies every rule, as whole-object validation does.
                string result = string.Empty;
                if (string.IsNullOrEmpty(columnName) || columnName == "Hyetograph")
                {
                    // A storm is required only in SWMM projects. Reading Hyetograph may also make
                    // SimulationRun fall back to the first run.
                    if (this.Hyetograph == null && Scenario.ActiveScenario.Project.Type == ProjectType.SWMM)
                    {
                        result += Resources.CALIBRATIONCONFIG_E_HYETOGRAPH + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "CalibrationData")
                {
                    if (this.CalibrationData == null)
                    {
                        result += Resources.CALIBRATIONCONFIG_E_CALIBRATIONDATA + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Glyph")
                {
                    if (this.Glyph == null)
                    {
                        result += Resources.CALIBRATIONCONFIG_E_GLYPH + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Type")
                {
                    // Type is required only when the active scenario is a ScenarioSWMM, whatever
                    // the project type.
                    if (this.Type == null && Scenario.ActiveScenario is ScenarioSWMM)
                    {
                        result += Resources.CALIBRATIONCONFIG_E_TYPE + Environment.NewLine;
                    }
                }

                return result;
            }
        }
    }
}
