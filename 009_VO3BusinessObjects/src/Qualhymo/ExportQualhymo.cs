using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Qualhymo.Commands;
using VO3.BusinessObjects.SWMM;

namespace VO3.BusinessObjects.Qualhymo
{
    public class ExportQualhymo
    {
        #region Methods

        /// <summary>
        /// Exports the current scenario to a command file.
        /// </summary>
        /// <param name="path">The full file path where the file will be saved.</param>
        /// <param name="scenario">Current scenario to export.</param>
        /// <param name="size">The size.</param>
        /// <returns>True if the export succeeded; false otherwise.</returns>
        public static bool ExportScenario(string path, Scenario scenario, Size size)
        {
            FileInfo info = new FileInfo(path);
            TextWriter tw = null;
            bool retVal = false;
           
            try
            {
                // The state fields are static and are reset for every export. Two exports running
                // at the same time would share and corrupt them.
                tw = new StreamWriter(path);

                _glyphIndex = new Dictionary<KeyValuePair<System.Guid, System.Guid>, int>();
                _processedGlyphs = new List<Glyph>();
                _stringBuilder = new StringBuilder();

                _currentDataIndex = 1;

                _stringBuilder.AppendLine(VO3.BusinessObjects.Properties.Resources.QUALHYMOEXPORT_FILEHEADER);
                string strAesFileName;

                // The scenario is assumed to be a ScenarioQualhymo. Any other type gives null,
                // which throws at the next line; the error is logged and the method returns false.
                ScenarioQualhymo qualhymo = scenario as ScenarioQualhymo;

                //run specefic
                qualhymo.Start.IRAIN = 9;
                qualhymo.Start.RainFileFormat = 1;
                AppendCommandParameters("START", qualhymo.Start.GenerateParameters());

                foreach (var rg in scenario.RainGauges)
                {
                    foreach (ClimateData rainFile in rg.InputFiles.OfType<ClimateData>())
                    {
                        // Rain files are written next to the command file. Characters that are
                        // invalid in file names are removed, so two names that differ only in
                        // those characters overwrite each other.
                        strAesFileName = rainFile.Name.Trim();
                       
                        //Removes the invalid characters from the file name.
                        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                        {
                            strAesFileName = strAesFileName.Replace(c.ToString(), "");
                        }

                        rainFile.ExportAESFile(info.DirectoryName + System.IO.Path.DirectorySeparatorChar.ToString() + strAesFileName);
                    }
                }

                // The first pass assigns data indices in NHYD order: one per glyph for child slot
                // 0, and each further child is keyed to that same index, since every command writes
                // only its slot-0 index. A glyph with no children still gets a slot-0 index, keyed
                // by a synthetic GUID. These keys must exist before commands are generated, because
                // the commands refer to each other by index.
                foreach (var glyph in scenario.FindGlyphs<Glyph>().OrderBy(item => item.NHYD))
                {
                    AddDataIndex(glyph, 0);

                    for (int i = 1; i < glyph.ChildGlyphs.Count; i++)
                    {
                        _glyphIndex.Add(new KeyValuePair<System.Guid, System.Guid>(glyph.Id, glyph.ChildGlyphs[i].Id), GetDataIndex(glyph, 0));
                    }
                }

                // Generation starts only from glyphs with no children. GenerateGlyphCommand
                // recurses up through the parents, and a processed list prevents any command from
                // being written twice.
                foreach (var glyph in scenario.FindGlyphs<Glyph>().Where(item => item.ChildGlyphs.Count == 0).OrderBy(item => item.NHYD))
                {
                    GenerateGlyphCommand(glyph);
                }

                _stringBuilder.AppendLine("FINISH");

                tw.Write(_stringBuilder.ToString());

                retVal = true;
            }
            catch (Exception e)
            {
                ThirdParty.Logger.Logger.Log.Debug(e);
            }
            finally
            {
                // The writer is closed and the static state cleared even on failure. Output is
                // only written once the whole text has been built, so a failure partway leaves an
                // empty file.
                if (tw != null) tw.Close();

                _glyphIndex = null;
                _processedGlyphs = null;
                _stringBuilder = null;
            }

            return retVal;
        }

        /// <summary>
        /// Recursive method for command generation based on the current glyph data.
        /// </summary>
        /// <param name="glyph">Current glyph.</param>
        private static void GenerateGlyphCommand(Glyph glyph)
        {
            string command = string.Empty;
            float[] param;

            // Parents are written first, so each command only references data indices produced by
            // earlier commands.
            foreach (Glyph parentGlyph in glyph.ParentGlyphs) GenerateGlyphCommand(parentGlyph);

            //if glyph is not processed
            if (_processedGlyphs.IndexOf(glyph) == -1)
            {
                // Canvas positions are scaled by the fixed factor 0.15077 into the header
                // coordinates, e.g. Left 100 becomes 15.077.
                _stringBuilder.AppendLine(string.Format(VO3.BusinessObjects.Properties.Resources.OTTHYMOEXPORT_GLYPHHEADER,
                    glyph.Left * 0.15077, glyph.Top * 0.15077, glyph.Name));

                //get parameters
                param = glyph.GenerateParameters();

                if (glyph is Generate)
                {
                    Generate gn = glyph as Generate;

                    //append rain gauge life
                    _stringBuilder.AppendLine(string.Format("*?  {0}", gn.Scenario.RainGauges.IndexOf(gn.RainGauge) + 1));

                    param[0] = GetDataIndex(glyph, 0);

                    param[2] = 1;

                    command = "GENERATE";
                }
                else if (glyph is Reach)
                {
                    param[0] = GetDataIndex(glyph, 0);

                    // Each headwater, then each distributed source id is written as that parent's
                    // index, stepping over the NIDL count between the two lists; RTINC follows
                    // IFAORM, NELS, SMAX and XLEN after the last of them.
                    int index = 3;
                    foreach (Glyph parentGlyph in (glyph as Reach).HeadwaterSources) param[index++] = GetDataIndex(parentGlyph, glyph);
                    foreach (Glyph parentGlyph in (glyph as Reach).DistributedSources) param[++index] = GetDataIndex(parentGlyph, glyph);

                    param[index + 5] = 1;

                    command = "REACH";
                }
                else if (glyph is Pond)
                {
                    param[0] = GetDataIndex(glyph, 0);
                    param[2] = (glyph.ParentGlyphs.Count > 0 ? GetDataIndex(glyph.ParentGlyphs[0], glyph) : 9999);

                    param[5] = 1;

                    command = "POND";
                }
                else if (glyph is Add)
                {
                    command = "ADD SERIES";

                    // An Add with n parents writes n-1 ADD SERIES lines that chain pairwise sums.
                    // The first line adds parent 0 and parent 1. Each later line adds the next
                    // parent to the previous temporary result, and the last line writes to the
                    // glyph's own index. Temporary indices are _currentDataIndex+i and are not
                    // reserved in the index map. With a single parent, nothing is written.
                    for (int i = 1; i < glyph.ParentGlyphs.Count; i++)
                    {
                        param[0] = _currentDataIndex + i;

                        if (i == glyph.ParentGlyphs.Count - 1) param[0] = GetDataIndex(glyph, 0);

                        param[2] = GetDataIndex(glyph.ParentGlyphs[i], glyph);

                        if (i == 1)
                        {
                            param[3] = GetDataIndex(glyph.ParentGlyphs[0], glyph);
                        }
                        else
                        {
                            param[3] = _currentDataIndex + i - 1;
                        }

                        AppendCommandParameters(command, param);
                    }
                }

                if (!(glyph is Add)) AppendCommandParameters(command, param);

                _processedGlyphs.Add(glyph);
            }
        }

        /// <summary>
        /// Concatenates a command with the specefied values and adds it to the current string builder.
        /// </summary>
        /// <param name="command">The command (i.e. START, REACH, POND, etc)</param>
        /// <param name="values">Command values</param>
        private static void AppendCommandParameters(string command, float[] values, bool commandSeperateLine = false)
        {
            // With no values the command goes on a line by itself. Otherwise it shares the first
            // value's line, padded to 20 columns.
            if (commandSeperateLine || values.Length == 0) _stringBuilder.AppendLine(string.Format("{0}", command.PadRight(20)));
            for (int i = 0; i < values.Length; i++)
            {
                _stringBuilder.AppendLine(string.Format("{0}{1}", (i == 0 && !commandSeperateLine ? command.PadRight(20) : string.Empty.PadRight(20)),
                    ("" + values[i]).ToLower().Contains('e') ? values[i].ToString("F10") : values[i].ToString()));
            }
        }

        /// <summary>
        /// Gets the data index representing the layer.  If the layer does not exist in the data index dictionary,
        /// a new index is created if onEmptyReturnNewDataIndex is true, otherwise an exception is thrown.
        /// </summary>
        /// <param name="glyph">The current glyph.</param>
        /// <param name="childIndex">The child index (parent) where data index is being retrieved on.</param>
        /// <param name="onEmptyReturnNewDataIndex">If data index does not exist and this value is true,
        /// create a new data index, otherwise throw exception.</param>
        /// <returns>The respective data index determined by the glyph/childIndex combination.</returns>
        private static int GetDataIndex(Glyph glyph, int childIndex, bool onEmptyReturnNewDataIndex = true)
        {
            Glyph childGlyph = (childIndex < glyph.ChildGlyphs.Count ? glyph.ChildGlyphs[childIndex] : null);
            int dataIndex = -1;

            // When the child slot is empty, the key's second part is a synthetic GUID built from
            // the slot number, so an index with no child still has a key that is unique and
            // stable.
            KeyValuePair<System.Guid, System.Guid> glyphID = new KeyValuePair<System.Guid, System.Guid>(glyph.Id, (childGlyph == null ?
                new System.Guid(string.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : childGlyph.Id));

            if (_glyphIndex.ContainsKey(glyphID))
            {
                dataIndex = _glyphIndex[glyphID];
            }
            else if(onEmptyReturnNewDataIndex)
            {
                // A missing key returns the current counter without recording it, so repeated
                // misses give the same value until AddDataIndex advances the counter.
                dataIndex = _currentDataIndex;
            }
            else
            {
                // This fallback takes the first index recorded for the glyph under any child.
                foreach (KeyValuePair<System.Guid, System.Guid> key in _glyphIndex.Keys)
                {
                    if (key.Key == glyph.Id)
                    {
                        dataIndex = _glyphIndex[key];
                        break;                        
                    }
                }
            }

            if (dataIndex == -1) throw new Exception("Unable to find data index in glyph.");

            return dataIndex;
        }

        /// <summary>
        /// Gets the data index representing the layer.  If the layer does not exist in the data index dictionary,
        /// a new index is created.  Find the index of the child before calling this method.
        /// </summary>
        /// <param name="glyph">The current glyph</param>
        /// <param name="childGlyph">The child glyph where data index is being retrieved on.</param>
        /// <returns>The respective data index determined by the glyph/childIndex combination.</returns>
        private static int GetDataIndex(Glyph glyph, Glyph childGlyph)
        {
            // If the child is not found, IndexOf gives -1. That becomes a synthetic key that is
            // never stored, so the current counter value is returned.
            return GetDataIndex(glyph, glyph.ChildGlyphs.IndexOf(childGlyph), true);
        }

        /// <summary>
        /// Gets a new data index for the specefied glyph/index combination and adds it to the
        /// data index dictionary.
        /// </summary>
        /// <param name="glyph">The glyph.</param>
        /// <param name="childIndex">The parent index.</param>
        /// <returns>The new data index.</returns>
        private static int AddDataIndex(Glyph glyph, int childIndex)
        {
            Glyph childGlyph = (glyph.ChildGlyphs.Count > childIndex ? glyph.ChildGlyphs[childIndex] : null);

            KeyValuePair<System.Guid, System.Guid> glyphID = new KeyValuePair<System.Guid, System.Guid>(glyph.Id, (childGlyph == null ?
                new System.Guid(string.Format("00000000-0000-0000-0000-{0:000000000000}", childIndex)) : childGlyph.Id));
            // Adding the same glyph/child pair twice throws, because Dictionary.Add rejects
            // duplicate keys.
            _glyphIndex.Add(glyphID, _currentDataIndex);

            return _currentDataIndex++;
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Map of glyphs to positions within a data index.
        /// </summary>
        private static Dictionary<KeyValuePair<System.Guid, System.Guid>, int> _glyphIndex;

        /// <summary>
        /// A reference to the current data index (in regards to the file).
        /// </summary>
        private static int _currentDataIndex;

        /// <summary>
        ///  Processed glyphs.
        /// </summary>
        private static List<Glyph> _processedGlyphs = new List<Glyph>();

        /// <summary>
        /// The current string builder.
        /// </summary>
        private static StringBuilder _stringBuilder = new StringBuilder();

        #endregion
    }
}
