/*
 * Builds Qualhymo scenarios in two ways: by converting an OTTHYMO scenario glyph by glyph, or by
 * parsing a Qualhymo text input file into command glyphs. Conversion starts from every glyph
 * without children and recurses up through its parents first, so a glyph is added only after its
 * converted parents can be found and linked to it. The instance list _processedGlyph carries the
 * visited set across that recursion. File reading skips a fixed header, then groups each command
 * line with its continuation lines and hands the text to PopulateGlyph. PopulateGlyph extracts the
 * numbers, creates the matching glyph, and adds it to the scenario.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using VO3.BusinessObjects.Qualhymo.Commands;

namespace VO3.BusinessObjects.Qualhymo
{
    public class ImportQualhymo
    {
        /// <summary>
        /// Anchored at the start of the untrimmed line, so indented command lines are not
        /// recognised; the matched text becomes the command name.
        /// </summary>
        private const string COMMAND_REGEX = @"^((START)|(STORE)|(GENERATE)|(PRINT SPAN)|(PLOT SPAN)|(ADD SERIES)|(POND)|(REACH)|(CALIBRATE)|(POLLUTANT RATES)|(SPLIT SERIES)|(DUMP PRINT)|(EXCEEDANCE CURVES)|(DUMP PLOT)|(SHEAR1)|(MAXFLW)|(SERIES STATS)|(PRINT FLOWS)|(ROUTE RESERVOIR)|(SCAN SERIES)|(FINISH))";
        

        /// <summary>
        /// Glyphs already visited during one OTTHYMO conversion; this keeps a parent shared by
        /// several branches from being converted twice.
        /// </summary>
        private List<Glyph> _processedGlyph = new List<Glyph>();

        public ScenarioQualhymo ImportFromOTTHYMO(Scenario scenario_vo, Project project)
        {
            // Cleared first because the same instance can be reused for several imports.
            _processedGlyph.Clear();
            // Returns null unless the source is an OTTHYMO scenario and the target project is a
            // Qualhymo project.
            if (scenario_vo == null || scenario_vo.Project.Type != ProjectType.Otthymo || project == null || project.Type != ProjectType.Qualhymo)
                return null;
            ScenarioQualhymo scenario = new ScenarioQualhymo(project);
            scenario.Name = scenario_vo.Name;
            scenario.Description = scenario_vo.Description;

            // Only glyphs without children start a walk; the recursion reaches every ancestor from
            // there.
            foreach (Glyph glyph_vo in scenario_vo.Glyphs.Where(glyph => glyph.ChildGlyphs.Count == 0))
                ImportFromOTTHYMO(scenario, glyph_vo);

            return scenario;
        }

        private void ImportFromOTTHYMO(ScenarioQualhymo scenario, Glyph glyph_vo)
        {
            _processedGlyph.Add(glyph_vo);

            foreach (Glyph parentGlyph in glyph_vo.ParentGlyphs)
            {
                if (!_processedGlyph.Contains(parentGlyph))
                    ImportFromOTTHYMO(scenario, parentGlyph);
            }

            // A glyph whose conversion yields null is skipped, and no links are made to it.
            var glyph_quhymo = glyph_vo.ToQUALHYMO();
            if (glyph_quhymo == null)
                return;

            foreach (var parentGlyph in glyph_vo.ParentGlyphs)
            {
                // Looks up each parent's converted form in the new scenario by the original NHYD;
                // parents that were not converted give null and are skipped.
                var convertedParent = scenario.GetGlyphByHydroGraphNumber(parentGlyph.NHYD);
                if (convertedParent != null)
                {
                    convertedParent.AddLink(glyph_quhymo, false);
                }
            }
            scenario.GlyphAdd(glyph_quhymo, Unit.Metric, false);
        }

        public static ScenarioQualhymo ReadQualhymo(ScenarioQualhymo scenario, string path, Project project, bool hasRainfall, bool hasTemperature)
        {
            StreamReader streamReader = null;

            try
            {
                string line;
                string currentCommand = string.Empty;
                string currentCommandParameter = string.Empty;
                int currentLine = 0;
                // Shared by every PopulateGlyph call for this file so that glyphs can use blocks
                // recorded by earlier commands.
                Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks = new Dictionary<int, Tuple<Glyph, int>>() ;

                streamReader = new StreamReader(path);

                #region Go line after S.S. 89 +
                // Counts every line not starting with "*", blank lines included, and breaks on the
                // 23rd, so that line is consumed as well.
                while ((line = streamReader.ReadLine()) != null)
                {
                    if (!line.Trim().StartsWith("*"))
                    {
                        currentLine++;
                        if (currentLine > 22)
                            break;
                    }
                }
                #endregion

                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(COMMAND_REGEX);

                while ((line = streamReader.ReadLine()) != null)
                {
                    // Blank lines and lines starting with "*" add nothing to the parameter buffer.
                    if (!string.IsNullOrWhiteSpace(line) && !line.Trim().StartsWith("*"))
                    {
                        System.Text.RegularExpressions.Match match = regex.Match(line);

                        if (match.Success)
                        {
                            // A new command line first flushes the previous command with its
                            // gathered text. A FINISH is therefore acted on only when another
                            // command line follows it, and text still buffered at end of file is
                            // not populated.
                            if (!string.IsNullOrEmpty(currentCommand))
                            {
                                PopulateGlyph(scenario, currentCommand, currentCommandParameter, glyphIdBlocks, hasRainfall, hasTemperature);
                                currentCommandParameter = string.Empty;
                                if (currentCommand.ToUpper() == "FINISH")
                                { break; }
                            }
                            currentCommand = match.Value;
                        }

                        // Removing the command name keeps digits inside names such as SHEAR1 out
                        // of the numbers. For example, "REACH 3 1.5" adds " 3 1.5  " to the
                        // buffer.
                        currentCommandParameter += line.Replace(currentCommand, string.Empty) + " ";
                    }
                }

                // Both are set to the file name without extension, for example "site1" for
                // "site1.dat".
                scenario.Name = scenario.Description = Path.GetFileNameWithoutExtension(path);

                // Layout runs once, after all glyphs have been added.
                GlyphLayout.DoLayout(scenario);
            }
            catch (Exception ex)
            {
                // Any failure while reading or populating discards the whole result, so callers
                // get null instead of a partial scenario.
                scenario = null;
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Close();
            }
            return scenario;
        }

        /// <summary>
        /// Populates the glyph.
        /// </summary>
        /// <param name="scenario">The scenario.</param>
        /// <param name="currentCommand">The current command.</param>
        /// <param name="currentCommandParameter">The current command parameter.</param>
        private static void PopulateGlyph(Scenario scenario, string currentCommand, string currentCommandParameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {
            List<decimal> parameters = new List<decimal>();
            Glyph glyph = null;

            // The first alternative needs at least two digits, and single digits fall to the
            // second. For example, "1.5 -2 .3" gives 1.5, -2 and 0.3.
            Regex portions = new Regex("-?[0-9]+\\.?[0-9]+|-?\\.?[0-9]+");

            foreach (Match match in portions.Matches(currentCommandParameter))
            {
                // The invariant culture makes "." the decimal separator whatever the machine
                // locale.
                parameters.Add(Convert.ToDecimal(match.Value, System.Globalization.CultureInfo.InvariantCulture));
            }

            switch (currentCommand.ToUpper())
            {
                case "START":
                    // START does not create a glyph; it fills the scenario's own Start object,
                    // which the caller must provide as a ScenarioQualhymo.
                    glyph = (scenario as ScenarioQualhymo).Start;
                    break;
                case "STORE":
                    glyph = new BusinessObjects.Qualhymo.Commands.Store();
                    break;
                case "GENERATE":
                    glyph = new BusinessObjects.Qualhymo.Commands.Generate();
                    break;
                case "ADD SERIES":
                    glyph = new BusinessObjects.Qualhymo.Commands.Add();
                    break;
                case "POND":
                    glyph = new BusinessObjects.Qualhymo.Commands.Pond();
                    break;
                case "REACH":
                    glyph = new BusinessObjects.Qualhymo.Commands.Reach();
                    break;
                // Commands with an empty case, and any command not listed such as FINISH, leave
                // glyph null and are ignored.
                case "CALIBRATE":
                    break;
                case "POLLUTANT RATES":
                    glyph = new PollutantRates();
                    break;
                case "SPLIT SERIES":
                    glyph = new Split();
                    break;
                case "PRINT SPAN":
                    break;
                case "PLOT SPAN":
                    break;
                case "EXCEEDANCE CURVES":
                    glyph = new ExceedanceCurves();
                    break;
                case "DUMP PLOT":
                    break;
                case "SHEAR1":
                    glyph = new Shear();
                    break;
                case "MAXFLW":
                    break;
                case "SERIES STATS":
                    break;
                case "PRINT FLOWS":
                    break;
                case "ROUTE RESERVOIR":
                    glyph = new RouteReservoir();
                    break;
                case "SCAN SERIES":
                    break;
            }


            if (glyph != null)
            {
                glyph.Scenario = scenario;
                glyph.PopulateProperties(parameters, glyphIdBlocks, hasRainfall, hasTemperature);
                // A command without its own NHYD gets the current glyph count. With 4 glyphs
                // already present, it gets "4".
                if (glyph.NHYD == null)
                {
                    glyph.NHYD = scenario.Glyphs.Count.ToString();
                }
                glyph.Name = glyph.NHYD;
                // Start is held by the scenario's Start property and is not added to the glyph
                // list.
                if (!(glyph is Start))
                {
                    // A GENERATE that directly follows a POLLUTANT RATES is linked from it before
                    // being added.
                    if ((glyph is Generate) &&
                        scenario.Glyphs.Count > 0 &&
                        scenario.Glyphs.Last() is PollutantRates)
                    {
                        
                        (scenario.Glyphs.Last() as PollutantRates).AddLink(glyph, false);
                    }
                    scenario.GlyphAdd(glyph, Unit.Metric, false);
                }
            }
        }
    }
}
