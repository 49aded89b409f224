/*
 * Shows groundwater elevation over time as a single blue line. The bound object decides the
 * source. A MonitoredGroundwater gives DataCollection entries read as DateTime_DateTime and
 * Value1, and a Groundwater gives MonitoredGroundwaterTimeSeries entries read as DateTime and
 * Value. The graph is rebuilt whenever the DataContext changes, and UpdateZedGraph may be called
 * again to pick up edits to the same object.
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
    /// Interaction logic for GroundwaterControl.xaml
    /// </summary>
    public partial class GroundwaterControl : UserControl
    {
        public GroundwaterControl()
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

            if( DataContext is MonitoredGroundwater )
            {
                ( DataContext as MonitoredGroundwater ).DataCollection.ToList().ForEach( dataValue =>
                {
                    pointlist.Add( dataValue.DateTime_DateTime.ToOADate(), dataValue.Value1 );
                } );
            }
            else if( DataContext is Groundwater )
            {
                ( DataContext as Groundwater ).MonitoredGroundwaterTimeSeries.ToList().ForEach( dataValue =>
                {
                    // Each timestamp becomes an OLE Automation date, the day count the date axis
                    // plots; for example, 2000-01-02 00:00 gives 36527.0.
                    pointlist.Add( dataValue.DateTime.ToOADate(), dataValue.Value );
                } );
            }

            // When there is nothing to plot, the current pane's curves are cleared and the control
            // repainted rather than leaving the previous object's graph on screen.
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
                    GraphPane myPane = new GraphPane(
                        new System.Drawing.Rectangle( 20, 20, 20, 20 ),
                        "",
                        "Time",
                        "Groundwater Elevation (m)" );
                    myPane.Legend.IsVisible = false;
                    myPane.Title.IsVisible = false;
                    // A date axis makes ZedGraph label the OLE Automation values as calendar times
                    // rather than raw numbers.
                    myPane.XAxis.Type = AxisType.Date;

                    LineItem myCurve = myPane.AddCurve( "Groundwater", pointlist, System.Drawing.Color.Blue, SymbolType.None );
                    _zedGraph.GraphPane = myPane;

                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }
            }
            catch( Exception exception )
            {
                // The exception is logged at debug level only and does not escape.
                Logger.Log.Debug( exception );
            }
        }

    }
}
