/*
 * Drives a native continuous hydrologic engine from a scenario's glyphs through P/Invoke calls.
 * For each run, InitializeRun checks the run group, gives the engine a working folder, sends the
 * simulation settings and the project's engine parameters, and initialises the engine's global
 * state. ExecuteCommand then handles one glyph at a time: it opens the climate, groundwater or
 * flow files that glyph needs, sends the glyph's parameters and starts the engine routine picked
 * by the glyph's type. Time series are exported once into a shared temporary folder named by
 * series id, and CleanUp finishes the engine and deletes that folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Utility;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using NasHyd = VO3.BusinessObjects.COtthymo.HydroGraph.NasHyd;
using StandHyd = VO3.BusinessObjects.COtthymo.HydroGraph.StandHyd;

namespace VO3.Wrapper
{
    public class ContinuousOtthymo : ProcessGlyphs
    {
        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_START();

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_FINISH();

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_OTTINIT(string binFolder, int binFolderLength);

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_INITGLOBAL();

        /// <summary>
        /// SendParameterData passes the array's element count in nData alongside the array itself.
        /// </summary>
        [DllImport("COtthymoDLL.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void OO_SENDPARM(ref int nData, float[] fDataArray);

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_RUN(int cmdType);

        /// <summary>
        /// Each file path is paired with a form code from getAESType, and isSingleEvent is passed
        /// as 1 or 0.
        /// </summary>
        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_OPENCLIMATE(string pFile, int ipform, int isSingleEvent, string tFile, string evpFile, int ieform);

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_OPENGW(string gwFile, int igwform);

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_OPENHYD(string fFile, int ifform);

        [DllImport("COtthymoDLL.dll")]
        private static extern void OO_SENDWQPARM(ref int wqsimulate,ref float tss, ref float tpp);

        /// <summary>
        /// Null when the scenario given to the constructor is not a ScenarioContinuousOtthymo,
        /// because the cast uses 'as'.
        /// </summary>
        private ScenarioContinuousOtthymo _scenario;

        /// <summary>
        /// Set in InitializeRun and read later by getClimateFile for climate lookups and the
        /// analysis period.
        /// </summary>
        private RunGroupContinuousOtthymo _runGroup;

        public ContinuousOtthymo(BusinessObjects.Scenario scenario) : base(scenario)
        { 
            this._scenario = scenario as ScenarioContinuousOtthymo;
        }

        /// <summary>
        /// The folder is named once as a new GUID under the system temp path, ending in a separator
        /// so file names can be appended directly. Later calls keep that path and only recreate the
        /// directory if it has gone.
        /// </summary>
        protected override void Initialize()
        {
            if (string.IsNullOrEmpty(this._tempPath))
            {
                this._tempPath = Path.GetTempPath() + Guid.NewGuid().ToString() + Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(this._tempPath))
            {
                Directory.CreateDirectory(this._tempPath);
            }
        }

        protected override void InitializeRun()
        {
            _runGroup = _currentRun as RunGroupContinuousOtthymo;
            if (_runGroup == null)
            {
                throw new Exception("Only Continous Run Group is supported!");
            }

            DateTime startTime = _runGroup.StartAnalysisOn;
            DateTime endTime = _runGroup.EndAnalysisOn;
            if (_runGroup.RainGroup == null)
            {
                throw new Exception("The rain data hasn't been set!");
            }

            // A wetland glyph anywhere in the scenario makes groundwater data mandatory for the
            // whole run.
            if (_runGroup.GroundwaterGroup == null && _scenario.Glyphs.OfType<RouteWetland>().Count() > 0)
            {
                throw new Exception("The wetland simulation requires groundwater elevation data!");
            }

            string tempFolder = _currentRun.TempFolderPath;
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            } 
            // The engine receives the run's temp folder together with its length, not a terminated
            // string.
            OO_OTTINIT(tempFolder, tempFolder.Length);

            // The twelve values keep a fixed order, and integers and flags travel as floats.
            float [] parameters = new float[12];

            //Simulation Parameters
            parameters[0] = 0; //watflow: Local Variable
            parameters[1] = Convert.ToInt32(_scenario.Unit); //fgUnitSystem as double
            parameters[2] = 0;//ugdgen: Local Variable
            parameters[3] = 0;//uhygen: Local Variable

            //Datetime Dependent Simulation Parameters
            parameters[4] = _runGroup.StartAnalysisOn.Year; //int(YearStart)
            parameters[5] = _runGroup.StartAnalysisOn.Month; //int(MonthStart)
            parameters[6] = _runGroup.StartAnalysisOn.Day; //int(DayStart)
            parameters[7] = _runGroup.EndAnalysisOn.Year; //int(YearEnd)
            parameters[8] = _runGroup.EndAnalysisOn.Month; //int(MonthEnd)
            parameters[9] = _runGroup.EndAnalysisOn.Day; //int(DayEnd)
            parameters[10] = _scenario.Glyphs.Count;
            parameters[11] = _currentRun.WaterQuality == null? 0 : 1; //Whether the simulation has water quality simulations

            // The calls go in this order: run settings, then OO_START, then the engine parameters,
            // then OO_INITGLOBAL.
            SendParameterData(parameters);
            OO_START();

            //Pass other engine parameter into the dataset
            SendParameterData(_scenario.Project.ContinuousOtthymoEngineParameters.GenerateParameters());
            OO_INITGLOBAL();
        }

        protected override void CleanUp()
        {
            // The engine is finished before the exported time-series folder is deleted, and the
            // folder goes with everything in it.
            OO_FINISH();
            if (Directory.Exists(_tempPath))
            {
                Directory.Delete(_tempPath, true);
            }
        }

        protected override void ExecuteCommand(BusinessObjects.Glyph glyph)
        {
            // Climate or flow files are opened before the glyph's parameters are sent and its
            // routine is run.
            PopulateClimateData(glyph);
            if (glyph is HydroGraph)
            {
                (glyph as HydroGraph).CalculateLandUseImpact(_currentRun);
            }

            this.SendParameterData(glyph.GenerateParameters());

            // The first matching type decides the routine code. A glyph that matches none of these
            // types still has its parameters sent, but no OO_RUN call is made.
            if (glyph is NasHyd)
            {
                OO_RUN(1);
            }
            else if (glyph is StandHyd)
            {
                OO_RUN(2);
            }
            else if (glyph is AddHyd)
            {
                OO_RUN(3);
            }
            else if (glyph is RouteChannel)
            {
                OO_RUN(4);
            }
            else if (glyph is RouteReservoir)
            {
                OO_RUN(5);
            }
            else if (glyph is RouteWetland)
            {
                OO_RUN(6);
            }
            else if (glyph is ReadHyd)
            {
                OO_RUN(7);
            }
            else if (glyph is SoakawayPit)
            {
                OO_RUN(8);
            }
            else if (glyph is Junction)
            {
                OO_RUN(9);
            }
            else if (glyph is Pavement)
            {
                OO_RUN(10);
            }
            else if (glyph is RainGarden)
            {
                OO_RUN(11);
            }
            else if (glyph is Chamber)
            {
                OO_RUN(12);
            }
            else if (glyph is Bioretention)
            {
                OO_RUN(13);
            }
            else if (glyph is EnhancedSwale)
            {
                OO_RUN(14);
            }
            else if (glyph is GreenRoof)
            {
                OO_RUN(15);
            }
        }

        private void SendParameterData(float[] data)
        {
            // A null or empty array is skipped, so the engine is never called with zero
            // parameters.
            if (data != null && data.Length > 0)
            {
                // The length goes into a local because OO_SENDPARM takes it by reference.
                int length = data.Length;
                OO_SENDPARM(ref length, data);
            }
        }

        /// <summary>
        /// Maps a time step in minutes to the engine's form code. For example, 5 gives 3, 60 gives
        /// 1 and 1440 gives 6, while any other step, such as 30, throws.
        /// </summary>
        private int getAESType(int timeStepMin)
        {
            switch (timeStepMin)
            {
                case 5:
                    return 3;
                case 10:
                    return 4;
                case 15:
                    return 7;
                case 20:
                    return 5;
                case 60:
                    return 1;
                case 1440:
                    return 6;
                default:
                    throw new Exception("Doesn't support time step as " + timeStepMin.ToString() + " minutes.");
            }
        }

        /// <summary>
        /// Looks up the glyph's series of the requested type, and returns an empty file name with
        /// null data when there is none. Otherwise the series is written as an AES file clipped to
        /// the analysis period.
        /// </summary>
        private string getClimateFile(BusinessObjects.Glyph glyph, BusinessObjects.COtthymo.TimeSeriesType datatype, out TimeSeriesData data)
        {
            string fileName = "";
            data = _runGroup.GetClimateData(glyph, datatype);
            if (data != null)
            {
                fileName = _tempPath + data.Id.ToString();
                // The file name is the series id, so a series shared by several glyphs is exported
                // only once per temp folder.
                if (!File.Exists(fileName))
                {
                    data.ExportAESFile(fileName, _runGroup.StartAnalysisOn, _runGroup.EndAnalysisOn);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Empty until Initialize builds the GUID folder path.
        /// </summary>
        private string _tempPath = string.Empty;
        private void PopulateClimateData(BusinessObjects.Glyph glyph)
        {
            if (glyph is IContinuousGlyph)
            {
                string temperatureFile = "";
                string evaporationFile = "";
                // Makes sure the temp folder exists before any series is exported into it.
                this.Initialize();

                TimeSeriesData outputStorm,outputTemperature,outputEvaporation,outputGW;
                string stormFile = getClimateFile(glyph, BusinessObjects.COtthymo.TimeSeriesType.Precipitation, out outputStorm);
                temperatureFile = getClimateFile(glyph, BusinessObjects.COtthymo.TimeSeriesType.Temperature, out outputTemperature);
                evaporationFile = getClimateFile(glyph, BusinessObjects.COtthymo.TimeSeriesType.Evaporation, out outputEvaporation);
                string gwFile = getClimateFile(glyph, BusinessObjects.COtthymo.TimeSeriesType.GroundwaterElevation,out outputGW);
                // Evaporation form: None when the soil parameters turn evaporation off. Otherwise
                // it is Constant when the glyph has no evaporation series, and that series' own
                // EvaporationType when it does.
                OO_OPENCLIMATE(stormFile, getAESType(Convert.ToInt32(outputStorm.TimeStepMinute)), (outputStorm as Storm).IsSingleEvent ? 1 : 0, temperatureFile, evaporationFile, _scenario.Project.ContinuousOtthymoEngineParameters.SoilParameters.SimulateEvaporation?outputEvaporation == null?Convert.ToInt32(EvaporationType.Constant):Convert.ToInt32((outputEvaporation as Evaporation).EvaporationType) : Convert.ToInt32(EvaporationType.None));
                // Groundwater files are opened only for wetlands, and only when a groundwater
                // series was found.
                if (glyph is RouteWetland && outputGW != null)
                {
                    OO_OPENGW(gwFile, getAESType(Convert.ToInt32(outputGW.TimeStepMinute)));
                }
            }
            if (glyph is ReadHyd)
            {
                string hydroGraphFile = "";
                this.Initialize();

                TimeSeriesData output;
                hydroGraphFile = this.getClimateFile(glyph, BusinessObjects.COtthymo.TimeSeriesType.Flow,out output);

                // A ReadHyd glyph with no flow series opens no hydrograph file.
                if (output != null)
                {
                    OO_OPENHYD(hydroGraphFile, getAESType(Convert.ToInt32(output.TimeStepMinute)));
                }
            }
        }
    }
}
