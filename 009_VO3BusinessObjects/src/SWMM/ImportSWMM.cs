/*
 * Reads a SWMM input text file line by line into an existing ScenarioSWMM, turning each section's
 * entries into glyphs, options, curves, time series and quality objects. ReadSWMM strips comments,
 * tracks the current bracketed section header and hands every data line to PopulateGlyph, which
 * switches on that header. Connections, cross-sections and map positions can name objects defined
 * elsewhere in the file. PopulateGlyph therefore records them in static lists and dictionaries,
 * which ReadSWMM and FinalCheck resolve after the whole file is read. An exception escaping the
 * reading or final steps makes ReadSWMM return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using ESRI.ArcGIS.Geometry;


using ThirdParty.Logger;

using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.LID;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Quality;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Holds only static members; every import works through the static fields below, which
    /// ReadSWMM resets at its start except the transect and curve-type fields, which carry values
    /// from one line to the next.
    /// </summary>
    public class ImportSWMM
    {
        /// <summary>
        /// An unmatched header keeps the previous section active, so its lines go to
        /// the previous handler. The [OUTFALLS] entry leaves its closing bracket unescaped, which
        /// still matches a literal bracket.
        /// </summary>
        const string COMMAND_REGEX = @"^\[TITLE\]|\[OPTIONS\]|\[REPORT\]|\[FILES\]|\[RAINGAGES\]|\[HYDROGRAPHS\]|\[EVAPORATION\]|\[TEMPERATURE\]" +
            @"|\[SUBCATCHMENTS\]|\[SUBAREAS\]|\[INFILTRATION\]|\[LID_CONTROLS\]|\[LID_USAGE\]|\[AQUIFERS\]|\[GROUNDWATER\]|\[SNOWPACKS\]" +
              @"|\[JUNCTIONS\]|\[OUTFALLS]|\[DIVIDERS\]|\[STORAGE\]|\[CONDUITS\]|\[PUMPS\]|\[ORIFICES\]|\[WEIRS\]|\[OUTLETS\]|\[XSECTIONS\]|\[TRANSECTS\]|\[LOSSES\]" +
              @"|\[CONTROLS\]|\[POLLUTANTS\]|\[LANDUSES\]|\[COVERAGES\]|\[BUILDUP\]|\[WASHOFF\]|\[TREATMENT\]|\[INFLOWS\]|\[DWF\]|\[PATTERNS\]|\[RDII\]|\[LOADINGS\]|\[CURVES\]" +
              @"|\[TIMESERIES\]|\[TAGS\]|\[MAP\]|\[COORDINATES\]|\[POLYGONS\]|\[VERTICES\]|\[LABELS\]|\[SYMBOLS\]|\[BACKDROP\]";

        /// <summary>
        /// Transect being filled by the current [TRANSECTS] block: each X1 line replaces it and the
        /// following non-NC lines are passed to it.
        /// </summary>
        private static Transect _transect;
        /// <summary>
        /// Curve type taken from the last [CURVES] line with an even token count; lines with an odd
        /// count reuse it.
        /// </summary>
        private static string _curveType;
        /// <summary>
        /// Pending connections gathered while parsing subcatchments and links; each pair holds a
        /// glyph and the name of the glyph at the other end, in either order, and is resolved after
        /// the last line.
        /// </summary>
        private static List<Tuple<object, object>> _childParents;
        /// <summary>
        /// Name-to-glyph maps for the three groups Subcatchment, Node and Link, used by the map
        /// sections and by FinalCheck; keys use the default case-sensitive comparison and keep the
        /// first glyph registered under a name.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, Glyph>> _glyphDictionary;
        /// <summary>
        /// Left bank, right bank and channel values from the last NC line, copied into every
        /// transect started by a later X1 line.
        /// </summary>
        private static Tuple<double, double, double> _transectNC;
        /// <summary>
        /// Cross-sections buffered as link name, shape and optional culvert code, applied in
        /// AssignXSections once every link exists.
        /// </summary>
        private static List<Tuple<string, CrossSection, double?>> _linkXSection;

        /// <summary>
        /// Fills the given scenario from the file at path and returns it, or returns null if an
        /// exception escapes; the scenario passed in is changed in either case. Rain gauges and
        /// transects are cleared first, and the scenario gets a unique name built from the file
        /// name, e.g. models/city.inp gives a name based on city.
        /// </summary>
        public static ScenarioSWMM ReadSWMM(ScenarioSWMM scenario, string path)
        {
            StreamReader fileStream = null;
            string currentLine;
            string currentCommand = string.Empty;
            // The file's numbers use a point for decimals, whatever the machine's culture.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                scenario.SwmmOptions.LinkOffsets = LinkOffsets.Depth;
                scenario.RainGauges.Clear();
                scenario.Name = scenario.Project.GetUniqueScenarioName(Path.GetFileNameWithoutExtension(path));
                scenario.Transects.Clear();
                // The buffers shared with PopulateGlyph and FinalCheck start empty for each
                // import; all three glyph groups must exist before any section handler indexes
                // them.
                _linkXSection = new List<Tuple<string, CrossSection, double?>>();
                _childParents = new List<Tuple<object, object>>();
                _glyphDictionary = new Dictionary<Type, Dictionary<string, Glyph>>();
                _glyphDictionary.Add(typeof(Subcatchment), new Dictionary<string, Glyph>());
                _glyphDictionary.Add(typeof(Node), new Dictionary<string, Glyph>());
                _glyphDictionary.Add(typeof(Link), new Dictionary<string, Glyph>());
                fileStream = new StreamReader(path);
                var regex = new Regex(COMMAND_REGEX);
                while ((currentLine = fileStream.ReadLine()) != null)
                {
                    currentLine = currentLine.Replace('\t', ' ');
                    if (!currentLine.Trim().StartsWith(";"))
                    {
                        // Everything from the first semicolon onward is dropped, so "J1 10 ;note"
                        // becomes "J1 10".
                        if (currentLine.IndexOf(';') > -1)
                        {
                            currentLine = currentLine.Substring(0, currentLine.IndexOf(';')).Trim();
                        }
                        // Headers are matched on the uppercased line, so [junctions] and
                        // [JUNCTIONS] both switch the section and currentCommand always holds the
                        // uppercase form. Only the [TITLE] alternative is anchored to the line
                        // start; the others match anywhere in the line.
                        var match = regex.Match(currentLine.ToUpper());
                        if (match.Success)
                        {
                            currentCommand = match.Value;
                        }
                        else if (!string.IsNullOrEmpty(currentLine.Trim()) && !string.IsNullOrEmpty(currentCommand))
                        {
                            // Reached only for non-blank lines after the first header; data lines
                            // before any header are dropped.
                            PopulateGlyph(scenario, currentCommand, currentLine);
                        }
                    }
                }
                // Connections are resolved only now, so a subcatchment or link may name a node
                // that appears later in the file. Names are matched case-insensitively against
                // every glyph of the scenario, taking the first match.
                foreach (var childParent in _childParents)
                {
                    // When the glyph comes first it is linked to the named glyph; when no glyph
                    // has that name, FirstOrDefault passes null to AddLink.
                    if (childParent.Item1 is Glyph)
                    {
                        (childParent.Item1 as Glyph).AddLink(scenario.Glyphs.Where(item => item.Name.ToUpper() == childParent.Item2.ToString().ToUpper()).FirstOrDefault(), false, null);
                    }
                    else
                    {
                        // Here the first item is a name and the second the glyph; if no glyph
                        // carries that name, calling AddLink on null throws and the import returns
                        // null.
                        scenario.Glyphs.Where(item => item.Name.ToUpper() == childParent.Item1.ToString().ToUpper()).FirstOrDefault().AddLink(childParent.Item2 as Glyph, false, null);
                    }
                }
                FinalCheck(scenario);
                GlyphLayout.DoLayout(scenario);
            }
            catch (Exception ex)
            {
                // Any failure discards the whole result for the caller; details go only to the
                // debug log.
                scenario = null;
                Logger.Log.Debug(ex);
            }
            finally
            {
                // Restores the caller's culture even when parsing failed.
                Thread.CurrentThread.CurrentCulture = culture;
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return scenario;
        }

        /// <summary>
        /// Splits one data line into tokens and applies it to the scenario according to the current
        /// section. Tokens are runs without whitespace or quotes, or quoted runs with the quotes
        /// removed, so J1 "Main St" 10 gives J1, Main St and 10. Lines under [TAGS], [MAP],
        /// [LABELS], [SYMBOLS] and [BACKDROP] are read but ignored. A missing token raises
        /// IndexOutOfRangeException, which ends the whole import.
        /// </summary>
        private static void PopulateGlyph(ScenarioSWMM scenario, string currentCommand, string currentCommandParameter)
        {
            var regex = new Regex(@"[^\s""]+|""[^""]*""");
            var matches = regex.Matches(currentCommandParameter);
            var paramList = new List<string>();
            foreach (Match match in matches)
            {
                paramList.Add(match.Value.TrimStart('"').TrimEnd('"'));
            }
            string[] parameters = paramList.ToArray();
            RainGroup rainGroup;
            StormSWMM storm;
            Glyph glyph = null;
            switch (currentCommand.ToUpper())
            {
                case "[TITLE]":
                    // Each title line replaces the previous description, so a multi-line title
                    // keeps only its last line; the untokenized line is stored so quotes and
                    // spacing survive.
                    scenario.Description = parameters.Length == 0 ? string.Empty : currentCommandParameter.Trim();
                    break;
                case "[OPTIONS]":
                case "[REPORT]":
                    // [OPTIONS] and [REPORT] lines go through the same two parsers: the scenario
                    // options and the run group named Run 01, created on first use.
                    scenario.SwmmOptions.PopulateProperties(parameters, scenario);
                    RunGroupSWMM.GetOrCreate("Run 01", scenario).PopulateProperties(parameters);
                    break;
                case "[FILES]":
                    // Option and type names are parsed case-insensitively; an unknown name throws
                    // and ends the import.
                    scenario.SwmmOptions.InterfaceFiles.Add(new InterfaceFile()
                    {
                        FileOption =
                            (InterfaceFileOption)Enum.Parse(typeof(InterfaceFileOption), parameters[0], true),
                        FileType = (FileType)Enum.Parse(typeof(FileType), parameters[1], true),
                        FileName = parameters[2]
                    });
                    break;
                case "[RAINGAGES]":
                    // All gauges go into one rain group named after the scenario, and that group
                    // also becomes the rain group of Run 01.
                    rainGroup = RainGroup.GetOrCreate(scenario.Name, scenario);
                    RunGroupSWMM.GetOrCreate("Run 01", scenario).RainGroup = rainGroup;
                    // A line with more than six tokens is keyed by its sixth token, otherwise by
                    // its first; e.g. the eight tokens RG1 INTENSITY 1:00 1.0 FILE rain.dat STA IN
                    // give a storm named rain.dat.
                    storm = StormSWMM.GetOrCreate(parameters.Length > 6 ? parameters[5] : parameters[0], rainGroup);
                    storm.PopulateProperties(parameters, scenario);
                    break;
                case "[HYDROGRAPHS]":
                    var uh = UnitHydrograph.GetOrCreate(parameters[0], scenario);
                    // A two-token line ties the hydrograph to a gauge: it looks up or creates the
                    // storm named by the second token and stores that storm's order. Longer lines
                    // carry the hydrograph's own parameters.
                    if (parameters.Length == 2)
                    {
                        rainGroup = RainGroup.GetOrCreate(scenario.Name, scenario);
                        storm = StormSWMM.GetOrCreate(parameters[1], rainGroup);
                        uh.StormIndex = storm.Order;
                    }
                    else
                    {
                        uh.PopulateProperties(parameters);
                    }
                    break;
                case "[EVAPORATION]":
                    scenario.Climatology.PopulateEvaporation(parameters);
                    break;
                case "[TEMPERATURE]":
                    scenario.Climatology.PopulateTemperature(parameters);
                    break;
                case "[SUBCATCHMENTS]":
                    // The subcatchment parser receives _childParents so its connection can be
                    // resolved later; the subcatchment is registered by name on first sight so
                    // [POLYGONS] can find it.
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Subcatchment)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Subcatchment)].Add(parameters[0], glyph);
                    }
                    break;
                case "[SUBAREAS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).PopulateSubAreaProperties(parameters);
                    break;
                case "[INFILTRATION]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).PopulateInfiltrationProperties(parameters);
                    break;
                case "[LID_CONTROLS]":
                    // A two-token line declares a new control with its type. Longer lines add
                    // parameters to the control whose name matches exactly, and lines naming an
                    // unknown control are dropped.
                    if (parameters.Length == 2)
                    {
                        scenario.LIDControls.Add(LIDControl.CreateLID(parameters[0], parameters[1]));
                    }
                    else
                    {
                        var lid = scenario.LIDControls.Where(item => item.Name == parameters[0]).FirstOrDefault();
                        if (lid != null)
                        {
                            lid.PopulateProperties(parameters);
                        }
                    }
                    break;
                case "[LID_USAGE]":
                    // Each usage line appends one more LID usage to the subcatchment.
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).LIDControls.Add(LIDUsage.CreateLIDUsage(parameters, scenario));
                    break;
                case "[AQUIFERS]":
                    // Every aquifer line adds a new aquifer; FinalCheck later turns groundwater on
                    // if any were read.
                    scenario.Aquifers.Add(Aquifer.CreateAquifer(parameters));
                    break;
                case "[GROUNDWATER]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).Groundwater = GroundwaterFlow.CreateGroundwaterFlow(parameters, scenario);
                    break;
                case "[SNOWPACKS]":
                    // A snow pack spans several lines, so it is found by exact name and created on
                    // its first line.
                    var snowPack = scenario.SnowPacks.Where(item => item.Name == parameters[0]).FirstOrDefault();
                    if (snowPack == null)
                    {
                        snowPack = new SnowPack() { Name = parameters[0] };
                        scenario.SnowPacks.Add(snowPack);
                    }
                    snowPack.PopulateProperties(parameters, scenario);
                    break;
                case "[JUNCTIONS]":
                    // All node sections share one name map, so a junction and an outfall with the
                    // same name leave only the first registered glyph for [COORDINATES].
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Junction), true) as Junction;
                    glyph.PopulateProperties(parameters);
                    if (!_glyphDictionary[typeof(Node)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Node)].Add(parameters[0], glyph);
                    }
                    break;
                case "[OUTFALLS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Outfall), true) as Outfall;
                    glyph.PopulateProperties(parameters);
                    if (!_glyphDictionary[typeof(Node)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Node)].Add(parameters[0], glyph);
                    }
                    break;
                case "[DIVIDERS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Divider), true) as Divider;
                    glyph.PopulateProperties(parameters);
                    if (!_glyphDictionary[typeof(Node)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Node)].Add(parameters[0], glyph);
                    }
                    break;
                case "[STORAGE]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(StorageUnit), true) as StorageUnit;
                    glyph.PopulateProperties(parameters);
                    if (!_glyphDictionary[typeof(Node)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Node)].Add(parameters[0], glyph);
                    }
                    break;
                case "[CONDUITS]":
                    // The link parser receives _childParents so end-node connections are resolved
                    // after all nodes are read; the link is also registered for [XSECTIONS] and
                    // [VERTICES].
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Conduit), true) as Conduit;
                    glyph.PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Link)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Link)].Add(parameters[0], glyph);
                    }
                    break;
                case "[PUMPS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Pump), true) as Pump;
                    glyph.PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Link)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Link)].Add(parameters[0], glyph);
                    }
                    break;
                case "[ORIFICES]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Orifice), true) as Orifice;
                    glyph.PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Link)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Link)].Add(parameters[0], glyph);
                    }
                    break;
                case "[WEIRS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Weir), true) as Weir;
                    glyph.PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Link)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Link)].Add(parameters[0], glyph);
                    }
                    break;
                case "[OUTLETS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Outlet), true) as Outlet;
                    glyph.PopulateProperties(parameters, _childParents);
                    if (!_glyphDictionary[typeof(Link)].ContainsKey(parameters[0]))
                    {
                        _glyphDictionary[typeof(Link)].Add(parameters[0], glyph);
                    }
                    break;
                case "[XSECTIONS]":
                    double? culveCode = null;
                    // The shape is not attached here; it is buffered with the link name so the
                    // [XSECTIONS] and link sections may come in either order. An eighth token,
                    // when present, is read as the culvert code under the invariant culture set in
                    // ReadSWMM.
                    var crossSecton = new CrossSection();
                    crossSecton.PopulateProperties(parameters, scenario);
                    if (parameters.Length > 7)
                    {
                        culveCode = Convert.ToDouble(parameters[7]);
                    }
                    _linkXSection.Add(new Tuple<string, CrossSection, double?>(parameters[0], crossSecton, culveCode));
                    break;
                case "[TRANSECTS]":
                    // An NC line only records the left bank, right bank and channel values. It
                    // must come before the X1 line it applies to, since X1 reads _transectNC.
                    if (parameters[0] == "NC")
                    {
                        _transectNC = new Tuple<double, double, double>(Convert.ToDouble(parameters[1]), Convert.ToDouble(parameters[2]), Convert.ToDouble(parameters[3]));
                        break;
                    }
                    else if (parameters[0] == "X1")
                    {
                        // X1 starts a transect named by the second token and copies in the last NC
                        // values.
                        _transect = Transect.GetOrCreate(parameters[1], scenario);
                        _transect.LeftBank = _transectNC.Item1;
                        _transect.RightBank = _transectNC.Item2;
                        _transect.Channel = _transectNC.Item3;
                    }
                    // Every line except NC, including X1 itself, is then passed to the current
                    // transect together with its keyword, so a GR line goes to the transect opened
                    // by the most recent X1.
                    _transect.PopulateProperties(parameters, parameters[0]);
                    break;
                case "[LOSSES]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Conduit), true) as Conduit;
                    (glyph as Conduit).PopulateLosses(parameters);
                    break;
                case "[CONTROLS]":
                    // Control rules are kept as raw text, one trimmed line each, with comments
                    // already cut off by ReadSWMM.
                    scenario.ControlRules = scenario.ControlRules + currentCommandParameter.Trim() + Environment.NewLine;
                    break;
                case "[POLLUTANTS]":
                    (BaseQuality.GetOrCreate(parameters[0], typeof(Pollutant), scenario) as Pollutant).PopulateProperties(parameters, scenario);
                    break;
                case "[LANDUSES]":
                    (BaseQuality.GetOrCreate(parameters[0], typeof(LandUse), scenario) as LandUse).PopulateProperties(parameters, scenario);
                    break;
                case "[COVERAGES]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).PopulateCoverages(parameters);
                    break;
                case "[BUILDUP]":
                    (BaseQuality.GetOrCreate(parameters[0], typeof(LandUse), scenario) as LandUse).PopulateBuildup(parameters, scenario);
                    break;
                case "[WASHOFF]":
                    (BaseQuality.GetOrCreate(parameters[0], typeof(LandUse), scenario) as LandUse).PopulateWashoff(parameters, scenario);
                    break;
                case "[TREATMENT]":
                    // Node lookups here pass false and skip any name that gives no node, unlike
                    // the subcatchment sections above.
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Node), false) as Node;
                    if (glyph == null)
                    {
                        break;
                    }
                    (glyph as Node).PopulateTreatment(parameters);
                    break;
                case "[INFLOWS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Node), false) as Node;
                    if (glyph == null)
                    {
                        break;
                    }
                    (glyph as Node).PopulateDirectInflow(parameters);
                    break;
                case "[DWF]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Node), false) as Node;
                    if (glyph == null)
                    {
                        break;
                    }
                    (glyph as Node).PopulateDryWeatherInflow(parameters);
                    break;
                case "[PATTERNS]":
                    TimePattern.GetOrCreate(parameters[0], scenario).PopulateProperties(parameters);
                    break;
                case "[RDII]":
                    // Sets the node's unit hydrograph, created by name if needed, and its
                    // sewershed area from the third token.
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Node), false) as Node;
                    if (glyph == null)
                    {
                        break;
                    }
                    (glyph as Node).Inflows.UnitHydrograph = UnitHydrograph.GetOrCreate(parameters[1], scenario);
                    (glyph as Node).Inflows.SewershedArea = Convert.ToDouble(parameters[2]);
                    break;
                case "[LOADINGS]":
                    glyph = scenario.GetOrCreateGlyph(parameters[0], typeof(Subcatchment), true) as Subcatchment;
                    (glyph as Subcatchment).PopulateBuildUpLoadings(parameters);
                    break;
                case "[CURVES]":
                    int parameterLengthCurve = 1;
                    // An even token count means name, type and x-y pairs, e.g. C1 Storage 0 0 (4
                    // tokens) sets the type and passes 2. An odd count means name and pairs only,
                    // e.g. C1 1 100 (3 tokens), which reuses the last type and passes 1.
                    if (parameters.Length % 2 == 0)
                    {
                        parameterLengthCurve = 2;
                        _curveType = parameters[1];
                    }
                    BaseCurve.GetOrCreate(parameters[0], _curveType, scenario).PopulateProperties(parameters, parameterLengthCurve);
                    break;
                case "[TIMESERIES]":
                    TimeSeries.GetOrCreate(parameters[0], scenario).PopulateProperties(parameters);
                    break;
                case "[TAGS]":
                case "[MAP]":
                    break;
                case "[POLYGONS]":
                    // Map sections look names up with the indexer, so a name never registered by
                    // an object section throws KeyNotFoundException and the import returns null;
                    // the object sections must therefore come earlier in the file.
                    var subCatch = _glyphDictionary[typeof(Subcatchment)][parameters[0]] as Subcatchment;
                    if (subCatch == null)
                    {
                        break;
                    }
                    subCatch.PopulateCoordinates(parameters);
                    break;
                case "[COORDINATES]":
                    var node = _glyphDictionary[typeof(Node)][parameters[0]] as Node;
                    if (node == null)
                    {
                        break;
                    }
                    node.PopulateCoordinates(parameters);
                    break;
                case "[VERTICES]":
                    // Only interior bends are set here; UpdateLinkVertices later adds the end-node
                    // points around them.
                    var link = _glyphDictionary[typeof(Link)][parameters[0]] as Link;
                    if (link != null)
                    {
                        link.PopulateCoordinates(parameters);
                    }
                    break;
                case "[LABELS]":
                case "[SYMBOLS]":
                case "[BACKDROP]":
                    break;
            }
        }

        /// <summary>
        /// Completes the scenario after all lines are read: cross-sections are attached before
        /// vertices are joined to node positions. The groundwater, snowmelt and water quality
        /// switches follow from whether any aquifer, snow pack or pollutant was read.
        /// </summary>
        private static void FinalCheck(ScenarioSWMM scenario)
        {
            AssignXSections();
            // Joining vertices to node geometry runs only for a scenario with GIS.
            if (scenario.HasGIS)
            {
                UpdateLinkVertices();
            }
            scenario.SwmmOptions.GroundWater = scenario.Aquifers.Count > 0;
            scenario.SwmmOptions.SnowMelt = scenario.SnowPacks.Count > 0;
            scenario.SwmmOptions.WaterQuality = scenario.Pollutants.Count > 0;
            // Storm series held during import are saved with SaveTimeSeries and the temporary copy
            // is cleared. This walks every rain group of the project, not just the one filled by
            // this import.
            foreach (var rainGroup in scenario.Project.RainGroups)
            {
                foreach (var storm in rainGroup.Storms.OfType<StormSWMM>())
                {
                    if (storm.TempImportTimeSeries != null)
                    {
                        storm.SaveTimeSeries(storm.TempImportTimeSeries.TimeSeriesCollection, true);
                        storm.TempImportTimeSeries = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a full polyline for each link by putting the first parent glyph's geometry at the
        /// start and the first child glyph's geometry at the end. For example, vertices V1,V2
        /// become From,V1,V2,To, and a link with no vertices becomes From,To. Links missing either
        /// end point are left unchanged.
        /// </summary>
        private static void UpdateLinkVertices()
        {
            foreach (string linkName in _glyphDictionary[typeof(Link)].Keys)
            {
                var link = _glyphDictionary[typeof(Link)][linkName] as Link;
                IGeometry fromPoint = link.ParentGlyphs.Count > 0 ? link.ParentGlyphs[0].Geometry : null;
                IGeometry toPoint = link.ChildGlyphs.Count > 0 ? link.ChildGlyphs[0].Geometry : null;
                if (fromPoint != null && toPoint != null)
                {
                    if (link.Geometry == null)
                    {
                        link.Geometry = new PolylineClass();
                    }
                    // AddPoint with missing before and after arguments only appends, so the start
                    // point is inserted at index 0 to place it ahead of existing vertices.
                    if ((link.Geometry as IPointCollection).PointCount > 0)
                    {
                        var parentNodePoint = new PolylineClass();
                        parentNodePoint.AddPoint(fromPoint as IPoint, Type.Missing, Type.Missing);
                        (link.Geometry as IPointCollection).InsertPointCollection(0, parentNodePoint);
                    }
                    else
                    {
                        (link.Geometry as IPointCollection).AddPoint(fromPoint as IPoint, Type.Missing, Type.Missing);
                    }
                    (link.Geometry as IPointCollection).AddPoint(toPoint as IPoint, Type.Missing, Type.Missing);
                }
            }
        }

        /// <summary>
        /// Applies buffered cross-sections to the links named in them. Conduits take the whole
        /// cross-section and any culvert code. Orifices take a shape parsed by name from the pipe
        /// shape and, for CIRCULAR and RECT_CLOSED, Height from Geometry1 and Width from Geometry2.
        /// Weirs take Height, Length and SideSlope from Geometry1 to Geometry3, and other link
        /// types get nothing.
        /// </summary>
        private static void AssignXSections()
        {
            // Failures are caught here, so an unknown link name or a pipe shape with no matching
            // OrificeShape stops the remaining assignments but still lets the import return its
            // scenario.
            try
            {
                Link link = null;
                foreach (var crossSection in _linkXSection)
                {
                    link = _glyphDictionary[typeof(Link)][crossSection.Item1] as Link;
                    if (link is Conduit)
                    {
                        (link as Conduit).Shape = crossSection.Item2;
                        if (crossSection.Item3.HasValue)
                        {
                            (link as Conduit).CulvertCode = crossSection.Item3.Value;
                        }
                    }
                    else if (link is Orifice)
                    {
                        (link as Orifice).OrificeShape = (OrificeShape)Enum.Parse(typeof(OrificeShape), crossSection.Item2.PipeShape.ToString(), true);
                        if ((link as Orifice).OrificeShape == OrificeShape.CIRCULAR)
                        {
                            (link as Orifice).Height = crossSection.Item2.Geometry1;
                            (link as Orifice).Width = crossSection.Item2.Geometry2;
                        }
                        else if ((link as Orifice).OrificeShape == OrificeShape.RECT_CLOSED)
                        {
                            (link as Orifice).Height = crossSection.Item2.Geometry1;
                            (link as Orifice).Width = crossSection.Item2.Geometry2;
                        }
                    }
                    else if (link is Weir)
                    {
                        (link as Weir).Height = crossSection.Item2.Geometry1;
                        (link as Weir).Length = crossSection.Item2.Geometry2;
                        (link as Weir).SideSlope = crossSection.Item2.Geometry3;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}
