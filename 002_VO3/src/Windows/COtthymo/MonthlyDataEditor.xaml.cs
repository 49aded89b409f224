/*
 * Shows a list of monthly records in a grid beside a line chart and lets the user edit them. The
 * first record decides the value property: EVAP with evaporation labels if it is an Evaporation
 * record, otherwise GI. The constructor sets up the value column and hooks every row's change
 * event to redraw the chart. It then binds a view model over the same collection, sets up the axes
 * and draws. Month labels and values are read by reflection from properties named MONTH and the
 * chosen value name, one per row in collection order.
 */
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms.Integration;
using System.Drawing;
using System.Linq;
using System;
using VALRENO;
using VALRENO.Common;
using ZedGraph;

namespace VO3.Windows.COtthymo
{
    public partial class MonthlyDataEditor : Window
    {
        private MonthlyDataEditorViewModel _viewModel;
        /// <summary>
        /// Stays empty when the collection is null or empty. In that case the refresh loop has no
        /// rows, so the empty name is never read.
        /// </summary>
        private string _valuePropertyName = string.Empty; 

        public MonthlyDataEditor(ObservableCollection<VALRENOObject> monthlyData)
        {
            InitializeComponent();
            if (monthlyData != null && monthlyData.Count > 0)
            {
                var first = monthlyData.First();
                _valueColumn.Header = (first is BusinessObjects.Schema.Evaporation) ? "Evaporation (mm)" : "Growth Index";
                _valueColumn.Binding = new System.Windows.Data.Binding((first is BusinessObjects.Schema.Evaporation) ? "EVAP" : "GI");
                _valuePropertyName = (first is BusinessObjects.Schema.Evaporation) ? "EVAP" : "GI";

                Title = string.Format("Month {0} Editor", (first is BusinessObjects.Schema.Evaporation) ? "Evaporation" : "Growth Index");
            }

            if (monthlyData != null && monthlyData.Count > 0)
            {
                foreach (var row in monthlyData)
                {
                    // Any property change on any row redraws the whole curve, so the chart follows
                    // grid edits. Rows added to the collection later are not hooked.
                    row.PropertyChanged += (ss, ee) => RefreshZedGraph(monthlyData);
                }
            }

            _viewModel = new MonthlyDataEditorViewModel(monthlyData);
            DataContext = _viewModel;

            InitializeZedGraph(monthlyData);
            RefreshZedGraph(monthlyData);
        }

        private void InitializeZedGraph(ObservableCollection<VALRENOObject> monthlyData)
        {            
            GraphPane pane = _zedGraph.GraphPane;
            pane.Title.IsVisible = false;
            pane.Legend.IsVisible = false;
            pane.XAxis.Title.Text = "Month";
            pane.XAxis.Type = ZedGraph.AxisType.Text;
            var months = new List<string>();
            foreach (var row in monthlyData)
            {
                // Each row gives one label. On a text axis the i-th label sits at position i+1,
                // lining up with the curve points below.
                months.Add(row.GetType().GetProperty("MONTH").GetValue(row, null).ToString());
            }
            pane.XAxis.Scale.TextLabels = months.ToArray();

            if (monthlyData != null && monthlyData.Count > 0)
            {
                pane.YAxis.Title.Text = (monthlyData.First() is BusinessObjects.Schema.Evaporation) ? "Evaporation (mm)" : "Growth Index";
            }

            _zedGraph.AxisChange();
        }

        private void RefreshZedGraph(ObservableCollection<VALRENOObject> monthlyData)
        {
            GraphPane pane = this._zedGraph.GraphPane;
            // Clearing first keeps exactly one curve on the pane after each refresh.
            pane.CurveList.Clear();
            var values = new List<double>();
            foreach (var row in monthlyData)
            {
                var value = Convert.ToDouble(row.GetType().GetProperty(_valuePropertyName).GetValue(row, null));
                values.Add(value);
            }
            // With null X values, ZedGraph places the points at 1, 2, …, n. For twelve rows, point
            // 3 sits under the third month label.
            LineItem item = pane.AddCurve("", null, values.ToArray(), Color.Blue, ZedGraph.SymbolType.Square);
            item.Line.Width = 2;
            item.Line.IsAntiAlias = true;
            _zedGraph.AxisChange();
            _zedGraph.Refresh();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
    }

    public class MonthlyDataEditorViewModel : ViewModelBase
    {
        public ObservableCollection<VALRENOObject> MonthlyData { get; private set; }

        public MonthlyDataEditorViewModel(ObservableCollection<VALRENOObject> monthlyData)
        {
            MonthlyData = monthlyData;
        }
    }
}
