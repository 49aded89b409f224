/*
 * Runs a hydrological simulation over a scenario's graph of glyphs and wraps the QUALHYMO native
 * library as one engine for it. ProcessGlyphs.Run collects the leaf glyphs and the selected run
 * groups. For each run it clears the results, calls InitializeRun, and walks up from every leaf so
 * that each glyph executes through ExecuteCommand only after all of its parents, then saves the
 * results. Subclasses fill in the hooks, called in the order Initialize, then per run
 * InitializeRun, ExecuteCommand for each glyph and CleanUp. Qualhymo sends climate files and
 * commands to the DLL, maps glyph outflows to the DLL's numbered data slots so children can refer
 * to their parents' flows, and reads each outflow back into simulation summaries.
 */
using System;
using System.Collections.Generic;      
using GIS.BusinessObjects;
using ESRI.ArcGIS.Carto;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo;
using System.Runtime.InteropServices;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using ESRI.ArcGIS.Geometry;
using ThirdParty.Logger;
using System.Data;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Qualhymo;

namespace VO3.Wrapper
{
    /// <summary>
    /// Base engine: holds the run loop, progress counters and file offsets, and leaves the
    /// engine-specific work to virtual hooks.
    /// </summary>
    public class ProcessGlyphs : RunInterface
    {
        /// <summary>
        /// Glyphs already executed in the current run, so a parent shared by several children runs
        /// only once; cleared at the start of each run.
        /// </summary>
        protected List<Glyph> _processedGlyph = new List<Glyph>();
        protected IRunSimulationSummary _currentRun;
        protected Project _project;
        private Scenario _scenario;
        /// <summary>
        /// Progress denominator: the per-run count of glyph visits multiplied by the number of
        /// selected runs.
        /// </summary>
        protected int _totalGlyphsNodesToProcess;
        protected int _currentProcessGlyphCounter;
        /// <summary>
        /// Set by subclasses; the base class only reads the stream lengths before and after each
        /// glyph to record the byte range of that glyph's output.
        /// </summary>
        protected StreamReader _readDetail;
        protected StreamReader _readSummary;
        protected bool _stopProcessing;
        protected bool _sucessfullRun;
        /// <summary>
        /// Execution order number given to glyphs in continuous runs; restarts at 1 for every run.
        /// </summary>
        private int _glyphSequence = 1;
        /// <summary>
        /// Zero-based position of the current run in the selected list; Qualhymo uses it to pick
        /// the matching input file of each rain gauge.
        /// </summary>
        private int _runNumber;


        public string CurrentCommand { get; protected set; }

        public int PercentageComplete
        {
            get
            {
                // Integer division truncates: 2 of 3 nodes done gives 200 / 3 = 66. Stays 0 while
                // the total is 0, which avoids a divide by zero.
                int result = 0;
                if (_totalGlyphsNodesToProcess != 0)
                {
                    result = (_currentProcessGlyphCounter * 100) / _totalGlyphsNodesToProcess;
                }
                return result;
            }
        }

        public bool StopProcess
        {
            // Checked at the start of each glyph visit; once set, the remaining glyphs are
            // skipped, but the run loop still goes on to save results.
            get { return _stopProcessing; }
            set { _stopProcessing = value; }
        }

        public bool SucessfullRun
        {
            // True only when Run got through every selected run without an exception.
            get { return _sucessfullRun; }
        }

        protected ProcessGlyphs(Scenario scenario)
        {
            // The project is kept for the project type check in Run.
            _project = scenario.Project;
            _scenario = scenario;
        }

        public void Run()
        {

            List<Glyph> rootGlyphs = new List<Glyph>();
            try
            {
                // Progress restarts from zero on each call.
                _totalGlyphsNodesToProcess = 0;
                _currentProcessGlyphCounter = 0;
                this.Initialize();
                foreach (Glyph glyph in _scenario.Glyphs)
                {
                    //Only start process at the lowest Glyph level
                    if (glyph.ChildGlyphs.Count == 0)
                    {
                        // Leaves are glyphs without children; recursion from each leaf up through
                        // its parents reaches every glyph connected to it.
                        rootGlyphs.Add(glyph);
                        // Each leaf adds itself plus its ancestors along every path. A leaf with
                        // two parents that have no parents adds 1 + 2 = 3, and an ancestor reached
                        // by two paths is counted twice.
                        _totalGlyphsNodesToProcess += 1 + CountAllParentGlyphs(glyph);
                    }
                }

                List<IRunSimulationSummary> runs = new List<IRunSimulationSummary>();

                // Otthymo and Qualhymo projects both take run groups of type RunGroupOtthymo from
                // the active project, keeping only the selected ones of this scenario.
                if (_project.Type == ProjectType.Otthymo || _project.Type == ProjectType.Qualhymo)
                {
                    foreach (RunGroupOtthymo runGroup in Project.ActiveProject.RunGroups.OfType<RunGroupOtthymo>())
                    {
                        if (runGroup.IsSelected && runGroup.Scenario == _scenario)
                        {
                            runs.Add(runGroup);
                        }

                    }
                }
                else if (_project.Type == ProjectType.ContinuousOtthymo)
                {
                    foreach (RunGroupContinuousOtthymo runGroup in Project.ActiveProject.RunGroups.OfType<RunGroupContinuousOtthymo>())
                    {
                        if (runGroup.IsSelected && runGroup.Scenario == _scenario)
                        {
                            runs.Add(runGroup);
                        }
                    }
                }

                // Scales the per-run count by the number of runs: 3 nodes and 2 runs give 6. With
                // no selected run the total is 0 and no glyph executes.
                _totalGlyphsNodesToProcess *= runs.Count;

                // Reset before any run, so outputs from an earlier call do not survive.
                _scenario.OutputSummary = null;
                _scenario.OutputDetailed = null;

                foreach (var run in runs)
                {
                    _currentRun = run;
                    // The run's position in the list becomes the run number passed to
                    // ExecuteCommand.
                    _runNumber = runs.IndexOf(run);
                    _currentRun.ClearSimulationResults();


                    //Clear Processed glyph
                    _processedGlyph.Clear();
                    
                    _glyphSequence = 1;

                    // Must come after the results are cleared and before any glyph executes;
                    // Qualhymo opens its output file and sends LID here.
                    this.InitializeRun();

                    //For each glyph run the command associated with the glyph
                    foreach (Glyph glyph in rootGlyphs)
                    {
                        this.Run(glyph);
                    }

                    //We need to clean up for the QHYMO in order to run the RO3 on the entire data. Likewise for RO3 we need to clean to get the daily files as input for the continous simulation
                    if (this is ContinuousOtthymo)
                    {
                        CurrentCommand = "Summrizing water balance results ...";

                        // Continuous runs clean up inside the loop, so their files are complete
                        // before LoadSimulationResults reads them; other engines clean up once, in
                        // the finally block.
                        this.CleanUp();

                        (_currentRun as RunGroupContinuousOtthymo).LoadSimulationResults();
                    }

                    // Saved once per run, after every leaf of that run has been walked.
                    _currentRun.SaveSimulationResults();
                }

                _sucessfullRun = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; callers see a failure only through
                // SucessfullRun staying false.
                Logger.Log.Debug(ex);
            }
            finally
            {
                //For the Continuous runs, The clean is not get a new files
                if (!(this is ContinuousOtthymo))
                {
                    // Runs even after an exception, so the subclass can close its readers and
                    // delete its temporary files.
                    this.CleanUp();
                }

                // Clear Processed and Activated glyphs
                _processedGlyph.Clear();
                // With these references cleared, each instance serves one Run call.
                _currentRun = null;
                _project = null;
                _scenario = null;
            }
        }

        /// <summary>
        /// Run single glyph
        /// </summary>
        /// <param name="glyph"></param>
        private void Run(Glyph glyph)
        {
            //Return if Stop Otthymo run
            if (_stopProcessing)
                return;

            //Loop through the activated parents
            foreach (var parentToProcess in glyph.ParentGlyphs)
            {
                // Depth-first: every unprocessed parent runs before this glyph, so its inputs
                // already exist in the engine when the glyph's command refers to them.
                if (!_processedGlyph.Contains(parentToProcess))
                    this.Run(parentToProcess);
            }

            //Execute command and write main output
            CurrentCommand = glyph.GetType().Name + " - " + glyph.NHYD + " - " + glyph.Name;
            // Offsets stay 0 when a subclass opens no reader; Qualhymo opens only the detail
            // reader, so its summary offsets remain 0.
            long detailStartOffset = 0;
            long detailEndOffset = 0;
            long summaryStartOffset = 0;
            long summaryEndOffset = 0;
            VO3.BusinessObjects.SimulationTextSummary simulationTextSummary = new VO3.BusinessObjects.SimulationTextSummary();
            simulationTextSummary.GlyphID = glyph.Id;
            // The file length before the command marks where this glyph's output begins.
            if (_readDetail != null)
                detailStartOffset = _readDetail.BaseStream.Length;
            if (_readSummary != null)
                summaryStartOffset = _readSummary.BaseStream.Length;

            //For COtthymo we need to process by case
            if (this is ContinuousOtthymo && !(glyph is Raingauge))
            {
                // Raingauge glyphs get no sequence number, so the numbers count only the other
                // glyphs, in execution order.
                glyph.RunSequence = _glyphSequence;
                _glyphSequence++;
            }
            // Goes through the overload that adds the current run number.
            this.ExecuteCommand(glyph);


            if (_readDetail != null)
                detailEndOffset = _readDetail.BaseStream.Length;
            if (_readSummary != null)
                summaryEndOffset = _readSummary.BaseStream.Length;
            // A byte range is kept only when the detail file has content; continuous run groups
            // are skipped here.
            if (detailEndOffset > 0)
            {   
                //For the Continuous projects we are now summarizing the results. called after each run and also Used as to support Reload
                if (!(_currentRun is RunGroupContinuousOtthymo))
                {
                    _currentRun.SimulationTextSummary.Add(new VO3.BusinessObjects.SimulationTextSummary()
                    {
                        GlyphID = glyph.Id,
                        DetailStartOffset = detailStartOffset,
                        DetailEndOffset = detailEndOffset,
                        SummaryStartOffset = summaryStartOffset,
                        SummaryEndOffset = summaryEndOffset
                    });
                }
            }
            // Counted after execution, so progress reflects completed glyphs.
            _currentProcessGlyphCounter++;

            // Add to processed Glyphs
            _processedGlyph.Add(glyph);
        }

        /// <summary>
        /// Hooks called by Run: Initialize once per call, InitializeRun once per run,
        /// ExecuteCommand for each glyph and CleanUp at the end. The base versions do nothing.
        /// </summary>
        protected virtual void Initialize() { }
        protected virtual void InitializeRun() { }
        protected virtual void CleanUp() { }
        /// <summary>
        /// The single-argument form forwards the current run index, so subclasses only need to
        /// override the two-argument form.
        /// </summary>
        protected virtual void ExecuteCommand(Glyph glyph) { this.ExecuteCommand(glyph, _runNumber); }
        protected virtual void ExecuteCommand(Glyph glyph, int runNumber) { }


        protected string NormalizeString(string value, int length)
        {
            // Fixed-width field: "ABCDE" with length 3 gives "ABC", and "AB" with length 4 gives
            // "AB" followed by two spaces.
            if (value.Length > length)
                return value.Substring(0, length);
            else
                return value.PadRight(length);
        }


        #region Helper Methods
        /// <summary>
        /// Recursive count of ancestors along every path: a glyph with parents P and Q, where P has
        /// one parent, gives 2 + 1 + 0 = 3.
        /// </summary>
        private int CountAllParentGlyphs(Glyph glyph)
        {
            int count;

            count = glyph.ParentGlyphs.Count;
            foreach (Glyph parentGlyph in glyph.ParentGlyphs)
            {
                count += CountAllParentGlyphs(parentGlyph);
            }

            return count;
        }
        #endregion
        
    }

    /// <summary>
    /// Engine that drives the QUALHYMO DLL: each glyph's parameters are written as text to the
    /// detail file, then run as a numbered command whose output flow sits in a DLL data slot.
    /// </summary>
    public class Qualhymo : ProcessGlyphs
    {
        /// <summary>
        /// Typed reference to the same scenario as the base class field.
        /// </summary>
        private ScenarioQualhymo _scenario;

        /// <summary>
        /// Key is (glyph id, child glyph id), or a Guid built from the child index when that child
        /// doesn't exist; the value is the DLL data slot holding that outflow.
        /// </summary>
        private Dictionary<KeyValuePair<Guid, Guid>, int> _glyphIndex = new Dictionary<KeyValuePair<Guid, Guid>, int>();
        /// <summary>
        /// Next free DLL data slot, starting at 1. AddDataIndex and the ADD loop move it forward;
        /// InitializeRun clears the map but does not reset this counter.
        /// </summary>
        private int _currentDataIndex = 1;
        /// <summary>
        /// Temporary files created in Initialize and deleted in CleanUp.
        /// </summary>
        private List<string> _outFile = new List<string>();
        /// <summary>
        /// Climate files of the rain gauges in use; a file's position in this list fixes its DLL
        /// device number.
        /// </summary>
        private List<ClimateData> _climateData = new List<ClimateData>();
        /// <summary>
        /// Storm last sent with START, so consecutive zones on the same storm do not send it again.
        /// </summary>
        private ClimateData _currentRain;

        private enum QUALHYMOCOMMANDS
        {
            /// <summary>
            /// The numeric values are the command IDs sent to the DLL. An explicit value restarts
            /// the count, so after PRINTSPAN = 4 come PLOTSPAN 5, ADD 6, POND 7 and REACH 8.
            /// </summary>
            START = 1, STORE, GENERATE, DUHYD = 22, SHIFTHYD, AREA, PRINTSPAN = 4, PLOTSPAN, ADD, POND, REACH,
            CALIBRATE, POLLUTANTSERIES, SPLITSERIES, DUMPPRINT, EXCEEDANCECURVES, DUMPPLOT, SHEAR1, MAXFLW, SERIESSTATS, PRINTFLOWS,
            ROUTERESERVOIR, SCANSERIES, LID, FINISH
        }

        #region Import methods from QUALHYMO DLL

        /// <summary>
        /// StdCall entry points; float arrays are passed as native arrays, and POPFLOW fills the
        /// caller's array.
        /// </summary>
        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void QUALINIT(string outfile);

        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void WRITEF(string outfile);

        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void OPENFILE(string file, ref int deviceID);

        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void EXECUTE(ref int CommandID, ref int nData, float[] fDataArray);

        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void POPFLOW(ref int flowID, ref int size, float[] fDataArray);

        [DllImport("QualhymoDLL.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void FLOWSIZE(ref int flowID, ref int size, ref float timestep);
        #endregion

        public Qualhymo(Scenario scenario)
            : base(scenario)
        {
            _scenario = (ScenarioQualhymo)scenario;
        }

        private static void InitializeQualhymo(string outfile)
        {
            // Padded to 255 characters, the same fixed length used for every path passed to the
            // DLL here.
            QUALINIT(outfile.PadRight(255));
        }

        #region Initialize / Cleanup
        protected override void Initialize()
        {
            foreach (RainGauge raingauge in _scenario.RainGauges)
            {
                // Only gauges used by at least one Zone glyph add climate files.
                if (_scenario.Glyphs.OfType<Zone>().FirstOrDefault(item => item.RainGauge == raingauge) != null)
                {
                    foreach (InputFile climateFile in raingauge.InputFiles)
                    {
                        ClimateData climateData = (ClimateData)climateFile;
                        _climateData.Add(climateData);
                    }
                }
            }

            string tempFile;
            foreach (ClimateData climateData in _climateData)
            {
                // Unique file name in the system temp folder, one per climate file.
                tempFile = Path.GetTempPath() + Guid.NewGuid().ToString();
                climateData.ExportAESFile(tempFile);
                // Device numbers start at 9 and follow list position: the first file is 9, the
                // second 10. InitializeStorm computes IRAIN the same way.
                OpenFileDevice(tempFile, _climateData.IndexOf(climateData) + 9);
                _outFile.Add(tempFile);
            }

            //Temperature
            if (_scenario.Temperature != null)
            {
                tempFile = Path.GetTempPath() + Guid.NewGuid().ToString();
                _scenario.Temperature.ExportAESFile(tempFile);
                // The temperature series, when present, always uses device 8.
                OpenFileDevice(tempFile, 8);
                _outFile.Add(tempFile);
            }
        }

        protected override void InitializeRun()
        {
            float[] parameters = null;
            _currentRain = null;

            // The map is cleared for each run so outflows can be registered again without
            // duplicate keys.
            _glyphIndex.Clear();

            // Create file for output (if doesn't exists)
            String tempPath = _currentRun.TempFolderPath;
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // Joined by plain concatenation, so TempFolderPath must end with a directory
            // separator.
            String outputFile = tempPath + @"scenariodetail.txt";
            InitializeQualhymo(outputFile);

            // Open detail output file
            _readDetail = new StreamReader(new FileStream(outputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            // LID
            if (_scenario.LIDControls.Count > 0)
            {
                // LID is written and executed before any glyph command of the run.
                WriteOutput(QUALHYMOCOMMANDS.LID.ToString(), _scenario.GenerateLIDOutput(out parameters));
                ExecuteCommand(QUALHYMOCOMMANDS.LID, parameters);
            }
        }

        protected override void CleanUp()
        {
            // DUHYD is sent with an empty parameter array, so the length passed is 0.
            ExecuteCommand(QUALHYMOCOMMANDS.DUHYD, new float[0]);

            if (_readDetail != null)
            {
                // Closes only the detail reader opened in InitializeRun.
                _readDetail.Close();
            }

            foreach (String file in _outFile)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            _outFile.Clear();
        }
        #endregion

        private static void ExecuteCommand(QUALHYMOCOMMANDS command, float[] parameters)
        {
            // The enum's numeric value is the command ID, and the array length tells the DLL how
            // many values to read.
            int commandId = Convert.ToInt32(command);
            int length = parameters.Length;
            EXECUTE(ref commandId, ref length, parameters);
        }

        private static void PopulateFlowArray(int flowID, int size, float[] fDataArray)
        {
            // Copies the values into locals because the native signatures take references.
            POPFLOW(ref flowID, ref size, fDataArray);
        }

        private static void GetFlowSize(int flowID, ref int size, ref float timestep)
        {
            FLOWSIZE(ref flowID, ref size, ref timestep);
        }

        private static void OpenFileDevice(string file, int deviceID)
        {
            // The path is padded to the fixed 255-character length, the same as in
            // InitializeQualhymo.
            OPENFILE(file.PadRight(255), ref deviceID);
        }

        private static void WriteOutput(string command, string output)
        {
            if (!string.IsNullOrEmpty(command))
            {
                // When a command name is given, the text is framed by 80-dash lines with the name
                // on the first line.
                WRITEF(string.Empty.PadRight(80, '-'));
                WRITEF(command.PadRight(80));
            }
            // Splits on CR and LF separately, so a CRLF pair yields an empty entry, and the loop
            // below writes nothing for it.
            foreach (string commandOutputLine in output.Split(Environment.NewLine.ToCharArray()))
            {
                string currentLine = commandOutputLine;
                // Breaks long lines into 60-character chunks: a 130-character line gives 60, 60,
                // then 10 padded to 60.
                while (currentLine.Length > 0)
                {
                    string lineOut1;
                    if (currentLine.Length > 60)
                    {
                        lineOut1 = currentLine.Substring(0, 60);
                        currentLine = currentLine.Substring(60);
                    }
                    else
                    {
                        lineOut1 = currentLine.PadRight(60);
                        currentLine = string.Empty;
                    }
                    // Each chunk is right-aligned in 80 columns, which puts 20 spaces before it.
                    WRITEF(lineOut1.PadLeft(80));
                }
            }
            if (!string.IsNullOrEmpty(command))
            {
                WRITEF(string.Empty.PadRight(80, '-'));
            }
        }

        private void InitializeStorm(ClimateData climateData)
        {
            // START is sent only when the storm changes.
            if (_currentRain != climateData)
            {
                _currentRain = climateData;
                // Matches the device number given to this file in Initialize: list position plus
                // 9.
                _scenario.Start.IRAIN = _climateData.IndexOf(climateData) + 9;
                // PreQuali is sent as format 1; any other format is sent as its enum value.
                _scenario.Start.RainFileFormat = climateData.Format == InputFileFormat.PreQuali ? 1 : Convert.ToInt32(climateData.Format);
                // Called before Builder is read, the same order used for glyphs in ExecuteCommand.
                _scenario.Start.GenerateParameters();
                WriteOutput(QUALHYMOCOMMANDS.START.ToString(), _scenario.Start.Builder.ToString());
                ExecuteCommand(QUALHYMOCOMMANDS.START, _scenario.Start.GenerateParameters());
            }
        }

        #region Glyph Helper Methods
        private QUALHYMOCOMMANDS GetCommand(Glyph glyph)
        {
            // Gives the command name used as the header in the detail text; a glyph type not
            // listed gets the GENERATE header.
            QUALHYMOCOMMANDS command = QUALHYMOCOMMANDS.GENERATE;
            if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Generate)
                command = QUALHYMOCOMMANDS.GENERATE;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Pond)
                command = QUALHYMOCOMMANDS.POND;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.RouteReservoir)
                command = QUALHYMOCOMMANDS.ROUTERESERVOIR;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Add)
                command = QUALHYMOCOMMANDS.ADD;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Split)
                command = QUALHYMOCOMMANDS.SPLITSERIES;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Reach)
                command = QUALHYMOCOMMANDS.REACH;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.ExceedanceCurves)
                command = QUALHYMOCOMMANDS.EXCEEDANCECURVES;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Shear)
                command = QUALHYMOCOMMANDS.SHEAR1;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.PollutantRates)
                command = QUALHYMOCOMMANDS.POLLUTANTSERIES;
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Store)
                command = QUALHYMOCOMMANDS.STORE;
            return command;
        }

        protected override void ExecuteCommand(Glyph glyph, int currentRunNumber)
        {
            VO3.BusinessObjects.Qualhymo.Commands.Generate generateGlyph;
            VO3.BusinessObjects.Qualhymo.Commands.Pond stormWaterPond;
            VO3.BusinessObjects.Qualhymo.Commands.Add add;
            VO3.BusinessObjects.Qualhymo.Commands.Split split;
            VO3.BusinessObjects.Qualhymo.Commands.RouteReservoir reserviorControl;
            VO3.BusinessObjects.Qualhymo.Commands.Reach reachGlyph;
            VO3.BusinessObjects.Qualhymo.Commands.ExceedanceCurves exceedenceCurves;
            VO3.BusinessObjects.Qualhymo.Commands.Shear shear;
            VO3.BusinessObjects.Qualhymo.Commands.PollutantRates ratesCalculate;
            VO3.BusinessObjects.Qualhymo.Commands.Store store;
            float[] parameters;
            string parentSequence = string.Empty;

            //Initialize Storm Data
            if (glyph is Zone)
            {
                // The run number selects which of the gauge's input files is the storm for this
                // run.
                ClimateData climateData = ((Zone)glyph).RainGauge.InputFiles[currentRunNumber] as ClimateData;
                this.InitializeStorm(climateData);
            }

            // The generated array supplies the command values; the slots set below are overwritten
            // with DLL data indexes.
            parameters = glyph.GenerateParameters();
            WriteOutput(this.GetCommand(glyph).ToString(), glyph.Builder.ToString());

            if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Generate)
            {
                generateGlyph = (VO3.BusinessObjects.Qualhymo.Commands.Generate)glyph;
                // Slot 0 receives a new data index for the generated flow, which is then read
                // back.
                parameters[0] = AddDataIndex(glyph, 0);
                ExecuteCommand(QUALHYMOCOMMANDS.GENERATE, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Pond)
            {
                stormWaterPond = (VO3.BusinessObjects.Qualhymo.Commands.Pond)glyph;
                parameters[0] = AddDataIndex(glyph, 0);
                // Pond: slot 0 is the new output, and slot 2 is the parent's outflow toward this
                // glyph.
                parameters[2] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                ExecuteCommand(QUALHYMOCOMMANDS.POND, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.RouteReservoir)
            {
                reserviorControl = (VO3.BusinessObjects.Qualhymo.Commands.RouteReservoir)glyph;
                // RouteReservoir: the parent's outflow goes in slot 0, and the new output in slot
                // 1.
                parameters[0] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                parameters[1] = AddDataIndex(glyph, 0);
                ExecuteCommand(QUALHYMOCOMMANDS.ROUTERESERVOIR, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Add)
            {
                add = (VO3.BusinessObjects.Qualhymo.Commands.Add)glyph;
                // Parents are sorted by NHYD, so the order of additions is the same on every run.
                List<Glyph> orderedGlyphs = new List<Glyph>(glyph.ParentGlyphs.OrderBy(item => item.NHYD).Distinct());

                // Pairwise sum: with parents at slots 4, 5, 6 and a counter of 7, the loop adds
                // 4+5 into 7, then 7+6 into 8, leaving the counter at 9.
                parameters[2] = GetDataIndex(orderedGlyphs[0], glyph);

                for (int i = 1; i < orderedGlyphs.Count; i++)
                {
                    parameters[0] = _currentDataIndex;
                    parameters[3] = GetDataIndex(orderedGlyphs[i], glyph);
                    ExecuteCommand(QUALHYMOCOMMANDS.ADD, parameters);
                    parameters[2] = _currentDataIndex++;
                }
                // Steps the counter back onto the last sum, so AddDataIndex registers that sum as
                // this glyph's output instead of an unused slot. With a single parent no ADD runs,
                // and the parent's index is registered as this glyph's output.
                if (orderedGlyphs.Count > 1)
                {
                    _currentDataIndex--;
                    FillGlyphOutFlow(glyph, AddDataIndex(glyph, 0));
                }
                else
                {
                    DuplicateDataIndex(orderedGlyphs[0], glyph, 0);
                    FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
                }
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Split)
            {
                split = (VO3.BusinessObjects.Qualhymo.Commands.Split)glyph;
                parameters[0] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                // With MajorFirst, child 1's index goes in slot 1 and child 0's in slot 3;
                // otherwise child 0 is in slot 1. Both outflows get new summaries, since reuse is
                // off.
                parameters[1] = AddDataIndex(glyph, split.MajorFirst ? 1 : 0); 
                parameters[3] = AddDataIndex(glyph, split.MajorFirst ? 0 : 1); 
                ExecuteCommand(QUALHYMOCOMMANDS.SPLITSERIES, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0), 0, false);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 1), 1, false);
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Reach)
            {
                reachGlyph = (VO3.BusinessObjects.Qualhymo.Commands.Reach)glyph;
                // Slot 0 is the reach output; headwater inputs fill slots from 3 upward.
                int index = 3;
                parameters[0] = AddDataIndex(glyph, 0);
                foreach (Glyph headWater in reachGlyph.HeadwaterSources)
                {
                    parameters[index++] = GetDataIndex(headWater, glyph);
                }
                foreach (Glyph distributed in reachGlyph.DistributedSources)
                {
                    parameters[++index] = GetDataIndex(distributed, glyph);
                }
                ExecuteCommand(QUALHYMOCOMMANDS.REACH, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.ExceedanceCurves)
            {
                exceedenceCurves = (VO3.BusinessObjects.Qualhymo.Commands.ExceedanceCurves)glyph;
                // The glyph itself chooses which slot receives the input index.
                parameters[exceedenceCurves.InParameterIndex] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                ExecuteCommand(QUALHYMOCOMMANDS.EXCEEDANCECURVES, parameters);
                // No new flow is produced; this glyph's outflow is registered under the parent's
                // slot, so children read the same series.
                DuplicateDataIndex(glyph.ParentGlyphs[0], glyph, 0);
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Shear)
            {
                shear = (VO3.BusinessObjects.Qualhymo.Commands.Shear)glyph;
                parameters[0] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                ExecuteCommand(QUALHYMOCOMMANDS.SHEAR1, parameters);
                // Shear also passes its parent's series on, under the parent's slot.
                DuplicateDataIndex(glyph.ParentGlyphs[0], glyph, 0);
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.PollutantRates)
            {
                ratesCalculate = (VO3.BusinessObjects.Qualhymo.Commands.PollutantRates)glyph;
                // Runs with the generated values only and registers no data index for its output.
                ExecuteCommand(QUALHYMOCOMMANDS.POLLUTANTSERIES, parameters);
            }
            else if (glyph is VO3.BusinessObjects.Qualhymo.Commands.Store)
            {
                store = (VO3.BusinessObjects.Qualhymo.Commands.Store)glyph;
                parameters[0] = AddDataIndex(glyph, 0);
                // The store's flow file is opened as device 99 before STORE runs.
                OpenFileDevice(store.FlowFile, 99);
                ExecuteCommand(QUALHYMOCOMMANDS.STORE, parameters);
                FillGlyphOutFlow(glyph, GetDataIndex(glyph, 0));
            }
        }

        protected int GetDataIndex(Glyph glyph, int childIndex)
        {
            int index = -1;

            Glyph child = childIndex < glyph.ChildGlyphs.Count ? glyph.ChildGlyphs[childIndex] : null;
            KeyValuePair<Guid, Guid> key = new KeyValuePair<Guid, Guid>(
                glyph.Id, child == null ? new Guid(String.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : child.Id);
            if (_glyphIndex.ContainsKey(key))
            {
                index = _glyphIndex[key];
            }
            else
            {
                // If the exact key is missing, any slot registered for the same glyph is used, in
                // the dictionary's enumeration order.
                foreach (KeyValuePair<Guid, Guid> k in _glyphIndex.Keys)
                {
                    if (k.Key == glyph.Id)
                    {
                        index = _glyphIndex[k];
                        break;
                    }
                }
            }
            if (index == -1)
            {
                // Thrown when the glyph has no slot at all, such as a parent that has not run in
                // this run.
                throw new Exception("Unable to find data index in glyph.");
            }
            return index;
        }

        protected int GetDataIndex(Glyph glyph, Glyph childGlyph)
        {
            // Uses the child's position among the glyph's children; IndexOf returns -1 when it is
            // not a child.
            return GetDataIndex(glyph, glyph.ChildGlyphs.IndexOf(childGlyph));
        }

        protected int AddDataIndex(Glyph glyph, int childIndex)
        {
            Glyph child = glyph.ChildGlyphs.Count > childIndex ? glyph.ChildGlyphs[childIndex] : null;
            KeyValuePair<Guid, Guid> key = new KeyValuePair<Guid, Guid>(
                glyph.Id, child == null ? new Guid(String.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : child.Id);
            // Dictionary.Add throws on a duplicate key, so an outflow can be registered only once
            // per run.
            _glyphIndex.Add(key, _currentDataIndex);
            // Returns the assigned slot and moves the counter past it.
            return _currentDataIndex++;
        }

        protected void DuplicateDataIndex(Glyph sourceGlyph, Glyph destinationGlyph, int childIndex)
        {
            Glyph child = destinationGlyph.ChildGlyphs.Count > childIndex ? destinationGlyph.ChildGlyphs[childIndex] : null;
            KeyValuePair<Guid, Guid> key = new KeyValuePair<Guid, Guid>(
                destinationGlyph.Id, child == null ? new Guid(String.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : child.Id);
            // Aliases the destination's outflow to the slot that the source passes to the
            // destination.
            _glyphIndex.Add(key, this.GetDataIndex(sourceGlyph, destinationGlyph));
        }

        /// <summary>
        /// In charge of creating SimulationResults and SimulationSummary objects for each outFlow
        /// </summary>
        /// <param name="parentGlyph">Current glyph</param>
        /// <param name="dataIndex">Out index to readjust data</param>
        /// <param name="childIndex">Child index</param>
        /// <param name="reuseSimulationResult">Whether an existing summary for this outflow is reused</param>
        private void FillGlyphOutFlow(Glyph parentGlyph, int dataIndex, int childIndex = 0, bool reuseSimulationResult = true)
        {   

            // OutputFlow of parent HGL
            SimulationSummaryQualhymo simulationSummaryOut = null;           

            // Filled by the DLL with the number of values and the time step of the flow at
            // dataIndex.
            int Size = 0;
            float TimeStep = 0;

            // With reuse on, an existing summary for the same glyph and child is updated instead
            // of a new one being added.
            if (reuseSimulationResult)
                simulationSummaryOut = _currentRun.GetSimulationSummary(parentGlyph, (parentGlyph.ChildGlyphs.Count > childIndex ? parentGlyph.ChildGlyphs[childIndex] : null)) as SimulationSummaryQualhymo;

            if (simulationSummaryOut == null) // New one has to be created
                simulationSummaryOut = new SimulationSummaryQualhymo(_currentRun);

            simulationSummaryOut.NHYD = Convert.ToInt32(parentGlyph.NHYD);
            // The size is read first so the array can be allocated to match before POPFLOW fills
            // it.
            GetFlowSize(dataIndex, ref Size, ref TimeStep);         

            float[] flow = new float[Size];
            PopulateFlowArray(dataIndex, Size, flow);

            simulationSummaryOut.DT = TimeStep;
            simulationSummaryOut.GlyphId = parentGlyph.Id;
            simulationSummaryOut.StartDate = _scenario.Start.StartDate;
            simulationSummaryOut.OutFlow = flow;

            if (parentGlyph.ChildGlyphs.Count > childIndex)
                simulationSummaryOut.ChildGlyphId = parentGlyph.ChildGlyphs[childIndex].Id;
            else
                simulationSummaryOut.ChildGlyphId = null;

            // The factor is always 1.0 here.
            simulationSummaryOut.OutflowFactor = 1.0;
            // Stored under the flow type the hydrograph viewer asks of a water-quality glyph.
            simulationSummaryOut.FlowType = FlowType.Outflow;

            // Added only when not already in the list, so a reused summary is not added twice.
            if (_currentRun.SimulationSummary.IndexOf(simulationSummaryOut) < 0)
                _currentRun.SimulationSummary.Add(simulationSummaryOut);
        }
        #endregion
    }

    /// <summary>
    /// Picks the engine from the scenario's runtime type; returns null when none matches.
    /// </summary>
    public static class RunFactory
    {
        public static RunInterface CreateRunInterface(Scenario scenario)
        {
            RunInterface result = null;
            if (scenario is ScenarioOtthymo)
            {
                // The continuous check sits inside the Otthymo branch, so a continuous scenario is
                // recognised only if it is also a ScenarioOtthymo.
                if (scenario is ScenarioContinuousOtthymo)
                {
                    result = new ContinuousOtthymo(scenario);
                }
                else
                {
                    result = new Otthymo(scenario);
                }
            }
            else if (scenario is VO3.BusinessObjects.Qualhymo.ScenarioQualhymo)
            {
                result = new Qualhymo(scenario);
            }
            return result;
        }
    }
}
