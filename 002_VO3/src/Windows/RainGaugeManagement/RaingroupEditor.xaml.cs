/*
 * Runs a dialog that edits a rain's input files. The constructor wraps the rain in a view model,
 * calls AddInputFileExecute(null) when addEmpty is set, subscribes to the view model's changes,
 * and only then selects the first input file into the property grid. Each TimeSeriesCollection
 * change rebuilds the bar chart from the view model's point list, title, labels and axis type. OK
 * closes with a true result only when the rain reports no error text, and closing the window
 * disposes both the view model and the chart control.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.Drawing;
using ZedGraph;
using ThirdParty.Controls;
using ThirdParty.Logger;
using System.ComponentModel;
using VO3.BusinessObjects;


namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for RaingroupEditor.xaml
    /// </summary>
    public partial class RaingroupEditor
    {
        RaingroupEditorViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="RaingroupEditor" /> class.
        /// </summary>
        public RaingroupEditor(Rain rain, bool addEmpty = false)
        {
            // The view model is always the SWMM variant here, whatever the active project type is.
            DataContext = _viewModel = new RaingroupEditorViewModelSWMM(rain);
            if (addEmpty)
            {
                _viewModel.AddInputFileExecute(null);
            }
            // If TimeSeriesCollection changes before InitializeComponent has created the chart,
            // UpdateZedGraph fails on the null control and its catch logs the error instead of
            // throwing.
            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
            InitializeComponent();

            // This runs after InitializeComponent so the grid and chart exist. FirstOrDefault
            // gives null when the rain has no input files, which leaves the grid empty.
            _viewModel.SelectedInputFile = _viewModel.Rain.InputFiles.FirstOrDefault();
            _propertyGrid.SelectedObject = _viewModel.SelectedInputFile;

        }



        /// <summary>
        /// Updates the ZedGraph.
        /// </summary>
        private void UpdateZedGraph()
        {
            try
            {
                var masterPane = _zedGraph.MasterPane;
                var rainGauge = _viewModel.SelectedInputFile;
                // With no selected input file, the method does nothing and the previous chart
                // stays on screen rather than being cleared.
                if (masterPane != null && rainGauge != null)
                {
                    var graph = new GraphPane(new RectangleF(20, 20, 20, 20), _viewModel.Title, _viewModel.XAxisLabel, _viewModel.YAxisLabel)
                    {

                        BarSettings =
                        {
                            MinBarGap = 0,
                            MinClusterGap = 0
                        },
                        Legend = { IsVisible = false },
                        Title = { IsVisible = false },
                        XAxis = { Type = _viewModel.AxisType }
                    };

                    //Add the bars
                    var bar = graph.AddBar("RainFall", _viewModel.PointList, Color.Transparent).Bar;
                    //Add the filling
                    bar.Fill = new Fill(Color.Blue);
                    //Add a black border around each bar
                    bar.Border.Color = Color.Black;
                    //Add the graphpanes
                    _zedGraph.GraphPane = graph;
                    // SetLayout needs a Graphics from the control to measure the panes, and the
                    // using block releases it right after.
                    using (var myGraph = _zedGraph.CreateGraphics())
                    {
                        //Rearrange the panes(in the master pane) so they are all scaled proportionally to each other
                        masterPane.SetLayout(myGraph, PaneLayout.SingleColumn);
                    }
                    //Rescale the zedgraph so that all the datapoints viewable
                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }

            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

        }


        private void lvInputFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This also runs when items are only removed, so the grid always mirrors the full
            // current selection and becomes empty when nothing is selected.
            if (_propertyGrid != null)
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
            _viewModel.Dispose();
            _zedGraph.Dispose();
        }



        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            var error = _viewModel.Rain.Error;
            // Error is treated as valid when it is null or empty. Otherwise the text is shown and
            // the dialog stays open so the user can correct it.
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXERRORS + error, Title,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;

        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

        }
    }
}
