/*
 * Plots flow against time for whichever flow object is bound. Points come either from a
 * MonitoredFlow's DataCollection (DateTime_DateTime against Value1) or from a Flow's
 * MonitoredFlowTimeSeries (DateTime against Value). UpdateZedGraph runs on every DataContext
 * change. It is public so the graph can be redrawn after the data changes in place.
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
    /// Interaction logic for FlowControl.xaml
    /// </summary>
    public partial class FlowControl : UserControl
    {
        public FlowControl()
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

            if( DataContext is MonitoredFlow )
            {
                (DataContext as MonitoredFlow).DataCollection.ToList().ForEach( dataValue =>
                {
                    // Times are converted with ToOADate because the date axis expects day counts
                    // as doubles; for example, 1 January 2000 at 06:00 is 36526.25.
                    pointlist.Add( dataValue.DateTime_DateTime.ToOADate(), dataValue.Value1 );
                } );
            }
            else if( DataContext is Flow )
            {
                ( DataContext as Flow ).MonitoredFlowTimeSeries.ToList().ForEach( dataValue =>
                {
                    pointlist.Add( dataValue.DateTime.ToOADate(), dataValue.Value );
                } );
            }

            // With no points, whether from an empty series or an unrecognised context, the
            // existing curves are removed and the control repainted before returning.
            if( pointlist.Count == 0 )
            {
                if( _zedGraph.GraphPane != null )
                {
                    _zedGraph.GraphPane.CurveList.Clear();
                    _zedGraph.Invalidate();
                }
                return;
            }

            try
            {
                if( _zedGraph.MasterPane != null )
                {
                    GraphPane myPane = new GraphPane(
                        new System.Drawing.Rectangle( 20, 20, 20, 20 ),
                        "",
                        "Time",
                        "Flow (mm)" );

                    myPane.Legend.IsVisible = false;
                    myPane.Title.IsVisible = false;
                    myPane.XAxis.Type = AxisType.Date;

                    LineItem myCurve = myPane.AddCurve( "Flow", pointlist, System.Drawing.Color.Blue, SymbolType.None );
                    _zedGraph.GraphPane = myPane;

                    // Recomputes the axis scales from the newly attached curve.
                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }
            }
            catch( Exception exception )
            {
                // Exceptions are written to the debug log and not rethrown.
                Logger.Log.Debug( exception );
            }
        }

    }
}
