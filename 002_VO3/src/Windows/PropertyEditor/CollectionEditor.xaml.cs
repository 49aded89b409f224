/*
 * Opens a modal grid editor on a collection property shared by several business objects,
 * optionally with a live chart of two of its element properties. The constructor calls BeginEdit
 * on the first object, deep-copies the property's collection (or DataTable) and puts the copy back
 * on that object so the grid edits the copy. OK validates the edits, rebuilds the collection in
 * the grid view's order and gives every source object its own copy before calling EndEdit. Closing
 * always calls CancelEdit on the first object. While the chart is shown, a 500 ms timer redraws it
 * from the grid's default view.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Extention;
using ZedGraph;
using ColorEx = System.Drawing.Color;
using System.Windows.Media;
using FormControl = System.Windows.Forms.Control;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using MessageBox = System.Windows.MessageBox;
using WFControls = System.Windows.Forms.Control;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for CollectionEditor.xaml
    /// </summary>
    public partial class CollectionEditor
    {
        /********
         * FIELDS
         * ******/
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Only element 0 is used for BeginEdit, EndEdit, CancelEdit, error lookup and reading the
        /// collection; every element receives the result on OK.
        /// </summary>
        private readonly VALRENOObject[] _sourceObjects;

        private readonly string _propertyName;

        private EventHandler _timerTickEventHandler;

        private readonly Type _type;

        /// <summary>
        /// The value the property held before the copy replaced it; it also supplies the collection
        /// type used for copying.
        /// </summary>
        private object _originalDataTable;
        /// <summary>
        /// Shared by every editor instance; it is passed to each deserialisation and to the
        /// constructor's serialisation.
        /// </summary>
        private static ProxyDataContractResolver _contractResolver = new ProxyDataContractResolver();
        private readonly CollectionEditorAttribute _collectionedit;

        public CollectionEditor(VALRENOObject[] sourceObjects, string propertyName, Attribute attribute)
        {
            // The caller must pass a CollectionEditorAttribute; any other attribute leaves this
            // null, and the Title line then throws.
            _collectionedit = attribute as CollectionEditorAttribute;
            _sourceObjects = sourceObjects;
            _propertyName = propertyName;
            InitializeComponent();
            Title = _collectionedit.EditorName;

            _sourceObjects[0].BeginEdit();
            _originalDataTable = _sourceObjects[0].GetType().GetProperty(_propertyName).GetValue(_sourceObjects[0], null);
            // The element type drives column setup and the chart's property lookups.
            _type = Functions.GetElementType(_originalDataTable.GetType());
            object tempCollection;

            // Both the collection type and the element type are given to the serializer so it can
            // rebuild the collection and its items.
            var knownTypes = new[] { _originalDataTable.GetType(), _type };
            if (_originalDataTable is DataTable)
            {
                // Copy keeps schema and rows, so grid edits never touch the original table.
                tempCollection = (_originalDataTable as DataTable).Copy();
            }
            else
                tempCollection = _originalDataTable.CompressedSerialize<object>(knownTypes,_contractResolver).CompressedDeserialize<object>(knownTypes, _contractResolver);

            // From here on, the first object's property holds the working copy; the caller's
            // original stays in _originalDataTable.
            _sourceObjects[0].GetType().GetProperty(_propertyName).SetValue(_sourceObjects[0], tempCollection, null);

            _datagrid.DataContext = tempCollection;

            // A Binding with no path binds ItemsSource to the DataContext itself, which is the
            // working copy.
            BindingOperations.SetBinding(_datagrid, ItemsControl.ItemsSourceProperty,
                                                          new Binding());

            // MaxRows 0 means no row limit; any other value is passed on, so MaxRows -1 reaches
            // SetupDataGridColumns(_type, -1) and also locks rows in the next block.
            if (_collectionedit.MaxRows == 0)
                _datagrid.SetupDataGridColumns(_type);
            else
                _datagrid.SetupDataGridColumns(_type, _collectionedit.MaxRows);

            // A negative MaxRows marks a fixed-size collection: existing rows can still be edited,
            // but none can be added or removed.
            if (_collectionedit.MaxRows < 0)
            {
                _datagrid.CanUserAddRows = false;
                _datagrid.CanUserDeleteRows = false;
            }

            if (!_collectionedit.IsEditable)
                _datagrid.IsReadOnly = true;
        }

        #region control window

        /// <summary>
        /// Chart and sort setup wait for load because the timer must not tick before the window
        /// exists. Any failure is logged at debug level and swallowed, so the dialog still opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                /*
                 * Create the graph
                 */
                if (_collectionedit.DisplayChart)
                {
                    _timer.Interval = TimeSpan.FromMilliseconds(500);
                    _timerTickEventHandler = RefreshGraph;
                    _timer.Tick += _timerTickEventHandler;
                    _timer.IsEnabled = true;
                    // With GridUnitType.Auto the numeric value is ignored, and the column sizes to
                    // the chart host.
                    _graphColumn.Width = new GridLength(double.MaxValue, GridUnitType.Auto);
                    _wfhChart.Visibility = Visibility.Visible;
                    // Draws once straight away rather than waiting for the first tick.
                    RefreshGraph(null, null);
                }

                /*
                 * sort the grid
                 */
                if (!string.IsNullOrEmpty(_collectionedit.SortedColumnName))
                {
                    // This is the same default view that OK and RefreshGraph walk, so the
                    // ascending sort also sets the order of the saved collection and of the chart
                    // points.
                    var defaultView = CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);
                    defaultView.SortDescriptions.Clear();
                    defaultView.SortDescriptions.Add(new SortDescription(_collectionedit.SortedColumnName,
                                                                         ListSortDirection.Ascending));
                    defaultView.Refresh();
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Runs however the window closes, including after OK. OK calls EndEdit before the window
        /// closes, and this CancelEdit follows.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The WinForms chart is detached from its host before the host is disposed.
            _wfhChart.Child = null;
            _wfhChart.Dispose();
            _sourceObjects[0].CancelEdit();
            _datagrid.DataContext = null;
            DataContext = null;
            base.OnClosing(e);

            if (_collectionedit.DisplayChart)
                _timer.Tick -= _timerTickEventHandler;
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The collection type is read from the working copy, not from _originalDataTable.
            var collectionType = _datagrid.DataContext.GetType(); var knownTypes = new[] { collectionType, _type};

            // The object's string indexer returns an error message for the property; an empty
            // result means the property is valid.
            string error = _sourceObjects[0][_propertyName];
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXERRORS + error, Title, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return;
            }

            if (!Validator.BindingRulesValid(_datagrid) || !Validator.ControlValid(_datagrid))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXDATAGRIDERROR, Title, MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                return;
            }

            // Clone copies only the schema, so rows are imported below. A non-table collection
            // needs a public parameterless constructor and a public Add method, which is found by
            // name.
            object newCollection = _datagrid.DataContext is DataTable ? ((DataTable)_datagrid.DataContext).Clone() : Activator.CreateInstance(collectionType);
            var view=CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);

            var addMethod=collectionType.GetMethod("Add");

            // Walking the view, not the source, keeps the user's sort order. The new-row
            // placeholder is skipped so it is not saved as an item.
            if (view.MoveCurrentToFirst())
            {
                do
                {
                    if (view.CurrentItem != CollectionView.NewItemPlaceholder)
                    {
                        if (newCollection is DataTable)
                            ((DataTable)newCollection).ImportRow(((DataRowView)view.CurrentItem).Row);
                        else
                            addMethod.Invoke(newCollection,new []{view.CurrentItem});
                    }
                } while (view.MoveCurrentToNext());
            }

            for (int i = 0; i < _sourceObjects.Length; i++)
            {
                // Each pass serialises the previous result into a fresh instance, so no two
                // objects share one collection. For 3 objects there are 3 round trips, each object
                // gets its own instance, and the instance built from the grid is given to none of
                // them.
                newCollection = newCollection.CompressedSerialize<object>(knownTypes, null).CompressedDeserialize<object>(knownTypes, _contractResolver);
                _sourceObjects[i].GetType().GetProperty(_propertyName).SetValue(_sourceObjects[i],newCollection,null);
            }

            // DialogResult true closes the window, which leads to OnClosing.
            _sourceObjects[0].EndEdit();
            DialogResult = true;
        }
        #endregion

        #region graph
        private void zgControl_MouseLeave(object sender, System.EventArgs e)
        {
            // Leaving the chart restarts the refresh timer.
            _timer.IsEnabled = true;
        }

        /// <summary>
        /// While the mouse is over the chart the timer is stopped, so zoom and pan are not reset by
        /// a redraw.
        /// </summary>
        private void zgControl_MouseEnter(object sender, System.EventArgs e)
        {
            _timer.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds the whole chart from scratch on each call. The timer is stopped at the start
        /// and restarted at the end, so a slow redraw cannot queue a second one.
        /// </summary>
        private void RefreshGraph(object sender, EventArgs args)
        {
            _timer.IsEnabled = false;

            MasterPane masterPane = zgControl.MasterPane;
            var fontSpec = new FontSpec(string.Empty, 10, ColorEx.Black, false, false, false);
            var ptList = new PointPairList();
            var colors = new ColorSymbolRotator();

            //get the x and y axis names of the property
            var xaxisName = _type.GetProperty(_collectionedit.ChartXAxis).GetName();
            // Axis titles come from the GetName extension on the ChartXAxis and ChartYAxis
            // properties; an unknown property name makes GetProperty return null and the call
            // throws.
            var yaxisName = _type.GetProperty(_collectionedit.ChartYAxis).GetName();

            var graphPane = new GraphPane(new RectangleF(20, 20, 20, 20), string.Empty, xaxisName, yaxisName);
            var xprop = _type.GetProperty(_collectionedit.ChartXAxis);
            var yprop = _type.GetProperty(_collectionedit.ChartYAxis);
            var cview = CollectionViewSource.GetDefaultView(_datagrid.ItemsSource);

            masterPane.Border.IsVisible = false;
            masterPane.Fill = new Fill(ColorEx.White, ColorEx.White, 0);

            // The single pane is replaced each time instead of reused, so stale points never
            // survive a refresh.
            masterPane.PaneList.Clear();
            masterPane.Title.IsVisible = true;
            masterPane.Title.Text = _collectionedit.ChartTitle;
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

            // A DateTime X property switches the axis to dates; its values are plotted as OLE
            // Automation dates.
            if (xprop.PropertyType == typeof(DateTime))
                graphPane.XAxis.Type = AxisType.Date;

            //add the points to the graph plot
            cview.MoveCurrentToFirst();

            // An empty view leaves CurrentItem null and nothing is plotted. The loop moves the
            // current position of the grid's own default view.
            if(cview.CurrentItem != null)
            {
                do
                {
                    // In a do-while, continue jumps to the MoveCurrentToNext test, so only the
                    // placeholder row is skipped.
                    if (cview.CurrentItem == CollectionView.NewItemPlaceholder)
                        continue;
                    //if the property is a date then convert it to double
                    double xx;
                    double yy;
                    if(xprop.PropertyType == typeof(DateTime))
                    {
                        try
                        {
                            xx = new XDate(((DateTime)xprop.GetValue(cview.CurrentItem, null)).ToOADate());
                        }
                        catch(Exception ex)
                        {
                            ThirdParty.Logger.Logger.Log.Debug(ex);
                            // A date that cannot be read is plotted at X = 0 instead of stopping
                            // the redraw.
                            xx = 0;
                        }
                        
                    }
                    else
                        xx = Convert.ToDouble(xprop.GetValue(cview.CurrentItem,null));

                    // Y must convert to double; a null or non-numeric value throws out of the tick
                    // handler.
                    yy = Convert.ToDouble(yprop.GetValue(cview.CurrentItem,null));
                    ptList.Add(xx, yy);
                }
               while (cview.MoveCurrentToNext());
            }

            
            //add the points to the graphpane to determine if plot should be a bar chart or line chart
            if (_collectionedit.ChartIsBarChart)
            {
                // Bars get their fill from a color rotator created for each redraw, so the color
                // is the same each time.
                BarItem bi = graphPane.AddBar(string.Empty, ptList, ColorEx.White);
                bi.Bar.Fill = new Fill(colors.NextColor);
            }
            else
            {
                var curve = graphPane.AddCurve(string.Empty, ptList, ColorEx.Blue) as LineItem;
                curve.Symbol.IsVisible = false;
            }

            masterPane.Add(graphPane);

            // The layout needs a GDI+ Graphics from the control; AxisChange then rescales the axes
            // to the new points.
            using (var g = zgControl.CreateGraphics())
            {
                masterPane.SetLayout(g, PaneLayout.SingleColumn);
                zgControl.AxisChange();
            }

            zgControl.Refresh();
            zgControl.IsEnableVZoom = false;
            _timer.IsEnabled = true;
        }
        #endregion graph
    }
}
