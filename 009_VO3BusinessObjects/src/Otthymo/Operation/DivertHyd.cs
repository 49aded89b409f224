/*
 * Models a diversion node that splits incoming flow across up to five downstream children using a
 * table of flow rows. FlowTable holds the rows; ValidateFlowTableError, ValidateFlowTableFirstRow
 * and the column indexer check them, and GenerateParameters writes them into a numeric block.
 * PopulateProperties reads a numeric block back: it maps each output id in the shared
 * glyphIdBlocks dictionary to this glyph and its output slot, and it rebuilds FlowTable.
 * InflowType classifies the node by the type of its first parent and by which of that parent's
 * outlets it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO.Common.Metadata;
using GIS.BusinessObjects.Attributes;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Schema;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ComponentModel;
using VO3.BusinessObjects.Metadata;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.LID.Chamber;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo;
using System.Text.RegularExpressions;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Otthymo.Operation
{
    /// <summary>
    /// Divert hydrograph class
    /// </summary>
    [DataContract(Name = "Divert")]
    [GlyphGroup(GlyphGroupType.Operations)]
    public class DivertHyd : Glyph
    {
        /// <summary>
        /// FlowTable.
        /// </summary>
        [DataMember]
        private ObservableCollection<DivertFlow> _flowTable;

        /// <summary>
        /// Property FlowTable
        /// </summary>
        [DisplayName("FLOWTABLE")]
        [Description("Flow table for splitting incoming hydrograph")]
        [Category("Parameter")]
        [PropertyOrderAttribute(20)]
        [OtthymoDiverthydFlowEditor]
        [MergableProperty(false)]
        public ObservableCollection<DivertFlow> FlowTable
        {
            // Creates the table on first read, with one row whose five diversions are zero, so
            // callers never receive null.
            get
            {
                if (_flowTable == null)
                {
                    _flowTable = new ObservableCollection<DivertFlow>();

                    // Initialize with one value
                    _flowTable.Add(new DivertFlow()
                    {
                        Diversion1 = (decimal)0,
                        Diversion2 = (decimal)0,
                        Diversion3 = (decimal)0,
                        Diversion4 = (decimal)0,
                        Diversion5 = (decimal)0
                    });
                }

                return _flowTable;
            }
            set
            {
                // SetModified receives the old and new collections before the field is replaced,
                // and then listeners are told that FlowTable changed.
                SetModified(_flowTable, value);
                _flowTable = value;
                OnPropertyChanged("FlowTable");
            }
        }

        /// <summary>
        /// Child pipes without geometry
        /// </summary>
        [Browsable(false)]
        public List<Glyph> ChildGlyphOrder { get; set; }

        [Browsable(false)]
        public override int InflowType
        {
            // The result depends only on ParentGlyphs[0], and any later parents are ignored. The
            // chosen FlowType is returned cast to int.
            get
            {
                var type = FlowType.Default;
                if (ParentGlyphs.Count == 0)
                {
                    return (int)type;
                }

                // Chamber and Bioretention parents are checked against three outlets, which map to
                // Outflow (major), Overflow (minor) and Underdrain. Any other LID maps major to
                // Overflow and minor to Underdrain. If this node is none of the parent's outlets,
                // the result stays Default.
                if (ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.LID.LID)
                {
                    if (ParentGlyphs[0] is Chamber || ParentGlyphs[0] is Bioretention) // Greenroof
                    {
                        if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph)
                        {
                            return (int)FlowType.Outflow;
                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Overflow;

                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).UnderdrainFlowGlyph)
                        {
                            type = FlowType.Underdrain;
                        }
                    }
                    else
                    {
                        if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MajorFlowGlyph)
                        {
                            return (int)FlowType.Overflow;
                        }
                        else if (this == (ParentGlyphs[0] as VO3.BusinessObjects.Otthymo.LID.LID).MinorFlowGlyph)
                        {
                            type = FlowType.Underdrain;

                        }
                    }
                }
                else if (ParentGlyphs[0] is RouteReservoir)
                {
                    // For a reservoir parent, the major outlet gives Outflow, the minor gives
                    // Overflow, and anything else stays Default.
                    if (this == (ParentGlyphs[0] as RouteReservoir).MajorFlowGlyph)
                    {
                        return (int)FlowType.Outflow;
                    }
                    else if (this == (ParentGlyphs[0] as RouteReservoir).MinorFlowGlyph)
                    {
                        type = FlowType.Overflow;
                    }
                }
                else if (ParentGlyphs[0] is VO3.BusinessObjects.Otthymo.HydroGraph.HydroGraph || ParentGlyphs[0] is Junction)
                {
                    // A hydrograph or junction directly upstream makes this node plain Inflow.
                    type = FlowType.Inflow;
                }
                else
                {
                    // Any other parent type is classed as Outflow.
                    type = FlowType.Outflow;
                }
                
                return (int)type;
            }
        }

        public DivertHyd()
        {
        }

        protected override bool ValidateChildLink(Glyph childGlyph)
        {
            // A new child is accepted only while fewer than five are linked, which matches the
            // five diversion columns in FlowTable.
            return ChildGlyphs.Count < 5;
        }

        public override string GetWarnings(String propertyName)
        {
            // Adds a missing-geometry notice to the base warnings, but only for a whole-object
            // check (null or empty propertyName) in a scenario that has GIS.
            var message = base.GetWarnings(propertyName);

            // Only when validating the whole object
            if ((String.IsNullOrEmpty(propertyName)) && Scenario.HasGIS && Geometry == null)
            {
                // Must have a geometry
                message += "No geometry is assigned. Please use the Assign Geometry tool to assign a geometry." + Environment.NewLine;
            }

            return message;
        }

        public void ValidateFlowTable()
        {
            // Raises a FlowTable change notice without changing any data, so anything bound to
            // that property reads it again.
            OnPropertyChanged("FlowTable");
        }

        /// <summary>
        /// Gets the flow.
        /// </summary>
        /// <param name="flow">The flow.</param>
        /// <param name="index">The index.</param>
        /// <returns>Indexed flow.</returns>
        public decimal GetFlow(DivertFlow flow, Int32 index)
        {
            decimal value = 0;

            // Indexes 0 to 4 select Diversion1 to Diversion5 and index 5 selects Total. Any other
            // index leaves the result at 0.
            switch (index)
            {
                case 0:
                    value = flow.Diversion1;
                    break;
                case 1:
                    value = flow.Diversion2;
                    break;
                case 2:
                    value = flow.Diversion3;
                    break;
                case 3:
                    value = flow.Diversion4;
                    break;
                case 4:
                    value = flow.Diversion5;
                    break;
                case 5:
                    value = flow.Total;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Validates the flow table error.
        /// </summary>
        /// <returns></returns>
        public bool ValidateFlowTableError()
        {
            // Returns true when, in any of the columns 0 to ChildGlyphs.Count - 1, the values fail
            // to rise strictly down the rows. For example, column values 0, 2, 2 fail at the third
            // row because 2 <= 2. With no children nothing is checked and the result is false.
            bool isError = false;
            decimal? lastValue = null;

            for (Int32 index = 0; index < ChildGlyphs.Count; index++)
            {
                foreach (var item in FlowTable)
                {
                    // The first row of a column only seeds lastValue. Each later row must be
                    // greater than the row before it.
                    if (lastValue.HasValue && GetFlow(item, index) <= lastValue.GetValueOrDefault())
                    {
                        isError = true;
                    }
                    else
                    {
                        lastValue = GetFlow(item, index);
                    }

                    if (isError)
                        break;
                }

                if (isError)
                    break;

                // Resetting here makes the next column compare from its own first row instead of
                // from the previous column's last value.
                lastValue = null;
            }

            return isError;
        }

        public bool ValidateFlowTableFirstRow()
        {
            // True when the first row has any non-zero diversion. Total is not examined, and an
            // empty table gives false.
            bool isWarning= false;

            if (FlowTable.Count == 0)
                return isWarning;

            if ((FlowTable[0].Diversion1 != 0)
                || (FlowTable[0].Diversion2 != 0)
                || (FlowTable[0].Diversion3 != 0)
                || (FlowTable[0].Diversion4 != 0)
                || (FlowTable[0].Diversion5 != 0)
                )
            {
                isWarning = true;
            }
            return isWarning;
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
                var error = base[columnName];
                // hasSource turns false only when the parent check runs and finds no parent, and
                // that skips the flow-table check. A request for just "FlowTable" never runs the
                // parent check, so the table is always validated.
                bool hasSource = true;

                if (String.IsNullOrEmpty(columnName) || columnName == "ParentGlyphs")
                {
                    if (ParentGlyphs.Count == 0)
                    {
                        //At least one hydrograph needs to be connected to this node
                        error += Resources.HYDROGRAPH_E_SOURCEREQURIED + Environment.NewLine;
                        hasSource = false;
                    }
                }

                if (hasSource && (String.IsNullOrEmpty(columnName) || columnName == "FlowTable"))
                {
                    // This message is appended without a newline. TrimEnd then strips trailing
                    // whitespace from the combined text, and ErrorFlag records whether any error
                    // remains.
                    if (ValidateFlowTableError())
                        error += Resources.DIVERT_E_FLOWTABLE;
                }

                error = error.TrimEnd();
                ErrorFlag = !String.IsNullOrEmpty(error);

                return error;
            }
        }

        public override float[] GenerateParameters()
        {
            //1	5	25 2	1	3	2	4	3	5	4	6	3	-1	0.000000	1.000000	2.000000	3.000000	4.000000	5.000000	-1
            // Create list of single parameters
            List<float> parameters = new List<float>();
            // The layout is a header of 1, 5 and NHYD, then five pairs of (output number 2 to 6,
            // count). Next come an optional zero row, each row's five diversions plus Total, and a
            // six-zero footer. For example, NHYD 25 with two children starts 1 5 25 2 2 3 2 4 2 5
            // 2 6 2. With no children, every pair still reports a count of 1.
            int count = ChildGlyphs.Count == 0 ? 1 : ChildGlyphs.Count;

            // Build header
            parameters.Add(1);

            // Always create 5 outputs
            parameters.Add(5);
            // Convert.ToInt32 throws FormatException when NHYD is not an integer string.
            parameters.Add(Convert.ToInt32(this.NHYD));

            // Create outputs
            for (var out_no = 0; out_no < 5; out_no++)
            {
                // Add hydrograph numbers to path
                parameters.Add(out_no + 2);
                parameters.Add(count);
            }

            // When the first row starts above zero, a row of six zeros is written ahead of the
            // table so that the emitted table begins at zero.
            if (ValidateFlowTableFirstRow())
            {
                for (var i = 0; i < 6; i++)
                {
                    parameters.Add(0);
                }
            }
            // Add flow table rows
            foreach (DivertFlow point in this.FlowTable)
            {
                // Values are written in column order, six per row, which is the row width
                // PopulateProperties reads back when there are five outputs.
                parameters.Add(Convert.ToSingle(point.Diversion1));
                parameters.Add(Convert.ToSingle(point.Diversion2));
                parameters.Add(Convert.ToSingle(point.Diversion3));
                parameters.Add(Convert.ToSingle(point.Diversion4));
                parameters.Add(Convert.ToSingle(point.Diversion5));
                parameters.Add(Convert.ToSingle(point.Total));
            }

            // Add footer
            for (var i = 0; i < 6; i++)
            {
                // Six zeros close the table as a footer row.
                parameters.Add(0);
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// populate properties
        /// </summary>
        /// <param name="parameter"></param>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            // Token 0 is the input glyph id and token 1 is the output count. One pair per output
            // follows, whose first value is the output id, and then the flow rows.
            try
            {
                // Signed values, so the "-1" markers in the example are kept.
                Regex regEx = new Regex(@"-?[0-9]+\.?[0-9]+|-?\.?[0-9]+");

                // The first alternative needs at least two digits, so a single digit such as 5 is
                // matched by the second alternative, while "0.5" is matched whole by the first.
                MatchCollection collection = regEx.Matches(parameter);

                //1	5	25 2	1	3	2	4	3	5	4	6	3	-1	0.000000	1.000000	2.000000	3.000000	4.000000	5.000000	-1
                int glyphId = ParseInt32(collection[0].Value);

                // Connect as soon as we have read the ID's
                ConnectGlyphBlocks(glyphIdBlocks, glyphId);

                // outputCount sets how many pairs are read and how many diversion columns each row
                // contains.
                int outputCount = ParseInt32(collection[1].Value);

                // Create new list
                ChildGlyphOrder = new List<Glyph> { null, null, null, null, null };
                int valueIndex = 0;

                // Outputs
                for (int out_no = 0; out_no < outputCount; out_no++)
                {
                    // Set connector
                    int nextGlyph = ParseInt32(collection[out_no * 2 + 2].Value);
                    // The output id is mapped to this glyph and slot out_no, so a later lookup of
                    // that id finds both.
                    glyphIdBlocks[nextGlyph] = new Tuple<Glyph, int>(this, out_no);
                    // After the loop, valueIndex points just past the last pair. For five outputs
                    // the pairs use tokens 2 to 11, so the table starts at token 12.
                    valueIndex = out_no * 2 + 4;
                }

                // Flows

                // Remove dummy row
                FlowTable.Clear();

                // A row is read only while outputCount + 1 tokens remain from valueIndex. For two
                // outputs, each row takes Diversion1, Diversion2 and Total, and Diversion3 to
                // Diversion5 keep their DivertFlow defaults.
                while ((valueIndex + outputCount + 1) <= collection.Count)
                {
                    // Stop at end of table
                    if (Convert.ToDecimal(collection[valueIndex].Value) == -1)
                    {
                        // A -1 in the first column of a row ends the table.
                        break;
                    }

                    var flow = new DivertFlow();

                    // Parse values into constructor
                    flow.Diversion1 = Convert.ToDecimal(collection[valueIndex++].Value);

                    if (outputCount > 1)
                    {
                        flow.Diversion2 = Convert.ToDecimal(collection[valueIndex++].Value);
                    }

                    if (outputCount > 2)
                    {
                        flow.Diversion3 = Convert.ToDecimal(collection[valueIndex++].Value);
                    }

                    if (outputCount > 3)
                    {
                        flow.Diversion4 = Convert.ToDecimal(collection[valueIndex++].Value);
                    }

                    if (outputCount > 4)
                    {
                        flow.Diversion5 = Convert.ToDecimal(collection[valueIndex++].Value);
                    }

                    // Total is always the last token of a row, whatever the output count.
                    flow.Total = Convert.ToDecimal(collection[valueIndex++].Value);

                    FlowTable.Add(flow);
                }

                // At least two rows for divert
                if (FlowTable.Count < 2)
                {
                    // If fewer than two rows were parsed, the table is reset to the single zero
                    // row that the getter would create.
                    FlowTable.Clear();
                    FlowTable.Add(new DivertFlow()
                    {
                        Diversion1 = (decimal)0,
                        Diversion2 = (decimal)0,
                        Diversion3 = (decimal)0,
                        Diversion4 = (decimal)0,
                        Diversion5 = (decimal)0
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                // throw; keeps the original stack trace, so the failure reaches the caller after
                // it is logged, unlike in DuHyd's parser. Links and rows made before the failure
                // remain in place.
                throw;
            }
        }
    }
}
