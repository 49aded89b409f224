/*
 * Represents one simulation run of a scenario. It holds the run number, one storm input per rain
 * gauge, and result summaries. The summaries are loaded lazily from compressed files named after
 * the run ID in TempFolderPath and saved back by SaveSimulationResults. Large value series go
 * through an ArrayWriter whose file name is also the ID. GetDataResult turns either a summary's
 * outflow or a gauge's storm data into OADate/value arrays. ConvertToRunGroup copies the run into
 * a new run group, taking the SWMM date options when they exist.
 */
namespace VO3.BusinessObjects
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALRENO;
    using VALRENO.Common;
    using VO3.BusinessObjects.Data;
    using VO3.BusinessObjects.Properties;
    using VO3.BusinessObjects.Qualhymo;
    using VO3.BusinessObjects.SWMM;
    using ThirdParty.Logger;
    using VO3.BusinessObjects.Otthymo.DesignStorms;

    [Serializable]
    [KnownType(typeof(DesignStorm))]
    [DataContract]
    public class SimulationRun : Run
    {
        /// <summary>
        /// RainGauge.AddInputFile finds run number n at scenario.Runs[n - 1], so the number and the
        /// list position are expected to agree.
        /// </summary>
        [DataMember]
        private int _runNumber;

        /// <summary>
        /// Items line up by position with Scenario.RainGauges: GetDataResult and
        /// RainGauge.ReplaceInputFile both use IndexOf on that list to pick the item. Reordering
        /// one list without the other mixes up the storms.
        /// </summary>
        [DataMember]
        private MTObservableCollection<InputFile> _stormData;

        public override Guid ID
        {
            get
            {
                return _id;
            }

            // The equality check keeps the existing writer when the same ID is assigned again. The
            // getter reads _id directly, while the setter stores the value through base.ID.
            set
            {
                if (_id == value)
                {
                    return;
                }
                // The writer was built with the old ID as its file name, so it is dropped here.
                // The ArrayWriter getter builds a new one on its next access.
                _arrayWriter = null;  // we will need to create a new one
                base.ID = value;
            }
        }

        public int RunNumber
        {
            get { return _runNumber; }
            // SetModified receives the old value, so it must run before the field is assigned.
            set
            {
                SetModified(_runNumber, value);

                _runNumber = value;
                OnPropertyChanged("RunNumber");
            }
        }

        /// <summary>
        /// Lazy creation covers runs whose storm list was never filled and objects deserialized by
        /// DataContract, which runs no constructors or field initializers.
        /// </summary>
        public MTObservableCollection<InputFile> StormDatas
        {
            get
            {
                if (_stormData == null)
                {
                    _stormData = new MTObservableCollection<InputFile>();
                }

                return _stormData;
            }
        }



        /// <summary>
        /// Not a data member: null means not loaded yet, and the first read of either summary
        /// property fills both collections.
        /// </summary>
        private MTObservableCollection<SimulationSummary> _simulationSummary;
        public ObservableCollection<SimulationSummary> SimulationSummary
        {
            get
            {
                if (_simulationSummary == null)
                {
                    // LoadSimulationResults sets both _simulationSummary and
                    // _simulationTextSummary, so this call also satisfies the
                    // SimulationTextSummary getter.
                    LoadSimulationResults();
                }
                return _simulationSummary;
            }
        }

        private MTObservableCollection<SimulationTextSummary> _simulationTextSummary;
        public ObservableCollection<SimulationTextSummary> SimulationTextSummary
        {
            get
            {
                if (_simulationTextSummary == null)
                {
                    LoadSimulationResults();
                }
                return _simulationTextSummary;
            }
        }

        /// <summary>
        /// Not serialized. It is built on first use and reset when ID changes, because its file
        /// name is the ID.
        /// </summary>
        private ArrayWriter<float> _arrayWriter;
        public ArrayWriter<float> ArrayWriter
        {
            get
            {
                if (_arrayWriter != null) return _arrayWriter;
                // The third argument is 5 * 1024 * 1024 = 5,242,880 for Qualhymo scenarios and
                // 1024 * 1024 = 1,048,576 for every other scenario.
                if (Scenario is VO3.BusinessObjects.Qualhymo.ScenarioQualhymo)
                {
                    _arrayWriter = new ArrayWriter<float>(TempFolderPath, ID.ToString(), 5 * 1024 * 1024);  // write 5 million at a time for WaterQuality
                }
                else
                {
                    _arrayWriter = new ArrayWriter<float>(TempFolderPath, ID.ToString(), 1024 * 1024);  
                }
                return _arrayWriter;
            }
        }

        /// <summary>
        /// New runs start selected, and the base constructor takes the owning scenario.
        /// </summary>
        public SimulationRun(Scenario scenario, int runNumber)
            : base(scenario)
        {
            _runNumber = runNumber;
            IsSelected = true;
        }

        /// <summary>
        /// The setter ignores its value, so Name always follows RunNumber. For example, run 3 gives
        /// the SIMULATIONRUN_RUNNUMBER text followed by " 3".
        /// </summary>
        public override string Name
        {
            get { return ToString(); }
            set { }
        }

        public override string ToString()
        {
            return Resources.SIMULATIONRUN_RUNNUMBER + " " + RunNumber;
        }

        /// <summary>
        /// Returns true only when the arrays were filled. If nothing is found or an exception is
        /// logged, it returns false with x and y left null, or left unfilled if the failure came
        /// mid-fill.
        /// </summary>
        public override bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            var result = false;
            x = null;
            y = null;

            var index = 0;
            try
            {
                if (!SubcatchmentFields.Rainfall.Equals(enumValue))
                {
                    var simulationSummaries = SimulationSummary.Where(item => item.GlyphId == glyph.Id).ToList();
                    // An out-of-range childIndex falls back to the glyph's first summary. If the
                    // glyph has no summaries, this yields null and the method returns false.
                    var simulationSummary = childIndex < simulationSummaries.Count ? simulationSummaries[childIndex] : simulationSummaries.FirstOrDefault();

                    if (simulationSummary != null)
                    {
                        var data = VO3.BusinessObjects.SimulationSummary.GetOutflowData(simulationSummary).ToList();
                        x = new double[data.Count];
                        y = new double[data.Count];

                        foreach (var outflow in data)
                        {
                            // Each point's DT is added to dateTimeOffset as hours; for example, DT
                            // 1.5 with offset 2020-01-01 00:00 plots at 01:30.
                            x[index] = dateTimeOffset.AddHours(outflow.DT).ToOADate();
                            y[index] = outflow.Outflow;
                            index++;
                        }
                        result = true;
                    }
                }
                else
                {
                    // A glyph that is not an IRainGauge throws, which is logged.
                    var rainGaugeIndex = Scenario.RainGauges.IndexOf((glyph as VO3.BusinessObjects.Interfaces.IRainGauge).RainGauge);
                    // If the gauge is not in Scenario.RainGauges, IndexOf returns -1 and the
                    // indexer throws. The exception is logged and false is returned.
                    var dataValues = StormDatas[rainGaugeIndex].DataValues;
                    x = new double[dataValues.Count];
                    y = new double[dataValues.Count];
                    // Storm timestamps count from DateTime(1, 1, 1). Subtracting this origin gives
                    // the elapsed time, so a value stamped 0001-01-01 02:30 lands 2.5 hours after
                    // dateTimeOffset.
                    var stormTimeOrigin = new DateTime(1, 1, 1);
                    foreach (var dataValue in dataValues)
                    {
                        x[index] = dateTimeOffset.Add(dataValue.DateTime - stormTimeOrigin).ToOADate();
                        y[index] = dataValue.Value;
                        index++;
                    }
                    result = true;
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }

            return result;
        }

        /// <summary>
        /// Only the .sim file counts; a missing .simText file does not make the run empty. Any
        /// exception from the path or file check reports no data.
        /// </summary>
        public override bool HasData()
        {
            try
            {
                return File.Exists(TempFolderPath + ID + ".sim");
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Gets the simulation summary.
        /// </summary>
        /// <param name="glyph">The glyph.</param>
        /// <param name="childGlyph">The child glyph.</param>
        /// <returns></returns>
        public SimulationSummary GetSimulationSummary(Glyph glyph, Glyph childGlyph)
        {
            //Check parent first then with child
            var result = SimulationSummary.FirstOrDefault(item => item.GlyphId == glyph.Id && (childGlyph != null ? item.ChildGlyphId == childGlyph.Id : true));
            // Reached only when a childGlyph was given and no summary matched it; the glyph's
            // summary with no child is then used instead.
            if (result == null)
            {
                result = SimulationSummary.FirstOrDefault(item => item.GlyphId == glyph.Id && item.ChildGlyphId == null);
            }

            return result;
        }

        /// <summary>
        /// Gets the simulation summary.
        /// </summary>
        /// <param name="parentID">The parent ID.</param>
        /// <returns></returns>
        public List<SimulationSummary> GetSimulationSummary(Guid parentID)
        {
            // Returns every summary of the glyph, whatever its ChildGlyphId, in collection order.
            return SimulationSummary.Where(item => item.GlyphId == parentID).ToList();
        }

        /// <summary>
        /// Adds the simulation summary.
        /// </summary>
        /// <param name="simulationSummary">The simulation summary.</param>
        public void AddSimulationSummary(SimulationSummary simulationSummary)
        {
            // Only changes the in-memory collection, loading stored results first if they are not
            // loaded yet. SaveSimulationResults must be called to persist the change.
            SimulationSummary.Add(simulationSummary);
        }

        /// <summary>
        /// Both collections are reset to empty first, so missing or unreadable files leave empty
        /// collections, never null. A failure on the .simText file keeps whatever .sim produced. No
        /// separator is inserted between TempFolderPath and ID.
        /// </summary>
        private void LoadSimulationResults()
        {
            try
            {
                _simulationSummary = new MTObservableCollection<SimulationSummary>();
                _simulationTextSummary = new MTObservableCollection<SimulationTextSummary>();
                var filename = TempFolderPath + ID;
                object loadedObject;
                if (File.Exists(filename + ".sim"))
                {
                    loadedObject = VALRENO.Functions.OpenCompressedObject<MTObservableCollection<SimulationSummary>>(filename + ".sim", null);
                    // A null load keeps the empty collection that was just created.
                    if (loadedObject != null)
                    {
                        _simulationSummary = (MTObservableCollection<SimulationSummary>)loadedObject;
                    }
                }
                if (File.Exists(filename + ".simText"))
                {
                    loadedObject = VALRENO.Functions.OpenCompressedObject<MTObservableCollection<SimulationTextSummary>>(filename + ".simText", null);
                    if (loadedObject != null)
                    {
                        _simulationTextSummary = (MTObservableCollection<SimulationTextSummary>)loadedObject;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc.ToString());
            }
        }

        /// <summary>
        /// Reading the properties here loads the existing files first if needed. If the .sim save
        /// throws, the .simText save is skipped and the error is only logged.
        /// </summary>
        public void SaveSimulationResults()
        {
            try
            {
                VALRENO.Functions.SaveCompressedObject<ObservableCollection<SimulationSummary>>(TempFolderPath + ID + ".sim", SimulationSummary, null);
                VALRENO.Functions.SaveCompressedObject<ObservableCollection<SimulationTextSummary>>(TempFolderPath + ID + ".simText", SimulationTextSummary, null);
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc.ToString());
            }
        }

        /// <summary>
        /// Each property access creates what is missing: the summaries load from file before being
        /// cleared, and a writer is built if none exists.
        /// </summary>
        public override void ClearSimulationResults()
        {
            SimulationSummary.Clear();
            SimulationTextSummary.Clear();
            ArrayWriter.Clear();
            base.ClearSimulationResults();
        }

        /// <summary>
        /// Scenarios that are not SWMM produce a RunGroupOtthymo. Each call makes a group with a
        /// fresh Id, copying the run's Scenario and Name.
        /// </summary>
        public override RunGroup ConvertToRunGroup()
        {
            RunGroup runGroup;
            if (!(Scenario is ScenarioSWMM))
            {
                runGroup = new RunGroupOtthymo();
            }
            else
            {
                runGroup = new RunGroupSWMM();
            }
            runGroup.Id = Guid.NewGuid();
            runGroup.Scenario = Scenario;
            runGroup.Name = Name;

            var scenarioSWMM = Scenario as ScenarioSWMM;
            var runGroupSWMM = runGroup as RunGroupSWMM;

            // A non-null scenarioSWMM means the RunGroupSWMM branch was taken, so runGroupSWMM is
            // not null here. Runs without an entry in DatesOptions keep the group's default dates.
            if ((scenarioSWMM != null) && (scenarioSWMM.SwmmOptions.DatesOptions.ContainsKey(this)))
            {
                var datesOption = scenarioSWMM.SwmmOptions.DatesOptions[this];
                runGroupSWMM.StartAnalysisOn = datesOption.StartAnalysisOn;
                runGroupSWMM.StartReportingOn = datesOption.StartReportingOn;
                runGroupSWMM.EndAnalysisOn = datesOption.EndAnalysisOn;
                runGroupSWMM.StartSweepingOn = datesOption.StartSweepingOn;
                runGroupSWMM.EndSweepingOn = datesOption.EndSweepingOn;
                runGroupSWMM.AntecedentDryDays = datesOption.AntecedentDryDays;
            }

            return runGroup;
        }
    }
}
