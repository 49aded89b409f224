using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using System.Runtime.Serialization;
using System.ComponentModel;
using VO3.BusinessObjects.Metadata;
using System.Text.RegularExpressions;
using ThirdParty.Logger;
using VO3.BusinessObjects.Qualhymo.Commands;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.Otthymo.Operation
{
    /// <summary>
    /// Add hydrograph class
    /// </summary>
    [DataContract(Name = "Add")]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class AddHyd : Glyph
    {
        public AddHyd()
        {
        }

        /// <summary>
        /// Property OUTLET
        /// 
        /// </summary>
        [DisplayName("OUTLET")]
        [Description("The NHYD of the outlet node")]
        [Category("General")]
        [PropertyOrderAttribute(5)]
        [IgnoreDataMember]
        [MergableProperty(false)]
        public virtual string Outlet
        {
            get
            {
                // Gets HydroGraph NHYD
                if (OutletNode == null)
                {
                    return null;
                }
                return OutletNode.NHYD;
            }
            set
            {
                // Gets glyph using NHYD
                ConnectGlyphChildViaProperty<Glyph>(OutletNode, value, "Outlet");
            }
        }

        /// <summary>
        /// Property OutletNode
        /// 
        /// </summary>
        [Browsable(false)]
        public Glyph OutletNode
        {
            get
            {
                // The outlet is only ever the first child, so OUTLET reads and replaces that child
                // alone.
                return ChildGlyphs.FirstOrDefault();
            }
        }

        [Browsable(false)]
        public override int InflowType
        {
            get
            {
                // Continuous projects always report 1, whatever the parents are.
                if (Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                {
                    return 1;
                }

                // Any parent count gives 1 or 3 from its parity, counted after Distinct so a
                // parent linked twice counts once; e.g. three distinct parents give 1, four give
                // 3. No parents gives 0.
                if (ParentGlyphs.Count > 0)
                {
                    // Handle duplicate parent glyphs
                    int count = ParentGlyphs.OrderBy(item => item.NHYD).Distinct().Count();

                    if (count % 2 != 0)
                    {
                        // Odd number - InflowPrimary
                        return 1;
                    }

                    // Even number - InflowSecondary
                    return 3;
                }

                return 0;
            }
        }

        protected override bool ValidateParentLink(Glyph childGlyph)
        {
            // Any parent may link here, and the indexer only requires that at least two are
            // connected.
            return true;
        }

        protected override void AddChildGlyph(Glyph childGlyph, Glyph originalGlyph)
        {
            base.AddChildGlyph(childGlyph);

            // The OUTLET text comes from the child list, so the grid must be told to refresh after
            // each link change.
            OnPropertyChanged("Outlet");
        }

        protected override void DeleteChildGlyph(Glyph childGlyph)
        {
            base.DeleteChildGlyph(childGlyph);

            OnPropertyChanged("Outlet");
        }

        public override string GetWarnings(String propertyName)
        {
            var message = base.GetWarnings(propertyName);

            // Only when validating the whole object
            if ((String.IsNullOrEmpty(propertyName)) && Scenario.HasGIS && Geometry == null)
            {
                // Must have a geometry
                message += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            }

            return message;
        }

        /// <summary>
        /// Converts to Continuous OTTHYMO.
        /// </summary>
        /// <returns>Continuous OTTHYMO glyph.</returns>
        public override Glyph ToContinuousOTTHYMO()
        {
            // Only the basic information is copied; the new glyph is built fresh.
            var result = new COtthymo.Operation.AddHyd();

            CopyBasicInformation(result);

            return result;
        }

        /// <summary>
        /// Gets the equivalent glyph in QUALHYMO.
        /// </summary>
        /// <returns>QUALHYMO glyph.</returns>
        public override Glyph ToQUALHYMO()
        {
            var glyph = new Add();

            CopyBasicInformation(glyph);

            return glyph;
        }

        /// <summary>
        /// Gets the Indexer value for the string specified.
        /// </summary>
        /// <param name="columnName">The String to find the indexer for.</param>
        /// <returns>Indexer value.</returns>
        public override string this[string columnName]
        {
            get
            {
                var error = string.Empty;

                error += base[columnName];

                // Runs for whole-object validation (empty name) and for the ParentGlyphs column;
                // fewer than two sources is an error because adding needs two hydrographs.
                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (ParentGlyphs.Count < 2)
                    {
                        //At least two hydrographs need to be connected to this node
                        error += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                    }
                }
                
                // Trimming drops the trailing newline, so ErrorFlag is set only when some message
                // text is left.
                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error);

                return error;
            }
        }

        public override float[] GenerateParameters()
        {
            // Create list of single parameters
            List<float> parameters = new List<float>();

            // Build parameters
            parameters.Add(3);
            // NHYD must hold an integer string here, or Convert throws and no parameters come
            // back.
            parameters.Add(Convert.ToInt32(this.NHYD));
            parameters.Add(1);

            // Initialize new sub list
            parameters.Add(2);

            // Additional data
            parameters.Add(0);
            parameters.Add(0);

            return parameters.ToArray();
        }

        /// <summary>
        /// populate properties
        /// </summary>
        /// <param name="parameter"></param>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            try
            {
                // The pattern matches unsigned digits only, so a minus sign is dropped and "-1" is
                // read as 1.
                Regex regEx = new Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");

                MatchCollection collection = regEx.Matches(parameter);
                //33 66 30 34 24 538 22 536 34 0 0 0
                int glyphId = ParseInt32(collection[0].Value);

                this.NHYD = collection[1].Value;

                int inputGlyphId1 = ParseInt32(collection[2].Value);

                int inputGlyphId2 = ParseInt32(collection[3].Value);

                // Connect as soon as we have read the ID's
                ConnectGlyphBlocks(glyphIdBlocks, inputGlyphId1);
                ConnectGlyphBlocks(glyphIdBlocks, inputGlyphId2);

                // Register this object as the output block
                glyphIdBlocks[glyphId] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                // Any parse failure, such as too few numbers, is only logged; fields set before
                // the failure stay set.
                Logger.Log.Debug(ex);
            }
        }
    }
}
