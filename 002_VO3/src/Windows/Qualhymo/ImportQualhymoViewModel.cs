/*
 * Holds a new Qualhymo scenario for the active project and the paths of the input files the user
 * picks for it. A path can be set directly or through BrowseCommand. Setting a rainfall,
 * temperature or flow-data path raises change notification, sets the matching status to Parsing,
 * and starts a background task that runs ParseFiles. Clearing the path sets the status to None.
 * ParseFiles locks the scenario, reads the file, stores the parsed data in the scenario, and sets
 * the status to Valid or Invalid. Those status setters raise PropertyChanged from the worker
 * thread.
 */
using System;
using System.Diagnostics;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Qualhymo;
using VALRENO.Common;
using ThirdParty.Controls;
using System.Threading.Tasks;
using ThirdParty.Logger;

namespace VO3.Windows.Qualhymo
{
    /// <summary>
    /// Viewmodel for importing Qualhymo data
    /// </summary>
    public class ImportQualhymoViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// This object is created once in the constructor. It is both the import target and the
        /// object ParseFiles locks on.
        /// </summary>
        ScenarioQualhymo _newQualhymo;

        /// <summary>
        /// Gets the qualhymo
        /// </summary>
        public ScenarioQualhymo QualhymoScenario
        {
            get
            {
                return _newQualhymo;
            }
        }

        string _qualhymoDataFilePath;
        /// <summary>
        /// Gets or sets the path to the Qualhymo data file
        /// </summary>
        public string QualhymoDataFilePath
        {
            get
            {
                return _qualhymoDataFilePath;
            }
            set
            {
                // Assigning the same path again raises no notification. This path never starts
                // parsing from its setter.
                if (_qualhymoDataFilePath == value)
                    return;

                _qualhymoDataFilePath = value;
                OnPropertyChanged("QualhymoDataFilePath");
            }
        }

        string _rainfallFilePath;
        /// <summary>
        /// Gets or sets the path to the rainfall file
        /// </summary>
        public string RainfallFilePath
        {
            get
            {
                return _rainfallFilePath;
            }
            set
            {
                // Because of this check, setting the same path again neither notifies nor parses
                // again.
                if (_rainfallFilePath == value)
                    return;

                _rainfallFilePath = value;
                OnPropertyChanged("RainfallFilePath");

                // Parse file
                if (string.IsNullOrEmpty(_rainfallFilePath))
                {
                    RainfallStatus = ImportFileStatus.None;
                }
                else
                {
                    RainfallStatus = ImportFileStatus.Parsing;

                    // The lambda reads the _rainfallFilePath field when the task runs, not when it
                    // is created, so it parses whatever path is current at that moment.
                    Task t = new Task(() => this.ParseFiles(_rainfallFilePath, ImportFileType.Rainfall));
                    t.Start();
                }
            }
        }

        string _temperatureFilePath;
        /// <summary>
        /// Gets or sets the path to the temperature file
        /// </summary>
        public string TemperatureFilePath
        {
            get
            {
                return _temperatureFilePath;
            }
            set
            {
                if (_temperatureFilePath == value)
                    return;

                _temperatureFilePath = value;
                OnPropertyChanged("TemperatureFilePath");

                // Parse file
                if (string.IsNullOrEmpty(_temperatureFilePath))
                {
                    TemperatureStatus = ImportFileStatus.None;
                }
                else
                {
                    TemperatureStatus = ImportFileStatus.Parsing;

                    // The same pattern as rainfall applies: the lambda reads the field when the
                    // task runs.
                    Task t = new Task(() => this.ParseFiles(_temperatureFilePath, ImportFileType.Temperature));
                    t.Start();
                }
            }
        }


        string _flowDataFilePath;
        /// <summary>
        /// Gets or sets the FlowData file path
        /// </summary>
        public string FlowDataFilePath
        {
            get { return _flowDataFilePath; }
            set
            {
                if (value == _flowDataFilePath) return;

                _flowDataFilePath = value;

                OnPropertyChanged("FlowDataFilePath");

                // Parse file
                if (string.IsNullOrEmpty(_flowDataFilePath))
                {
                    FlowDataStatus = ImportFileStatus.None;
                }
                else
                {
                    FlowDataStatus = ImportFileStatus.Parsing;

                    // ParseFiles acts only on the Rainfall and Temperature types. For FlowData it
                    // makes no change, so nothing in this class moves FlowDataStatus on from
                    // Parsing.
                    Task t = new Task(() => this.ParseFiles(_flowDataFilePath, ImportFileType.FlowData));
                    t.Start();
                }
            }
        }


        #region Status

        ImportFileStatus _rainfallStatus;
        /// <summary>
        /// Rainfall file status
        /// </summary>
        /// <value>The status of the rainfall.</value>
        public ImportFileStatus RainfallStatus
        {
            get { return _rainfallStatus; }
            // Unlike the path setters, this setter notifies even when the value is unchanged.
            // ParseFiles calls it from a background thread.
            set { _rainfallStatus = value; OnPropertyChanged("RainfallStatus"); }
        }

        ImportFileStatus _temperatureStatus;
        /// <summary>
        /// Temperature file status
        /// </summary>
        /// <value>The status of the temperature.</value>
        public ImportFileStatus TemperatureStatus
        {
            get { return _temperatureStatus; }
            set { _temperatureStatus = value; OnPropertyChanged("TemperatureStatus"); }
        }

        ImportFileStatus _flowDataStatus;
        /// <summary>
        /// Flow data file status
        /// </summary>
        /// <value>The status of the flow data.</value>
        public ImportFileStatus FlowDataStatus
        {
            get { return _flowDataStatus; }
            set { _flowDataStatus = value; OnPropertyChanged("FlowDataStatus"); }
        }


        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public ImportQualhymoViewModel()
        {
            // Project.ActiveProject must already be set when the view model is created.
            _newQualhymo = new ScenarioQualhymo(Project.ActiveProject);
        }
        #endregion

        #region BrowseCommand
        RelayCommand _browseCommand;
        public System.Windows.Input.ICommand BrowseCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                if (_browseCommand == null)
                {
                    _browseCommand = new RelayCommand(param => this.BrowseCommandExecute(param));
                }
                return _browseCommand;
            }
        }

        /// <summary>
        /// Browse Command
        /// </summary>
        /// <param name="param"></param>
        public void BrowseCommandExecute(object param)
        {
            string filePath;
            
            ImportFileType selectedFileType;
            try
            {
                // The command parameter's string must name an ImportFileType. Otherwise Enum.Parse
                // throws before the file dialog opens, and the exception is only logged.
                selectedFileType = (ImportFileType)Enum.Parse(typeof(ImportFileType), param.ToString());
                
                // Show file selection dialog
                if (!string.IsNullOrEmpty(filePath = FileDialogs.OpenFileDialog("All Files (*.*)|*.*", Properties.Resources.IMPORTQUALHYMO_TITLE)))
                {
                    // For Rainfall, Temperature and FlowData, the path setter has already set the
                    // status to Parsing and started a parse task, so the status assignments below
                    // set the same value again.
                    switch (selectedFileType)
                    {
                        case ImportFileType.QualhymoData:
                            QualhymoDataFilePath = filePath;
                            break;
                        case ImportFileType.Rainfall:
                            RainfallFilePath = filePath;
                            RainfallStatus = ImportFileStatus.Parsing;
                            break;
                        case ImportFileType.Temperature:
                            TemperatureFilePath = filePath;
                            TemperatureStatus = ImportFileStatus.Parsing;
                            break;
                        case ImportFileType.FlowData:
                            FlowDataFilePath = filePath;
                            FlowDataStatus = ImportFileStatus.Parsing;
                            break;
                        default:
                            break;
                    }

                    // This task starts for every type, including QualhymoData, for which
                    // ParseFiles does nothing. For the three parsed types it is a second task next
                    // to the one started by the setter.
                    Task t = new Task(() => this.ParseFiles(filePath, selectedFileType));
                    t.Start();
                }

            }
            catch (Exception e)
            {
                Logger.Log.Debug(e);
            }
        }

        /// <summary>
        /// Parse the file to find out the type and range of data
        /// </summary>
        private void ParseFiles(string filePath, ImportFileType importFileType)
        {
            try
            {
                // Locking the shared scenario makes concurrent rainfall and temperature parses
                // write to it one at a time.
                lock (QualhymoScenario)
                {
                    if (importFileType == ImportFileType.Rainfall)
                    {
                        // The data name is the text after the last backslash. For example,
                        // "C:\data\rain.dat" gives "rain.dat". With no backslash, LastIndexOf
                        // returns -1, the start index becomes 0, and the whole path is used. The
                        // HEC parser is tried only when the AES parser returns false.
                        ClimateData rainfallData = new ClimateData(filePath.Substring(filePath.LastIndexOf("\\") + 1), InputFileType.Rainfall);

                        // First assume that it is Arc-Env Style, then assume it is HEC-HMS style
                        if (ClimateData.ParseRainfallAsAES(rainfallData, filePath) ||
                            ClimateData.ParseRainfallAsHEC(rainfallData, filePath, false))
                        {
                            // Only the first rain gauge is fed; it must exist, or the index throws
                            // and the catch marks the status Invalid.
                            if(QualhymoScenario.RainGauges[0].InputFiles.Count == 0)
                                QualhymoScenario.RainGauges[0].AddInputFile((ClimateData)rainfallData.Clone(), QualhymoScenario, 1);
                            else
                                QualhymoScenario.RainGauges[0].ReplaceInputFile(0, (ClimateData)rainfallData.Clone(), QualhymoScenario);

                            // Parsed rainfall is stored as a clone. It is added as the first input
                            // file if the gauge has none, otherwise it replaces the file at index
                            // 0.
                            RainfallStatus = ImportFileStatus.Valid;
                        }
                        else
                        {
                            RainfallStatus = ImportFileStatus.Invalid;
                        }

                    }
                    else if (importFileType == ImportFileType.Temperature)
                    {
                        // Temperature uses the same naming and the same rainfall parsing methods,
                        // with true passed as the HEC parser's last argument instead of false.
                        ClimateData temperatureData = new ClimateData(filePath.Substring(filePath.LastIndexOf("\\") + 1), InputFileType.Temperature);

                        // First assume that it is Arc-Env Style, then assume it is HEC-HMS style
                        if (ClimateData.ParseRainfallAsAES(temperatureData, filePath) ||
                            ClimateData.ParseRainfallAsHEC(temperatureData, filePath, true))
                        {
                            // Unlike rainfall, the parsed object is assigned directly, without a
                            // clone, and replaces any earlier temperature data.
                            QualhymoScenario.Temperature = temperatureData;
                            TemperatureStatus = ImportFileStatus.Valid;
                        }
                        else
                        {
                            TemperatureStatus = ImportFileStatus.Invalid;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the file's status is marked Invalid.
                Logger.Log.Debug(e);
                // Only the Rainfall and Temperature types get a status update here. A failure for
                // any other type is just logged.
                if (importFileType == ImportFileType.Rainfall)
                    RainfallStatus = ImportFileStatus.Invalid;
                else if (importFileType == ImportFileType.Temperature)
                    TemperatureStatus = ImportFileStatus.Invalid;
            }
        }
        #endregion
    }
}
