/*
 * Drives a native hydrologic engine through P/Invoke to simulate one run of a scenario, one glyph
 * at a time. Initialize creates a scratch folder. InitializeRun starts an engine session and opens
 * readers on its summary and detail output. ExecuteCommand handles one glyph, and CleanUp finishes
 * the session and deletes the scratch folder. Glyphs pass hydrographs to each other through
 * numbered engine slots: before a command, the summary a parent stored for this glyph is pushed
 * into an input slot; after it, each output slot is read back into a SimulationSummaryOtthymo kept
 * on the current run under the glyph and child. The run's summary list is the shared state, so a
 * parent must be executed before its children.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Schema;
using VO3.Wrapper.Commands;

namespace VO3.Wrapper
{
    #region Using Directives

    #endregion

    /// <summary>
    /// This class simulate the VO2 application and process hydrologic
    /// computations 
    /// </summary>
    public class Otthymo : ProcessGlyphs
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Otthymo"/> class.
        /// </summary>
        /// <param name="scenario">The scenario.</param>
        public Otthymo(VO3.BusinessObjects.Scenario scenario)
            : base(scenario)
        {
            // The as-cast leaves _scenario null for any scenario that is not a ScenarioOtthymo;
            // Unit, DepthConversionFactor and every unit-dependent factor below are read through
            // it.
            _scenario = scenario as ScenarioOtthymo;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Initializes the simulator
        /// </summary>
        protected override void Initialize()
        {
            // A fresh GUID-named folder under the system temp path, ending in a separator so file
            // names can be appended by plain concatenation (default summary file, exported
            // storms); CleanUp deletes it with all its contents.
            _tempPath = Path.GetTempPath() + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar.ToString();
            if (!Directory.Exists(_tempPath))
            {
                Directory.CreateDirectory(_tempPath);
            }
        }

        /// <summary>
        /// Make change of the condition for simulating this run
        /// </summary>
        protected override void InitializeRun()
        {
            // The run's own folder holds the summary and detail output; file names are appended to
            // it directly, so it has to end with a directory separator.
            var tempPath = _currentRun.TempFolderPath;
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            //Generate input file for Otthymo
            //Initialize output
            var summaryFile = tempPath + "scenariosum.txt";
            var detailFile = tempPath + "scenariodetail.txt";
            // The water quality flag is 1 when the run has water quality data and 0 otherwise; the
            // same flag goes to the second initialisation and to the runoff commands in
            // ExecuteCommand.
            FOTTINIT(Convert.ToInt32(_scenario.Unit), "", summaryFile, detailFile, "", "", "", "", "",
                "", "", "", "", "", "", _currentRun.WaterQuality == null ? 0 : 1);

            //Start program with the ID of the scenario
            START(_currentRun.Name.Substring(0, Math.Min(29, _currentRun.Name.Length)).PadRight(30, ' '));
            // START and FINISH bracket a first session before the real one. START's name is cut to
            // 29 characters and padded to 30: a 40-character run name becomes its first 29
            // characters plus one space, and "Storm100" becomes "Storm100" plus 22 spaces. The
            // readers below open with FileMode.Open, which throws when a file is absent, so both
            // output files have to exist by then.
            FINISH();

            //Start monitoring the file
            FOTTINIT(Convert.ToInt32(_scenario.Unit), "", summaryFile, detailFile, "", "", "", "", "", "Company",
                "", "Serial", "", "", "", _currentRun.WaterQuality == null ? 0 : 1);
            // FileShare.ReadWrite lets these readers stay open while the engine keeps writing to
            // the same files during the session started below; CleanUp closes them.
            _readDetail = new StreamReader(
                new FileStream(detailFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            _readSummary = new StreamReader(
                new FileStream(summaryFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            //Send parameters for simulation
            SendParameterData(new float[]{ 0, Convert.ToInt32(_scenario.Unit), 0, 0});

            //Start the simulation
            START(_currentRun.Name.Substring(0, Math.Min(29, _currentRun.Name.Length)).PadRight(30, ' '));
        }

        /// <summary>
        /// Clean up environment after completion or in error conditions.
        /// </summary>
        protected override void CleanUp()
        {
            // The readers are closed before the temp folder is deleted. A reader that
            // InitializeRun did not open is skipped.
            FINISH();

            if (_readDetail != null)
                _readDetail.Close();
            // The fields are reset to null, so a second CleanUp skips the Close calls.
            _readDetail = null;

            if (_readSummary != null)
                _readSummary.Close();
            _readSummary = null;

            // Only the folder made by Initialize is removed, recursively; the run folder that
            // holds the summary and detail files is not touched here.
            Directory.Delete(_tempPath, true);
        }

        /// <summary>
        /// Runs the engine command of one glyph: puts the hydrograph its parent left for it in the
        /// engine, sends the glyph's parameters, calls the command and stores what it leaves for
        /// each child.
        /// </summary>
        /// <param name="glyph">The glyph.</param>
        protected override void ExecuteCommand(Glyph glyph)
        {
            // A 400-character blank buffer that the commands receive as their error text; any
            // non-blank content left in it is raised as an exception near the end of this method.
            var eMsg = new string(' ', 400);
            int waterQuality = _currentRun.WaterQuality == null ? 0 : 1;
            var lid = glyph as BusinessObjects.Otthymo.LID.LID;
            // Integer flags for the engine: underdrain is 1 only for an LID glyph whose
            // SimulateUnderdrain is set, and 0 for every other glyph.
            int underdrain = lid != null && lid.SimulateUnderdrain ? 1 : 0;
            // Cleared only when no command matches the glyph's type; the glyph then stores no
            // output summaries.
            bool hasCommand = true;

            // A compound channel with UseCompoundChannelAlgorithm set is routed entirely by
            // RunCompoundChannel, which stores its own summary. This method returns before the
            // error check and the per-child output step.
            if (glyph is BusinessObjects.Otthymo.Route.CompoundChannel && (glyph as BusinessObjects.Otthymo.Route.CompoundChannel).UseCompoundChannelAlgorithm)
            {
                RunCompoundChannel(glyph);
                return;
            }

            if (glyph is AddHyd || glyph is Junction)
            {
                // ADD HYD sums ID= 1 and ID= 2 into ID= 3: the parents are added one at a time, each
                // sum going back into ID= 1 for the next. A single parent passes through unchanged.
                var parents = glyph.ParentGlyphs.OrderBy(item => item.NHYD).Distinct().ToList();
                // Example with parents A, B, C ordered by NHYD: A goes to OUTHYD. At i = 1, B goes
                // to INHYD and ADHYD2 leaves A+B in SUMHYD. At i = 2, SUMHYD is copied back, C
                // goes to INHYD and ADHYD2 leaves A+B+C in SUMHYD. Distinct drops a parent listed
                // twice. parents[0] is read unconditionally, so at least one parent is required.
                RefillGlyphOutFlow(parents[0], glyph, (int)DataIndex.OUTHYD);
                if (parents.Count == 1)
                    CopyHydrograph((int)DataIndex.OUTHYD, (int)DataIndex.SUMHYD);
                for (int i = 1; i < parents.Count; i++)
                {
                    if (i > 1)
                        CopyHydrograph((int)DataIndex.SUMHYD, (int)DataIndex.OUTHYD);
                    RefillGlyphOutFlow(parents[i], glyph, (int)DataIndex.INHYD);
                    // Parameters are sent again before every ADHYD2 call, not once for the whole
                    // loop.
                    SendParameterData(glyph.GenerateParameters());
                    ADHYD2(eMsg);
                }
            }
            else
            {
                // A HydroGraph glyph takes no parent hydrograph. Instead the storm of its rain
                // gauge is loaded, then its land use pollutant rates when the run has water
                // quality data.
                if (glyph is HydroGraph)
                {
                    PopulateRainFall(_currentRun.GetStorm(glyph as IRainGauge) as BusinessObjects.Data.StormOtthymo);
                    PopulateWaterQuality(glyph);
                }
                else if (glyph.ParentGlyphs.Count > 0)
                {
                    // DIVIDE HYD reads its inflow from ID= 1, the other commands from ID= 2.
                    RefillGlyphOutFlow(glyph.ParentGlyphs[0], glyph, glyph is DivertHyd ? (int)DataIndex.OUTHYD : (int)DataIndex.INHYD);
                }

                // Parameters go in after the input hydrograph or storm is in place and before the
                // command runs.
                SendParameterData(glyph.GenerateParameters());

                // The first matching type test picks the command, so a type that derives from
                // another one listed here must be tested before it. Boolean options become 1 or 0;
                // for a chamber, the infiltration flag is the inverse of Impermeable.
                if (glyph is NasHyd)
                    NASHYD2(waterQuality, eMsg);
                else if (glyph is StandHyd)
                    URBHYD2(waterQuality, eMsg);
                else if (glyph is ScsHyd)
                    SCSHYD(waterQuality, eMsg);
                else if (glyph is WilHyd)
                    CMPHY2(waterQuality, eMsg);
                else if (glyph is BusinessObjects.Otthymo.Utility.StoreHyd)
                    STHYD2(eMsg);
                else if (glyph is BusinessObjects.Otthymo.Utility.ReadHyd)
                    READHYD(eMsg, NormalizeString((glyph as BusinessObjects.Otthymo.Utility.ReadHyd).FilePN ?? string.Empty, 255));
                else if (glyph is DuHyd)
                    DUHYD2(eMsg);
                else if (glyph is ShiftHyd)
                    LAGHYD2(eMsg);
                else if (glyph is DivertHyd)
                    DIVIDE2(eMsg);
                else if (glyph is RouteReservoir)
                    RESVO2(eMsg, (glyph as RouteReservoir).SimulateOverflow ? 1 : 0);
                else if (glyph is RoutePipe)
                    PIPERO2(eMsg);
                else if (glyph is MuskingumCunge)
                    RTCHANNEL_CL(eMsg);
                else if (glyph is RouteChannel)
                    RTCHANNEL(0, 1, eMsg);
                else if (glyph is BusinessObjects.Otthymo.LID.SoakawayPit)
                    SOAK2(eMsg, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.Chamber.Chamber)
                    CHAM2(eMsg, (glyph as BusinessObjects.Otthymo.LID.Chamber.Chamber).Impermeable ? 0 : 1, (glyph as BusinessObjects.Otthymo.LID.Chamber.Chamber).SimulateOutflow ? 1 : 0, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.Pavement)
                    PAVE2(eMsg, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.RainGarden)
                    GARDEN2(eMsg);
                else if (glyph is BusinessObjects.Otthymo.LID.GreenRoof)
                    GROOF2(eMsg, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.Bioretention)
                    BIORET2(eMsg, (glyph as BusinessObjects.Otthymo.LID.Bioretention).SimulateOutflow ? 1 : 0, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.EnhancedSwale)
                    ENHSWALE2(eMsg, underdrain);
                else if (glyph is BusinessObjects.Otthymo.LID.Filter)
                    FILTER2(eMsg);
                else
                    hasCommand = false;
            }

            // The trimmed error text from the command becomes the exception message; blank text
            // means success.
            if (!string.IsNullOrEmpty(eMsg.Trim()))
                throw new Exception(eMsg.Trim());

            // One stored hydrograph for each child, read from the slot that feeds it. A glyph
            // with no engine command (a rain gauge) leaves none.
            if (!hasCommand)
                return;
            // A glyph without children still stores its output once, from the slot GetOutputIndex
            // gives for no child, with child index 0 and a null child id.
            if (glyph.ChildGlyphs.Count == 0)
                FillGlyphOutFlow(glyph, GetOutputIndex(glyph, null));
            // For child i, the slot comes from GetOutputIndex and the summary is keyed to that
            // child. For example, a DuHyd's major child gets the OVERFLOW slot and its other
            // children the OUTFLOW slot.
            for (int i = 0; i < glyph.ChildGlyphs.Count; i++)
                FillGlyphOutFlow(glyph, GetOutputIndex(glyph, glyph.ChildGlyphs[i]), i);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Converts the hydrograph2 simulation summary.
        /// </summary>
        /// <param name="hydrograph">The hydrograph.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="timestepHour">The timestep hour.</param>
        /// <param name="area">The area.</param>
        /// <returns></returns>
        private SimulationSummaryOtthymo Hydrograph2SimulationSummary(float[] hydrograph, RouteChannel channel, float timestepHour, float area)
        {
            // Finds the peak and its step in one pass; the strict comparison keeps the first of
            // equal peaks. Example: [0, 2, 5, 3] with timestep 0.5 and area 10 gives PKFW 5, TP 2
            // × 0.5 = 1.0, END 4 and RV (10 × 0.5) / (10 × 1.00833) ≈ 0.496. An empty array leaves
            // PKFW at float.MinValue and TP at minus one timestep.
            float pkfw = float.MinValue;
            int tp = -1;
            float rs = 0;
            int end = hydrograph.Length;
            for (int i = 0; i < hydrograph.Length; i++)
            {
                if (pkfw < hydrograph[i])
                {
                    pkfw = hydrograph[i];
                    tp = i;
                }
                rs += hydrograph[i];
            }

            // RV is the flow sum times the timestep, divided by the area times 1.00833. DWF is set
            // to 0 here, and callers override it where they need to.
            rs = rs * timestepHour / (area * 1.00833f);
            return new SimulationSummaryOtthymo(_currentRun)
                                   {
                                       AREA = area,
                                       DT = timestepHour,
                                       PKFW = pkfw,
                                       TP = tp * timestepHour,
                                       RV = rs,
                                       DWF = 0,
                                       END = end,
                                       NHYD = Convert.ToInt32(channel.NHYD)
                                   };
        }

        /// <summary>
        /// Initializes the specified Otthymo simulation
        /// </summary>
        /// <param name="nMetIn">Input event METFILE flag = 2. 
        /// RUNOFF is never used. If nMetIn = 2 engine tries to open METFILE anyway.Older BOXER simulation.</param>
        /// <param name="sinfile">The name of the Otthymo input file db2/old VO2.</param>
        /// <param name="ssumfile">The name of the Otthymo summary output file old VO2.</param>
        /// <param name="soutfile">The name of the Otthymo detail output file old VO2.</param>
        /// <param name="sTimfile">The name of Timing file old VO2.</param>
        /// <param name="sDeffile">The name of the default value file old VO2.</param>
        /// <param name="sConfile">The name of the configuration file db2/old VO2.</param>
        /// <param name="sDate">The simulation date db2 input file/old VO2.</param>
        /// <param name="sTime">The simulation time db2 input file/old VO2.</param>
        /// <param name="sCompany">The company name to the boxer summary file header.</param>
        /// <param name="sAuthor">The name of the engineer for the summary files.</param>
        /// <param name="sSerial">The software serial number db2 input file/old VO2.</param>
        /// <param name="sComment1">The first comment line for the summary file.</param>
        /// <param name="sComment2">The second comment line for the summary file.</param>
        /// <param name="sComment3">The third comment line for the summary file.</param>
        /// <param name="SimulateWaterQuality">Flag to indicate to do water quality simulation or not.</param>
        /// <returns></returns>
        private int FOTTINIT(int nMetIn = 2, String sinfile = "", String ssumfile = ""
            , String soutfile = "", String sTimfile = "", String sDeffile = "", String sConfile = ""
            , String sDate = "", String sTime = "", String sCompany = "", String sAuthor = ""
            , String sSerial = "", String sComment1 = "", String sComment2 = "", String sComment3 = ""
            , int SimulateWaterQuality = 0)
        {
            // Every empty argument falls back to a default: input, default and configuration files
            // in a VO2 folder under the application's startup path, the summary file in the
            // scratch folder from Initialize, and the current date and time. An empty timing file
            // name has no default.
            var startPath = Application.StartupPath;
            var eMsg = String.Empty;
            var iReturn = -1;
            try
            {
                // Each string goes through NormalizeString with a fixed width: 255 for paths, 15
                // for date, time and serial, 50 for company and author, and 60 for the comments
                // and the error buffer.
                var sIn = NormalizeString(sinfile.Length == 0 ? startPath + Path.DirectorySeparatorChar + "VO2" + Path.DirectorySeparatorChar + VO_INFILE : sinfile, 255);
                var sSum = NormalizeString(ssumfile.Length == 0 ? _tempPath + VO_SUM_FILE : ssumfile, 255);
                var sOut = NormalizeString(soutfile.Length == 0 ? startPath + Path.DirectorySeparatorChar + "VO2" + Path.DirectorySeparatorChar + VO_DEF_OUT_FILE : soutfile, 255); // Detail File //options below may vary, passed as strings
                var sTIme = NormalizeString(sTimfile, 255);
                var sDef = NormalizeString(sDeffile.Length == 0 ? startPath + Path.DirectorySeparatorChar + "VO2" + Path.DirectorySeparatorChar + VO_DEF_FILE : sDeffile, 255);
                var sCon = NormalizeString(sConfile.Length == 0 ? startPath + Path.DirectorySeparatorChar + "VO2" + Path.DirectorySeparatorChar + VO_CONFIG_FILE : sConfile, 255);
                var sD = NormalizeString(sDate.Length == 0 ? DateTime.Now.ToString("MM/dd/yyyy") : sDate, 15);
                var sTI = NormalizeString(sTime.Length == 0 ? DateTime.Now.ToString("hh:mm:ss") : sTime, 15);
                var sCom = NormalizeString(sCompany, 50);
                var sAut = NormalizeString(sAuthor, 50);
                var sSer = NormalizeString(sSerial, 15);
                var sComm1 = NormalizeString(sComment1, 60);
                var sComm2 = NormalizeString(sComment2, 60);
                var sComm3 = NormalizeString(sComment3, 60);
                var sWQ = SimulateWaterQuality;
                eMsg = NormalizeString(eMsg, 60);

                iReturn = OTTINIT(nMetIn, sIn, sSum, sOut, sTIme, sDef, sCon, sD, sTI, sCom, sAut, sSer, sComm1, sComm2, sComm3, sWQ, ref eMsg);
            }
            catch (Exception ex)
            {
                // Any exception, including a failure to load the native library or find its entry
                // point, is logged at debug level, and the method then returns -1 instead of
                // throwing.
                Logger.Log.Debug(ex);
            }

            return iReturn;
        }

        /// <summary>
        /// Prepares and sends parameter data to Otthymo.
        /// </summary>
        /// <param name="data"></param>
        private void SendParameterData(float[] data)
        {
            // Null or empty parameter arrays are skipped, and nothing is sent to the engine for
            // them.
            if(data == null || data.Length == 0)
            {
                return;
            }

            int length = data.Length;

            // VBPUTDATA takes the count by reference and the array itself, which is marshalled as
            // a pointer to its elements.
            VBPUTDATA(ref length, data);
        }

        /// <summary>
        /// Populates the rain fall.
        /// </summary>
        /// <param name="designStorm">The design storm.</param>
        private void PopulateRainFall(BusinessObjects.Data.StormOtthymo designStorm)
        {
            // Loads the storm of a HydroGraph glyph into the engine, then stores its rainfall
            // series on the run, once per storm.
            int length = 0;
            float tstep = 0;
            var eMsg = new string(' ', 400);

            // The storm is exported to a file in the scratch folder named by its Id. The Chicago
            // type does not use that file; the Mass type and every other type pass its path to the
            // engine.
            string outFile = _tempPath + designStorm.Id.ToString();
            designStorm.Export(outFile);
            outFile = NormalizeString(outFile ?? string.Empty, 255);
            SendParameterData(designStorm.GenerateParameters());
            if (designStorm.Type == BusinessObjects.StormFileType.Chicago)
                CHICSTM2(eMsg);
            else if (designStorm.Type == BusinessObjects.StormFileType.Mass)
                MASSCURVE2(eMsg, outFile);
            else
                READSTORM(eMsg, outFile);

            // The error text of each engine call is checked before the next step.
            if (!string.IsNullOrEmpty(eMsg.Trim()))
                throw new Exception(eMsg.Trim());

            // The storm change is applied only when ModifyStormHasChanged reports one, with its
            // own parameters and a second error check on the same buffer.
            if (designStorm.ModifyStormHasChanged())
            {
                SendParameterData(designStorm.ModifyStormGenerateParameters());
                MODSTORM2(eMsg);

                if (!string.IsNullOrEmpty(eMsg.Trim()))
                    throw new Exception(eMsg.Trim());
            }

            // The rainfall series is stored once per storm Id; a later glyph using the same storm
            // finds that summary and skips this block. VBGETRAINSIZE gives the count and time
            // step, and VBGETRAINDATA fills an array of that count. OutflowFactor is 25.4 for
            // metric scenarios and 1 otherwise.
            if (_currentRun.GetSimulationSummary(designStorm.Id).Count == 0)
            {
                var summary = new SimulationSummaryOtthymo(_currentRun);

                VBGETRAINSIZE(ref length, ref tstep);
                float[] rain = new float[length];
                VBGETRAINDATA(ref length, rain);
                summary.OutFlow = rain;
                summary.DT = tstep;
                summary.GlyphId = designStorm.Id;
                summary.OutflowFactor = _scenario.Unit == Unit.Metric ? 25.4f : 1f;
                _currentRun.SimulationSummary.Add(summary);
            }
        }

        /// <summary>
        /// Populates the water quality.
        /// </summary>
        /// <param name="glyph">The glyph.</param>
        private void PopulateWaterQuality(Glyph glyph)
        {
            // The cast to HydroGraph runs before the water quality check, so only HydroGraph
            // glyphs may be passed. Without water quality data, nothing is sent.
            var lulgs = ((HydroGraph)glyph).LandUseGroup;
            if (_currentRun.WaterQuality != null)
            {
                float tss = 0;
                float tp = 0;
                // Each land use group adds its percentage share of the matching land use's TSS and
                // TP. Matching ignores case and takes the first match; an unmatched land cover
                // adds nothing. Example: 60% of a land use with TSS 100 and TP 0.3, plus 40%
                // unmatched, gives tss = 60 × 100 / 100 = 60 and tp = 60 × 0.3 / 100 = 0.18.
                for (int i = 0; i < lulgs.Count; i++)
                {
                    LandUseGroup lulg = lulgs[i];
                    var waterQualityLandUse = _currentRun.WaterQuality.WaterQualityLandUse.Where(item => item.Name.ToLower() == lulg.LandCover.ToLower()).FirstOrDefault();
                    if (waterQualityLandUse != null)
                        if (lulg.LandCover.ToLower() == waterQualityLandUse.Name.ToLower())
                        {
                            tss += (float)(lulg.Percentage * waterQualityLandUse.TSS) / 100;
                            tp += (float)(lulg.Percentage * waterQualityLandUse.TP) / 100;
                        }
                }
                // Both totals are handed to the engine by reference in one call, after the loop.
                VBPUTWQDATA(ref tss, ref tp);
            }
        }

        /// <summary>
        /// Fills the glyph out flow.
        /// </summary>
        /// <param name="parentGlyph">The parent glyph.</param>
        /// <param name="dataIndex">Index of the data.</param>
        private void FillGlyphOutFlow(Glyph parentGlyph, int dataIndex, int childIndex = 0, bool reuseSimulationResult = true)
        {
            // Reads one output slot of the engine into the summary for the glyph and its child at
            // childIndex. The summary already stored for that pair is reused, so its fields are
            // overwritten in place instead of adding a second entry.
            SimulationSummaryOtthymo summary = null;
            float[] hydraulic = new float[20];
            int[] hydraulicInt = new int[20];
            if (reuseSimulationResult)
            {
                // Past the end of ChildGlyphs, the lookup key is the glyph with a null child.
                summary = _currentRun.GetSimulationSummary(parentGlyph, parentGlyph.ChildGlyphs.Count > childIndex ? parentGlyph.ChildGlyphs[childIndex] : null) as SimulationSummaryOtthymo;
            }

            // A new summary is the water quality type only for the UNDERDRAIN and
            // OUTFLOW_AFTER_SOAKAGE slots, whose extra columns are filled at the end of this
            // method.
            if (summary == null)
            {
                // DIVIDE HYD's fourth outlet is ID= 5 too, but a plain hydrograph.
                if (!(parentGlyph is DivertHyd) && (dataIndex == (int)DataIndex.UNDERDRAIN || dataIndex == (int)DataIndex.OUTFLOW_AFTER_SOAKAGE))
                {
                    summary = new WaterQualitySimulationSummaryOtthymo(_currentRun);
                }
                else
                {
                    summary = new SimulationSummaryOtthymo(_currentRun);
                }
            }

            // Passing the first element by reference gives the engine the start address of the
            // array, which is pinned for the call. Int slot 0 comes back as END, the last step
            // index, and it sizes the flow array.
            VBGETHYDDATA(ref dataIndex, ref hydraulic[0], ref hydraulicInt[0]);
            var length = hydraulicInt[0] + 1;
            var outFlow = new float[length];
            VBGETFLOWDATA(ref dataIndex, ref length, ref outFlow[0]);
            // The last step is forced to 0 whatever the engine returned, so the stored series
            // always closes on zero flow: END = 48 reads 49 values, and the 49th becomes 0.
            outFlow[outFlow.Length - 1] = 0;

            summary.AREA = hydraulic[0];
            summary.DT = hydraulic[1];
            summary.PKFW = hydraulic[2];
            summary.TP = hydraulic[3];
            summary.RV = hydraulic[4];
            summary.DWF = hydraulic[5];
            summary.TSSC = hydraulic[6];
            summary.TPPC = hydraulic[7];
            summary.TSSL = hydraulic[8];
            summary.TPPL = hydraulic[9];
            summary.END = hydraulicInt[0];
            summary.NHYD = Convert.ToInt32(parentGlyph.NHYD);
            summary.GlyphId = parentGlyph.Id;
            // OutflowFactor is 1/35.31467 for metric scenarios and 1 for imperial ones.
            summary.OutflowFactor = _scenario.Unit == Unit.Metric ? 1.0f / 35.31467f : 1f;
            summary.OutFlow = outFlow;
            // For DuHyd, the OVERFLOW and OUTFLOW engine indexes are mapped onto the summary flow
            // types Major and Minor; the sum and divide slots of AddHyd, Junction and DivertHyd
            // onto the type the hydrograph viewer asks of them. Otherwise index 7 becomes
            // Underdrain and any other index is used as the flow type directly.
            if (parentGlyph is DuHyd && (dataIndex == (int)DataIndex.OVERFLOW || dataIndex == (int)DataIndex.OUTFLOW))
            {
                summary.FlowType = dataIndex == (int)DataIndex.OVERFLOW ? FlowType.Major : FlowType.Minor;
            }
            else if (parentGlyph is AddHyd || parentGlyph is Junction || parentGlyph is DivertHyd)
            {
                // AddHyd casts its own InflowType to FlowType; Junction and DivertHyd always store
                // Outflow.
                summary.FlowType = parentGlyph is AddHyd ? (FlowType)parentGlyph.InflowType : FlowType.Outflow;
            }
            else
            {
                // Any other slot index is cast to FlowType unchanged, so the DataIndex and
                // FlowType values must line up for these slots.
                summary.FlowType = dataIndex == (int)DataIndex.UNDERDRAIN ? FlowType.Underdrain : (FlowType)dataIndex;
            }
            summary.ChildGlyphId = parentGlyph.ChildGlyphs.Count <= childIndex ? (Guid?)null : parentGlyph.ChildGlyphs[childIndex].Id;
            // Only a summary not yet in the run's list can be added here, and adding it returns at
            // once. END = 0 gives a one-element array, so a childless glyph with END = 0 is not
            // added.
            if (_currentRun.SimulationSummary.IndexOf(summary) < 0)
            {
                // A summary is added when it has more than the closing zero step or when the glyph
                // has a child at this index. ShiftHyd (lag) summaries are kept only for the OUTFLOW index.
                if ((outFlow.Length > 1 || parentGlyph.ChildGlyphs.Count > childIndex) && (!(parentGlyph is ShiftHyd) || (parentGlyph is ShiftHyd && dataIndex == (int)DataIndex.OUTFLOW)))
                {
                    _currentRun.SimulationSummary.Add(summary);
                    return;
                }
            }

            //populate empty columns
            if (dataIndex == (int)DataIndex.UNDERDRAIN || dataIndex == (int)DataIndex.OUTFLOW_AFTER_SOAKAGE)
            {
                (summary as WaterQualitySimulationSummaryOtthymo).TPAvgC = summary.TPPC;
                (summary as WaterQualitySimulationSummaryOtthymo).TSSAvgC = summary.TSSC;
                (summary as WaterQualitySimulationSummaryOtthymo).TPAvgL = summary.TPPL;
                (summary as WaterQualitySimulationSummaryOtthymo).TSSAvgL = summary.TSSL;

                // Reached only when the summary was already in the list or was not added above.
                // The summary first copies its own TSS and TP values into the average columns. It
                // then takes the outflow, overflow and underdrain columns from the glyph's stored
                // summaries by flow type; when two share a type, the later one in the list wins.
                foreach (SimulationSummary s in _currentRun.GetSimulationSummary(parentGlyph.Id))
                {
                    // Summaries of any other flow type are ignored.
                    switch (s.FlowType)
                    {
                        case FlowType.Outflow:
                            (summary as WaterQualitySimulationSummaryOtthymo).TPOutflowC = (s as SimulationSummaryOtthymo).TPPC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSOutflowC = (s as SimulationSummaryOtthymo).TSSC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TPOutflowL = (s as SimulationSummaryOtthymo).TPPL;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSOutflowL = (s as SimulationSummaryOtthymo).TSSL;
                            break;
                        case FlowType.Overflow:
                            (summary as WaterQualitySimulationSummaryOtthymo).TPOverflowC = (s as SimulationSummaryOtthymo).TPPC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSOverflowC = (s as SimulationSummaryOtthymo).TSSC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TPOverflowL = (s as SimulationSummaryOtthymo).TPPL;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSOverflowL = (s as SimulationSummaryOtthymo).TSSL;
                            break;
                        case FlowType.Underdrain:
                            (summary as WaterQualitySimulationSummaryOtthymo).TPUnderdrainflowC = (s as SimulationSummaryOtthymo).TPPC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSUnderdrainflowC = (s as SimulationSummaryOtthymo).TSSC;
                            (summary as WaterQualitySimulationSummaryOtthymo).TPUnderdrainflowL = (s as SimulationSummaryOtthymo).TPPL;
                            (summary as WaterQualitySimulationSummaryOtthymo).TSSUnderdrainflowL = (s as SimulationSummaryOtthymo).TSSL;
                            break;
                    }
                }

                // Added here only if it is not in the list yet, which covers a new summary turned
                // away by the length and ShiftHyd test above.
                if (_currentRun.SimulationSummary.IndexOf(summary) < 0)
                    _currentRun.SimulationSummary.Add(summary);
            }

        }

        /// <summary>
        /// Pushes the summary a parent stored for this child back into engine slot itemIndex. It is
        /// the reverse of FillGlyphOutFlow, with the same array layout plus NHYD in int slot 1.
        /// That summary must already exist, so the parent has to run first. The whole stored
        /// series, closing zero included, is sent as the flow.
        /// </summary>
        private void RefillGlyphOutFlow(Glyph parentGlyph, Glyph childGlyph, int itemIndex)
        {
            SimulationSummaryOtthymo summary;
            float[] hydraulic = new float[20];
            int[] hydraulicInt = new int[20];

            summary = _currentRun.GetSimulationSummary(parentGlyph, childGlyph) as SimulationSummaryOtthymo;
            int length = summary.OutFlow.Length;
            hydraulic[0] = summary.AREA;
            hydraulic[1] = summary.DT;
            hydraulic[2] = summary.PKFW;
            hydraulic[3] = summary.TP;
            hydraulic[4] = summary.RV;
            hydraulic[5] = summary.DWF;
            hydraulicInt[0] = summary.END;
            hydraulicInt[1] = summary.NHYD;
            hydraulic[6] = summary.TSSC;
            hydraulic[7] = summary.TPPC;
            hydraulic[8] = summary.TSSL;
            hydraulic[9] = summary.TPPL;
            //put hydrograph summary and flow to graphic engine
            VBPUTHYDDATA(ref itemIndex, ref hydraulic[0], ref hydraulicInt[0]);
            VBPUTFLOWDATA(ref itemIndex, ref length, ref summary.OutFlow[0]);
        }

        /// <summary>
        /// The engine slot holding what a glyph leaves for the given child (null: no child).
        /// </summary>
        private int GetOutputIndex(Glyph glyph, Glyph child)
        {
            // AddHyd and Junction always leave their result in SUMHYD, whatever the child. For
            // DivertHyd, a null or unknown child gives IndexOf -1, which is clamped to 0 and so
            // gives slot 2; the third child, at index 2, reads slot 4.
            if (glyph is AddHyd || glyph is Junction)
                return (int)DataIndex.SUMHYD;
            // DIVIDE HYD writes its five outputs to ID= 2 to ID= 6, one for each child in order.
            if (glyph is DivertHyd)
                return Math.Max(0, glyph.ChildGlyphs.IndexOf(child)) + 2;
            // Only the DuHyd's MajorFlowGlyph reads OVERFLOW; a null child or any other child
            // reads OUTFLOW.
            if (glyph is DuHyd)
                return child != null && child == (glyph as DuHyd).MajorFlowGlyph ? (int)DataIndex.OVERFLOW : (int)DataIndex.OUTFLOW;

            // The outlets as Route.InflowType reads them: a chamber or bioretention sends outflow,
            // overflow and underdrain to its major, minor and underdrain glyphs, another LID
            // overflow and underdrain to its major and minor glyphs, a reservoir outflow and
            // overflow to its major and minor glyphs.
            var lid = glyph as BusinessObjects.Otthymo.LID.LID;
            // An LID child that is none of its major, minor or underdrain glyphs falls through to
            // the default slot.
            if (lid != null && child != null)
            {
                bool outflowPort = glyph is BusinessObjects.Otthymo.LID.Chamber.Chamber || glyph is BusinessObjects.Otthymo.LID.Bioretention;
                if (child == lid.MajorFlowGlyph)
                    return outflowPort ? (int)DataIndex.OUTFLOW : (int)DataIndex.OVERFLOW;
                if (child == lid.MinorFlowGlyph)
                    return outflowPort ? (int)DataIndex.OVERFLOW : (int)DataIndex.UNDERDRAIN;
                if (child == lid.UnderdrainFlowGlyph)
                    return (int)DataIndex.UNDERDRAIN;
            }
            // A reservoir's minor child reads OVERFLOW; its major child ends at OUTHYD, like any
            // other glyph.
            if (glyph is RouteReservoir && child != null && child == (glyph as RouteReservoir).MinorFlowGlyph)
                return (int)DataIndex.OVERFLOW;

            return (int)DataIndex.OUTHYD;
        }

        /// <summary>
        /// Copies one engine slot to another through managed arrays. The flow is read first with
        /// GetFlow, then the summary arrays, and both are written to the target. The AddHyd loop
        /// uses it to move the running sum between SUMHYD and OUTHYD. Unlike FillGlyphOutFlow, the
        /// last flow step is copied exactly as the engine returned it.
        /// </summary>
        private void CopyHydrograph(int fromIndex, int toIndex)
        {
            float[] hydraulic = new float[20];
            int[] hydraulicInt = new int[20];
            var flow = GetFlow(fromIndex);
            VBGETHYDDATA(ref fromIndex, ref hydraulic[0], ref hydraulicInt[0]);
            VBPUTHYDDATA(ref toIndex, ref hydraulic[0], ref hydraulicInt[0]);
            SendFlow(flow, toIndex);
        }

        /// <summary>
        /// Writes a flow series of any length into a slot. The array needs at least one element,
        /// because its first element is passed by reference.
        /// </summary>
        private void SendFlow(float[] flow, int dataIndex)
        {
            int flowCount = flow.Length;
            VBPUTFLOWDATA(ref dataIndex, ref flowCount, ref flow[0]);
        }

        /// <summary>
        /// Writes only AREA through DWF, END and NHYD to a slot; unlike RefillGlyphOutFlow, the
        /// four TSS and TP slots stay 0. RunCompoundChannel pairs it with SendFlow for the split
        /// hydrographs.
        /// </summary>
        private void SendSummary(SimulationSummaryOtthymo summary, int dataIndex)
        {
            float[] hydraulic = new float[20];
            int[] hydraulicInt = new int[20];

            hydraulic[0] = summary.AREA;
            hydraulic[1] = summary.DT;
            hydraulic[2] = summary.PKFW;
            hydraulic[3] = summary.TP;
            hydraulic[4] = summary.RV;
            hydraulic[5] = summary.DWF;
            hydraulicInt[0] = summary.END;
            hydraulicInt[1] = summary.NHYD;
            VBPUTHYDDATA(ref dataIndex, ref hydraulic[0], ref hydraulicInt[0]);
        }

        /// <summary>
        /// Reads END for the slot from VBGETHYDDATA and returns END + 1 flow values, so END = 48
        /// yields 49 values.
        /// </summary>
        private float[] GetFlow(int dataIndex)
        {
            float[] hydraulic = new float[20];
            int[] hydraulicInt = new int[20];
            float[] flow;
            VBGETHYDDATA(ref dataIndex, ref hydraulic[0], ref hydraulicInt[0]);
            int length = hydraulicInt[0] + 1;
            flow = new float[length];
            VBGETFLOWDATA(ref dataIndex, ref length, ref flow[0]);
            return flow;
        }

        /// <summary>
        /// Reads the engine's depth series with the given count. RunCompoundChannel calls it right
        /// after each routing call, with the length of that call's output flow.
        /// </summary>
        private float[] GetChannelDepth(int length)
        {
            float[] depth = new float[length];
            VBGETCHANDEPTH(ref length, ref depth[0]);
            return depth;
        }

        /// <summary>
        /// Writes to detail.
        /// </summary>
        /// <param name="sline">The sline.</param>
        private void Write2Detail(string sline)
        {
            // fOUTPUT stream 2 takes the detail lines and stream 1 the summary lines. PadRight
            // extends short lines to 80 characters and leaves longer lines as they are.
            fOUTPUT(2, sline.PadRight(80));
        }

        /// <summary>
        /// Writes to sum.
        /// </summary>
        /// <param name="sline">The sline.</param>
        private void Write2Summary(string sline)
        {
            fOUTPUT(1, sline.PadRight(80));
        }

        #region VO.dll method to handle the compound channel
        /// <summary>
        /// A single RTCHANNEL call routes the channel when its channel and flood plain lengths
        /// match, when either part is missing, or when the inflow peak fits in the main channel.
        /// Otherwise the inflow is split at the main channel's capacity. Each part is routed with
        /// its own parameters and option, and the two outflows are summed into a summary stored
        /// here.
        /// </summary>
        private void RunCompoundChannel(Glyph glyph)
        {
            var channel = glyph as BusinessObjects.Otthymo.Route.CompoundChannel;
            var eMsg = string.Empty;

            // Main channel length is the flood plain length... no need to compute compound channel.
            if (channel.ChLgth == channel.FpLgth
                || !channel.FloodPlainExist
                || !channel.MainChannelExist)
            {
                // With a main channel present its parameters are used, otherwise the flood
                // plain's; the inflow is the hydrograph the first parent stored for this glyph.
                if (channel.MainChannelExist)
                {
                    SendParameterData(channel.GenerateParametersMainChannel());
                }
                else
                {
                    SendParameterData(channel.GenerateParametersFloodPlain());
                }

                RefillGlyphOutFlow(glyph.ParentGlyphs[0], glyph, (int)DataIndex.INHYD);
                RTCHANNEL(0, 1, eMsg);
                // These early paths store only the summary for the first child, since
                // FillGlyphOutFlow is called with its default child index.
                FillGlyphOutFlow(glyph, (int)DataIndex.OUTHYD);
                return;
            }

            // The first parent's summary for this glyph supplies the inflow series, area,
            // timestep, DWF and RV used below.
            var flowIn = _currentRun.GetSimulationSummary(glyph.ParentGlyphs[0], glyph) as SimulationSummaryOtthymo;
            // The table is built from the main channel parameters. The capacity is the flow in
            // column 3 of the row whose depth matches the main channel depth.
            var table = GetChannelTravelTimeTable(channel);
            var maxChannelFlow = GetMainChannelMaxFlow(channel, table);
            // An inflow peak at or below the capacity stays in the main channel and is routed as
            // in the simple case.
            if (flowIn.OutFlow.Max() <= maxChannelFlow)
            {
                SendParameterData(channel.GenerateParametersMainChannel());
                RefillGlyphOutFlow(glyph.ParentGlyphs[0], glyph, (int)DataIndex.INHYD);
                RTCHANNEL(0, 1, eMsg);
                FillGlyphOutFlow(glyph, (int)DataIndex.OUTHYD);
                return;
            }

            int length = flowIn.OutFlow.Length;
            var qhd = new float[length];
            var qhdo = new float[length];

            // Each step is split at the capacity: with capacity 10 and inflow [4, 12, 7], qhd
            // becomes [4, 10, 7] and qhdo [0, 2, 0], so qhd + qhdo always equals the inflow.
            for (int i = 0; i < length; i++)
            {
                qhd[i] = flowIn.OutFlow[i] >= maxChannelFlow ? maxChannelFlow : flowIn.OutFlow[i];
                qhdo[i] = flowIn.OutFlow[i] >= maxChannelFlow ? flowIn.OutFlow[i] - maxChannelFlow : 0;
            }

            // Both parts get their summaries with the inflow's timestep and area; only the main
            // part takes the inflow's DWF, and the flood plain part keeps 0.
            var sumIn = Hydrograph2SimulationSummary(qhd, channel, flowIn.DT, flowIn.AREA);
            var sumOver = Hydrograph2SimulationSummary(qhdo, channel, flowIn.DT, flowIn.AREA);

            sumIn.DWF = flowIn.DWF;
            // Main channel: parameters, summary and flow go into INHYD, and RTCHANNEL runs with
            // the COMPOUNDCHAN option. Its OUTHYD flow and depth are read before the flood plain
            // call reuses the same slots.
            SendParameterData(channel.GenerateParametersMainChannel());
            SendSummary(sumIn, (int)DataIndex.INHYD);
            SendFlow(qhd, (int)DataIndex.INHYD);
            RTCHANNEL((int)RtChannelOption.COMPOUNDCHAN, 1, eMsg); //RtChannel with compud channel
            var outHydMain = GetFlow((int)DataIndex.OUTHYD);
            var depthMain = GetChannelDepth(outHydMain.Length);

            // Flood plain: the same sequence with the excess series and the CCHAN2 option.
            SendParameterData(channel.GenerateParametersFloodPlain());
            SendSummary(sumOver, (int)DataIndex.INHYD);
            SendFlow(qhdo, (int)DataIndex.INHYD);
            RTCHANNEL((int)RtChannelOption.CCHAN2, 1, eMsg);  //RtChannel with overbank channel

            var outHydFp = GetFlow((int)DataIndex.OUTHYD);
            var depthFp = GetChannelDepth(outHydFp.Length);

            // The outflows are summed step by step, with the shorter series padded with zeros:
            // lengths 50 and 47 give 50 steps, the last three from the main channel alone. Max
            // depth is the largest sum of both depths at one step, and the peak keeps its first
            // occurrence.
            int n = Math.Max(outHydMain.Length, outHydFp.Length);
            var result = new float[n];
            float pkfw = float.MinValue;
            float maxDepth = float.MinValue;
            int tp = -1;
            float sum = 0;
            // A channel DT of 1 or more is divided by 60, and a smaller one is used as is: DT = 5
            // gives 0.0833, and DT = 0.5 stays 0.5. This dt sets TP and RV of the combined
            // summary.
            float dt = channel.DT >= 1 ? channel.DT / 60 : channel.DT;
            for (int i = 0; i < n; i++)
            {
                result[i] = (i < outHydMain.Length ? outHydMain[i] : 0) + (i < outHydFp.Length ? outHydFp[i] : 0);
                if (pkfw < result[i])
                {
                    pkfw = result[i];
                    tp = i;
                }
                maxDepth = Math.Max(maxDepth, (i < depthMain.Length ? depthMain[i] : 0) + (i < depthFp.Length ? depthFp[i] : 0));
                sum += result[i];
            }

            // RV uses the same formula as Hydrograph2SimulationSummary and is capped at the
            // inflow's RV when stored.
            sum = sum * dt / (flowIn.AREA * 1.00833f);

            // An existing summary for the glyph and its first child is updated in place. Otherwise
            // a new one is made, and it is added only if it has more than one step or the glyph
            // has a child.
            var summary = _currentRun.GetSimulationSummary(glyph, glyph.ChildGlyphs.Count > 0 ? glyph.ChildGlyphs[0] : null) as SimulationSummaryOtthymo;
            if (summary == null)
            {
                summary = new SimulationSummaryOtthymo(_currentRun);
            }

            summary.AREA = flowIn.AREA;
            summary.DT = dt;
            summary.PKFW = pkfw;
            summary.TP = tp * dt;
            summary.RV = Math.Min(sum, flowIn.RV);
            summary.DWF = flowIn.DWF;
            summary.END = n;
            summary.NHYD = Convert.ToInt32(glyph.NHYD);
            summary.GlyphId = glyph.Id;
            summary.OutflowFactor = _scenario.Unit == Unit.Metric ? 0.02831788f : 1f;
            summary.OutFlow = result;
            summary.FlowType = FlowType.Outflow;
            summary.ChildGlyphId = glyph.ChildGlyphs.Count <= 0 ? (Guid?)null : glyph.ChildGlyphs[0].Id;

            if (_currentRun.SimulationSummary.IndexOf(summary) < 0)
            {
                if (result.Length > 1 || glyph.ChildGlyphs.Count > 0)
                {
                    _currentRun.SimulationSummary.Add(summary);
                }
            }

            // The detail block has column headers in the scenario's units. The INFLOW and OUTFLOW
            // lines both show the same combined max depth, each with the table's column 4
            // interpolated at its own peak flow in column 3.
            Write2Detail("");
            Write2Detail(" Compound Channel Routing");
            Write2Detail("");
            Write2Detail("                                  <---- hydrograph ---->   <-pipe / channel->");
            Write2Detail("                            AREA    QPEAK   TPEAK   R.V.   MAX DEPTH  MAX VEL");
            if (_scenario.Unit == Unit.Imperial)
            {
                Write2Detail("                            (ac)    (cfs)   (hrs)   (in)     (ft)      (ft/s)");
            }
            else
            {
                Write2Detail("                            (ha)    (cms)   (hrs)   (mm)      (m)      (m/s)");
            }

            Write2Detail(" INFLOW : ID= 2 " + flowIn.GetChannelDetailString(maxDepth, InterpolateTravelTimeTable(table, 3, flowIn.PKFW, 4)));
            Write2Detail(" OUTFLOW: ID= 1 " + summary.GetChannelDetailString(maxDepth, InterpolateTravelTimeTable(table, 3, summary.PKFW, 4)));
            Write2Detail("");
            Write2Detail("-------------------------------------------------------------------------------");
        }

        /// <summary>
        /// Gets the channel travel time table.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        private float[,] GetChannelTravelTimeTable(RouteChannel channel)
        {
            // Builds the table from the main channel parameters; TTTABLE gets 1 for a compound
            // channel and 0 otherwise. The row count comes from ChannelDivider through a
            // CompoundChannel cast, so only compound channels can be passed.
            string eMsg = string.Empty;
            SendParameterData(channel.GenerateParametersMainChannel());
            TTTABLE(channel is BusinessObjects.Otthymo.Route.CompoundChannel ? 1 : 0, eMsg);
            var rows = Convert.ToInt32((channel as BusinessObjects.Otthymo.Route.CompoundChannel).ChannelDivider);
            // The engine fills a 7 × rows array through its first element. In a C# rectangular
            // array the last index varies fastest, so element [c, r] sits at c × rows + r, and
            // each of the seven columns is a contiguous block of rows values.
            var ret = new float[7, rows];
            VBGETTTTABLE(ref ret[0, 0], ref rows);

            return ret;
        }

        /// <summary>
        /// Gets the main channel max flow.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        private float GetMainChannelMaxFlow(RouteChannel channel, float[,] table)
        {
            // No main channel means zero capacity.
            if (!channel.MainChannelExist)
                return 0;

            int rows = Convert.ToInt32((channel as BusinessObjects.Otthymo.Route.CompoundChannel).ChannelDivider);
            float mainDepth = Convert.ToSingle(channel.MainChannelDepth);
            // Column 0 values, divided by the scenario's DepthConversionFactor, are compared with
            // MainChannelDepth. The first row within 1E-4 gives the capacity from column 3;
            // without a match the capacity is 0.
            for (int i = 0; i < rows; i++)
            {
                if (Math.Abs(table[0, i] / _scenario.DepthConversionFactor - mainDepth) < 1E-4)
                {
                    return table[3, i];
                }
            }

            return 0;
        }

        /// <summary>
        /// Interpolates the travel time table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="inputIndex">Index of the input.</param>
        /// <param name="inputValue">The input.</param>
        /// <param name="outputIndex">Index of the output.</param>
        /// <returns></returns>
        private float InterpolateTravelTimeTable(float[,] table, int inputIndex, float inputValue, int outputIndex)
        {
            // Looks up inputValue in column inputIndex, which the scan expects to rise with the
            // row, and returns the matching value of column outputIndex. Both indexes must lie in
            // 0 to 6, and the same index returns the input unchanged.
            var rows = Convert.ToInt32(table.GetLongLength(1));

            if (inputIndex < 0 || inputIndex >= 7)
                throw new Exception("The input index is not right.");

            if (outputIndex < 0 || outputIndex >= 7)
                throw new Exception("The input index is not right.");

            if (inputIndex == outputIndex)
                return inputValue;

            // The first row whose value exceeds the input picks the segment from the row before
            // it. Example: column 3 [0, 5, 10] and column 4 [0, 1, 1.5] with input 7 stop at row 2
            // and give 1 + (7 − 5) × 0.5 / 5 = 1.2. An input below row 0 uses the first segment
            // and is extrapolated.
            for (int i = 1; i < rows; i++)
            {
                if (inputValue < table[inputIndex, i])
                {
                    return LinearInterpolate(inputValue, table[inputIndex, i - 1], table[inputIndex, i], table[outputIndex, i - 1], table[outputIndex, i]);
                }
            }

            // An input at or above every row is extrapolated along the last two rows, so the table
            // needs at least two rows.
            return LinearInterpolate(inputValue, table[inputIndex, rows - 2], table[inputIndex, rows - 1], table[outputIndex, rows - 2], table[outputIndex, rows - 1]);
        }

        /// <summary>
        /// Linears the interpolate.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="y2">The y2.</param>
        /// <returns></returns>
        private float LinearInterpolate(float x, float x1, float x2, float y1, float y2)
        {
            // Two x values closer than 1E-20 return the mean of y1 and y2 instead of dividing by
            // almost zero.
            float dnom = x2 - x1;

            if (Math.Abs(dnom) < 1E-20)
            {
                return (y1 + y2) / 2;
            }

            // Both formulas follow the same line through (x1, y1) and (x2, y2); past x2 it is
            // anchored at x2. Example: x1 = 0, x2 = 10, y1 = 0, y2 = 5 and x = 12 give 5 + 2 × 5 /
            // 10 = 6.
            if (x > x2)
            {
                return y2 + (x - x2) * (y2 - y1) / dnom;
            }

            return y1 + (x - x1) * (y2 - y1) / dnom;
        }

        #endregion
        #region Imports for Structure Calculations

        /// <summary>
        /// Each command takes the blank error buffer that the wrapper checks after the call.
        /// RESVO2's second argument is 1 when the reservoir's SimulateOverflow is set.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "RESVO2")]
        private static extern short RESVO2(string sError, int overflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PIPERO2")]
        private static extern short PIPERO2(string sError);

        #endregion

        #region Imports for Operation Calculations

        /// <summary>
        /// These commands read the hydrograph ExecuteCommand placed in a slot and leave their
        /// outputs in the slots GetOutputIndex picks.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DUHYD2")]
        private static extern short DUHYD2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "LAGHYD2")]
        private static extern short LAGHYD2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DIVIDE2")]
        private static extern short DIVIDE2(string sError);

        #endregion
        #region General methods for imports from Otthymo library

        /// <summary>
        /// The path arrives as the second string: the exported storm file for MASSCURVE2 and
        /// READSTORM, and the glyph's FilePN for READHYD.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "MASSCURVE2")]
        private static extern short MASSCURVE2(string sError, string sFile);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "READHYD")]
        private static extern short READHYD(string sError, string sFile);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "READSTORM")]
        private static extern short READSTORM(string sError, string sFile);

        /// <summary>
        /// Writes one text line to the output stream chosen by nType, as used by Write2Detail and
        /// Write2Summary.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "fOUTPUT")]
        private static extern void fOUTPUT(int nType, string sline);

        #region Region for get/set values in Visual Otthymo

        /// <summary>
        /// The data exchange functions are declared Cdecl and most commands StdCall. The declared
        /// convention has to match the export, or the stack is not restored correctly after the
        /// call.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBPUTHYDDATA")]
        private static extern void VBPUTHYDDATA(ref int nIndex, ref float fHydArray, ref int iHydArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETHYDDATA")]
        private static extern void VBGETHYDDATA(ref int nIndex, ref float fHydArray, ref int iHydArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBPUTFLOWDATA")]
        private static extern void VBPUTFLOWDATA(ref int nIndex, ref int nFlow, ref float fFlowArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETFLOWDATA")]
        private static extern void VBGETFLOWDATA(ref int nIndex, ref int nFlow, ref float fFlowArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETCHANDEPTH")]
        private static extern void VBGETCHANDEPTH(ref int nDepth, ref float fDepthArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBPUTDATA")]
        private static extern void VBPUTDATA(ref int nData, float[] fDataArray);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBFIXDATA")]
        private static extern void VBFIXDATA(ref int nIndex, ref float fValue);
        /// <summary>
        /// VBGETRAINSIZE reports the count and step of the current rainfall series, and
        /// VBGETRAINDATA then fills an array of that count.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETRAINSIZE")]
        private static extern void VBGETRAINSIZE(ref int nRainSize, ref float fDeltaTime);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETRAINDATA")]
        private static extern void VBGETRAINDATA(ref int nRainSize, float[] fRainData);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBPUTWQDATA")]
        private static extern void VBPUTWQDATA(ref float tss, ref float tp);

        /// <summary>
        /// Fills the travel time table through a reference to its first element and takes the row
        /// count by reference.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "VBGETTTTABLE")]
        private static extern void VBGETTTTABLE(ref float table, ref int dividernum);
        #endregion
        #endregion
        #region Imports for Water quality
        /// <summary>
        /// SOAK2's second argument is the underdrain flag from ExecuteCommand.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SOAK2")]
        private static extern short SOAK2(string sError, int underdrain);

        /// <summary>
        /// TTTABLE is declared Cdecl, unlike the other commands; its first argument is 1 for a
        /// compound channel.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TTTABLE")]
        private static extern short TTTABLE(int bugfix, string sError);
        #endregion

        #region Import for structures for Water quality
        /// <summary>
        /// The integer flags of these commands are 1 or 0. CHAM2 gets infiltration (0 when
        /// Impermeable), outflow and underdrain; BIORET2 gets outflow and underdrain; the others
        /// get underdrain where they take one.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CHAM2")]
        private static extern short CHAM2(string sError, int infiltration, int outflow, int underdrainflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "PAVE2")]
        private static extern short PAVE2(string sError, int underdrainflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GARDEN2")]
        private static extern short GARDEN2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "GROOF2")]
        private static extern short GROOF2(string sError, int underdrainflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "BIORET2")]
        private static extern short BIORET2(string sError, int outflow, int underdrainflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "ENHSWALE2")]
        private static extern short ENHSWALE2(string sError, int underdrainflow);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "FILTER2")]
        private static extern short FILTER2(string sError);
        #endregion
        #region external function

        /// <summary>
        /// START opens an engine session under the 30-character name built in InitializeRun; FINISH
        /// closes it and is also called by CleanUp.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "START")]
        private static extern int START(string name);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "FINISH")]
        private static extern int FINISH();

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "ADHYD2")]
        private static extern short ADHYD2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "STHYD2")]
        private static extern short STHYD2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CHICSTM2")]
        private static extern short CHICSTM2(string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "MODSTORM2")]
        private static extern short MODSTORM2(string sError);

        /// <summary>
        /// The runoff commands take the water quality flag first and the error buffer second.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "NASHYD2")]
        private static extern short NASHYD2(int flag, string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CMPHY2")]
        private static extern short CMPHY2(int flag, string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "URBHYD2")]
        private static extern short URBHYD2(int flag, string sError);

        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SCSHYD")]
        private static extern short SCSHYD(int flag, string sError);

        /// <summary>
        /// Takes nMetIn, the fourteen strings prepared by FOTTINIT, the water quality flag and the
        /// error string by reference; FOTTINIT returns its int result.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "OTTINIT")]
        private static extern int OTTINIT(int nMetIn, String InputFile, String SumFile, String outFile, String TimeFile, String DefFile, String ConFile
            , String sDate, String sTime, String company, String Author, String serial, String com1, String com2, String com3, int simulWQ, ref String eMsg);

        /// <summary>
        /// The first argument is 0 for a plain channel, or COMPOUNDCHAN or CCHAN2 for the two
        /// compound parts; every call here passes 1 as the middle argument.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "RTCHANNEL")]
        private static extern short RTCHANNEL(int section, int bugfix, string sError);

        /// <summary>
        /// Called for MuskingumCunge glyphs, with only the error buffer.
        /// </summary>
        [DllImport("OtthymoDLL.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "RTCHANNEL_CL")]
        private static extern short RTCHANNEL_CL(string sError);

        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Contains the default file name
        /// </summary>
        private const string VO_DEF_FILE = "Default.val";

        /// <summary>
        /// Contains the config file name
        /// </summary>
        private const string VO_CONFIG_FILE = "config.ott";

        /// <summary>
        /// Constains the default output file
        /// </summary>
        private const string VO_DEF_OUT_FILE = "voout.txt";

        /// <summary>
        /// Summary output file
        /// </summary>
        private const string VO_SUM_FILE = "vosum.txt";

        /// <summary>
        /// The VO in file
        /// </summary>
        private const string VO_INFILE = "voin.dat";

        /// <summary>
        /// Scratch folder from Initialize, ending in a separator; it holds the exported storms and
        /// the default summary file and is removed in CleanUp.
        /// </summary>
        private string _tempPath;
        /// <summary>
        /// Set in the constructor; supplies the unit system and the depth conversion factor.
        /// </summary>
        private ScenarioOtthymo _scenario;

        #endregion
    }
}
