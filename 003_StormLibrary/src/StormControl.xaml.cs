/*
 * Redraws a ZedGraph bar chart each time the DataContext changes. The chart shows a
 * MonitoredStorm's readings as Value1 against time, and any other context clears it.
 */
using System;
using System.Linq;
using StormLibrary.BusinessObjects;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects.Interfaces;
using ZedGraph;
namespace StormLibrary {
	public partial class StormControl : UserControl {
		public StormControl() {
			InitializeComponent();
			DataContextChanged += (s, e) => {
				UpdateZedGraph();
			};
		}

		/// <summary>
		/// Draws the monitored rainfall as bars over time; with no readings the graph is cleared.
		/// </summary>
		public void UpdateZedGraph() {
			PointPairList pointlist = new PointPairList();

			// Times are stored as OLE Automation dates so that the Date-type X axis can place the
			// bars.
			if (DataContext is MonitoredStorm) {
				(DataContext as MonitoredStorm).DataCollection.ToList().ForEach(dataValue => {
					pointlist.Add(dataValue.DateTime_DateTime.ToOADate(), dataValue.Value1);
				});
			}

			// An empty point list covers both a context that is not a MonitoredStorm and a storm
			// with no readings. In both cases the old curves are cleared and the control is
			// repainted.
			if (pointlist.Count == 0) {
				if (_zedGraph.GraphPane != null) {
					_zedGraph.GraphPane.CurveList.Clear();
					_zedGraph.Invalidate();
				}
				return;
			}

			try {
				if (_zedGraph.MasterPane != null) {
					// A new pane replaces the existing one on every update rather than editing it
					// in place.
					GraphPane myPane = new GraphPane(
						new System.Drawing.Rectangle(20, 20, 20, 20),
						"",
						"Time",
						"Rainfall (mm)");

					// Zero gaps make adjacent bars touch, so the readings show as a continuous
					// profile.
					myPane.BarSettings.MinBarGap = 0;
					myPane.BarSettings.MinClusterGap = 0;
					myPane.Legend.IsVisible = false;
					myPane.Title.IsVisible = false;
					myPane.XAxis.Type = AxisType.Date;

					BarItem myCurve = myPane.AddBar("RainFall", pointlist, System.Drawing.Color.Transparent);
					myCurve.Bar.Fill = new Fill(System.Drawing.Color.Blue);
					myCurve.Bar.Border.Color = System.Drawing.Color.Black;
					_zedGraph.GraphPane = myPane;

					// AxisChange recalculates the axis ranges from the new data. Without it the
					// pane would keep its default scale.
					_zedGraph.AxisChange();
					_zedGraph.IsShowHScrollBar = false;
					_zedGraph.IsEnableVZoom = false;
				}
			} catch (Exception exception) {
				// Drawing failures are only logged at debug level and are not rethrown, so the
				// control stays up without a chart.
				Logger.Log.Debug(exception);
			}
		}
	}
}
