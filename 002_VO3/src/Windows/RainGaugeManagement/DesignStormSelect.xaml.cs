/*
 * Dialog for picking a design storm that plots the selected storm's values as a bar chart with
 * ZedGraph. The view model is the DataContext. Its TimeSeriesCollection change notices trigger a
 * full rebuild of the graph pane. OK sets DialogResult to true, and callers read the choice from
 * SelectedStorm.
 */
namespace VO3.Windows.RainGaugeManagement
{
    public partial class DesignStormSelect : System.Windows.Window
    {
        DesignStormSelectViewModel _viewModel;

        public BusinessObjects.Data.Storm SelectedStorm
        {
            get { return _viewModel.SelectedStorm; }
        }

        public DesignStormSelect()
        {
            this.DataContext = _viewModel = new DesignStormSelectViewModel();
            // The handler only reacts to TimeSeriesCollection, which changes whenever
            // SelectedStorm changes.
            _viewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_viewModel_PropertyChanged);
            InitializeComponent();
        }

        void _viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TimeSeriesCollection")
            {
                UpdateZedGraph();
            }
        }

        private void UpdateZedGraph()
        {
            // Any exception while drawing is logged at debug level and leaves the dialog open with
            // its previous graph.
            try
            {
                var masterPane = _zedGraph.MasterPane;
                ZedGraph.Fill fill = new ZedGraph.Fill(System.Drawing.Color.Blue);

                if (masterPane != null)
                {
                    // A null collection, meaning no storm is selected, leaves the previous graph
                    // in place.
                    if (_viewModel.TimeSeriesCollection != null)
                    {
                        // A new pane replaces the old one on every refresh instead of clearing its
                        // curves. Its small starting rectangle is replaced by the layout call
                        // below.
                        ZedGraph.GraphPane newGraphPane = new ZedGraph.GraphPane(new System.Drawing.Rectangle(20, 20, 20, 20), "Time Series Viewer", "Time", "Flow");
                        // Zero bar and cluster gaps make neighbouring bars touch.
                        newGraphPane.BarSettings.MinBarGap = 0;
                        newGraphPane.BarSettings.MinClusterGap = 0;
                        newGraphPane.Legend.IsVisible = false;
                        newGraphPane.Title.IsVisible = false;
                        // The X values are doubles produced by the view model's converter, so a
                        // linear axis is used rather than a date axis.
                        newGraphPane.XAxis.Type = ZedGraph.AxisType.Linear;

                        ZedGraph.BarItem raingaugedatabar = newGraphPane.AddBar("RainFall", _viewModel.PointList, System.Drawing.Color.Transparent);
                        ZedGraph.Bar bar = raingaugedatabar.Bar;
                        bar.Fill = fill;
                        bar.Border.Color = System.Drawing.Color.Black;

                        this._zedGraph.GraphPane = newGraphPane;

                        // SetLayout needs a Graphics for measuring; the using block disposes it
                        // afterwards.
                        using (System.Drawing.Graphics g = this._zedGraph.CreateGraphics())
                        {
                            masterPane.SetLayout(g, ZedGraph.PaneLayout.SingleColumn);
                        }

                        _zedGraph.AxisChange();

                        // Horizontal scrolling and vertical zoom are turned off for this chart.
                        _zedGraph.IsShowHScrollBar = false;
                        _zedGraph.IsEnableVZoom = false;
                    }
                }
            }
            catch (System.Exception ex)
            { ThirdParty.Logger.Logger.Log.Debug(ex); }
        }

        private void bnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
