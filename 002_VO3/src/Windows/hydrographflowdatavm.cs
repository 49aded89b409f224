/*
 * Turns a set of simulation summaries into a DataTable with two columns per summary, a time column
 * and an outflow column, plus matching header packages that the grid uses for its labels.
 * Water-quality summaries are skipped. The table grows to as many rows as the longest series, and
 * shorter series leave their remaining cells as DBNull. Time values are stored as DateTime for
 * Qualhymo scenarios and as plain doubles otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Qualhymo;
using VO3.BusinessObjects.Schema;

namespace VO3.Windows
{
    public class HydrographFlowDataViewModel : ViewModelBase
    {
        private IEnumerable<SimulationSummary> _simulationSummaries;

        #region Properties

        public DataTable OutflowDataTable { get; private set; }

        public IList<DataGridViewColumnPackage> DataGridViewColumnPackages { get; private set; }

        /// <summary>
        /// Standard fixed-point format built from the global precision setting; a precision of 2
        /// gives F2, so 12.3456 prints as 12.35.
        /// </summary>
        public string OutFlowStringFormat
        {
            get { return "F" + Settings.Singleton.Precision; }
        }

        #endregion

        #region CTOR

        public HydrographFlowDataViewModel(IEnumerable<SimulationSummary> simulationSummaries)
        {
            _simulationSummaries = simulationSummaries;
            InitializeOutflowDataTableAndPackages();
        }

        #endregion

        #region Methods

        private void InitializeOutflowDataTableAndPackages()
        {
            var iTimeStep = 0;
            var iCurrentNumOfRows = 0;
            var iDataGridViewColumnIndex = 0;
            var timeStep = Scenario.ActiveScenario is ScenarioOtthymo ? "Time Step [hr]" : "Date";
            var unitSuffix = Scenario.ActiveScenario.IsImperial ? " [cfs]" : " [cms]";
            DataColumn dataColumn;
            // Materialised once so the summaries are enumerated a single time.
            SimulationSummary[] simulationSummaries = _simulationSummaries.ToArray();
            var outFlowDataCollection = new Collection<OutflowData[]>();
            DataGridViewColumnPackages = new List<DataGridViewColumnPackage>();
            OutflowDataTable = new DataTable("Outflow Table");

            var isQualhymo = Scenario.ActiveScenario is ScenarioQualhymo;
            for (var index = 0; index < simulationSummaries.Length; index++)
            {
                var simulationSummary = simulationSummaries[index];
                if (simulationSummary is WaterQualitySimulationSummaryOtthymo)
                    continue;

                outFlowDataCollection.Add(SimulationSummary.GetOutflowData(simulationSummary).ToArray());
                // Two columns per summary: i = 0 is time, typed DateTime only for Qualhymo, and i
                // = 1 is outflow, headed with the flow-type name plus unit. The label comes from
                // the glyph's ToString, so every summary that is not a water-quality summary needs
                // a non-null Glyph.
                for (var i = 0; i < 2; i++)
                {
                    dataColumn = new DataColumn();
                    dataColumn.DataType = i == 0 && isQualhymo ? typeof (System.DateTime): typeof (double);
                    OutflowDataTable.Columns.Add(dataColumn);
                    DataGridViewColumnPackages.Add(new DataGridViewColumnPackage(simulationSummary.Glyph.ToString(), iDataGridViewColumnIndex, i == 0 ? timeStep : Enum.GetName(typeof (FlowType), simulationSummary.FlowType) + unitSuffix));
                    iDataGridViewColumnIndex++;
                }
                // Indexes the collected series, not the summaries, so skipped water-quality
                // summaries leave no gap: the k-th kept summary owns table columns 2k and 2k+1.
                var iOutFlowCollection = outFlowDataCollection.Count - 1;
                iTimeStep = outFlowDataCollection[iOutFlowCollection].Length;
                // Rows only ever grow: series of 3 and then 5 steps give 5 rows, and the first
                // summary's cells in rows 3 and 4 stay DBNull.
                while (iTimeStep > iCurrentNumOfRows)
                {
                    OutflowDataTable.Rows.Add(OutflowDataTable.NewRow());
                    iCurrentNumOfRows++;
                }

                for (var j = 0; j < outFlowDataCollection[iOutFlowCollection].Length; j++)
                {
                    // Qualhymo time values are OLE Automation dates and are converted to DateTime;
                    // other scenarios store the DT value unchanged as a double.
                    if(isQualhymo)
                        OutflowDataTable.Rows[j].SetField(OutflowDataTable.Columns[iOutFlowCollection*2], System.DateTime.FromOADate(outFlowDataCollection[iOutFlowCollection][j].DT));
                    else OutflowDataTable.Rows[j].SetField(OutflowDataTable.Columns[iOutFlowCollection*2], outFlowDataCollection[iOutFlowCollection][j].DT);
                    OutflowDataTable.Rows[j].SetField(OutflowDataTable.Columns[iOutFlowCollection*2 + 1], outFlowDataCollection[iOutFlowCollection][j].Outflow);
                }
            }
        }

        #endregion
    }



    /// <summary>
    /// Immutable header data for one grid column: the owning glyph label, the column's position in
    /// the table and its header text.
    /// </summary>
    public class DataGridViewColumnPackage
    {
        public string GlyphLabel { get; private set; }
        public int ColumnIndex { get; private set; }
        public string ColumnHeader { get; private set; }

        public DataGridViewColumnPackage(string glyphLabel, int columnIndex, string columnHeader)
        {
            GlyphLabel = glyphLabel;
            ColumnIndex = columnIndex;
            ColumnHeader = columnHeader;
        }
    }
}
