/*
 * Code-behind for the observed-data template, wiring a hosted ZedGraph chart and a DataGrid to
 * their ObservedViewModel. When the WindowsFormsHost initializes, its view model sets up the chart
 * and the chart-model pair is recorded in a weak table, so each chart made from the template keeps
 * its own model. Zoom and scroll events on a chart look up that chart's model and push the visible
 * X-axis range to UpdateStatistics. Initializing the DataGrid makes its model the fallback and
 * redraws the graph.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Runtime.CompilerServices;
using VO3.BusinessObjects;
using ZedGraph;
using DataGrid = System.Windows.Controls.DataGrid;

namespace VO3.Templates
{
    /// <summary>
    /// This class is event code behind the ObservedTemplate
    /// </summary>
    public partial class ObservedTemplate:ResourceDictionary
    {
        private ZedGraphControl _zedGraph;
        private ObservedViewModel _viewModel;
        /// <summary>
        /// Keyed weakly by chart, so an entry goes away once its chart is collected; the last seen
        /// chart and model serve as fallbacks when a lookup misses.
        /// </summary>
        private readonly ConditionalWeakTable<ZedGraphControl, ObservedViewModel> _graphViewModels = new ConditionalWeakTable<ZedGraphControl, ObservedViewModel>();

        private ObservedViewModel ViewModelFor(ZedGraphControl graph)
        {
            ObservedViewModel viewModel;
            if (graph != null && _graphViewModels.TryGetValue(graph, out viewModel))
                return viewModel;
            return _viewModel;
        }

        public ObservedTemplate()
        {
            InitializeComponent();
        }

        private void ZedGraph_Initialized(object sender, EventArgs e)
        {
            WindowsFormsHost host = sender as WindowsFormsHost;

            if (host != null)
            {
                ObservedViewModel viewModel = host.DataContext as ObservedViewModel;
                ZedGraphControl zedGraph = host.Child as ZedGraphControl;

                if ((viewModel != null) && (zedGraph != null))
                {                    
                    viewModel.InitializeZedGraph(zedGraph);
                    // ConditionalWeakTable.Add throws if the key already exists, so the old entry
                    // is removed first and a re-initialized chart has its mapping replaced.
                    _graphViewModels.Remove(zedGraph);
                    _graphViewModels.Add(zedGraph, viewModel);
                    _zedGraph = zedGraph;
                    _viewModel = viewModel;
                }
            }


        }

        private void dataGrid_initialized(object sender, EventArgs e)
        {
            if (sender is DataGrid)
            {
               ObservedViewModel viewModel = (sender as DataGrid).DataContext as ObservedViewModel;
                if (viewModel!=null)
                {
                    _viewModel = viewModel;
                    _viewModel.RefreshGraph();
                    
                }
            }
        }


        private void zedGraph_ZoomEvent(ZedGraphControl sender, ZoomState oldState, ZoomState newState)
        {
            ZedGraphControl graph = sender ?? _zedGraph;
            ObservedViewModel viewModel = ViewModelFor(graph);
            if (viewModel != null)
            {
                // Sends the visible X span as the statistics range, for example Min 10 and Max 20
                // after zooming to that stretch.
                viewModel.UpdateStatistics(graph.GraphPane.XAxis.Scale.Min, graph.GraphPane.XAxis.Scale.Max);
            }
        }

        private void _zedGraph_ScrollEvent(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            ZedGraphControl graph = (sender as ZedGraphControl) ?? _zedGraph;
            ObservedViewModel viewModel = ViewModelFor(graph);
            if (viewModel != null)
            {
                viewModel.UpdateStatistics(graph.GraphPane.XAxis.Scale.Min, graph.GraphPane.XAxis.Scale.Max);
            }
        }

    }
}
