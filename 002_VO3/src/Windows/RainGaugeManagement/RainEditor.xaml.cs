using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Input;
using VALRENO.Common;
using Microsoft.Practices.Prism.Commands;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.Converters;
using VO3.Properties;
using ZedGraph;
using System.Diagnostics;
using System.Drawing;
using GongSolutions.Wpf.DragDrop;
using ThirdParty.Controls;
using ThirdParty.Logger;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for RainEditor.xaml
    /// </summary>
    public partial class RainEditor
    {
        RainEditorViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="RainEditor" /> class.
        /// </summary>
        public RainEditor(RainGroup rain, bool addEmpty = false)
        {
            // Only Otthymo and Swmm projects get a view model; any other project type leaves it
            // null and the lines below fail on first use.
            if (Project.ActiveProject.Type == ProjectType.Otthymo)
            {
                _viewModel = new RainEditorViewModelOtthymo(rain);
            }
            else if (Project.ActiveProject.Type == ProjectType.SWMM)
            {
                _viewModel = new RainEditorViewModelSWMM(rain);
            }
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // the view model as soon as they are created.
            DataContext = _viewModel;
            if (addEmpty)
            {
                // This runs before the PropertyChanged subscription below, so the storm it selects
                // does not redraw the graph; the FirstOrDefault selection further down replaces it
                // anyway.
                _viewModel.AddStormExecute();
            }
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            // The handler is attached before InitializeComponent, so the SelectedItem binding and
            // later selections already redraw the graph.
            InitializeComponent();

            // This selects the first storm in the list, not the storm added by addEmpty. With no
            // storms it is null, which also clears the time series and draws an empty graph.
            _viewModel.SelectedStorm = _viewModel.Rain.Storms.FirstOrDefault();
            _propertyGrid.SelectedObject = _viewModel.SelectedStorm;

            //Update the ZedGraph DataList so that it contains all the datapoints in 
            _viewModel.TimeSeriesCollection = _viewModel.SelectedStorm == null ? null : _viewModel.SelectedStorm.GetDataValuesList();
            //Collapse the first category
            _propertyGrid.Categories[0].IsExpanded = false;
            ((GridEntry)_propertyGrid.Categories[0]).IsBrowsable = false;
            // The category changes only show after a reload.
            _propertyGrid.DoReload();

        }



        /// <summary>
        /// Updates the ZedGraph.
        /// </summary>
        private void UpdateZedGraph()
        {
            try
            {
                var masterPane = _zedGraph.MasterPane;
                if (masterPane != null)
                {
                    // The rectangle is only an initial placeholder; SetLayout below resizes the
                    // pane to fill the control.
                    var graph = new GraphPane(new RectangleF(20, 20, 20, 20), _viewModel.Title, _viewModel.XAxisLabel, _viewModel.YAxisLabel)
                    {

                        BarSettings =
                        {
                            MinBarGap = 0,
                            MinClusterGap = 0
                        },
                        Legend = { IsVisible = false },
                        Title = { IsVisible = false },
                        XAxis = { Type = _viewModel.AxisType}
                    };
                    //Add the series
                    //If no storm selected no series

                    if (_viewModel.SelectedStorm != null)
                    {
                        //Add the bars
                        var bar = graph.AddBar("RainFall", _viewModel.PointList, Color.Transparent).Bar;
                        //Add the filling
                        bar.Fill = new Fill(Color.Blue);
                        //Add a black border around each bar
                        bar.Border.Color = Color.Black;
                    }
                    //Add the graphpanes
                    _zedGraph.GraphPane = graph;
                    // The Graphics object comes from the WinForms control and is released as soon
                    // as the layout has been measured.
                    using (var myGraph = _zedGraph.CreateGraphics())
                    {
                        //Rearrange the panes(in the master pane) so they are all scaled proportionally to each other
                        masterPane.SetLayout(myGraph, PaneLayout.SingleColumn);
                    }
                    //Rescale the zedgraph so that all the datapoints viewable
                    _zedGraph.AxisChange();
                    // Only the horizontal scroll bar and vertical zoom are turned off; horizontal
                    // zoom stays enabled for long series.
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }

            }
            catch (Exception ex)
            {
                // Drawing errors are only logged, so a failed redraw leaves the previous graph on
                // screen and does not close the dialog.
                Logger.Log.Debug(ex);
            }

        }


        private void lvInputFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The grid is not updated when the selection only shrinks, for example after a delete.
            // It keeps showing objects that may no longer be in the list.
            if (_propertyGrid != null && e.AddedItems.Count > 0)
            {
                _propertyGrid.SelectedObjects = _lvInputFiles.SelectedItems.Cast<object>().ToArray();
            }
        }

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "TimeSeriesCollection")
            {
                UpdateZedGraph();
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The handler is detached before Dispose so the graph is not redrawn while the view
            // model releases the storm subscription.
            _viewModel.PropertyChanged -= _viewModel_PropertyChanged;
            ((IDisposable)_viewModel).Dispose();
            _zedGraph.Dispose();
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {

            // Validation runs on the whole group before anything is written to the database.
            var error = _viewModel.Rain.Error;
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXERRORS + error, Title,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Save Changes to database
            if (Project.ActiveProject.DBContext.SaveChanges() == -1)
            {
                // The error text is empty at this point, because a non-empty error has already
                // returned above.
                MessageBox.Show(Properties.Resources.VH_E_SAVE + error, Title, MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return;
            }
            // Setting DialogResult closes the modal window, and Closing then disposes the view
            // model and the graph.
            DialogResult = true;

        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

        }
    }

    /// <summary>
    /// This is the shared logic for both project types. Subclasses supply the storm type, the graph
    /// points and the labels. It also handles drag and drop on the storm list.
    /// </summary>
    public abstract class RainEditorViewModel : ViewModelBase, IDropTarget, IDisposable
    {
        /// <summary>
        /// The handler is kept so it can be detached from the previous storm when the selection
        /// changes and on Dispose.
        /// </summary>
        private PropertyChangedEventHandler _lastPropertyChangedEventHandler;
        Storm _selectedStorm;
        List<IDateTimeValue> _timeSeriesCollection;


        /// <summary>
        /// List of PointPair describing the actual selected raingauge. This PointList willl be used by the zedgraph
        /// </summary>
        public abstract IPointList PointList { get; }

        /// <summary>
        /// The AxisType the date
        /// </summary>
        public abstract AxisType AxisType { get; }

        /// <summary>
        /// Label type of the X axis
        /// </summary>
        public abstract string XAxisLabel { get; }

        /// <summary>
        /// Label type of the Y axis
        /// </summary>
        public abstract string YAxisLabel { get; }

        /// <summary>
        /// Title to be shown above the graph
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// The additional logic for adding a new storm
        /// </summary>
        public abstract void AddStormExecute();

        /// <summary>
        /// Gets or sets the raingroup.
        /// </summary>
        public RainGroup Rain
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selected storm.
        /// </summary>
        public Storm SelectedStorm
        {
            get { return _selectedStorm; }
            set
            {
                if (_selectedStorm == value) return;
                //Unregister event for previous storm
                if (_lastPropertyChangedEventHandler != null)
                {
                    // The handler is only set while a storm is selected, so _selectedStorm is not
                    // null here.
                    _selectedStorm.PropertyChanged -= _lastPropertyChangedEventHandler;
                    _lastPropertyChangedEventHandler = null;
                }

                _selectedStorm = value;
                // TimeSeriesCollection is updated after this notification, so SelectedStorm
                // listeners run before the graph data changes.
                OnPropertyChanged("SelectedStorm");
                if (_selectedStorm != null)
                {
                    // Setting this raises TimeSeriesCollection, which the window uses to redraw
                    // the graph.
                    TimeSeriesCollection = _selectedStorm.GetDataValuesList();

                    //Register events on PropertyChanged so that it will update the zedgraph (also when for example the basevalue is changed)
                    _selectedStorm.PropertyChanged += _lastPropertyChangedEventHandler = SelectedStorm_PropertyChanged;
                }
                else
                {
                    TimeSeriesCollection = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the time series collection.
        /// </summary>
        public List<IDateTimeValue> TimeSeriesCollection
        {
            get { return _timeSeriesCollection; }
            set
            {
                // The check compares references, so the same list instance never raises a
                // notification. GetDataValuesList has to return a new list each time for a redraw
                // to happen.
                if (_timeSeriesCollection == value) return;
                _timeSeriesCollection = value;
                OnPropertyChanged("TimeSeriesCollection");
            }
        }

        ICommand _addStorm;


        /// <summary>
        /// Gets the add storm command.
        /// </summary>
        /// <value>
        /// The add storm.
        /// </value>
        public ICommand AddStorm
        {
            get { return _addStorm ?? (_addStorm = new RelayCommand(param => AddStormExecute())); }
        }

        ICommand _deleteStorm;

        /// <summary>
        /// Gets the delete storm.
        /// </summary>
        /// <value>
        /// The delete storm.
        /// </value>
        public ICommand DeleteStorm
        {
            // The button is enabled only when the bound SelectedItems list has at least one entry.
            get { return _deleteStorm ?? (_deleteStorm = new RelayCommand(param => DeleteStormExecute(param as System.Collections.IList), param => param is System.Collections.IList && (param as System.Collections.IList).Count > 0)); }
        }
        /// <summary>
        /// Defines the delete execute method.
        /// </summary>
        public virtual void DeleteStormExecute(System.Collections.IList storms)
        {
            if (MessageBox.Show(Resources.VO3_Q_DELETESTORM, Resources.RAINGROUPEDITOR_TITLE,
                MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The items are copied first because removing storms changes the bound
                // SelectedItems collection while it is being iterated.
                var stormsToDelete = storms.OfType<Storm>().ToList();
                // The selection is cleared first so the handler is removed from storms that are
                // about to be deleted.
                SelectedStorm = null;
                // Change detection is turned off for the batch of removals and turned back on
                // afterwards. An exception from the confirmation path would leave it disabled.
                Project.ActiveProject.DBContext.Configuration.AutoDetectChangesEnabled = false;
                foreach (var storm in stormsToDelete)
                {
                    try
                    {
                        // If removing the storm through the context throws, it is removed from the
                        // group's collection instead.
                        Project.ActiveProject.DBContext.Storms.Remove(storm);
                    }
                    catch
                    {
                        try
                        {
                            Rain.Storms.Remove(storm);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log.Debug(ex);
                        }
                    }
                }
                Project.ActiveProject.DBContext.Configuration.AutoDetectChangesEnabled = true;
                //Reindex the time series
                ReindexStorms();
            }
        }

        ICommand _exportToCSV;
        /// <summary>
        /// Gets the export to CSV.
        /// </summary>
        /// <value>
        /// The export to CSV.
        /// </value>
        public ICommand ExportToCSV
        {
            get { return _exportToCSV ?? (_exportToCSV = new RelayCommand(param => ExportToCSVExecute(param as System.Collections.IList), param => param is System.Collections.IList && (param as System.Collections.IList).Count > 0)); }
        }
        /// <summary>
        /// Defines the export to CSV method.
        /// </summary>
        public virtual void ExportToCSVExecute(System.Collections.IList storms)
        {

            try
            {
                //Create and show the SaveFileDialog (standard Windows SaveFileDialog)
                string fileName;
                // An empty or null file name means the user cancelled, and nothing is written.
                if (!string.IsNullOrEmpty(fileName = FileDialogs.SaveFileDialog("CSV Files (*.csv)|*.csv", "")))
                {
                    //Shows that the export is currently busy
                    Mouse.OverrideCursor = Cursors.Wait;

                    //Create the writer for the file, overwriting any existing content
                    using (var writer = new System.IO.StreamWriter(fileName, false))
                    {
                        //Create the first row containing all the name of the selected storms
                        var record = new System.Text.StringBuilder();
                        foreach (var storm in storms.OfType<Storm>())
                        {
                            var name = storm.Name;
                            // Each storm adds two columns and every field ends with a comma, so
                            // each line has a trailing comma. For example, two storms give four
                            // columns plus an empty fifth field.
                            record.AppendFormat("{0}, {1},",
                                                name + "- Time", name + "- Value");
                        }
                        writer.WriteLine(record);
                        //For each row write the next date and value of every storm, until all storms are exhausted
                        var _enumerators = storms.OfType<Storm>().Select(item => item.GetDataValues().GetEnumerator()).ToList();
                        var converter = new StormDateTimeStringConverter();
                        while (true)
                        {
                            bool check = true;
                            record.Clear();
                            foreach (var enumerator in _enumerators)
                            {
                                var date = "";
                                var value = "";
                                try
                                {
                                    if (enumerator.MoveNext())
                                    {
                                        // An exception while reading a value leaves that cell
                                        // blank and does not stop the export.
                                        date = converter.Convert(enumerator.Current.DateTime, null, null, null).ToString();
                                        value = enumerator.Current.Value.ToString("");
                                        check = false;
                                    }
                                }
                                catch (Exception) { }


                                record.AppendFormat("{0}, {1},", date, value);

                            }
                            // The row is written before the end check, so the file always ends
                            // with one line of empty cells.
                            writer.WriteLine(record);
                            if (check)
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, Resources.RAINGROUPEDITOR_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                //Remove busy cursor
                Mouse.OverrideCursor = null;
            }


        }
        #region IDisposable Members
        /// <summary>
        /// The constructor renumbers Order from 1 to match the current list position, so any gaps
        /// in the stored orders are closed when the dialog opens.
        /// </summary>
        protected RainEditorViewModel(RainGroup rain)
        {
            Rain = rain;
            ReindexStorms();
        }

        private void SelectedStorm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the storm reloads its values, so edits such as the base value
            // redraw the graph.
            TimeSeriesCollection = _selectedStorm == null ? null : _selectedStorm.GetDataValuesList();
        }

        void IDisposable.Dispose()
        {
            if ((_lastPropertyChangedEventHandler != null) && (_selectedStorm != null))
            {
                _selectedStorm.PropertyChanged -= _lastPropertyChangedEventHandler;
                _lastPropertyChangedEventHandler = null;
            }
        }
        /// <summary>
        /// Checks and updates the order of each storm.
        /// </summary>
        private void ReindexStorms()
        {
            // Order is 1-based and follows the current collection order.
            int i = 1;
            foreach (var item in Rain.Storms)
            {
                item.Order = i++;
            }
        }
        #endregion

        #region IDropTarget
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Only storms can be moved, and dropping a storm onto itself is refused.
            if ((dropInfo.Data is Storm) && (dropInfo.Data != dropInfo.TargetItem))
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // The insert index can equal Count when dropping below the last item, so it is clamped
            // to the last valid index for Move.
            var oldIndex = Rain.Storms.IndexOf(dropInfo.Data as Storm);
            if (oldIndex < 0) return;
            var newIndex = dropInfo.InsertIndex > oldIndex ? dropInfo.InsertIndex - 1 : dropInfo.InsertIndex;
            Rain.Storms.Move(oldIndex, Math.Min(newIndex, Rain.Storms.Count - 1));
            ReindexStorms();

        }
        #endregion

    }
    public class RainEditorViewModelOtthymo : RainEditorViewModel
    {
        public override IPointList PointList
        {
            get
            {
                var iPointList = new PointPairList();
                // This throws if no series is loaded, but the graph only asks for it when a storm
                // is selected.
                TimeSeriesCollection.ForEach(dataValue => iPointList.Add(_converter.ConvertToDouble(dataValue.DateTime), Convert.ToSingle(dataValue.Value)));
                return iPointList;
            }
        }

        public override AxisType AxisType
        {
            get { return AxisType.Linear; }
        }

        public override string XAxisLabel
        {
            get { return "Time"; }
        }

        public override string YAxisLabel
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return "Time Series Viewer"; }
        }

        StormDateTimeStringConverter _converter = new StormDateTimeStringConverter();
        public RainEditorViewModelOtthymo(RainGroup rain) : base(rain)
        {
        }

        public override void AddStormExecute()
        {
            var storm = new StormOtthymo();
            //Add it to the collection
            Rain.Storms.Add(storm);
            //Select it for editing
            SelectedStorm = storm;
            // Order is set after the add, so a new storm at the end of the list gets Count as its
            // order. For example, adding to 3 storms gives order 4.
            storm.Order = Rain.Storms.Count;
        }

        #region COMMAND
        ICommand _addDesignStormCommand;
        /// <summary>
        /// Gets the add design storm.
        /// </summary>
        public ICommand AddDesignStormCommand
        {
            get { return _addDesignStormCommand ?? (_addDesignStormCommand = new RelayCommand(param => AddDesignStormCommandExecute())); }
        }

        /// <summary>
        /// Defines the add design storm execute method.
        /// </summary>
        public void AddDesignStormCommandExecute()
        {
            //Create the DesignStormSelect window
            var designStormSelectWindow = new DesignStormSelect() { Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive) };
            //Show the designstormselectwindow as dialog

            if (designStormSelectWindow.ShowDialog().Value && designStormSelectWindow.SelectedStorm != null)
            {
                //Set the selectedstorm of the viewmodel to the one from the designstormselectwindow

                var storm = designStormSelectWindow.SelectedStorm;

                Rain.Storms.Add(storm);

                //Mark the data source if it is an otthymo storm
                if (storm is StormOtthymo)
                {
                    (storm as StormOtthymo).DataSource = Storm.DataSourceType.DesignStorm;
                }

                // Order is set after the add so it matches the storm's position at the end of the
                // list.
                storm.Order = Rain.Storms.Count;
                //Set the viewmodel its property that contains the selectedstorm(raingauge in view)
                SelectedStorm = storm;
            }

        }

        #endregion

    }
    public class RainEditorViewModelSWMM : RainEditorViewModel
    {
        public override IPointList PointList
        {
            get
            {
                var iPointList = new PointPairList();
                StormDateTimeStringConverter converter = new StormDateTimeStringConverter();
                TimeSeriesCollection.ForEach(dataValue => iPointList.Add(converter.ConvertToDouble(dataValue.DateTime), Convert.ToSingle(dataValue.Value)));
                return iPointList;
            }
        }

        public override AxisType AxisType
        {
            get { return AxisType.Linear; }
        }

        public override string XAxisLabel
        {
            get { return "Time"; }
        }

        public override string YAxisLabel
        {
            get { return ""; }
        }

        public override string Title
        {
            get { return "Time Series Viewer"; }
        }

        public RainEditorViewModelSWMM(RainGroup rain) : base(rain)
        {
        }

        public override void AddStormExecute()
        {
            var storm = new StormSWMM();
            //Add it to the collection
            Rain.Storms.Add(storm);
            //Select it for editing
            SelectedStorm = storm;
            storm.Order = Rain.Storms.Count;
        }
    }
}
