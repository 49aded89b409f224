/*
 * Base type for design storms read from text files. It holds the shared header fields (time step,
 * increment count and modify-storm command), parses both line-based storm formats into
 * time-stamped values, and builds the browsable lists of imported and bundled storms.
 * ReadStormFiles and StandardPackage pick ReadStorm or MassStorm by file extension and then call
 * ReadStormFile. ReadStormFile branches on the concrete type to decide which header lines to
 * expect, and whether the values go to DataValues or to MassStorm.OriginalValues. The bundled
 * package is read from disk once and cached in a static field shared by all instances.
 */
namespace VO3.BusinessObjects.Otthymo.DesignStorms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using VALRENO;
    using VALRENO.Common.Metadata;
    using global::GIS.BusinessObjects;
    using Properties;
    using ThirdParty.Logger;
    using VO3.BusinessObjects.Data;
    using VO3.BusinessObjects.Metadata;
    using VO3.BusinessObjects.Schema;
    using System.Windows;
    using System.Windows.Controls.WpfPropertyGrid;
    using System.Collections.ObjectModel;
    using System.Windows.Data;
    using System.Collections;

    [KnownType(typeof(RainGauge))]
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/VO3.BusinessObjects.Otthymo.DesignStorm")]
    [KnownType(typeof(ModifyStorm))]
    public class DesignStorm : InputFile
    {
        #region Datamember
        [DataMember]
        private decimal _timeStep;

        [DataMember]
        private int _numberOfIncrements;

        [DataMember]
        private ModifyStorm _modifyStorm;

        /// <summary>
        /// Static cache of the bundled storm folders, filled on the first read of StandardPackage
        /// and kept out of the data contract.
        /// </summary>
        private static ICollection<object> _standardPackage;
        #endregion

        #region Property
        [Category("Storm Data")]
        [DisplayName("Storm File Type")]
        [Description("The type of storm")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public StormFileType StormType
        {
            get
            {
                // Chosen by runtime type: a MassStorm reports Mass, a ReadStorm reports Read, and
                // any other DesignStorm, including the base type itself, reports Chicago.
                if (this as MassStorm != null)
                {
                    return StormFileType.Mass;
                }
                else if (this as ReadStorm != null)
                {
                    return StormFileType.Read;
                }
                return StormFileType.Chicago;
            }
        }

        [Category("Storm Data")]
        [DisplayName("SDT [min]")]
        [Description("Storm's time increment")]
        [NumberRange(1d, double.PositiveInfinity, 1d)]
        [PropertyOrder(4)]
        public virtual decimal TimeStep
        {
            get { return this._timeStep; }
            set 
            { 
                // The field is set before UpdateDataSource runs, so an override sees the new step;
                // the base hook does nothing.
                this._timeStep = value;
                UpdateDataSource();
                OnPropertyChanged("TimeStep");
            }
        }

        /// <summary>
        /// Header count from the storm file; ReadStormFile sets it and does not check it against
        /// the number of values that follow.
        /// </summary>
        [Category("Storm Data")]
        [DisplayName("Rainfall increments")]
        [Description("Number of rainfall increments")]
        [ReadOnly(true)]
        [PropertyOrder(5)]
        public int NumberOfIncrements
        {
            get { return this._numberOfIncrements; }
            set 
            {
                this.SetModified(this._numberOfIncrements, value);
                this._numberOfIncrements = value;
                this.OnPropertyChanged("NumberOfIncrements");
            }
        }

        [Browsable(false)]
        public float[] GeneratedRainFall { get; set; }

        [Browsable(false)]
        public float GeneratedRainFallTimeStep { get; set; }

        [DisplayName("Modify Storm")]
        [Description("Command to modify current rainfall")]
        [Category("Parameter")]
        [PropertyOrder(6)]
        [CustomEditors.WPGEdit]
        public ModifyStorm ModifyStorm
        {
            get
            {
                // Created on first read, so the getter returns an instance even when the field was
                // set or stored as null.
                if (this._modifyStorm == null)
                {
                    this._modifyStorm = new ModifyStorm();
                }
                return this._modifyStorm;
            }
            set
            {
                this.SetModified(this._modifyStorm, value);
                this._modifyStorm = value;
                this.OnPropertyChanged("ModifyStorm");
            }
        }

        [Browsable(false)]
        public static string FileFilter
        {
            // Open-dialog filter with one entry for both storm extensions (.mst mass, .stm read)
            // and one for plain text files, which ReadStormFiles handles by trial reading.
            get { return "Storm Files (*.mst;*.stm)|*.mst;*.stm|Text Files (*.txt)|*.txt"; }
        }
        #endregion

        #region Constructor
        public DesignStorm(string name, string description, RainGauge rainGauge)
            : base(name, description, rainGauge)
        {
            // Every new instance starts in the New state.
            this.State = VALRENO.State.New;
        }
        #endregion

        #region Method

        /// <summary>
        /// Browses the existing design storms for this scenario.
        /// </summary>
        /// <returns>
        /// List of design storms.
        /// </returns>
        public static ObservableCollection<object> BrowseDesignStormFolder()
        {
            ObservableCollection<object> folders = new ObservableCollection<object>();

            // The imported folder is added only when the active scenario is a ScenarioOtthymo;
            // otherwise the list holds just the bundled folders.
            ScenarioOtthymo scenario = Scenario.ActiveScenario as ScenarioOtthymo;
            if (scenario != null)
            {
                Folder folder = new Folder(Resources.DESIGNSTORMEDIT_IMPORTED);
                // The folder's content is bound to the scenario's ImportedStorms property rather
                // than copied, so later imports appear without rebuilding the list.
                Binding importedBinding = new Binding("ImportedStorms");
                importedBinding.Source = scenario;
                BindingOperations.SetBinding(folder, Folder.ContentProperty, importedBinding);
                folders.Add(folder);
            }

            // Bundled folders follow the imported one; the first access here triggers the disk
            // scan in StandardPackage.
            foreach (var folder in StandardPackage)
            {
                folders.Add(folder);
            }

            return folders;
        }

        /// <summary>
        /// Gets the standard package for design storms.
        /// </summary>
        [Browsable(false)]
        public static ICollection<object> StandardPackage
        {
            get
            {
                // The scan runs once; later calls return the cached collection until the setter
                // replaces it, and assigning null makes the next read scan again.
                if (_standardPackage == null)
                {
                    _standardPackage = new Collection<object>();
                    DesignStorm stormFile = null;
                    // Each subfolder of DesignStorms under the application base directory becomes
                    // one Folder named after that subfolder; files placed directly in DesignStorms
                    // are not read.
                    foreach (string folder in System.IO.Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + "\\DesignStorms\\"))
                    {
                        Folder physicalFolder = new Folder(Path.GetFileName(folder));
                        foreach (string file in System.IO.Directory.GetFiles(folder))
                        {
                            // Reset per file so that a file with an unrecognised extension is
                            // skipped instead of reusing the previous storm.
                            stormFile = null;
                            string fileExtension = Path.GetExtension(file);
                            if (fileExtension.Equals(ReadStorm.Extension, StringComparison.CurrentCultureIgnoreCase))
                            {
                                stormFile = ReadStorm.Create();
                            }
                            else if (fileExtension.Equals(MassStorm.Extension, StringComparison.CurrentCultureIgnoreCase))
                            {
                                stormFile = MassStorm.Create();
                            }

                            // Files that fail to parse are left out; ReadStormFile runs with its
                            // default, so each failure also shows an error message box.
                            if (stormFile != null && stormFile.ReadStormFile(file))
                            {
                                ((System.Collections.IList)physicalFolder.Content).Add(stormFile);
                            }
                        }
                        // Goes through the property, whose getter now finds the field set and
                        // returns it, so the folder lands in the cache being built.
                        StandardPackage.Add(physicalFolder);
                    }
                }
                return _standardPackage;
            }
            set
            {
                _standardPackage = value;
            }
        }
        #endregion

        /// <summary>
        /// Reads all storm files.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        /// <returns></returns>
        public static IEnumerable<DesignStorm> ReadStormFiles(string[] fileNames)
        {
            // The method is an iterator, so no file is opened until the caller enumerates it; each
            // file is read on demand, and a file that fails is skipped without stopping the rest.
            foreach (string fileName in fileNames)
            {
                string ending = Path.GetExtension(fileName);
                DesignStorm stormFile;
                if (ending.Equals(ReadStorm.Extension, StringComparison.CurrentCultureIgnoreCase))
                {
                    stormFile = ReadStorm.Create();
                }
                else if (ending.Equals(MassStorm.Extension, StringComparison.CurrentCultureIgnoreCase))
                {
                    stormFile = MassStorm.Create();
                }
                else
                {
                    //Read file to determine file type. Logic here is if it fails, it will revert to a mass storm which has additional parameters.
                    stormFile = ReadStorm.Create();
                    // Trial reads pass false so a wrong guess shows no message. A mass file fails
                    // the ReadStorm trial because its first line, the description, is not an
                    // integer units code.
                    if (!stormFile.ReadStormFile(fileName, false))
                    {
                        stormFile = MassStorm.Create();
                        if (!stormFile.ReadStormFile(fileName, false))
                        {
                            // Neither layout fits, so the file is skipped below.
                            stormFile = null;
                        }
                    }
                }

                // The chosen type reads the file again, this time showing an error on failure; for
                // an unknown extension this repeats a trial read that already succeeded.
                if (stormFile != null && stormFile.ReadStormFile(fileName))
                {
                    yield return stormFile;
                }
            }
        }

        /// <summary>
        /// The base version writes nothing and reports success; MassStorm and ReadStorm override it
        /// with their own file layouts.
        /// </summary>
        public virtual bool Export(string filePath = "")
        {
            return true;
        }

        /// <summary>
        /// Reads the storm file specified by filePath
        /// </summary>
        /// <param name="filePath">Full path to file to read</param>
        /// <param name="displayErrorMessage">Determines whether to display specific error message if file does not exist</param>
        /// <returns></returns>
        public bool ReadStormFile(string filePath, bool displayErrorMessage = true)
        {
            string temporaryLineStorage;
            // mode counts the lines read: header lines come first, and every later line is a
            // value. ReadStorm headers are units, description, time step and increment count
            // (modes 1 to 4). Other storms have no units line, so their mode 4 falls through to
            // the value branch.
            int mode = 1;
            int timeStepCounter = 0;
            bool successful = false;
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(filePath);
                List<DataValue> values = new List<DataValue>();
                // Name becomes the file name with its extension, the text after the last
                // backslash.
                this.Name = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                // The layout is chosen by runtime type, not by file extension.
                bool isReadStorm = this as ReadStorm != null;
                // The reader is closed once reading ends, whether or not it succeeds.
                while ((temporaryLineStorage = reader.ReadLine()) != null && !temporaryLineStorage.Trim().StartsWith("-1"))
                {
                    switch (mode)
                    {
                        // A units code of 1 means Imperial and any other integer means Metric;
                        // non-integer text throws and fails the read.
                        case 1: { if (isReadStorm) { ((ReadStorm)this).Units = (Convert.ToInt32(temporaryLineStorage.Trim()) == 1) ? Unit.Imperial : Unit.Metric; } else { this.Description = temporaryLineStorage.Trim(); } break; }
                        case 2: { if (isReadStorm) { this.Description = temporaryLineStorage.Trim(); } else { this.TimeStep = Convert.ToDecimal(temporaryLineStorage.Trim()); } break; }
                        case 3: { if (isReadStorm) { this.TimeStep = Convert.ToDecimal(temporaryLineStorage.Trim()); } else { this.NumberOfIncrements = Convert.ToInt32(temporaryLineStorage.Trim()); } break; }
                        case 4: { if (isReadStorm) { this.NumberOfIncrements = Convert.ToInt32(temporaryLineStorage.Trim()); break; } goto default; }
                        default:
                            // Value n is stamped n time steps after the start, and Convert.ToInt32
                            // rounds the decimal minutes to the nearest whole minute, ties to
                            // even. With a 5-minute step, counter 30 gives 150 minutes, which is
                            // day 1, 02:30.
                            int timeStepInMinutes = Convert.ToInt32(this.TimeStep * timeStepCounter++);
                            DataValue dataValue = new DataValue();
                            // Stamps fall in January of year 1, so a storm running past 31 days
                            // gives an invalid day, throws and fails the read.
                            dataValue.DateTime = new DateTime(1, 1, 1 + timeStepInMinutes / 60 / 24, timeStepInMinutes / 60 % 24, timeStepInMinutes % 60, 0);
                            dataValue.Value = Convert.ToSingle(temporaryLineStorage.Trim());
                            values.Add(dataValue);
                            break;
                    }
                    mode++;
                    // Any header line read counts as success even if no values follow; a parse
                    // error later returns false, and partial data is kept only if the loop ends
                    // normally.
                    successful = true;
                }
                // A ReadStorm keeps the values directly as DataValues. Any other type is cast to
                // MassStorm, whose OriginalValues setter recomputes the intensities; for a type
                // that is neither, the cast throws and the read fails.
                if (isReadStorm)
                {
                    this.DataValues = values;
                }
                else
                {
                    ((MassStorm)this).OriginalValues = values;
                }
            }
            catch (Exception ex)
            {
                // Every error ends up here, whether a missing file, a bad number or an invalid
                // date. The message box is optional, but the debug log entry is always written.
                if (displayErrorMessage)
                {
                    MessageBox.Show(string.Format(Resources.DESIGNSTORM_E_READSTORM, filePath),
                    Resources.DESIGNSTORM_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                Logger.Log.Debug(ex);
                successful = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return successful;
        }

        /// <summary>
        /// Populates the storm properties.
        /// </summary>
        /// <returns></returns>
        public virtual bool PopulateProperties(string parameter, Dictionary<string, string> stormMapping, string path)
        {
            // The base version parses nothing and reports failure; the subclasses read their
            // parameter text and then the storm file.
            return false;
        }

        /// <summary>
        /// Updates the data source.
        /// </summary>
        public virtual void UpdateDataSource()
        { }

        /// <summary>
        /// Validation text for the property grid. A null or empty column name checks both Name and
        /// Description; otherwise only the named property is checked. Messages are joined by
        /// newlines with the trailing one trimmed, so no errors gives an empty string.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string errorString = string.Empty;
                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        errorString += Resources.SCENARIO_E_NAME + Environment.NewLine;
                    }
                }
                if (string.IsNullOrEmpty(columnName) || columnName == "Description")
                {
                    if (string.IsNullOrEmpty(this.Description))
                    {
                        errorString += Resources.SCENARIO_E_DESCRIPTION + Environment.NewLine;
                    }
                }
                return errorString.TrimEnd();
            }
        }

        /// <summary>
        /// The base version returns an empty array; MassStorm supplies its storm parameters.
        /// </summary>
        public virtual float[] GenerateParameters()
        {
            List<float> Parameters = new List<float>();
            return Parameters.ToArray();
        }
    }
}
