/*
 * Writes an OTTHYMO project out in one of two forms. ExportProjectToVO3 copies every scenario into
 * a new project and saves it to the given path. ExportScenario builds a text command file in a
 * shared StringBuilder: a header, design storm commands (each storm's data also goes to its own
 * file), then one command per glyph with data numbers linking each glyph's outputs to its
 * downstream inputs, and finally FINISH. The static fields are reset at the start of
 * ExportScenario and set to null when it ends, so the private helpers only work while that call is
 * running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using ThirdParty.Logger;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.Utility;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.Otthymo
{
    public class Export
    {
        /// <summary>
        /// Glyphs already written during the current export; GenerateGlyphCommand checks it through
        /// Equals so that a glyph reached along several routes is written only once.
        /// </summary>
        private static List<Glyph> _processedGlyphs = new List<Glyph>();

        /// <summary>
        /// Maps (producing glyph Id, receiving child Id) to the data number shared by both
        /// commands. A glyph slot with no child uses a Guid built from the slot index instead.
        /// </summary>
        private static Dictionary<KeyValuePair<Guid, Guid>, int> _glyphIndex;
        /// <summary>
        /// Next unused data number; it starts at 1 for each export and grows as AddDataIndex and
        /// DivertHyd take numbers.
        /// </summary>
        private static int _currentDataIndex;
        /// <summary>
        /// Collects the whole command text, which is written to disk in one step at the end of
        /// ExportScenario.
        /// </summary>
        private static StringBuilder _stringBuilder = new StringBuilder();

        #region Methods
        /// <summary>
        /// Throws for a non-OTTHYMO project or when the rain group count times the largest storm
        /// count per group is over 100. For example, 3 groups with at most 40 storms gives 120 and
        /// throws. Otherwise it returns the result of SaveAs on a new project built from the
        /// scenario copies.
        /// </summary>
        public static bool ExportProjectToVO3(string path, Project project)
        {
            if (project.Type != ProjectType.Otthymo)
            {
                throw new Exception("The project is not an OTTHYMO project.");
            }
            else if (project.RainGroups.Count * project.RainGroups.Max(rg=>rg.Storms.Count) > 100)
            {
                throw new Exception("The total amount of rain data has exceed 100. It's not recommanded to use VO3 format.");
            }
            Project proj = new Project(ProjectType.Otthymo);
            //Make a copy
            foreach(var scenario in project.Scenarios)
            {
                ScenarioOtthymo sce = scenario.Clone() as ScenarioOtthymo; 
                //Transform the rain-gauge bound to treeview bound
                sce.ScenarioType = ScenarioType.Treeview;
                sce.GenerateVO3RainGauges();

                // Each copy belongs to the new project with no parent scenario. The copy of the
                // source's default scenario becomes the new project's default.
                sce.Project = proj;
                sce.ParentScenario = null;
                proj.Scenarios.Add(sce);

                if (project.DefaultScenario == scenario)
                {
                    proj.DefaultScenario = sce;
                }
            }

            return proj.SaveAs(path, true);
        }

        /// <summary>
        /// Returns true only when the whole file was built and written. Any exception along the way
        /// is logged and the method returns false.
        /// </summary>
        public static bool ExportScenario(string path, Scenario scenario, Size size)
        {
            // Used only for its DirectoryName, which is where the per-storm data files are placed.
            Pri.LongPath.FileInfo file = new Pri.LongPath.FileInfo(path);
            TextWriter textWriter = null;
            bool result = true;
            bool returnValue = false;

            try
            {
                textWriter = new StreamWriter(path);

                _glyphIndex = new Dictionary<KeyValuePair<Guid, Guid>, int>();
                _processedGlyphs = new List<Glyph>();
                _stringBuilder = new StringBuilder();
                // Data numbers start at 1, so the first indexed glyph output is hydrograph 1.
                _currentDataIndex = 1;

                //Header
                _stringBuilder.AppendLine(String.Format(Resources.OTTHYMOEXPORT_FILEHEADER,
                                                        Convert.ToInt32((scenario as ScenarioOtthymo).Unit).ToString(),
                                                        size.Width * 0.15077, size.Height * 0.15077));

                //Design Storm
                foreach (var rainGauge in scenario.RainGauges)
                {
                    foreach (DesignStorm designStorm in rainGauge.InputFiles.OfType<DesignStorm>())
                    {
                        // result is true only for the first design storm, so the gauge and storm
                        // counts appear on that first separator line only. NUM STORM counts every
                        // input file of the first gauge, not just its design storms.
                        _stringBuilder.AppendLine("*: " + (!result ?
                            String.Empty :
                            String.Format("NUM RAIN GAUGE = {0} NUM STORM = {1}",
                            scenario.RainGauges.Count,
                            scenario.RainGauges[0].InputFiles.Count)));

                        result = false;

                        // Characters that are not allowed in file names are removed, so a name
                        // such as "Storm: A/1" on Windows becomes "Storm A1". The command lines
                        // and the exported file use this same name.
                        var designStormFileName = designStorm.Name.Trim();
                        foreach (var item in System.IO.Path.GetInvalidFileNameChars())
                        {
                            designStormFileName = designStormFileName.Replace(item.ToString(), "");
                        }

                        if (designStorm is ChicagoStorm)
                        {
                            AppendCommandParameters("CHICAGO STORM", designStorm.GenerateParameters());
                        }
                        else if (designStorm is ReadStorm)
                        {
                            AppendCommandParameters("READ STORM", designStorm.GenerateParameters());
                            // The file name goes on its own line, indented 20 columns so that it
                            // lines up with the parameter values.
                            _stringBuilder.AppendLine(String.Format("{0}{1}", string.Empty.PadRight(20), designStormFileName));
                        }
                        else if (designStorm is MassStorm)
                        {
                            AppendCommandParameters("MASS STORM", designStorm.GenerateParameters());
                            _stringBuilder.AppendLine(String.Format("{0}{1}", string.Empty.PadRight(20), designStormFileName));
                        }
                        if(designStorm.ModifyStorm.HasChanged)
                        {
                            _stringBuilder.AppendLine("*:");
                            AppendCommandParameters("MODIFY STORM", designStorm.ModifyStorm.GenerateParameters());
                        }
                        // Each storm's data is written next to the output file under the sanitized
                        // name, which is the name the READ/MASS STORM lines refer to.
                        designStorm.Export(file.DirectoryName + System.IO.Path.DirectorySeparatorChar + designStormFileName);
                    }
                }

                _stringBuilder.AppendLine("*:");

                //Find all glyphs in the document
                IEnumerable<Glyph> glyphList = scenario.FindGlyphs<Glyph>();

                //Order glyphs by their NHYD
                var orderedGlyphList = glyphList.OrderBy(item => item.NHYD);

                //Process hydrographs(to write input paramter in order) 
                foreach (var glyph in orderedGlyphList)
                {                    
                    //Get the index of the glyph
                    AddDataIndex(glyph, 0);
                    // Every glyph gets numbers in NHYD order: slot 0 always, then one per further
                    // child, so at least one each. For example, A (no children) and B (children C,
                    // D) give (A,slot0)=1, (B,C)=2, (B,D)=3.
                    for (int i = 1; i < glyph.ChildGlyphs.Count; i++)
                    {
                        AddDataIndex(glyph, i);
                    }
                }
                //Parse into text
                foreach (var glyph in orderedGlyphList.Where(item => item.ChildGlyphs.Count == 0))
                    GenerateGlyphCommand(glyph);

                // Before this line, commands are started only from glyphs with no children. Each
                // of them writes its upstream chain first, so every glyph reachable upstream of a
                // childless glyph is written exactly once.
                _stringBuilder.AppendLine("FINISH");

                // Text is written only here, so an exception thrown earlier leaves the file that
                // the StreamWriter created with no content.
                textWriter.Write(_stringBuilder.ToString());

                returnValue = true;
            }
            catch (Exception ex)
            {
                // This also catches the ArgumentException from a duplicate key in AddDataIndex and
                // the exception thrown when a data index cannot be found.
                Logger.Log.Debug(ex);
            }
            finally
            {
                if (textWriter != null)
                    textWriter.Close();

                // The shared state is cleared whether the export succeeded or not.
                _glyphIndex = null;
                _processedGlyphs = null;
                _stringBuilder = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the commands for every glyph in ParentGlyphs, recursing, before writing this
        /// glyph. The inflow commands therefore come before the commands that use their data
        /// numbers. The glyph's own command comes from GenerateParameters, with the link slots then
        /// overwritten by data numbers.
        /// </summary>
        private static void GenerateGlyphCommand(Glyph glyph)
        {
            string commandName = string.Empty;

            float[] commandParameters;

            //Execute child objects first
            foreach (Glyph g in glyph.ParentGlyphs)
            {
                //Execute child glyphs first
                GenerateGlyphCommand(g);
            }

            //To avoid duplicate run 
            //Use glyph object equal method to check if the glyph has been processed
            if (_processedGlyphs.IndexOf(glyph) == -1)
            {
                //Header name
                _stringBuilder.AppendLine(string.Format(Resources.OTTHYMOEXPORT_GLYPHHEADER,
                                                        glyph.Left * 0.15077,
                                                        glyph.Top * 0.15077,
                                                        glyph.Name));

                // The slots that hold data numbers differ by command type, so each branch below
                // overwrites its own positions.
                commandParameters = glyph.GenerateParameters();

                #region HydroGraph
                if (glyph is HydroGraph.HydroGraph)
                {
                    HydroGraph.HydroGraph subGlyph = (HydroGraph.HydroGraph) glyph;

                    // The rain gauge is written 1-based. A gauge not found in the scenario writes
                    // 0, since IndexOf returns -1.
                    _stringBuilder.AppendLine(string.Format("{0}  {1}", "*?", subGlyph.Scenario.RainGauges.IndexOf(subGlyph.RainGauge) + 1));
                    commandParameters[0] = GetDataIndex(glyph, 0);
                }

                // The HydroGraph check above is a separate if, so hydrograph glyphs also go
                // through this chain to get their name. A glyph matching none of the types keeps
                // an empty command name.
                if (glyph is StandHyd)
                    commandName = "CALIB STANDHYD";
                else if (glyph is NasHyd)
                    commandName = "CALIB NASHYD";
                else if (glyph is WilHyd)
                    commandName = "CALIB WILHYD";
                else if (glyph is ScsHyd)
                    commandName = "DESIGN SCSHYD";

                #endregion
                #region Route
                else if (glyph is MuskingumCunge)
                {
                    commandParameters[0] = GetDataIndex(glyph, 0);
                    // Slot 2 is the inflow: the number the first upstream glyph gave to its link
                    // into this glyph. The value 9999 is written when there is no upstream glyph.
                    commandParameters[2] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandName = "ROUTE MUSK-CUNG";
                }
                else if (glyph is RouteChannel)
                {
                    commandParameters[0] = GetDataIndex(glyph, 0);
                    commandParameters[2] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandName = "ROUTE CHANNEL";
                }
                else if (glyph is RoutePipe)
                {
                    VO3.BusinessObjects.Otthymo.Route.RoutePipe subGlyph = (VO3.BusinessObjects.Otthymo.Route.RoutePipe)glyph; 
                    commandParameters[1] = GetDataIndex(glyph, 0);
                    // For ROUTE PIPE the output number goes in slot 1, and the inflow goes in slot
                    // 8 for circular pipes or slot 9 otherwise.
                    commandParameters[(subGlyph.Type == RoutePipeType.Circular) ? 8 : 9] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandName = "ROUTE PIPE";
                }
                else if (glyph is RouteReservoir)
                {                    
                    // The one output goes to the outflow child, which MajorFirst false puts second;
                    // this command writes no overflow, so the overflow child reads no data.
                    commandParameters[0] = GetDataIndex(glyph, (glyph as RouteReservoir).MajorFirst ? 0 : 1);
                    commandParameters[2] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandName = "ROUTE RESERVOIR";
                }
                #endregion
                #region Operation
                else if (glyph is VO3.BusinessObjects.Otthymo.Operation.AddHyd)
                {
                    commandParameters[0] = GetDataIndex(glyph, 0);                    
                    commandParameters[2] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    // ADD HYD reads two inflows, from the first two upstream glyphs, in slots 2
                    // and 3. Either slot gets 9999 when that upstream glyph is missing.
                    commandParameters[3] = glyph.ParentGlyphs.Count > 1 ? GetDataIndex(glyph.ParentGlyphs[1], glyph) : 9999;
                    commandName = "ADD HYD";
                }
                else if (glyph is VO3.BusinessObjects.Otthymo.Operation.ShiftHyd)
                {
                    commandParameters[0] = GetDataIndex(glyph, 0);
                    commandParameters[2] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandName = "SHIFT HYD";
                }
                else if (glyph is VO3.BusinessObjects.Otthymo.Operation.DivertHyd)
                {
                    int index = 0;
                    VO3.BusinessObjects.Otthymo.Operation.DivertHyd divertHyd = glyph as VO3.BusinessObjects.Otthymo.Operation.DivertHyd;

                    // The layout is inflow and code (2 values), five pairs of outlet number and
                    // NHYD (10), then 6 values per flow row. For example, 3 rows give 12 + 18 = 30
                    // values.
                    commandParameters = new float[12 + 6 * divertHyd.FlowTable.Count];

                    commandParameters[index++] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;        //Inflow
                    commandParameters[index++] = 5;               //5 Diversion code

                    // Outlets without a child glyph take a new number from the counter. With 2
                    // children, outlets 3 to 5 get fresh unique numbers, so they never collide
                    // with linked outputs.
                    for (int i = 0; i < 5; i++)
                    {
                        //Link six hydrographs together
                        commandParameters[index++] = (i >= glyph.ChildGlyphs.Count) ? _currentDataIndex++ : GetDataIndex(glyph, glyph.ChildGlyphs[i]);
                        commandParameters[index++] = Convert.ToInt32(glyph.NHYD);
                    }
                    //Divert  Flows
                    foreach (DivertFlow flow in divertHyd.FlowTable)
                    {
                        // Each flow row gives five diversion values followed by the total.
                        commandParameters[index++] = Convert.ToSingle(flow.Diversion1);
                        commandParameters[index++] = Convert.ToSingle(flow.Diversion2);
                        commandParameters[index++] = Convert.ToSingle(flow.Diversion3);
                        commandParameters[index++] = Convert.ToSingle(flow.Diversion4);
                        commandParameters[index++] = Convert.ToSingle(flow.Diversion5);
                        commandParameters[index++] = Convert.ToSingle(flow.Total);
                    }
                    commandName = "DIVERT HYD";                    
                }
                else if (glyph is VO3.BusinessObjects.Otthymo.Operation.DuHyd)
                {
                    commandParameters[0] = glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999;
                    commandParameters[4] = GetDataIndex(glyph, 0);
                    // For a DuHyd with a single child, slot 1 has no key. GetDataIndex then
                    // returns the current counter value without using it up, so that number can
                    // later be handed out again.
                    commandParameters[5] = GetDataIndex(glyph, 1);
                    commandName = "COMPUTE DUHYD";
                }
                #endregion
                #region Utility
                else if (glyph is ReadHyd)
                {
                    // READ HYD and STORE HYD only write their output number into slot 0.
                    commandParameters[0] = GetDataIndex(glyph, 0);
                    commandName = "READ HYD";
                }
                else if (glyph is StoreHyd)
                {
                    commandParameters[0] = GetDataIndex(glyph, 0);
                    commandName = "STORE HYD";
                }
                #endregion

                //Append parameters
                AppendCommandParameters(commandName, commandParameters);

                #region Output Data Name
                if (glyph is ReadHyd)
                {
                    ReadHyd readHyd = (ReadHyd)glyph;
                    // When FilePN is null or empty, the literal FileName is written on the
                    // indented file line.
                    _stringBuilder.AppendLine(String.Format("{0}{1}", String.Empty.PadRight(20),
                        String.IsNullOrEmpty(readHyd.FilePN) ? "FileName" : readHyd.FilePN));
                }
                #endregion

                // The glyph is recorded only after its text is written. Later visits still recurse
                // into its upstream glyphs but write nothing.
                _processedGlyphs.Add(glyph);                
            }
        }

        /// <summary>
        /// Writes the command padded to 20 columns with the first value on the same line, and each
        /// later value on its own line indented 20 spaces. For example, ADD HYD with [3,0,1,2]
        /// gives "ADD HYD" plus 13 spaces then 3, followed by three indented lines. With no values,
        /// or commandSeperateLine set, the name gets its own line and every value is indented.
        /// </summary>
        private static void AppendCommandParameters(string command, float[] values, bool commandSeperateLine = false)
        {
            //Command name is a line
            if (commandSeperateLine || values.Length == 0)
            {
                _stringBuilder.AppendLine(string.Format("{0}", command.PadRight(20)));
            }
            //Command has its values
            for (int i = 0; i < values.Length; i++)
            {
                _stringBuilder.AppendLine(String.Format("{0}{1}",
                                                        ((i == 0 && !commandSeperateLine) ? command.PadRight(20) : string.Empty.PadRight(20)),
                                                        values[i]));
            }
        }

        private static int GetDataIndex(Glyph glyph, int childIndex, bool onEmptyReturnNewDataIndex = true)
        {
            // A slot without a child uses a Guid built from the index: slot 1 becomes
            // 00000000-0000-0000-0000-000000000001. This matches the key AddDataIndex built for
            // the same slot.
            Glyph childGlyph = (childIndex < glyph.ChildGlyphs.Count) ? glyph.ChildGlyphs[childIndex] : null;
            KeyValuePair<Guid, Guid> dataResult =
                new KeyValuePair<Guid, Guid>(glyph.Id, 
                childGlyph == null ? new Guid(string.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : childGlyph.Id);
            int dataIndex = -1;

            if (_glyphIndex.ContainsKey(dataResult))
            {
                dataIndex = _glyphIndex[dataResult];
            }
            else if (onEmptyReturnNewDataIndex)
            {
                // A missing key returns the counter as it stands without incrementing it, so this
                // number is not reserved.
                dataIndex = _currentDataIndex;
            }
            else
            {
                // This path returns the number of the first key found for this glyph, whatever its
                // child.
                foreach (var key in _glyphIndex.Keys)
                {
                    if (key.Key == glyph.Id)
                    {
                        dataIndex = _glyphIndex[key];
                        break;
                    }
                }
            }
            // This can only be reached through the lookup path when the glyph has no key at all.
            if (dataIndex == -1)
            {
                throw new Exception("Unable to find data index in glyph.");
            }
            return dataIndex;
        }

        /// <summary>
        /// childGlyph must be in glyph.ChildGlyphs. Otherwise IndexOf gives -1 and the list indexer
        /// throws.
        /// </summary>
        private static int GetDataIndex(Glyph glyph, Glyph childGlyph)
        {
            return GetDataIndex(glyph, glyph.ChildGlyphs.IndexOf(childGlyph));
        }

        /// <summary>
        /// Dictionary.Add throws when the same (glyph, child) pair is added twice, for example a
        /// glyph listing the same child twice. ExportScenario then fails and returns false.
        /// </summary>
        private static int AddDataIndex(Glyph glyph, int childIndex)
        {
            Glyph childGlyph = (glyph.ChildGlyphs.Count > childIndex) ? glyph.ChildGlyphs[childIndex] : null;
            //Add a key to the dataIndex dictionary
            var dataResult = new KeyValuePair<Guid, Guid>(glyph.Id, 
                childGlyph == null ? new Guid(String.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex) ): childGlyph.Id);
            _glyphIndex.Add(dataResult, _currentDataIndex);

            // Returns the number just assigned, then moves the counter to the next free number.
            return _currentDataIndex++;
        }
        #endregion
    }
}
