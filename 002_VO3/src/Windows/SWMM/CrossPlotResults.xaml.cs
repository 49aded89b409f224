/*
 * Shows a window with one ZedGraph pane, titled "Flow", that plots SWMM results for several
 * scenario runs against a chosen element type and field. The code-behind builds and styles that
 * pane and then hands it to CrossPlotResultsViewModel, whose SelectedField setter writes the
 * pane's Y-axis title. The view model wraps each run that has a report.bin file in its temp
 * folder. Picking a type resets the field and updates each glyph's visibility. The UI handlers
 * redraw line items and rescale the axes, and closing the window disposes the chart and its host.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VALRENO.Common;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using ZedGraph;
using Link = VO3.BusinessObjects.SWMM.Hydraulics.Links.Link;

namespace VO3.Windows.SWMM
{
	/// <summary>
	/// Interaction logic for CrossPlotResults.xaml
	/// </summary>
	public partial class CrossPlotResults 
	{
        #region fields ----------------------------------------------------------------------------
		private CrossPlotResultsViewModel _viewmodel;
        private GraphPane _flowPane;
        #endregion

        #region contructors -----------------------------------------------------------------------
        public CrossPlotResults()
		{
			InitializeComponent();

			// This must run before the view model is built, because it creates _flowPane. The view
			// model keeps that pane, and selecting a field writes its Y-axis title, which would
			// fail if the pane were still null.
			InitializeMasterPane();
			this._zedGraph.PointValueEvent += zgControl_PointValueEvent;
			this.DataContext = this._viewmodel = new CrossPlotResultsViewModel(Project.ActiveProject, this._flowPane);
			// Clears all curves, lets the Y maximum scale itself, lays the panes out in a single
			// column and turns off the horizontal scrollbar and vertical zoom. Any exception is
			// logged at debug level and swallowed.
			this.ResetZedGraph();
		}
		#endregion

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// The chart is detached from the WindowsFormsHost first, and then the host and the
			// chart are disposed separately, with the point-value handler removed in between.
			this._wfhChart.Child = null;
			this._wfhChart.Dispose();
			this._zedGraph.PointValueEvent -= zgControl_PointValueEvent;
			this._zedGraph.Dispose();
			GC.Collect();
		}

		/// <summary>
		/// AxisChange recomputes the scale ranges from the current curve data, and Refresh
		/// repaints. Marking the event handled stops it from routing further.
		/// </summary>
		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			//Make sure the graphs auto-scale with changed data.
			this._zedGraph.AxisChange();
			this._zedGraph.Refresh();
			e.Handled = true;
		}
		private void RoutedComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// loop through scenarios and update glyph line items
			foreach (CrossPlotResultsScenarioRunWrapper crscrw in this._viewmodel.Scenarios)
			{
				// Each glyph rebuilds its line item so the plotted curves follow the new combo
				// selection before the axes are rescaled.
				foreach (CrossPlotResultsGlyphWrapper crgw in crscrw.Glyphs)
				{
					crgw.RedrawLineItem();
				}
			}

			//Make sure the graphs auto-scale with changed data.
			this._zedGraph.AxisChange();
			this._zedGraph.Refresh();
			e.Handled = true;
		}
		private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
		{
			//Make sure the graphs auto-scale with changed data.
			this._zedGraph.AxisChange();
			this._zedGraph.Refresh();
			e.Handled = true;
		}

		#region ZedGraph methods ------------------------------------------------------------------
		private void InitializeMasterPane()
		{
			MasterPane masterPane = this._zedGraph.MasterPane;
			masterPane.Fill = new ZedGraph.Fill(System.Drawing.Color.White, System.Drawing.Color.White, 0);
			masterPane.Title.IsVisible = true;
			// The title reads the current scenario's name, so a current scenario must exist when
			// the window is created.
			masterPane.Title.Text = String.Format("SWMM Output Plots\n{0}", VO3MainViewModel.Singleton.CurrentScenario.Name);
			masterPane.IsFontsScaled = false;
			masterPane.Margin.All = 2f;

			// This rectangle is only a starting size, because SetLayout in ResetZedGraph lays the
			// panes out again.
			this._flowPane = new GraphPane(new RectangleF(20, 20, 20, 60), "Flow", "", "");
			SetupDefaultGraphPane(this._flowPane);

			// Clearing the list first leaves the flow pane as the master pane's only pane.
			masterPane.PaneList.Clear();
			masterPane.Add(this._flowPane);
		}
		private void SetupDefaultGraphPane(GraphPane pane)
		{
			// On a Date axis, X values are read as ZedGraph XDate numbers and labelled as times.
			pane.XAxis.Type = AxisType.Date;
			pane.XAxis.Title.Text = "Time";
			pane.YAxis.Title.Text = "Flow";

			var font = new FontSpec("", 10f, System.Drawing.Color.Black, false, false, false) { Border = { IsVisible = false } };

			pane.Fill.IsVisible = false;
			pane.IsFontsScaled = false;

			// Setting the scales and axis gaps
			pane.XAxis.AxisGap = 10f;
			pane.YAxis.AxisGap = 10f;

			//define to 10pt font
			pane.YAxis.Title.FontSpec = font;
			pane.XAxis.Title.FontSpec = font;

			pane.Chart.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.White, 45f);
			pane.BaseDimension = 1.0f;
			pane.Legend.IsVisible = true;
			pane.Border.IsVisible = false;
			pane.Title.IsVisible = false;
			pane.XAxis.Title.IsVisible = true;
			pane.XAxis.Scale.IsVisible = true;
			pane.XAxis.MajorGrid.IsVisible = true;
			pane.XAxis.MinorGrid.IsVisible = true;

			pane.Margin.All = 0f;
			pane.Margin.Top = 5f;
			pane.Margin.Bottom = 5f;

			// The Y minimum is pinned at zero, while ResetZedGraph leaves the maximum on auto.
			pane.YAxis.Scale.Min = 0;
			pane.YAxis.MinSpace = 5f;
			pane.Y2Axis.MinSpace = 5f;

			pane.YAxis.Scale.FontSpec.Size = 8f;
			pane.XAxis.Scale.FontSpec.Size = 8f;
		}
		private void ResetZedGraph()
		{
			try
			{
				this._flowPane.CurveList.Clear();
				this._flowPane.YAxis.Scale.MaxAuto = true;
				// SetLayout needs a Graphics to measure against, and the using block disposes it
				// straight after.
				using (Graphics g = this._zedGraph.CreateGraphics()) this._zedGraph.MasterPane.SetLayout(g, PaneLayout.SingleColumn);
				this._zedGraph.AxisChange();
				this._zedGraph.IsShowHScrollBar = false;
				this._zedGraph.IsEnableVZoom = false;
				this._zedGraph.Refresh();
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
			}
		}	
        #endregion
    }

    public class CrossPlotResultsViewModel : ViewModelBase
    {
        #region fields ----------------------------------------------------------------------------
        private Type _selectedType;
        private Enum _selectedField;
        private List<CrossPlotResultsScenarioRunWrapper> _scenarios;
        #endregion

        #region properties ------------------------------------------------------------------------
        public GraphPane FlowPane { get; private set; }
        /// <summary>
        /// A new list is built on each read, holding Node, Link and Subcatchment in that order. The
        /// constructor picks the first of these as the starting type.
        /// </summary>
        public List<Type> Types => new List<Type>() {typeof(Node), typeof(Link), typeof(Subcatchment) };
        public Type SelectedType 
        { 
            get { return this._selectedType; }
            set
            {
                if (this._selectedType == value) return;
                this._selectedType = value;
                this.OnPropertyChanged("SelectedType");
                // "Fields" is raised so the bound field list reloads. The field then falls back to
                // the first value of the new enum, for example the first LinkFields member after
                // Link is chosen.
                this.OnPropertyChanged("Fields");
                this.SelectedField = this.Fields.OfType<Enum>().FirstOrDefault();
                foreach (CrossPlotResultsScenarioRunWrapper crswr in this.Scenarios)
                {
                    foreach (CrossPlotResultsGlyphWrapper crgw in crswr.Glyphs)
                    {
                        crgw.UpdateIsVisible(this._selectedType);
                    }
                }
            }
        }
        public Array Fields
        {
            get
            {
                // Subcatchment has to match exactly, while Link and Node also accept their
                // subclasses through IsAssignableFrom. Any other type yields null.
                if (this.SelectedType == typeof(Subcatchment)) return Enum.GetValues(typeof(SubcatchmentFields));
                if (typeof(Link).IsAssignableFrom(this.SelectedType)) return Enum.GetValues(typeof(LinkFields));
                if (typeof(Node).IsAssignableFrom(this.SelectedType)) return Enum.GetValues(typeof(NodeFields));
                return null;
            }
        }
        public Enum SelectedField 
        { 
            get { return this._selectedField; }
            set 
            {
                if (this._selectedField == value) return;
                this._selectedField = value;
                this.OnPropertyChanged("SelectedField");
                // The Y-axis title becomes the units for the chosen field. A null field leaves the
                // previous title in place.
                if (this._selectedField != null) this.FlowPane.YAxis.Title.Text = ScenarioSWMM.GetSWMMUnits(this._selectedField);
            }
        }
        /// <summary>
        /// The list is created on first access and then kept.
        /// </summary>
        public List<CrossPlotResultsScenarioRunWrapper> Scenarios => this._scenarios = this._scenarios ?? new List<CrossPlotResultsScenarioRunWrapper>();
        #endregion

        #region constructors ----------------------------------------------------------------------
        public CrossPlotResultsViewModel(Project project, GraphPane flowPane)
        {
			this.FlowPane = flowPane;
            foreach (Scenario scenario in project.Scenarios)
            {
                foreach (var run in scenario.ScenarioRuns.OfType<VO3.BusinessObjects.Interfaces.IRun>())
                {
                    // The file name is added by plain concatenation, so TempFolderPath must end
                    // with a separator; for example, "Run1\" gives "Run1\report.bin". Runs without
                    // that file are left out.
                    System.IO.FileInfo file = new System.IO.FileInfo(run.TempFolderPath + "report.bin");
                    if (file.Exists) this.Scenarios.Add(new CrossPlotResultsScenarioRunWrapper(this, run, false));
                }
            }
            // The type is set last so that the Scenarios list is already filled when each glyph's
            // visibility is updated.
            this.SelectedType = this.Types.FirstOrDefault();
        }
        #endregion
    }
}
