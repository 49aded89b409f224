/*
 * Shows one run's water balance as a pie chart beside tables whose period column is headed by the
 * summary type's name. The constructor sets up the columns and the chart styling, builds the view
 * model and makes it the data context. It then subscribes to the view model's changes so that each
 * new SelectedWaterBalance is redrawn by RefreshGraph. The first list entry is selected only after
 * that handler is attached, so a change notification raised by that assignment reaches
 * RefreshGraph. Hovering over a slice shows its label and rounded value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects;
using System.Drawing;
using VO3.BusinessObjects.COtthymo;
using System.Windows.Data;
using ZedGraph;
using ThirdParty.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.Wrapper;
using ESRI.ArcGIS.Carto;

namespace VO3.Controls
{
    /// <summary>
    /// Interaction logic for WaterBalanceControl.xaml
    /// </summary>
    public partial class WaterBalanceControl : UserControl
    {
        #region Fields
        /// <summary>
        /// Serves as the data context and is RefreshGraph's source for the IsCatchment flag.
        /// </summary>
        private WaterBalanceControlViewMode _viewModel;
        #endregion

        #region Constructor
        public WaterBalanceControl(IRun run, Glyph glyph, WaterBalanceSummaryType summaryType)
        {
            InitializeComponent();
            // The catchment grid and the LID grid both bind their time column to PeriodName, under
            // a header that is the summary type's text.
            this._timeColumn.Header = summaryType.ToString();
            this._timeColumn.Binding = new Binding("PeriodName");

            this._LIDtimeColumn.Header = summaryType.ToString();
            this._LIDtimeColumn.Binding = new Binding("PeriodName");

            // Styling the pane before the view model exists means it is already in place for the
            // first RefreshGraph call.
            InitializeGraph();

            this._viewModel = new WaterBalanceControlViewMode(run, glyph, summaryType);

            this.DataContext = this._viewModel;

            _viewModel.PropertyChanged += (ss, ee) =>
            {
                // Only a change of SelectedWaterBalance redraws the chart; every other property
                // change is ignored.
                if (ee.PropertyName.Equals("SelectedWaterBalance"))
                    RefreshGraph(_viewModel.SelectedWaterBalance);
            };

            // A null list leaves nothing selected and the chart stays empty; an empty list gives
            // FirstOrDefault null, which RefreshGraph returns on.
            if (_viewModel.WaterBalanceList != null)
                _viewModel.SelectedWaterBalance = _viewModel.WaterBalanceList.FirstOrDefault();

            _zedGraph.PointValueEvent += new ZedGraphControl.PointValueHandler(zgControl_PointValueEvent);
        }
        #endregion

        #region Methods

        private string zgControl_PointValueEvent(ZedGraphControl sender, GraphPane pane,
                CurveItem curve, int point)
        {
            // The cast assumes every curve is a PieItem, which holds because RefreshGraph adds
            // only pie slices. Math.Round rounds to the nearest even number on ties, so a Runoff
            // value of 12.6 shows "Runoff [mm]" then "13 mm", and 12.5 shows "12 mm".
            return string.Format("{0}\n{1} mm", (curve as PieItem).Label.Text, Math.Round((curve as PieItem).Value));
        }

        private void InitializeGraph()
        {
            GraphPane myPane = _zedGraph.GraphPane;
            myPane.Title.FontSpec.IsBold = true;
            myPane.Title.FontSpec.Size = 18;
            // The pane is filled plain white and the chart area gets no fill. The legend is hidden
            // because each slice's own label carries its name.
            myPane.Fill = new ZedGraph.Fill(Color.White, Color.White, 0.0f);
            myPane.Chart.Fill.Type = FillType.None;
            myPane.Legend.IsVisible = false;

            _zedGraph.AxisChange();
        }

        private void RefreshGraph(WaterBalance waterBalance)
        {
            if (waterBalance == null)
                return;

            GraphPane myPane = _zedGraph.GraphPane;
            myPane.Title.Text = "Water Balance\n" + waterBalance.PeriodName;
            // Clearing first leaves only the newly selected period's slices on the pie.
            myPane.CurveList.Clear();

            // A catchment gets three slices in mm; otherwise five LID slices in m³ are drawn. Each
            // slice has a white-to-colour gradient at 45 degrees and no displacement.
            if (_viewModel.IsCatchment)
            {
                myPane.AddPieSlice(waterBalance.Runoff, Color.Red, Color.White, 45f, 0, "Runoff [mm]");
                myPane.AddPieSlice(waterBalance.ET, Color.Green, Color.White, 45f, 0, "ET [mm]");
                myPane.AddPieSlice(waterBalance.Infiltration, Color.Blue, Color.White, 45f, 0, "Infiltration [mm]");
            }            
            else
            { 
                myPane.AddPieSlice(waterBalance.LIDInfiltration, Color.Blue, Color.White, 45f, 0, "Infiltration [m³]");
                myPane.AddPieSlice(waterBalance.LIDET, Color.Green, Color.White, 45f, 0, "ET [m³]");
                myPane.AddPieSlice(waterBalance.LIDOutflow, Color.Black, Color.White, 45f, 0, "Outflow [m³]");
                myPane.AddPieSlice(waterBalance.LIDOverflow, Color.Red, Color.White, 45f, 0, "Overflow [m³]");
                myPane.AddPieSlice(waterBalance.LIDUnderdrainflow, Color.Orange, Color.White, 45f, 0, "Underdrain [m³]");
            }

            foreach (var pieItem in myPane.CurveList)
            {
                PieItem pie = (pieItem as PieItem);
                // InflateFactor is computed from the current font size before that size is
                // overwritten, so the order matters. For example, a current size of 10 gives a
                // factor of 1.4.
                pie.LabelDetail.FontSpec.Border.InflateFactor = 14f / pie.LabelDetail.FontSpec.Size;
                pie.LabelDetail.FontSpec.Size = 14f;
                pie.LabelType = PieLabelType.Name_Value_Percent;
            }

            // AxisChange recomputes the layout for the new curves, and Refresh repaints the
            // control.
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
        }
        #endregion

        #region Bindings

        #endregion
    }
}
