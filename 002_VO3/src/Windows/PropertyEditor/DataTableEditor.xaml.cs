/*
 * Edits a DataTable in place in a modal grid, optionally charting two of its columns, which are
 * matched by name. One constructor takes the table from a property of the first of several glyphs
 * and copies the result to every glyph on OK; the other edits a given table and, on OK, just
 * commits the changes. Both commit the table's pending changes first, so RejectChanges on cancel
 * or close goes back to the table as it was when the editor opened. The caller sets the chart and
 * sort properties before the window loads, because Window_Loaded reads them.
 */
using VALRENO;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Threading;
using System.Windows;
using ZedGraph;
using VO3.BusinessObjects;
using ColorEx = System.Drawing.Color;
using Microsoft.Win32;
using VO3.BusinessObjects.Extention;
using System.Windows.Controls;
using VALRENO.Common;
using System.Windows.Data;

namespace VO3.Windows.PropertyEditor
{
	/// <summary>
	/// Interaction logic for DataTableEditor.xaml
	/// </summary>
	public partial class DataTableEditor 
	{
        /// <summary>
        /// Read only in Window_Loaded and OnClosing. Changing it later does not add or remove the
        /// chart.
        /// </summary>
        public bool DisplayChart { get; set; }
        public string ChartTitle { get; set; }
        public string ChartXAxisLabel { get; set; }
        public string ChartYAxisLabel { get; set; }
        /// <summary>
        /// Used as a DataView sort expression; null or empty leaves the rows unsorted.
        /// </summary>
        public string SortedColumnName { get; set; }

        public string ChartXAxis { get; set; }
        public string ChartYAxis { get; set; }
        public bool ChartIsBarChart { get; set; }

        /********
         * FIELDS
         * ******/
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        private readonly Glyph[] _sourceGlyphs;

        /// <summary>
        /// Not a copy: grid edits go straight into this table, and the glyph-based constructor
        /// reads it from glyph 0.
        /// </summary>
        private readonly DataTable _datatable;

        private readonly string _propertyName;

        private DataRowChangeEventHandler _dataRowChangeEventHandler;
        private EventHandler _timerTickEventHandler;

        /// <summary>
        /// Each DataTable column gets a bound text column in the grid. Read-only DataColumns get
        /// one-way bindings so the grid cannot write to them.
        /// </summary>
        public DataTableEditor(Glyph[] sourceGlyhs, string propertyName, string editorName)
        {
            _sourceGlyphs = sourceGlyhs;
            _propertyName = propertyName;
            _datatable = sourceGlyhs[0].GetType().GetProperty(propertyName).GetValue(sourceGlyhs[0], null) as DataTable;
            DataContext = _datatable;
            // Commits pending changes now, so later RejectChanges calls undo only edits made in
            // this editor.
            _datatable.AcceptChanges();
            InitializeComponent();
            Title = editorName;

            foreach (DataColumn dc in _datatable.Columns)
            {
                var dgtc = new DataGridTextColumn();
                dgtc.CanUserReorder = false;
                // The grid's minimum width, less 30, is shared equally: a MinWidth of 330 over 3
                // columns gives 100 each. A table with no columns never enters the loop, so no
                // division by zero happens.
                dgtc.MinWidth = (_datagrid.MinWidth - 30) / _datatable.Columns.Count;
                Binding binding = new Binding(dc.ColumnName);

                if (dc.ReadOnly)
                    binding.Mode = BindingMode.OneWay;

                dgtc.Binding = binding;
                dgtc.Header = dc.Caption;
                _datagrid.Columns.Add(dgtc);
            }
        }

        /// <summary>
        /// Used without glyphs, so OK only commits the table. Columns here are also capped at 300
        /// wide and wrap their text.
        /// </summary>
        public DataTableEditor(DataTable table, string editorName, bool canUserAddRows=false)
        {
            _datatable = table;
            DataContext = _datatable;
            _datatable.AcceptChanges();
            InitializeComponent();
            Title = editorName;
            _datagrid.CanUserAddRows = canUserAddRows;
            foreach (DataColumn dc in _datatable.Columns)
            {
                var dgtc = new DataGridTextColumn();
                dgtc.CanUserReorder = false;
                dgtc.MinWidth = (_datagrid.MinWidth - 30) / _datatable.Columns.Count;
                Binding binding = new Binding(dc.ColumnName);

                if (dc.ReadOnly)
                    binding.Mode = BindingMode.OneWay;

                dgtc.Binding = binding;
                dgtc.Header = dc.Caption;
                dgtc.MaxWidth = 300;
                Style style = new Style();
                style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                dgtc.ElementStyle = style;
                _datagrid.Columns.Add(dgtc);
            }
        }

        #region control window

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DisplayChart)
            {
                _timer.Interval = TimeSpan.FromMilliseconds(500);
                _timerTickEventHandler = RefreshGraph;
                _timer.Tick += _timerTickEventHandler;
                _timer.IsEnabled = true;

                // The chart redraws only after a row is changed or deleted: this handler restarts
                // the timer, and RefreshGraph stops it again.
                _dataRowChangeEventHandler =(sender2, e2) =>
                                                { 
                                                    _timer.IsEnabled = true;
                                                };
                                                
                _datatable.RowChanged += _dataRowChangeEventHandler;
                _datatable.RowDeleted += _dataRowChangeEventHandler;
                _wfhChart.Visibility = Visibility.Visible;
            }
            else
                _grid.ColumnDefinitions[1].Width = new GridLength(0);

            _datatable.DefaultView.Sort = SortedColumnName;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // After OK the changes are already accepted, so this undoes nothing. After a close
            // that is not OK, it discards the edits.
            _datatable.RejectChanges();
            _wfhChart.Child = null;
            _wfhChart.Dispose();
            base.OnClosing(e);

            if (DisplayChart)
            {
                _datatable.RowChanged -= _dataRowChangeEventHandler;
                _datatable.RowDeleted -= _dataRowChangeEventHandler;
                _timer.Tick -= _timerTickEventHandler;
                // The sort is cleared only when the chart was shown, so otherwise the table keeps
                // SortedColumnName as its default sort after closing.
                _datatable.DefaultView.Sort = string.Empty;
            }
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Table-only editor: accepting the changes is the whole save.
            if(_sourceGlyphs == null)
            {
                _datatable.AcceptChanges();
                DialogResult = true;
                return;
            }

            DataTable tmpTable;
            DataTable tmpDatatable = _datatable.XMLClone<DataTable>(); 
            // Glyph 0's string indexer reports an error message for the property; any message
            // blocks the save.
            string error = _sourceGlyphs[0][_propertyName];
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXERRORS + error, Title, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return;
            }

            //save only the currently displayed rows
            tmpDatatable = _datatable.XMLClone<DataTable>();
            // The clone is read through a sorted view, so each glyph gets its rows in that order.
            tmpDatatable.DefaultView.Sort = SortedColumnName;

            for (int i = 0; i < _sourceGlyphs.Length; i++)
            {
                // For glyph 0 this is _datatable itself. Rows are therefore imported from the
                // clone, because clearing _datatable would empty the rows being copied.
                tmpTable = _sourceGlyphs[i].GetType().GetProperty(_propertyName).GetValue(_sourceGlyphs[i], null) as DataTable ;

                tmpTable.Rows.Clear();

                foreach (DataRowView dv in tmpDatatable.DefaultView)
                    tmpTable.ImportRow(dv.Row);
            }
            // ImportRow keeps row states, so this commits the imported rows in glyph 0's table
            // (which is _datatable) and makes the later RejectChanges in OnClosing harmless.
            _datatable.AcceptChanges();
            DialogResult = true;
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            _datatable.RejectChanges();
            DialogResult = false;
        }
        #endregion control window

        #region methods

        /// <summary>
        /// Matches the name without regard to case and returns the first matching column's ordinal,
        /// or -1 when none matches (as with a null name).
        /// </summary>
        private int FindColumnPosition(string columnName)
        {
            int position = -1;
            foreach (DataColumn dc in _datatable.Columns)
            {
                if (string.Compare(dc.ColumnName, columnName, true) == 0)
                {
                    position = dc.Ordinal;
                    break;
                }
            }
            return position;
        }

        #endregion methods

        #region graph
        
        /// <summary>
        /// The timer is turned off here and, unlike the CollectionEditor version, is not turned
        /// back on; only row changes restart it.
        /// </summary>
        private void RefreshGraph(object sender, EventArgs args)
        {
            _timer.IsEnabled = false;
          
            MasterPane masterPane = zgControl.MasterPane;
            var fontSpec = new FontSpec(string.Empty, 10, ColorEx.Black, false, false, false);
            var ptList = new PointPairList();
            var colors = new ColorSymbolRotator();
            var graphPane = new GraphPane(new RectangleF(20, 20, 20, 20), string.Empty, ChartXAxisLabel, ChartYAxisLabel);
            int xindex = 0;
            int yindex = 1;

            masterPane.Border.IsVisible = false;
            masterPane.Fill = new Fill(ColorEx.White, ColorEx.White, 0);

            masterPane.PaneList.Clear();
            masterPane.Title.IsVisible = true;
            masterPane.Title.Text = ChartTitle;
            masterPane.IsFontsScaled = false;
            masterPane.Margin.All = 2;
            masterPane.InnerPaneGap = 10;

            fontSpec.Border.IsVisible = false;

            graphPane.Fill.IsVisible = false;
            graphPane.IsFontsScaled = false;
            graphPane.Border.IsVisible = false;
            graphPane.XAxis.AxisGap = 10;
            graphPane.YAxis.AxisGap = 10;
            graphPane.YAxis.Title.FontSpec = fontSpec;
            graphPane.XAxis.Title.FontSpec = fontSpec;
            graphPane.Chart.Fill = new Fill(ColorEx.White, ColorEx.White, 45);
            graphPane.BaseDimension = 1;
            graphPane.Legend.IsVisible = false;
            graphPane.Title.IsVisible = false;
            graphPane.XAxis.Title.IsVisible = true;
            graphPane.XAxis.Scale.IsVisible = true;
            graphPane.XAxis.MajorGrid.IsVisible = true;
            graphPane.XAxis.MinorGrid.IsVisible = false;
            graphPane.Margin.All = 0;
            graphPane.Margin.Top = 20;
            graphPane.YAxis.MinSpace = 5;
            graphPane.Y2Axis.MinSpace = 5;

            graphPane.BarSettings.MinBarGap = 0;
            graphPane.BarSettings.MinClusterGap = 0;

            xindex = FindColumnPosition(ChartXAxis);
            yindex = FindColumnPosition(ChartYAxis);

            //if no specified index then resort to default
            xindex = xindex == -1 ? 0 : xindex;
            // Unmatched chart columns fall back to columns 0 and 1: a missing ChartXAxis plots
            // column 0 on X.
            yindex = yindex == -1 ? 1 : yindex;

            //use the current view of the datatable
            for (int i = 0; i < _datatable.DefaultView.Count; i++)
            {
                // Rows come from the sorted default view, and a row with DBNull in either chart
                // column is left out instead of plotted at 0.
                if (Convert.IsDBNull(_datatable.DefaultView[i][xindex]) || Convert.IsDBNull(_datatable.DefaultView[i][yindex]))
                    continue;
                // Other values must convert to double; a non-numeric cell throws out of the tick
                // handler.
                double xx = Convert.ToDouble(_datatable.DefaultView[i][xindex]);
                double yy = Convert.ToDouble(_datatable.DefaultView[i][yindex]);
                ptList.Add(xx, yy);
            }

            //add the points to the graphpane
            if (ChartIsBarChart)
            {
                BarItem bi = graphPane.AddBar(string.Empty, ptList, ColorEx.White);
                bi.Bar.Fill = new Fill(colors.NextColor);
            }
            else
                graphPane.AddCurve(string.Empty, ptList, ColorEx.Blue);

            masterPane.Add(graphPane);

            using (var g = zgControl.CreateGraphics())
            {
                masterPane.SetLayout(g, PaneLayout.SingleColumn);
                // Layout needs a Graphics from the control; AxisChange then fits the axis scales
                // to the new points.
                zgControl.AxisChange();
            }
            zgControl.AxisChange(); 
            zgControl.IsEnableVZoom = false;
            zgControl.Refresh();
        }
        #endregion graph
	}
}
