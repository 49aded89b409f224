/*
 * Base class for simulation runs, serialized with RunSWMM and SimulationRun as known derived
 * types. The rain gauge and inflow are persisted only as ids and resolved lazily against the
 * active scenario's project or the active project, with the resolved object cached. TempFolderPath
 * builds a per-project, per-run folder that ClearSimulationResults deletes. The virtual result
 * methods return empty defaults that derived types can override. Clone gives the copy a new id and
 * shares the scenario with the original.
 */
using System;
using System.Linq;
using System.IO;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;
using System.Windows;
using VO3.BusinessObjects.Data;
using System.Runtime.Serialization;
using VO3.BusinessObjects.COtthymo;

namespace VO3.BusinessObjects
{
    [KnownType(typeof(RunSWMM))]
    [KnownType(typeof(SimulationRun))]
    [DataContract]
    public class Run : VALRENOObject
    {
        [DataMember]
        protected Guid _id;
        [DataMember]
        private string _name;

        /// <summary>
        /// Persisted link to the rain gauge; the Rain object itself is not serialized and is found
        /// again through this id.
        /// </summary>
        [DataMember]
        protected Guid _rainId;
        private Rain _rain;

        /// <summary>
        /// Works like _rainId but resolves against Project.ActiveProject.Inflows.
        /// </summary>
        [DataMember]
        private Guid _inflowId;
        private TimeSeriesGroup _inflow;

        /// <summary>
        /// Serialized with the run, unlike the rain and inflow, which are stored by id.
        /// </summary>
        [DataMember]
        private Scenario _scenario;
        /// <summary>
        /// Not serialized; only transient progress text.
        /// </summary>
        private string _status;
        [DataMember]
        private bool _isSelected;
        
        /// <summary>
        /// Gets or sets id
        /// </summary>
        public virtual Guid ID
        {
            get { return _id; }
            set {
                if (_id == value) { return; }
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets name
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set {
                if (_name == value) { return; }
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets rain
        /// </summary>
        public Rain Rain
        {
            get
            {
                // Re-resolves when nothing is cached or the cached gauge is no longer in the
                // active scenario's project, which need not be this run's own scenario. An unknown
                // id gives null.
                if (_rain == null || !Scenario.ActiveScenario.Project.Rains.Contains(_rain)) {
                    if (_rainId != Guid.Empty) {
                        _rain = Scenario.ActiveScenario.Project.Rains.Where(item => item.Id == _rainId).FirstOrDefault();
                    }
                }
                return _rain;
            }
            set {
                if (_rain == value) { return; }
                _rain = value;
                // Keeps the id in step with the object, so setting null also clears the id and
                // disables later lookups.
                _rainId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("Rain");
            }
        }

        /// <summary>
        /// Gets or sets inflow
        /// </summary>
        public TimeSeriesGroup Inflow
        {
            get
            {
                // Same rule as Rain: a cached inflow that has been removed from the active project
                // is replaced by an id lookup, which may give null.
                if (_inflow == null || !Project.ActiveProject.Inflows.Contains(_inflow)) {
                    if (_inflowId != Guid.Empty) {
                        _inflow = Project.ActiveProject.Inflows.Where(item => item.Id == _inflowId).FirstOrDefault();
                    }
                }
                return _inflow;
            }
            set {
                if (_inflow == value) { return; }
                _inflow = value;
                _inflowId = value != null ? value.Id : Guid.Empty;
                OnPropertyChanged("Inflow");
            }
        }

        /// <summary>
        /// Gets or sets scenario
        /// </summary>
        public Scenario Scenario
        {
            get { return _scenario; }
            set
            {
                if (_scenario == value) { return; }
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        /// <summary>
        /// Gets the temp path for this run + project + scenario
        /// </summary>
        public string TempFolderPath
        {
            get
            {
                string result = string.Empty;
                if (_scenario != null && _scenario.Project != null) {
                    // Example: temp folder + project id + "\" + run id + "\". Empty when there is
                    // no scenario or project, in which case ClearSimulationResults does
                    // nothing.
                    result = VALRENO.Functions.GetTempFolder()
                        + _scenario.Project.Id
                        + Path.DirectorySeparatorChar
                        + ID
                        + Path.DirectorySeparatorChar;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets/sets the status string of this run.
        /// </summary>
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                // The notification is raised on every set, even when the text is unchanged.
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets or sets whether the run is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Unlike Status, selection passes through SetModified and is serialized.
                SetModified(_isSelected, value);
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Protected, so runs are made only through derived types; each gets a new id.
        /// </summary>
        protected Run(Scenario scenario)
        {
            _id = Guid.NewGuid();
            _scenario = scenario;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Removes the run simulation data
        /// </summary>
        public virtual void ClearSimulationResults()
        {
            // An empty path means there is no scenario or project; a folder that exists is deleted
            // with all its contents, and deletion errors are not caught.
            if (string.IsNullOrEmpty(TempFolderPath)) { return; }
            DirectoryInfo directory = new DirectoryInfo(TempFolderPath);
            if (directory.Exists) {
                directory.Delete(recursive: true);
            }
        }

        /// <summary>
        /// Returns whether the simulation has results
        /// </summary>
        /// <returns></returns>
        public virtual bool HasData()
        {
            // The base run always reports data; this is the default that derived types inherit.
            return true;
        }

        /// <summary>
        /// Deep clone this object
        /// </summary>
        /// <returns>Clone</returns>
        public override VALRENOObject Clone()
        {
            // Scenario is set to null while base.Clone runs so the copy is made without it, then
            // restored on the original and assigned to the clone, so both share one scenario.
            var scenario = Scenario;
            Scenario = null;
            var clone = base.Clone() as Run;
            // The new id also gives the clone its own TempFolderPath, so clearing its results does
            // not touch the original's folder.
            clone._id = Guid.NewGuid();
            Scenario = scenario;
            clone.Scenario = scenario;
            return clone;
        }

        /// <summary>
        /// Function used to read a runs data x/y values
        /// </summary>
        /// <param name="glyph">Glyph</param>
        /// <param name="enumValue">Enum value</param>
        /// <param name="childIndex">Child index</param>
        /// <param name="dateTimeOffset">Date/time</param>
        /// <param name="x">Out x values</param>
        /// <param name="y">Out y values</param>
        /// <returns></returns>
        public virtual bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            // Default for runs without readable results: both arrays null and false returned.
            x = null;
            y = null;
            return false;
        }

        public virtual VO3.BusinessObjects.Data.RunGroup ConvertToRunGroup()
        {
            return null;
        }

        public override string this[string columnName]
        {
            get
            {
                // Both checks run for a whole-object query; with no scenario and an empty name the
                // two messages come back joined by a newline, and the final one is trimmed.
                string error = string.Empty;

                if (string.IsNullOrEmpty(columnName) || columnName == "Scenario") {
                    if (Scenario == null) {
                        error += Properties.Resources.SCENARIO_E_SELECT + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Name") {
                    if (string.IsNullOrEmpty(Name)) {
                        error += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                return error.TrimEnd();
            }
        }
    }
}
