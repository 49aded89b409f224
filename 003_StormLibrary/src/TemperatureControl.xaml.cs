/*
 * Plots maximum and minimum temperature against time as two lines, red for the maximum and blue
 * for the minimum. A MonitoredTemperature gives both series from DataCollection, taking Value1 as
 * the maximum and Value2 as the minimum. A Temperature gives them from
 * MonitoredTemperatureTimeSeries entries cast to TemperatureTimeSeries. Each DataContext change
 * rebuilds the graph through UpdateZedGraph, which can also be called directly to refresh.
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
    public partial class TemperatureControl : UserControl
    {
        public TemperatureControl()
        {
            InitializeComponent();

            DataContextChanged += ( s, e ) =>
            {
                UpdateZedGraph();
            };
        }

        public void UpdateZedGraph()
        {
            PointPairList pointlist_Min = new PointPairList();
            PointPairList pointlist_Max = new PointPairList();

            if( DataContext is MonitoredTemperature )
            {
                MonitoredTemperature monitoredTemperature = DataContext as MonitoredTemperature;

                // The collection is walked once per series. Both lists come from the same entries,
                // so they end with equal counts and matching times.
                monitoredTemperature.DataCollection.ToList().ForEach( dataValue =>
                {
                    pointlist_Min.Add( dataValue.DateTime_DateTime.ToOADate(), dataValue.Value2 );
                } );

                monitoredTemperature.DataCollection.ToList().ForEach( dataValue =>
                {
                    pointlist_Max.Add( dataValue.DateTime_DateTime.ToOADate(), dataValue.Value1 );
                } );
            }
            else if( DataContext is Temperature )
            {
                Temperature temperature = DataContext as Temperature;

                temperature.MonitoredTemperatureTimeSeries.ToList().ForEach( dataValue =>
                {
                    // Entries are read as TemperatureTimeSeries to get Min here and Max below.
                    pointlist_Min.Add( dataValue.DateTime.ToOADate(), ( dataValue as TemperatureTimeSeries ).Min );
                } );

                temperature.MonitoredTemperatureTimeSeries.ToList().ForEach( dataValue =>
                {
                    pointlist_Max.Add( dataValue.DateTime.ToOADate(), ( dataValue as TemperatureTimeSeries ).Max );
                } );
            }

            // Only the Min list is tested here. If it is empty, whether from no entries or an
            // unrecognised context, the existing curves are cleared and the control repainted.
            if( pointlist_Min.Count == 0 )
            {
                if( _zedGraph.GraphPane != null )
                {
                    _zedGraph.GraphPane.CurveList.Clear();
                    _zedGraph.Invalidate();
                }
                return;
            }

            if( pointlist_Max.Count == 0 )
                return;

            try
            {
                if( _zedGraph.MasterPane != null )
                {
                    // The pane is replaced wholesale on each update, and the old curves go with
                    // it.
                    GraphPane myPane = new GraphPane(
                        new System.Drawing.Rectangle( 20, 20, 20, 20 ),
                        "",
                        "Time",
                        "Temperature (°)" );

                    myPane.Legend.IsVisible = false;
                    myPane.Title.IsVisible = false;
                    myPane.XAxis.Type = AxisType.Date;

                    // The maximum curve is added first, so it comes ahead of the minimum in the
                    // pane's CurveList.
                    LineItem curve = myPane.AddCurve( "MaxTemp", pointlist_Max, System.Drawing.Color.Red, SymbolType.None );

                    curve = myPane.AddCurve( "MinTemp", pointlist_Min, System.Drawing.Color.Blue, SymbolType.None );

                    _zedGraph.GraphPane = myPane;

                    // Axis ranges are recomputed after both curves are attached, so the vertical
                    // scale spans the lowest minimum and the highest maximum.
                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }
            }
            catch( Exception exception )
            {
                // Errors are only logged at debug level.
                Logger.Log.Debug( exception );
            }
        }
    }
}
