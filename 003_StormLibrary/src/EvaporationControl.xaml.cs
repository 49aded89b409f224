/*
 * Draws a line graph of evaporation over time for the bound object. A MonitoredEvaporation
 * supplies points from DataCollection, using DateTime_DateTime and Value1; an Evaporation supplies
 * them from MonitoredEvaporationTimeSeries. Each DataContext change rebuilds the graph through
 * UpdateZedGraph. Callers can also invoke it to refresh after the data itself changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ZedGraph;
using StormLibrary.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VALRENO;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for EvaporationControl.xaml
    /// </summary>
    public partial class EvaporationControl : UserControl
    {
        public EvaporationControl()
        {
            InitializeComponent();

            DataContextChanged += ( s, e ) =>
            {
                UpdateZedGraph();
            };
        }

        public void UpdateZedGraph()
        {
            PointPairList pointlist = new PointPairList();

            if( DataContext is MonitoredEvaporation )
            {
                ( DataContext as MonitoredEvaporation ).DataCollection.ToList().ForEach( dataValue =>
                {
                    // ZedGraph date axes take OLE Automation dates as doubles, so 2000-01-01 00:00
                    // becomes 36526.0 and noon that day becomes 36526.5.
                    pointlist.Add( dataValue.DateTime_DateTime.ToOADate(), dataValue.Value1 );
                } );
            }
            else if( DataContext is Evaporation )
            {
                ( DataContext as Evaporation ).MonitoredEvaporationTimeSeries.ToList().ForEach( dataValue =>
                {
                    pointlist.Add( dataValue.DateTime.ToOADate(), dataValue.Value );
                } );
            }

            // An empty series, or a context of any other type, clears the curves of the current
            // pane and repaints, so the previous object's graph does not stay visible.
            if( pointlist.Count == 0 )
            {
                if( _zedGraph.GraphPane != null )
                {
                    _zedGraph.GraphPane.CurveList.Clear();
                    _zedGraph.Invalidate();
                }
                return;
            }

            Fill myFill = new Fill( System.Drawing.Color.Blue );
            try
            {
                if( _zedGraph.MasterPane != null )
                {
                    // A fresh pane replaces the previous one on every update rather than having
                    // its curves edited.
                    GraphPane myPane = new GraphPane(
                        new System.Drawing.Rectangle( 20, 20, 20, 20 ),
                        "",
                        "Time",
                        "Evaporation (mm)" );
                    myPane.Legend.IsVisible = false;
                    myPane.Title.IsVisible = false;
                    myPane.XAxis.Type = AxisType.Date;

                    LineItem myCurve = myPane.AddCurve( "Evaporation", pointlist, System.Drawing.Color.Blue, SymbolType.None );
                    _zedGraph.GraphPane = myPane;

                    // AxisChange must run after the curve is added so the axis ranges are computed
                    // from these points.
                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }
            }
            catch( Exception exception )
            {
                // Failures are only logged at debug level and do not reach the caller or the
                // DataContextChanged event.
                Logger.Log.Debug( exception );
            }
        }

    }
}
