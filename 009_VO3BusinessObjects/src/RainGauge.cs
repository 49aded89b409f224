namespace VO3.BusinessObjects
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ThirdParty.Logger;
    using VALRENO;
    using VALRENO.Common;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Otthymo.DesignStorms;

    /// <summary>
    /// A rain gauge groups the storm input files that feed each simulation run of a scenario;
    /// DesignStorm is listed as a known type so design storms can stand in for input files when
    /// serialized.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DesignStorm))]
    public class RainGauge : VALRENOObject
    {
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;
        [DataMember]
        private string _description;
        [DataMember]
        private ObservableCollection<InputFile> _inputFiles;
        [DataMember]
        private bool _nameChanged = false;

        /// <summary>
        /// Flag determine the RainGauge is DRMT or not
        /// </summary>
        [DataMember]
        private bool _isDRMTRainGauge = false;

        /// <summary>
        /// Selection and expansion are tree view state only and are not data members, so they reset
        /// after deserialization.
        /// </summary>
        private bool _isSelected;
        private bool _isExpanded;

        /// <summary>
        /// Gets or sets the rain gauge identifier.
        /// </summary>
        /// <value>
        /// The rain gauge identifier.
        /// </value>
        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the name of the rain gauge.
        /// </summary>
        /// <value>
        /// The name of the rain gauge.
        /// </value>
        [Category("General")]
        [DisplayName("Name")]
        [Description("Name of Rain Gauge")]
        public string Name
        {
            get { return _name; }
            set
            {
                SetModified(_name, value);

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Category("General")]
        [DisplayName("Description")]
        [Description("Description of component")]
        public string Description
        {
            get { return _description; }
            set
            {
                SetModified(_description, value);

                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the is drmt rain gauge.
        /// </summary>
        /// <value>
        /// The is drmt rain gauge.
        /// </value>
        [Category("General")]
        [DisplayName("Is DRMT")]
        [Description("If this Rain Gauge was generated through DRMT")]
        public bool IsDRMTRainGauge
        {
            get
            {
                return _isDRMTRainGauge;
            }
            set
            {
                if (value != _isDRMTRainGauge)
                {
                    _isDRMTRainGauge = value;
                    OnPropertyChanged("IsDRMTRainGauge");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        [Browsable(false)]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Created lazily because deserialization does not run the constructor, so the field can be
        /// null after loading.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<InputFile> InputFiles
        {
            get
            {
                if (_inputFiles == null)
                {
                    _inputFiles = new ObservableCollection<InputFile>();
                }

                return _inputFiles;
            }
        }

        [Browsable(false)]
        public bool NameChanged
        {
            get { return _nameChanged; }
            set { _nameChanged = value; }
        }

        public RainGauge(string name, string description)
        {
            _id = Guid.NewGuid();
            _name = name;
            _description = description;
        }

        /// <summary>
        /// runIndex is one-based. When it is past the end of scenario.Runs, exactly one new run is
        /// added, so it should be at most Runs.Count + 1; a larger index creates a run numbered out
        /// of sequence. Any exception is logged and reported as false, and the file may already
        /// have been added to InputFiles by then.
        /// </summary>
        public bool AddInputFile(InputFile newInputFile, Scenario scenario, int runIndex)
        {
            var result = false;
            try
            {
                InputFiles.Add(newInputFile);
                newInputFile.RainGauge = this;

                SimulationRun simulationRun;
                // Example: with 2 runs, runIndex 3 creates run 3, and runIndex 2 reuses Runs[1].
                if (scenario.Runs.Count < runIndex)
                {
                    simulationRun = new SimulationRun(scenario, runIndex);
                    scenario.Runs.Add(simulationRun);
                }
                else
                {
                    simulationRun = scenario.Runs[runIndex - 1];
                }

                simulationRun.StormDatas.Add(newInputFile);
                result = true;
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }

            return result;
        }

        /// <summary>
        /// Replaces the input file.
        /// </summary>
        /// <param name="inputFileIndex">Input file index.</param>
        /// <param name="newInputFile">New input file.</param>
        /// <param name="scenario">The scenario.</param>
        public void ReplaceInputFile(int inputFileIndex, InputFile newInputFile, Scenario scenario)
        {
            //NOTE: This method will replace the file data only

            if ((scenario.RainGauges.Contains(this)) && (inputFileIndex < InputFiles.Count))
            {
                // Unlike AddInputFile, inputFileIndex is zero-based here and doubles as the run
                // index. Within each run, StormDatas is ordered by the gauge's position in
                // scenario.RainGauges, so the two lists must stay aligned.
                newInputFile.RainGauge = this;
                scenario.Runs[inputFileIndex].StormDatas[scenario.RainGauges.IndexOf(this)] = newInputFile;

                // Remove then insert keeps the file at the same position so it still matches its
                // run.
                InputFiles.RemoveAt(inputFileIndex);
                InputFiles.Insert(inputFileIndex, newInputFile);
            }
        }

        /// <summary>
        /// Only SWMM scenarios have a default prefix; all other scenarios get an empty string.
        /// </summary>
        public string GetDefaultPrefix(Scenario scenario)
        {
            if (scenario is VO3.BusinessObjects.SWMM.ScenarioSWMM)
            {
                return (scenario as VO3.BusinessObjects.SWMM.ScenarioSWMM).DefaultValues.DefaultIDPrefix.SubcatchmentsPrefix;
            }

            return String.Empty;
        }

        /// <summary>
        /// Creates the specified is drmt rain gauge.
        /// </summary>
        /// <param name="isDRMTRainGauge">if set to <c>true</c> [is drmt rain gauge].</param>
        /// <returns></returns>
        public static RainGauge Create(bool isDRMTRainGauge=false)
        {
            return new RainGauge(Resources.RAINGAUGE_NEW, Resources.RAINGAUGE_NEW) { IsDRMTRainGauge = isDRMTRainGauge };
        }


        /// <summary>
        /// Gets the or create.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="scenario">The scenario.</param>
        /// <returns></returns>
        public static RainGauge GetOrCreate(string name, Scenario scenario)
        {
            RainGauge result = null;

            try
            {
                // Matches the name exactly and case-sensitively; the first match wins if names
                // repeat. A new gauge uses the name for both its name and description, which
                // satisfies the validation below.
                result = scenario.RainGauges.Where(item => item.Name == name).FirstOrDefault();
                if (result == null)
                {
                    result = new RainGauge(name, name);
                    scenario.RainGauges.Add(result);
                }
            }
            catch (Exception exc)
            {
                // On failure null is returned, so callers must check for it.
                result = null;
                Logger.Log.Debug(exc);
            }

            return result;
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified column name.
        /// </summary>
        /// <value>
        /// The <see cref="System.String"/>.
        /// </value>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            // An empty or null column name validates every field, and the messages are joined by
            // new lines. An empty result means the gauge is valid.
            get
            {
                string result = string.Empty;

                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        result += Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Description")
                {
                    if (string.IsNullOrEmpty(Description))
                    {
                        result += Resources.SCENARIO_E_DESCRIPTION + Environment.NewLine;
                    }
                }


                return result.TrimEnd(); 
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
