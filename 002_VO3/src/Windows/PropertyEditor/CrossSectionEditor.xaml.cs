/*
 * Shows a modal editor for a route channel's cross-section (distance/elevation points) and its
 * roughness segments, with a live chart. The constructor puts the channel into edit mode and swaps
 * each table on the channel for a copy, so the two grids edit those copies directly and the chart
 * reads the same data. A 500 ms timer rebuilds the chart from the grid views and channel tables,
 * and pauses while the pointer is over the chart. OK validates, writes each view's rows back as a
 * new table, then ends the edit. Every close, including after OK, calls CancelEdit on the channel.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.ComponentModel;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ThirdParty.Logger;
using VO3.Properties;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Schema;
using ZedGraph;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for CrossSectionEditor.xaml
    /// </summary>
    public partial class CrossSectionEditor : Window
    {
        /// <summary>
        /// Drives the periodic chart rebuild; started in Window_Loaded and paused by RefreshGraph
        /// and the mouse handlers.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();
        RouteChannel _channel;
        /// <summary>
        /// Kept so the same delegate can be detached from the timer in OnClosing.
        /// </summary>
        private EventHandler _timerTickEventHandler;
        /// <summary>
        /// Static, so one resolver is shared by every editor instance for its serialization round
        /// trips.
        /// </summary>
        private static ProxyDataContractResolver _contractResolver = new ProxyDataContractResolver();
        public CrossSectionEditor(RouteChannel channel)
        {
            this.InitializeComponent();
            _channel = channel;
            // Edit mode starts before the tables are replaced, so the swap below happens inside
            // the edit that OnClosing cancels or bnOK_Click ends.
            _channel.BeginEdit();
            object distanceElevationClone = getClonedTable(_channel, "DistanceElevationTable");
            _datagrid.DataContext = distanceElevationClone;
            // An empty Binding binds ItemsSource to the DataContext itself, which is the cloned
            // table.
            BindingOperations.SetBinding(_datagrid, ThirdParty.Controls.VALRENODataGrid.ItemsSourceProperty, new Binding());
            object roughnessSegmentClone = getClonedTable(_channel, "RoughnessSegmentTable");
            _datagrid_manning.DataContext = roughnessSegmentClone;
            BindingOperations.SetBinding(_datagrid_manning, ThirdParty.Controls.VALRENODataGrid.ItemsSourceProperty, new Binding());

            _datagrid.SetupDataGridColumns(Functions.GetElementType(distanceElevationClone.GetType()), 20);
            _datagrid_manning.SetupDataGridColumns(Functions.GetElementType(roughnessSegmentClone.GetType()), 6);
        }
        /// <summary>
        /// Reads the named property by reflection and makes a copy: DataTable.Copy for a DataTable,
        /// otherwise a compressed serialize/deserialize round trip with the collection and element
        /// types as known types. The copy is stored back on the property and returned, so the grid
        /// and the channel then share it.
        /// </summary>
        static object getClonedTable(object obj, string propertyName)
        {
            object clone = null;
            // Throws if the property is missing or its value is null, since GetType is called on
            // the result.
            object origin = obj.GetType().GetProperty(propertyName).GetValue(obj, null);
            Type elementType = Functions.GetElementType(origin.GetType());
            var knownTypes = new Type[] { origin.GetType(), elementType };
            if (origin is System.Data.DataTable)
            {
                clone = (origin as System.Data.DataTable).Copy();
            }
            else
            {
                clone = Functions.CompressedDeserialize<object>(Functions.CompressedSerialize(origin, knownTypes, _contractResolver), knownTypes, _contractResolver);
            }
            // After this the channel no longer refers to the table it had on entry; later reads of
            // the property return the copy.
            obj.GetType().GetProperty(propertyName).SetValue(obj, clone, null);
            return clone;
        }
        /// <summary>
        /// Builds a fresh instance of the property's declared type and fills it through its
        /// reflected Add method, one call per view item. The view's current sort order becomes the
        /// stored order. The result is round-tripped through serialization before it is stored on
        /// the property, so the stored table is a new object rather than the collection the view
        /// shows.
        /// </summary>
        static void saveClonedTable(object obj, string propertyName, System.ComponentModel.ICollectionView view)
        {
            var ppTable = obj.GetType().GetProperty(propertyName);
            var tableType = ppTable.PropertyType;
            var clone = Activator.CreateInstance(tableType);
            var miAdd = tableType.GetMethod("Add");

            // An empty view skips the loop, so an empty table of the declared type is stored.
            if (view.MoveCurrentToFirst())
            {
                do
                {
                    // The grid's blank new-row placeholder is not a data item and must not be
                    // added.
                    if (view.CurrentItem != CollectionView.NewItemPlaceholder)
                        miAdd.Invoke(clone, new[] { view.CurrentItem });
                }
                while (view.MoveCurrentToNext());
            }
            // Known types come from the value currently on the property, the copy made by
            // getClonedTable, so the element type matches what the grid edited.
            var obj_origin = obj.GetType().GetProperty(propertyName).GetValue(obj, null);
            Type obj_elementType = Functions.GetElementType(obj_origin.GetType());
            var obj_knownTypes = new Type[] { obj_origin.GetType(), obj_elementType };
            clone = Functions.CompressedDeserialize<object>(Functions.CompressedSerialize(clone, obj_knownTypes, null), obj_knownTypes, _contractResolver);
            obj.GetType().GetProperty(propertyName).SetValue(obj, clone, null);
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The chart is rebuilt twice a second so grid edits show up without an explicit
                // event.
                var ts = TimeSpan.FromMilliseconds(500);

                _timer.Interval = ts;
                _timerTickEventHandler = new EventHandler(RefreshGraph);
                _timer.Tick += _timerTickEventHandler;
                _timer.IsEnabled = true;
                // Draws once immediately instead of waiting for the first tick.
                RefreshGraph(null, null);

                var view = CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);
                view.SortDescriptions.Clear();
                // Sorting the view, not the table, sets the order that getPointsFromDataGrid and
                // saveClonedTable read; here cross-section points go by Distance, ascending.
                view.SortDescriptions.Add(new SortDescription("Distance", ListSortDirection.Ascending));
                view.Refresh();

                var roughnessView = CollectionViewSource.GetDefaultView(_datagrid_manning.ItemsSource);
                roughnessView.SortDescriptions.Clear();
                roughnessView.SortDescriptions.Add(new SortDescription("SegmentDistance", ListSortDirection.Ascending));
                roughnessView.Refresh();
            }
            catch (Exception ex)
            {
                // Any failure while starting the timer or sorting is only logged at debug level;
                // the window stays open.
                Logger.Log.Debug(ex);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs on every close, including after bnOK_Click has already called EndEdit.
            _channel.CancelEdit();
            _datagrid.DataContext = null;
            _datagrid_manning.DataContext = null;
            DataContext = null;
            base.OnClosing(e);
            // Detached after base.OnClosing so no further tick reaches the released grids.
            _timer.Tick -= _timerTickEventHandler;
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The channel's IDataErrorInfo indexer gives a per-table error text; null or empty
            // means that table is valid.
            string distanceElevationErrors = ((IDataErrorInfo)_channel)["DistanceElevationTable"];
            string roughnessSegmentErrors = ((IDataErrorInfo)_channel)["RoughnessSegmentTable"];

            if (!string.IsNullOrEmpty(distanceElevationErrors) || !string.IsNullOrEmpty(roughnessSegmentErrors))
            {
                MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + distanceElevationErrors, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Validation of binding expression
            if (!Validator.BindingRulesValid(_datagrid) || !Validator.ControlValid(_datagrid) || !Validator.BindingRulesValid(_datagrid_manning) || !Validator.ControlValid(_datagrid_manning))
            {
                MessageBox.Show(VO3.Properties.Resources.BO_E_FIXDATAGRIDERROR, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Saving from the views keeps their sorted order and drops the new-row placeholder.
            saveClonedTable(_channel, "DistanceElevationTable", CollectionViewSource.GetDefaultView(_datagrid.ItemsSource));
            saveClonedTable(_channel, "RoughnessSegmentTable", CollectionViewSource.GetDefaultView(_datagrid_manning.ItemsSource));
            _channel.EndEdit();
            // Setting DialogResult closes the window, which leads into OnClosing.
            DialogResult = true;
        }

        /// <summary>
        /// Restarts periodic refresh once the pointer leaves the chart.
        /// </summary>
        private void zgControl_MouseLeave(object sender, EventArgs e)
        {
            _timer.IsEnabled = true;
        }

        /// <summary>
        /// Stops periodic refresh while the pointer is over the chart, so the chart is not rebuilt
        /// under the cursor.
        /// </summary>
        private void zgControl_MouseEnter(object sender, EventArgs e)
        {
            _timer.IsEnabled = false;
        }
        /// <summary>
        /// Draws one labelled span per roughness segment in a band above the highest elevation.
        /// Segments are sorted by SegmentDistance. The first span starts at the smallest
        /// cross-section distance, and each later span starts where the previous one ended. For
        /// example, distances from 0 and segments at 10 and 30 give spans 0–10 labelled at 5 and
        /// 10–30 labelled at 20. Nothing is drawn if either table is empty.
        /// </summary>
        void addMannaingLabel(GraphPane pane)
        {
            if (_channel.DistanceElevationTable.Count <= 0 || _channel.RoughnessSegmentTable.Count <= 0)
                return;

            double minElevation = Convert.ToDouble(_channel.DistanceElevationTable.Min(item => item.Elevation));
            double maxElevation = Convert.ToDouble(_channel.DistanceElevationTable.Max(item => item.Elevation));
            // The band sits one tenth of the elevation range above the maximum; elevations 100 to
            // 120 give a range of 20, a band at 122 and tick marks from 121 to 123. Equal
            // elevations give a zero range and zero-height ticks.
            double yMannaing = maxElevation + (maxElevation - minElevation) / 10;
            // With xOffset at zero, both arrows start at the span midpoint, under the label.
            double xOffset = 0;
            var gapYMannaing = (maxElevation - minElevation) / 10;

            var color = System.Drawing.Color.BlueViolet;
            var manningSegments = _channel.RoughnessSegmentTable.OrderBy(item => item.SegmentDistance).ToList();
            for (int i = 0; i < manningSegments.Count(); i++)
            {
                double xMinSeg = 0, xMaxSeg = 0;
                if (i == 0)
                {
                    xMinSeg = Convert.ToDouble(_channel.DistanceElevationTable.Min(item => item.Distance));
                }
                else
                {
                    xMinSeg = Convert.ToDouble(manningSegments[i - 1].SegmentDistance);
                }
                xMaxSeg = Convert.ToDouble(manningSegments[i].SegmentDistance);
                double x = xMinSeg + (xMaxSeg - xMinSeg) / 2;
                LineObj line = null;
                // Only the first span needs a left tick, drawn wider; each later span's left edge
                // is the previous span's right tick.
                if (i == 0)
                {
                    line = new LineObj(color, xMinSeg, yMannaing - gapYMannaing / 2, xMinSeg, yMannaing + gapYMannaing / 2);
                    line.Line.Width = 2;
                    pane.GraphObjList.Add(line);
                }
                line = new LineObj(color, xMaxSeg, yMannaing - gapYMannaing / 2, xMaxSeg, yMannaing + gapYMannaing / 2);
                pane.GraphObjList.Add(line);
                // The label shows the absolute roughness rounded to two decimals, so -0.0351
                // displays as 0.04.
                TextObj textObj = new TextObj(Math.Round(Math.Abs(manningSegments[i].Rough), 2).ToString(), x, yMannaing);
                textObj.FontSpec.Border.IsVisible = false;
                textObj.FontSpec.FontColor = color;
                pane.GraphObjList.Add(textObj);

                ArrowObj leftArrow = new ArrowObj(color, 10, x - xOffset, yMannaing, xMinSeg, yMannaing);
                leftArrow.IsClippedToChartRect = true;
                pane.GraphObjList.Add(leftArrow);
                ArrowObj rightArrow = new ArrowObj(color, 10, x + xOffset, yMannaing, xMaxSeg, yMannaing);
                rightArrow.IsClippedToChartRect = true;
                pane.GraphObjList.Add(rightArrow);
            }
        }
        /// <summary>
        /// Plots the channel's left and right overbank points as red squares with no connecting
        /// line. A point is plotted only when its elevation is above zero, so the curve may hold
        /// zero, one or two points.
        /// </summary>
        void addLeftRightOverbank(GraphPane pane)
        {
            var leftOverbank = _channel.LeftOverbank;
            var rightOverbank = _channel.RightOverbank;
            var overbankPoints = new PointPairList();

            if (leftOverbank.Elevation > 0)
                overbankPoints.Add(Convert.ToDouble(leftOverbank.Distance), Convert.ToDouble(leftOverbank.Elevation));
            if (rightOverbank.Elevation > 0)
                overbankPoints.Add(Convert.ToDouble(rightOverbank.Distance), Convert.ToDouble(rightOverbank.Elevation));

            var overbankCurve = pane.AddCurve(string.Empty, overbankPoints, System.Drawing.Color.Red);
            overbankCurve.Line.IsVisible = false;
            overbankCurve.Symbol.Type = SymbolType.Square;
            overbankCurve.Symbol.Size = 5;
            overbankCurve.Symbol.Fill = new Fill(System.Drawing.Color.Red);
        }
        /// <summary>
        /// Plots the grid's current rows as a blue line with black square markers, in the view's
        /// sort order.
        /// </summary>
        void addCrossSection(GraphPane pane)
        {
            var crossSectionPoints = getPointsFromDataGrid(_datagrid, "Distance", "Elevation");
            // Add pts
            var crossSectionCurve = pane.AddCurve(string.Empty, crossSectionPoints, System.Drawing.Color.Blue);
            crossSectionCurve.Symbol.Type = SymbolType.Square;
            crossSectionCurve.Symbol.Size = 5;
            crossSectionCurve.Symbol.Fill = new Fill(System.Drawing.Color.Black);
        }
        /// <summary>
        /// Builds the single chart pane. Axis titles come from GetName on the element type's
        /// Distance and Elevation properties. The small starting rectangle is replaced when
        /// RefreshGraph lays out the master pane.
        /// </summary>
        private GraphPane CreateGraphPane()
        {
            var tableType = Functions.GetElementType(_channel.GetType().GetProperty("DistanceElevationTable").PropertyType);
            var xAxis = tableType.GetProperty("Distance").GetName();
            var yAxis = tableType.GetProperty("Elevation").GetName();

            var pane = new GraphPane(new System.Drawing.Rectangle(20, 20, 20, 20), string.Empty, xAxis, yAxis);
            var titleFontSpec = new FontSpec(string.Empty, 10, System.Drawing.Color.Black, false, false, false);
            titleFontSpec.Border.IsVisible = false;
            pane.Fill.IsVisible = false;
            pane.IsFontsScaled = false;
            pane.Border.IsVisible = false;
            pane.XAxis.AxisGap = 10;
            pane.YAxis.AxisGap = 10;
            pane.YAxis.Title.FontSpec = titleFontSpec;
            pane.XAxis.Title.FontSpec = titleFontSpec;
            pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45);
            pane.BaseDimension = 1;
            pane.Legend.IsVisible = false;
            pane.Title.IsVisible = false;
            pane.XAxis.Title.IsVisible = true;
            pane.XAxis.Scale.IsVisible = true;
            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.MinorGrid.IsVisible = false;
            pane.Margin.All = 0;
            pane.Margin.Top = 20;
            pane.YAxis.MinSpace = 5;
            pane.Y2Axis.MinSpace = 5;
            pane.BarSettings.MinBarGap = 0;
            pane.BarSettings.MinClusterGap = 0;
            return pane;
        }
        /// <summary>
        /// Rebuilds the whole chart from scratch on each call: the master pane's list is cleared
        /// and a new pane is filled with roughness labels, overbank points and the cross-section.
        /// The timer is off during the rebuild and is re-enabled at the end.
        /// </summary>
        private void RefreshGraph(object sender, EventArgs args)
        {
            _timer.IsEnabled = false;
            var master = zgControl.MasterPane;
            master.Border.IsVisible = false;
            master.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0);
            master.PaneList.Clear();
            master.Title.IsVisible = true;
            master.IsFontsScaled = false;
            master.Margin.All = 2;
            master.InnerPaneGap = 10;

            // Create pane
            var pane = CreateGraphPane();
            addMannaingLabel(pane);
            addLeftRightOverbank(pane);
            addCrossSection(pane);

            master.Add(pane);

            using (var gr = zgControl.CreateGraphics())
            {
                // Layout and AxisChange need a Graphics context; AxisChange recomputes axis ranges
                // for the newly added curves before the redraw.
                master.SetLayout(gr, ZedGraph.PaneLayout.SingleColumn);
                zgControl.AxisChange();
            }
            zgControl.Refresh();
            zgControl.IsEnableVZoom = false;
            zgControl.IsEnableHZoom = false;
            _timer.IsEnabled = true;
        }
        PointPairList getPointsFromDataGrid(ThirdParty.Controls.VALRENODataGrid grid, string propertyNameX, string propertyNameY)
        {
            PointPairList points = new PointPairList();
            Type itemType = Functions.GetElementType(grid.ItemsSource.GetType());
            PropertyInfo propertyX = itemType.GetProperty(propertyNameX);
            PropertyInfo propertyY = itemType.GetProperty(propertyNameY);
            var view = CollectionViewSource.GetDefaultView(grid.ItemsSource);

            // This walk moves the view's current position, the same position the grid's current
            // item follows.
            view.MoveCurrentToFirst();
            if (view.CurrentItem != null)
            {
                do
                {
                    // In a do-while, continue jumps to the MoveCurrentToNext condition, so the
                    // placeholder is skipped and the walk still advances.
                    if (view.CurrentItem == CollectionView.NewItemPlaceholder)
                        continue;
                    double x = Convert.ToDouble(propertyX.GetValue(view.CurrentItem, null));
                    double y = Convert.ToDouble(propertyY.GetValue(view.CurrentItem, null));
                    points.Add(x, y);
                }
                while (view.MoveCurrentToNext());
            }
            return points;
        }
    }
}
