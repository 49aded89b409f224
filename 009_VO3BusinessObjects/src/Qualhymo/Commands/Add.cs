using System.Runtime.Serialization;
using VALRENO.Common.Metadata;
using System.Linq;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Metadata;
using ThirdParty.Logger;
using VO3.BusinessObjects.Properties;
using System.Collections.Generic;
using System.Windows.Controls.WpfPropertyGrid;
using System;

namespace VO3.BusinessObjects.Qualhymo.Commands
{
    /// <summary>
    /// Glyph representing a Qualhymo Addition operation.
    /// </summary>
    [DataContract]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class Add : Glyph
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Add"/> class.
        /// </summary>
        public Add()
        {

        }

        /// <summary>
        /// Determines whether this instance can have a parent.
        /// </summary>
        /// <param name="childGlyph">Child glyph</param>
        /// <returns>Always true.</returns>
        protected override bool ValidateParentLink(Glyph childGlyph)
        {
            return true;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        /// <param name="childGlyph">Child glyph</param>
        /// <returns>True</returns>
        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            return true;
        }

        /// <summary>
        /// Perform error validation
        /// </summary>
        /// <param name="columnName">Name of property under validation.</param>
        /// <returns>Error message.</returns>
        public override string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                result += base[columnName];

                // The source-count check runs only for a whole-object query or the ParentGlyphs
                // column, not for other properties.
                if ((string.IsNullOrEmpty(columnName)) || (columnName == "ParentGlyphs"))
                {
                    // An addition needs two incoming flows, so fewer than two parents is an error.
                    if (ParentGlyphs.Count < 2)
                    {
                        result += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }
                // Removes the trailing newline so a valid glyph returns an empty string.
                result = result.TrimEnd();

                ErrorFlag = !(string.IsNullOrEmpty(result));
                return result;
            }
        }

        /// <summary>
        /// Populates properties from list of parameters.
        /// </summary>
        /// <param name="parameters">Glyph parameters.</param>
        /// <param name="glyphIdBlocks">Collection of glyph ids to lookup.</param>
        /// <param name="hasRainfall">Rainfall data structure.</param>
        /// <param name="hasTemperature">Temperature data structure.</param>
        public override void PopulateProperties(List<decimal> parameters, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks, bool hasRainfall, bool hasTemperature)
        {           
            var index = 0;
            try
            {
                // The first value is this glyph's own id, registered in glyphIdBlocks with -1
                // before the two source ids are connected.
                InsertIntoGlyphIdBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]), -1);

                var nhyd = parameters[index++].ToString();
                // Same naming rule as Store: the smallest count that gives a name not already used
                // by another glyph is appended to keep names distinct.
                NHYD = UniqueImportedNHYD(nhyd);
                
                // The next two values are the ids of the two flows being added, connected in the
                // order they appear.
                ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]));
                ConnectGlyphBlocks(glyphIdBlocks, Convert.ToInt32(parameters[index++]));
            }
            catch (Exception e)
            {
                // Failures, such as a list with fewer than four values, are logged and passed on
                // to the importer, which reports the import as failed.
                Logger.Log.Debug(e);
                throw;
            }
        }

        /// <summary>
        /// Generate array of parameters from glyph properties.
        /// </summary>
        /// <returns>Array of parameters from glyph.</returns>
        public override float[] GenerateParameters()
        {
            Parameters.Clear();
            Builder.Clear();

            ProcessProperty("ID", NHYD);
            ProcessProperty("ISER", NHYD);

            // ID1 and ID2 name the first two connected parents, as IDIN does for Pond; a missing
            // parent is written as 0.
            ProcessProperty("ID1", ParentGlyphs.Count > 0 ? ParentGlyphs[0].NHYD : null);
            ProcessProperty("ID2", ParentGlyphs.Count > 1 ? ParentGlyphs[1].NHYD : null);

            return Parameters.ToArray();
        }
    }
}
