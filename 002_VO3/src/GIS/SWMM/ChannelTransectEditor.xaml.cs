/*
 * Edits a Transect in a window whose property grid and data grid both show it, while a 500 ms
 * DispatcherTimer redraws a ZedGraph line of Station against Elevation from the data grid's
 * default collection view. Window_Loaded starts the timer and sorts that shared view by Station,
 * so the chart and the rows saved on OK both follow ascending station. OK checks the transect and
 * both grids, writes the rows back into DataCollection, adds the transect to the Scenario's
 * Transects and gives it to every listed conduit as an irregular shape. OnClosing runs after
 * either button, stops the timer and releases the bindings and chart hosts.
 */
namespace VO3.GIS.SWMM {
    #region using directives

    using global::GIS.BusinessObjects;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.WpfPropertyGrid;
    using System.Windows.Data;
    using System.Windows.Forms.Integration;
    using System.Windows.Threading;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.SWMM;
    using VO3.BusinessObjects.SWMM.Hydraulics;
    using VO3.BusinessObjects.Extention;
    using VO3.Properties;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using VO3.BusinessObjects.SWMM.Hydraulics.Links;
    using TransectDataEntry = VO3.BusinessObjects.SWMM.TransectDataEntry;
using ThirdParty.Controls;
    #endregion

    /// <summary>
    /// Interaction logic for ChannelTransectEditor.xaml
    /// </summary>
    public partial class ChannelTransectEditor : Window {

        /// <summary>
        /// Must be set to a ScenarioSWMM before OK is pressed, since bnOK_Click casts it and adds
        /// the transect to its Transects.
        /// </summary>
        public Scenario Scenario { get; set; }

        DispatcherTimer _refreshGraphTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Stored so OnClosing can detach the same handler that Window_Loaded attached.
        /// </summary>
        EventHandler _timerTickEventHandler;
        private Transect _transect;

        public Transect Transect
        {
            get { return _transect; }
        }

        /// <summary>
        /// Conduits that, on OK, all receive this transect as an IRREGULAR shape.
        /// </summary>
        List<Conduit> _channelFeatures;
        /// <summary>
        /// The window's DataContext and the Transect property return the same object, and the
        /// grid's columns are built from TransectDataEntry.
        /// </summary>
        public ChannelTransectEditor(Transect transect, List<Conduit> channelFeatures) {

            InitializeComponent();
            DataContext = _transect = transect;
            _propertyGrid.SelectedObject = _transect;
            _datagrid.SetupDataGridColumns(typeof (TransectDataEntry));
            _channelFeatures = channelFeatures;
        }

        /// <summary>
        /// The view sorted here is the same default view that RefreshGraph and bnOK_Click walk, so
        /// both see rows in ascending Station order.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            _refreshGraphTimer.Tick += _timerTickEventHandler = new EventHandler(RefreshGraph);
            _refreshGraphTimer.Interval = TimeSpan.FromMilliseconds(500);
            _refreshGraphTimer.IsEnabled = true;
            var defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);
            defaultView.SortDescriptions.Clear();
            defaultView.SortDescriptions.Add(new SortDescription("Station", ListSortDirection.Ascending));
            defaultView.Refresh();

        }

        protected override void OnClosing(CancelEventArgs e) {
            // ItemsSource must be cleared first, because ItemsControl.Items.Clear throws while an
            // ItemsSource is in use.
            _datagrid.ItemsSource = null;
            _datagrid.Items.Clear();
            _transect = null;
            _refreshGraphTimer.IsEnabled = false;
            _refreshGraphTimer.Tick -= _timerTickEventHandler;
            _propertyGrid.SelectedObject = null;
            _propertyGrid.SelectedObjects = default(object[]);
            DataContext = null;
            // The chart is detached from its WindowsFormsHost before the host and then the
            // ZedGraph control are disposed.
            _wfhChart.Child = null;
            _wfhChart.Dispose();
            zgControl.Dispose();
            base.OnClosing(e);
        }

        private void bnOK_Click(object sender, RoutedEventArgs e) {
            // Holds the transect's own Error text; any non-empty text is appended to the message,
            // and the dialog stays open with nothing saved.
            var transect = ((VALRENO.VALRENOObject)Transect).Error;

            var transectDataEntryList = new ObservableCollection<TransectDataEntry>();


            if (!string.IsNullOrEmpty(transect)) {
                MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + transect, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Binding and control checks on both grids run next; any failure also returns before
            // the transect or scenario is touched.
            if (!VALRENO.Common.Validator.BindingRulesValid(_datagrid) || !VALRENO.Common.Validator.ControlValid(_datagrid) || !VALRENO.Common.Validator.ControlValid(_propertyGrid) || !VALRENO.Common.Validator.BindingRulesValid(_propertyGrid)) {
                MessageBox.Show(VO3.Properties.Resources.BO_E_FIXDATAGRIDERROR, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Copies the rows of the Station-sorted view, skipping the new-row placeholder; an
            // empty view makes MoveCurrentToFirst return false, so DataCollection becomes an empty
            // collection.
            var defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);
            if (defaultView.MoveCurrentToFirst()) {
                do {
                    if (defaultView.CurrentItem != CollectionView.NewItemPlaceholder) {
                        transectDataEntryList.Add(defaultView.CurrentItem as TransectDataEntry);
                    }
                } while (defaultView.MoveCurrentToNext());
            }

            Transect.DataCollection = transectDataEntryList;

            
            (Scenario as VO3.BusinessObjects.SWMM.ScenarioSWMM).Transects.Add(Transect);

            // Every conduit is given the same Transect instance.
            foreach (var channelFeature in _channelFeatures) {
                channelFeature.Shape.Transect = Transect;
                channelFeature.Shape.PipeShape = PipeShape.IRREGULAR;
            }
            // Close runs OnClosing, which nulls _transect, so all use of Transect has to come
            // before this call.
            Close();
        }

        private void bnClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }
        private void zgControl_MouseLeave(object sender, EventArgs e) {
            _refreshGraphTimer.IsEnabled = true;
        }

        /// <summary>
        /// The timer is off while the pointer is over the chart, so the chart is not rebuilt under
        /// the pointer; MouseLeave turns it back on.
        /// </summary>
        private void zgControl_MouseEnter(object sender, EventArgs e) {
            _refreshGraphTimer.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the whole chart on each tick: the old panes are dropped, one new GraphPane gets
        /// a single blue line without symbols through the data rows, and the layout and axes are
        /// recalculated. The timer is off while this runs and is turned back on only at the end, so
        /// the next tick comes 500 ms after a redraw finishes.
        /// </summary>
        private void RefreshGraph(object sender, EventArgs args) {
            _refreshGraphTimer.IsEnabled = false;
            var masterpane = zgControl.MasterPane;

            ZedGraph.FontSpec fontSpec = new ZedGraph.FontSpec("", 10.0f, Color.Black, false, false, false);
            ZedGraph.PointPairList pointPairList = new ZedGraph.PointPairList();

            // Station supplies X and Elevation supplies Y, both read by reflection; their GetName
            // results become the axis titles.
            var stationPropertyInfo = typeof(TransectDataEntry).GetProperty("Station");
            var levelPropertyInfo = typeof(TransectDataEntry).GetProperty("Elevation");

            // The starting rectangle is only provisional; SetLayout below sizes the pane inside
            // the master pane.
            var gp = new ZedGraph.GraphPane(
                new Rectangle(20, 20, 20, 20),
                "",
                stationPropertyInfo.GetName(),
                levelPropertyInfo.GetName());

            var itemCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(((VALRENODataGrid)_datagrid).ItemsSource);

            masterpane.Border.IsVisible = false;
            masterpane.Fill = new ZedGraph.Fill(Color.White, Color.White, 0f);

            // Without this, each tick would add another pane to the master pane.
            masterpane.PaneList.Clear();
            masterpane.Title.IsVisible = true;
            masterpane.IsFontsScaled = false;
            masterpane.Margin.All = 2f;
            masterpane.InnerPaneGap = 10f;

            fontSpec.Border.IsVisible = false;


            gp.Fill.IsVisible = false;
            gp.IsFontsScaled = false;
            gp.Border.IsVisible = false;

            gp.XAxis.AxisGap = 10;
            gp.YAxis.AxisGap = 10;
            gp.YAxis.Title.FontSpec = fontSpec;
            gp.XAxis.Title.FontSpec = fontSpec;

            gp.Chart.Fill = new ZedGraph.Fill(Color.White, Color.White, 45f);
            gp.BaseDimension = 1f;
            gp.Legend.IsVisible = false;
            gp.Title.IsVisible = false;



            gp.XAxis.Title.IsVisible = true;
            gp.XAxis.Scale.IsVisible = true;
            gp.XAxis.MajorGrid.IsVisible = true;
            gp.XAxis.MinorGrid.IsVisible = false;
            gp.Margin.All = 0;
            gp.Margin.Top = 20;

            gp.YAxis.MinSpace = 5f;
            gp.Y2Axis.MinSpace = 5f;

            gp.BarSettings.MinBarGap = 0;
            gp.BarSettings.MinClusterGap = (0);

            if (stationPropertyInfo.PropertyType == typeof(DateTime)) {
                gp.XAxis.Type = ZedGraph.AxisType.Date;
            }

            // Walks the same sorted view as bnOK_Click; when the view is empty, CurrentItem is
            // null and the curve gets no points.
            itemCollection.MoveCurrentToFirst();
            if (itemCollection.CurrentItem != null) {
                do {

                    if (itemCollection.CurrentItem != CollectionView.NewItemPlaceholder) {
                        var x1 = Convert.ToDouble(stationPropertyInfo.GetValue(itemCollection.CurrentItem, null));
                        var y1 = Convert.ToDouble(levelPropertyInfo.GetValue(itemCollection.CurrentItem, null));
                        pointPairList.Add(x1, y1);
                    }

                } while (itemCollection.MoveCurrentToNext());
            }

            (gp.AddCurve(string.Empty, pointPairList, Color.Blue) as ZedGraph.LineItem).Symbol.IsVisible = false;

            masterpane.Add(gp);
            using (Graphics graphics = zgControl.CreateGraphics())
            {
                ZedGraph.ZedGraphControl zedGraphControl = zgControl;
                // Lays out the single pane, then AxisChange rescales both axes to the new points
                // before Refresh repaints.
                masterpane.SetLayout(graphics, ZedGraph.PaneLayout.ExplicitCol12);
                zedGraphControl.AxisChange();
            }
            zgControl.Refresh();
            _refreshGraphTimer.IsEnabled = true;
        }

        
    }
}
