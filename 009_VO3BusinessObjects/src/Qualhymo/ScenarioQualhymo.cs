/*
 * Qualhymo scenario with a serialised unit, temperature data and START command, plus rain gauges
 * whose input file lists are kept in step. Rainfall files are parsed, then cloned into every
 * gauge, and removal takes the same index out of every gauge and renumbers the runs. It also lays
 * out LID controls as text and a float array, reports which command types exist, and clones itself
 * with options by briefly detaching or blanking fields. Object limits, GIS and scenario type are
 * decided by VHPermission license checks.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using VO3.BusinessObjects.Data;
using System.Linq;
using ThirdParty.Logger;
using System.Windows;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.LID;
using VO3.BusinessObjects.Interfaces;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using VO3.BusinessObjects.Qualhymo.Commands;
using System.IO;
using System.Diagnostics;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Common;

namespace VO3.BusinessObjects.Qualhymo
{
    /// <summary>
    /// The scenario.
    /// </summary>
    [DataContract]
    [DisplayName("Scenario Qualhymo")]
    public class ScenarioQualhymo : Scenario
    {
        [DataMember]
        private Unit? _unit = null;

        [DataMember]
        private ClimateData _temperature;
        
        [DataMember]
        private Start _start;

        /// <summary>
        /// Gets or sets the unit of measure.
        /// </summary>
        /// <value>The unit of measure.</value>
        [Category("General")]
        [DisplayName("Unit")]
        [Description("The unit of measure.")]
        [PropertyOrder(5)]
        [FrequentlyModified(false)]
        [ReadOnly(true)]
        public Unit Unit
        {
            get
            {
                // Falls back to metric and stores it, so an unset unit is fixed on first read.
                if (!this._unit.HasValue)
                    this._unit = Unit.Metric;

                return this._unit.Value;
            }
            set
            {
                try
                {
                    //Cleaning the list of converted objects before update the Unit value.
                    if (this._unit.HasValue)
                    {
                        // Converting and marking modified happen only when an existing unit
                        // actually changes; the first assignment just stores the value.
                        if (this._unit != value)
                        {
                            this.SetModified(this, "Unit", this._unit, value);
                            // ConvertedObjects is cleared before converting and again in finally,
                            // so tracking from one conversion never leaks into the next.
                            ConvertedObjects.Clear();
                            ChangePropertyUnit(value, this);
                            
                        }
                    }

                    this._unit = value;
                    OnPropertyChanged("Unit");

                    // Labels are refreshed on every assignment, since they show values in the
                    // current unit.
                    foreach (Glyph glyph in this.Glyphs)
                    {
                        glyph.UpdateLabel();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; if conversion throws, _unit keeps its old
                    // value.
                    Logger.Log.Debug(ex);
                }
                finally
                {
                    ConvertedObjects.Clear();
                }
            }
        }

        /// <summary>
        /// Gets or sets the start command.
        /// </summary>
        /// <value>The start command.</value>
        [Category("Parameter")]
        [DisplayName("Start")]
        [Browsable(false)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Start Start
        {
            get
            {
                // Created lazily and bound to this scenario on read, which also covers a Start
                // assigned through the setter without its Scenario set.
                if (_start == null)
                    _start = new Start();
                if (_start.Scenario == null)
                    _start.Scenario = this;
                return _start;
            }
            set
            {
                this.SetModified(this._start, value);
                this._start = value;
                OnPropertyChanged("Start");
            }
        }

        [Browsable(false)]
        public ClimateData Temperature
        {
            get { return _temperature; }
            set
            {
                this.SetModified(_temperature, value);
                this._temperature = value;
                this.OnPropertyChanged("Temperature");
            }
        }

        [Browsable(false)]
        public override IEnumerable<Enum> CloneableFieldsEnumType
        {
            get
            {
                // The base fields come first, followed by every value of
                // ScenarioCloneableFieldsQualhymo.
                IList<Enum> lstReturn = new List<Enum>(base.CloneableFieldsEnumType);
                foreach (var value in Enum.GetValues(typeof(ScenarioCloneableFieldsQualhymo)))
                {
                    lstReturn.Add((Enum)value);
                }
                return lstReturn;
            }
        }

        [Browsable(false)]
        public override string DeleteInputFileErrorMessage
        {
            get { return Resources.SCENARIO_E_DELETELASTRAINFALLFILE; }
        }

        [Browsable(false)]
        public override string DeleteInputFileQuestion
        {
            get { return Resources.SCENARIO_Q_DELETERAINFALLFILE; }
        }

        [Browsable(false)]
        public override int MaxObjects
        {
            get { return VHPermission.Singleton.LicenseService.GetPermission(VHPermission.ObjectsQualhymo); }
        }

        [Browsable(false)]
        public override bool HasGIS
        {
            get { return VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnableGISQualhymo) && base.HasGIS; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public override ScenarioType ScenarioType
        {
            get
            {
                // Decided once and cached: Treeview unless both the ArcGIS and the Qualhymo GIS
                // permissions are granted. The setter ignores assignments.
                if (this._type == ScenarioType.Undefined)
                {
                    this._type = (!VHPermission.Singleton.LicenseService.HasPermission(VHPermission.ArcLicensed) ||
                                  !VHPermission.Singleton.LicenseService.HasPermission(
                                      VHPermission.EnableGISQualhymo))
                                     ? ScenarioType.Treeview
                                     : ScenarioType.GISAndTreeview;
                }

                return this._type;
            }
            set { }
        }

        public ScenarioQualhymo(Project project)
            : base(project)
        {
            // Every Qualhymo scenario starts with one gauge; AddRainGauge relies on RainGauges[0]
            // existing.
            this.RainGauges.Add(RainGauge.Create(false));
        }

        /// <summary>
        /// Gets the validation error message for the specified column name.
        /// </summary>
        /// <value></value>
        public override string this[string columnName]
        {
            get
            {
                // Always takes the base's whole-object messages, whatever column is asked for.
                string strMessage = base[string.Empty];

                if (string.IsNullOrEmpty(columnName) ||
                    columnName == "ContinuousRainfalls")
                {
                    // Only the first gauge is checked, since all gauges hold the same files.
                    if (this.RainGauges.Count == 0 ||
                        this.RainGauges[0].InputFiles.Count == 0)
                    {
                        strMessage += Resources.SCENARIO_E_QUALHYMORAIN + System.Environment.NewLine;
                    }
                }

                // TrimEnd removes the trailing newline left by the appended message.
                return strMessage.TrimEnd();
            }
        }

        public void AddRainFallFile(string filePath)
        {
            // The name is the text after the last backslash. For example, "data\storm.txt" gives
            // "storm.txt", and a path with no backslash is kept whole because LastIndexOf returns
            // -1.
            var climateData = new ClimateData(filePath.Substring(filePath.LastIndexOf("\\") + 1), InputFileType.Rainfall);
            // AES format is tried first; HEC is tried only if AES parsing fails.
            if (ClimateData.ParseRainfallAsAES(climateData, filePath) || ClimateData.ParseRainfallAsHEC(climateData, filePath, false))
            {
                foreach (var raingauge in this.RainGauges)
                { 
                    // Each gauge gets its own clone, numbered one past its current file count.
                    raingauge.AddInputFile((ClimateData)climateData.Clone(), this, raingauge.InputFiles.Count + 1);
                }
            }
            else
            { 
                MessageBox.Show(Resources.SCENARIOQUALHYMP_E_IMPORTFILE, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        public void ReplaceRainFallFile(ClimateData oldClimateData, string filePath)
        {
            var climateData = new ClimateData(filePath.Substring(filePath.LastIndexOf("\\") + 1), InputFileType.Rainfall);
            if (ClimateData.ParseRainfallAsAES(climateData, filePath) || ClimateData.ParseRainfallAsHEC(climateData, filePath, false))
            {
                var raingauge = oldClimateData.RainGauge;
                // Unlike adding, only the gauge owning the old file is changed, at the old file's
                // index.
                raingauge.ReplaceInputFile(raingauge.InputFiles.IndexOf(oldClimateData), climateData, this);
            }
            else
            {
                MessageBox.Show(Resources.SCENARIOQUALHYMP_E_IMPORTFILE, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        public void SetTemperature(string filePath)
        {
            var climateData = new ClimateData(filePath.Substring(filePath.LastIndexOf("\\") + 1), InputFileType.Temperature);
            // The temperature file is parsed with the rainfall parsers, passing true to the HEC
            // parser.
            if (ClimateData.ParseRainfallAsAES(climateData, filePath) || ClimateData.ParseRainfallAsHEC(climateData, filePath, true))
            {
                this.Temperature = climateData;
            }
            else
            {
                MessageBox.Show(Resources.SCENARIOQUALHYMP_E_IMPORTFILE, "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        public void ClearTemperature()
        {
            this.Temperature = null;
        }

        public string GenerateLIDOutput(out float[] parameters)
        {
            StringBuilder lidOutput = new StringBuilder();
            int counter = 1;

            // The 27 slots are 2 header values plus 5 surface, 5 pavement, 7 soil, 4 storage and 4
            // drain values. The array is allocated once and refilled from index 0 for each
            // control, so it ends up holding the last control's values, or zeros when there are
            // none.
            parameters = new float[27];
            Int32 iParam;
            foreach (var lidControl in this.LIDControls)
            {
                iParam = 0;
                // The type is written 1-based, so the first enum member becomes 1.
                lidOutput.AppendFormat("\\nINDEX = {0}  LIDTYPE = {1}\\n", counter++, (Convert.ToInt16(lidControl.Type) + 1));
                // counter has already been incremented, so counter - 1 is the index just written.
                parameters[iParam++] = counter - 1;
                parameters[iParam++] = Convert.ToInt16(lidControl.Type) + 1;
                lidOutput.AppendFormat("\\n***SURFACE DATA***\r\nStorage Depth = {0} mm Vegative Volume = {1} %\r\nRoughness = {2} Surf Slope = {3} %\r\nSide Slope = {4} %", lidControl.SurfaceStorageDepth, lidControl.SurfaceVegetationVolumeFraction, lidControl.SurfaceSurfaceRoughness, lidControl.SurfaceSurfaceSlope, lidControl.SurfaceSwaleSideSlope);
                parameters[iParam++] = Convert.ToSingle(lidControl.SurfaceStorageDepth);
                parameters[iParam++] = Convert.ToSingle(lidControl.SurfaceVegetationVolumeFraction);
                parameters[iParam++] = Convert.ToSingle(lidControl.SurfaceSurfaceRoughness);
                parameters[iParam++] = Convert.ToSingle(lidControl.SurfaceSurfaceSlope);
                parameters[iParam++] = Convert.ToSingle(lidControl.SurfaceSwaleSideSlope);
                lidOutput.AppendFormat("\\n***PAVEMENT DATA***\r\nThickness = {0} mm Void Ratio = {1} %\r\nImperv Fraction = {2} % Permeability = {3}\r\nClogFactor = {4} ", lidControl.PavementThickness, lidControl.PavementVoidRatio, lidControl.PavementImperviousSurfaceFraction, lidControl.PavementPermeability, lidControl.PavementCloggingFactor);
                parameters[iParam++] = Convert.ToSingle(lidControl.PavementThickness);
                parameters[iParam++] = Convert.ToSingle(lidControl.PavementVoidRatio);
                parameters[iParam++] = Convert.ToSingle(lidControl.PavementImperviousSurfaceFraction);
                parameters[iParam++] = Convert.ToSingle(lidControl.PavementPermeability);
                parameters[iParam++] = Convert.ToSingle(lidControl.PavementCloggingFactor);
                lidOutput.AppendFormat("\\n***SOIL DATA***\r\nThickness = {0} mm Porosity = {1} mm\r\nField Capcity = {2} Wilting Point = {3}\r\nConductivity = {4} Conductivity Slope = {5}\r\nSuction Head = {6}", lidControl.SoilThickness, lidControl.SoilPorosity, lidControl.SoilFieldCapacity, lidControl.SoilWiltingPoint, lidControl.SoilConductivity, lidControl.SoilConductivitySlope, lidControl.SoilSuctionHead);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilThickness);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilPorosity);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilFieldCapacity);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilWiltingPoint);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilConductivity);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilConductivitySlope);
                parameters[iParam++] = Convert.ToSingle(lidControl.SoilSuctionHead);
                lidOutput.AppendFormat("\\n***STORAGE DATA***\r\nHeight = {0} mm Void Ratio = {1}\r\nConductivity = {2} Clog Factor = {3}", lidControl.StorageHeight, lidControl.StorageVoidRatio, lidControl.StorageInfiltrationRate, lidControl.StorageCloggingFactor);
                parameters[iParam++] = Convert.ToSingle(lidControl.StorageHeight);
                parameters[iParam++] = Convert.ToSingle(lidControl.StorageVoidRatio);
                parameters[iParam++] = Convert.ToSingle(lidControl.StorageInfiltrationRate);
                parameters[iParam++] = Convert.ToSingle(lidControl.StorageCloggingFactor);
                lidOutput.AppendFormat("\\n***DRAIN DATA***\r\nCoeff = {0} Expon = {1}\r\nOffset = {2} Delay = {3}", lidControl.UnderdrainDrainCoefficent, lidControl.UnderdrainDrainExponent, lidControl.UnderdrainDrainOffsetHeight, lidControl.UnderdrainDrainDelay);
                parameters[iParam++] = Convert.ToSingle(lidControl.UnderdrainDrainCoefficent);
                parameters[iParam++] = Convert.ToSingle(lidControl.UnderdrainDrainExponent);
                parameters[iParam++] = Convert.ToSingle(lidControl.UnderdrainDrainOffsetHeight);
                parameters[iParam++] = Convert.ToSingle(lidControl.UnderdrainDrainDelay);
            }
            return lidOutput.ToString();
        }
        /// <summary>
        /// The command types offered for this scenario, yielded lazily in a fixed order.
        /// </summary>
        public override IEnumerable<Type> GetCommandTypes()
        {
            yield return typeof (Raingauge);
            yield return typeof(Generate);
            yield return typeof(Add);
            yield return typeof(ExceedanceCurves);
            yield return typeof(PollutantRates);
            yield return typeof(Pond);
            yield return typeof(Reach);
            yield return typeof(RouteReservoir);
            yield return typeof(Shear);
            yield return typeof(Split);
            yield return typeof(Store);
        }
         
        public override Scenario Clone(IList<DuplicateOption> options)
        {
            var state = this.State;
            Scenario scenarioClone = null;

            var includeGlyphs = true;
            var includeRuns = true;
            var includeTemperatures = true;
            // Every part is included unless an option says otherwise, and a later option for the
            // same field overrides an earlier one.
            foreach (var option in options)
            {
                if (option.Field is ScenarioCloneableFields)
                {
                    if ((ScenarioCloneableFields)option.Field == ScenarioCloneableFields.Glyphs)
                    {
                        includeGlyphs = option.Include;
                    }
                    else if ((ScenarioCloneableFields)option.Field == ScenarioCloneableFields.Runs)
                    {
                        includeRuns = option.Include;
                    }
                }
                else if (option.Field is ScenarioCloneableFieldsQualhymo)
                {
                    if ((ScenarioCloneableFieldsQualhymo)option.Field == ScenarioCloneableFieldsQualhymo.Temperature)
                    {
                        includeTemperatures = option.Include;
                    }
                }
            }

            var project = _project;
            var parentScenario = _parentScenario;
            var glyphsSafe = Glyphs;
            var glyphSummarySafe = _glyphSummary;
            var temperatureSafe = _temperature;

            // Project and parent are detached so Clone does not copy them; both are restored below
            // and assigned to the clone.
            _project = null;
            _parentScenario = null;
            if (!includeGlyphs)
            {
                // Excluded glyphs are swapped for empty collections while cloning, then put back.
                _glyphs = new ObservableCollection<Glyph>();
                _glyphSummary = new Dictionary<string, ObservableCollection<Glyph>>();
            }
            if (!includeTemperatures)
            { _temperature = null;}

            scenarioClone = (Scenario)this.Clone();

            // Restores the state read before cloning.
            this.State = state;
            // The clone gets a new Id so it is not confused with this scenario.
            scenarioClone.Id = Guid.NewGuid();
            _project = project;
            scenarioClone.Project = project;
            _parentScenario = parentScenario;
            scenarioClone.ParentScenario = parentScenario;
            if (!includeGlyphs)
            {
                _glyphs = glyphsSafe;
                _glyphSummary = glyphSummarySafe;   
            }
            if (includeRuns)
            {
                // Each run group is copied, pointed at the clone, and registered with the project.
                foreach (var runGroup in ScenarioRuns.OfType<RunGroup>())
                {
                    var runGroupClone = runGroup.Clone() as RunGroup;
                    runGroupClone.Scenario = scenarioClone;
                    Project.RunGroups.Add(runGroupClone);
                }
            }
            if (!includeTemperatures)
            {
                _temperature = temperatureSafe;
            }
            return scenarioClone;
        }

        public override void AddRainGauge()
        {
            var rg = RainGauge.Create(false);
            // The new gauge copies the first gauge's files, keeping every gauge's file list the
            // same.
            foreach (var inputfile in this.RainGauges[0].InputFiles)
            {
                rg.AddInputFile((ClimateData)inputfile.Clone(), this, rg.InputFiles.Count + 1);
            }

            // Numbered from the count before adding; with 2 gauges the new one is "Rain Gauge 3".
            rg.Name = "Rain Gauge " + (this.RainGauges.Count + 1);
            this.RainGauges.Add(rg);
        }

        public override void ResetRaingauges()
        {
            // Gauges are kept and only their files are cleared.
            foreach (RainGauge item in this.RainGauges)
            {
                item.InputFiles.Clear();
            }
        }

        /// <summary>
        /// Removes the input file.
        /// </summary>
        /// <param name="stormIndex">The storm index.</param>
        public override void RemoveInputFile(Int32 stormIndex, InputFile inputFile)
        {

            // The prompt shows a 1-based storm number.
            if (MessageBox.Show(string.Format(DeleteInputFileQuestion, stormIndex + 1), "Delete Input file", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                foreach (var rg in this.RainGauges)
                {
                    rg.InputFiles.RemoveAt(stormIndex);
                }

                // Walks backwards from the last run to stormIndex: later runs are renumbered down
                // by one, and the run at stormIndex is removed. With runs 0 to 3 and stormIndex 1,
                // runs 3 and 2 are renumbered and run 1 is removed.
                for (int i = this.Runs.Count - 1; i >= stormIndex; i--)
                {
                    if (i == stormIndex)
                    {
                        this.Runs.RemoveAt(stormIndex);
                    }
                    else
                    {
                        this.Runs[i].RunNumber -= 1;
                    }
                }
            }
        }

        public override void Delete()
        {
            // Removes this scenario's run groups from the project, which Clone added there.
            foreach (var runGroup in ScenarioRuns.OfType<RunGroup>())
            {
                Project.RunGroups.Remove(runGroup);
            }
        }
    }
}
