/*
 * Draws a rainfall intensity bar chart from whatever object is set as the DataContext. When the
 * DataContext changes, the handler detaches from any previously bound Storm and turns the new
 * object's time series into time/value points. For a Storm it also subscribes to PropertyChanged,
 * so a change to the time series rebuilds the points and redraws. UpdateZedGraph clears the chart
 * for an empty point list; otherwise it builds a fresh pane whose Y label follows the
 * DataContext's unit.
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
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.Data;
using VALRENO;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DesignStormControl_ZedGraph.xaml
    /// </summary>
    public partial class DesignStormControl_ZedGraph : UserControl
    {
        /// <summary>
        /// Storm currently subscribed to, kept so the subscription can be removed on the next
        /// DataContext change; it stays null for other context types.
        /// </summary>
        private Storm _boundStorm;
        /// <summary>
        /// Holding the exact delegate is what makes unsubscribing work, since a newly written
        /// lambda would not match the registered one.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler _stormChangedHandler;

        public DesignStormControl_ZedGraph()
        {
            InitializeComponent();

            DataContextChanged += ( s, e ) =>
            {
                PointPairList pointList = new PointPairList();

                // Detaching first stops an old storm from redrawing this chart with its own data
                // and from holding a reference to the control.
                if( _boundStorm != null )
                    _boundStorm.PropertyChanged -= _stormChangedHandler;
                _boundStorm = null;

                if( e.NewValue is Storm )
                {
                    Storm myStorm = e.NewValue as Storm;

                    myStorm.DesignStormTimeSeries.ForEach( dataValue =>
                    {
                        // X is the point's DateTime_uint and Y its value converted to single.
                        pointList.Add( ( dataValue as DataValue ).DateTime_uint, Convert.ToSingle( dataValue.Value ) );
                    } );

                    // if data changed
                    _stormChangedHandler = (sss,eee)=>
                    {
                        // Only a change to the time series triggers a redraw; other property
                        // changes are ignored.
                        if(eee.PropertyName == "DesignStormTimeSeries")
                        {
                            PointPairList dplist = new PointPairList();
                               myStorm.DesignStormTimeSeries.ForEach( dataValue =>
                            {
                                dplist.Add( ( dataValue as DataValue ).DateTime_uint, Convert.ToSingle( dataValue.Value ) );
                            } );

                            UpdateZedGraph( dplist );
                        }
                    };
                    myStorm.PropertyChanged += _stormChangedHandler;
                    _boundStorm = myStorm;
                }
                else if( e.NewValue is DesignStorm )
                {
                    ( e.NewValue as DesignStorm ).DesignStormTimeSeries.ToList().ForEach( dataValue =>
                    {
                        pointList.Add( ( dataValue as DesignStormTimeSeries ).DateTime_uint, Convert.ToSingle( dataValue.Value1 ) );
                    } );
                }

                // For a null context or any type other than Storm or DesignStorm, the list is
                // empty and the chart is cleared.
                UpdateZedGraph( pointList );
            };
        }

        private void UpdateZedGraph( IPointList pointlist )
        {
            // With no points, existing curves are removed and the control repainted, and no pane
            // is built.
            if( pointlist.Count == 0 )
            {
                if( _zedGraph.GraphPane != null )
                    _zedGraph.GraphPane.CurveList.Clear();
                _zedGraph.Invalidate();
                return;
            }

            Fill RainfallFill = new Fill(System.Drawing.Color.Blue);

            try
            {
                MasterPane masterPane = _zedGraph.MasterPane;

                if( masterPane != null )
                {
                    // Imperial units apply only to a DesignStorm or StormOtthymo whose unit is
                    // Imperial; every other case is labelled in mm/hr.
                    bool imperial = ( DataContext is DesignStorm && ( DataContext as DesignStorm ).Unit == VO3.BusinessObjects.Unit.Imperial ) ||
                                    ( DataContext is StormOtthymo && ( DataContext as StormOtthymo ).IUnit == VO3.BusinessObjects.Unit.Imperial );
                    GraphPane myPane = new GraphPane(
                        new System.Drawing.Rectangle( 20, 20, 20, 20 ),
                        "",
                        "Time (minute)",
                        imperial ? "Rainfall Intensity (in/hr)" : "Rainfall Intensity (mm/hr)" );

                    // Zero gaps make neighbouring bars touch, giving a continuous rainfall
                    // profile.
                    myPane.BarSettings.MinBarGap = 0;
                    myPane.BarSettings.MinClusterGap = 0;

                    myPane.Legend.IsVisible = false;
                    myPane.Title.IsVisible = false;

                    myPane.XAxis.Type = AxisType.Linear;

                    // The bar is created transparent, then given the blue fill and a black border.
                    BarItem myCurve = myPane.AddBar( "RainFall", pointlist, System.Drawing.Color.Transparent );
                    myCurve.Bar.Fill = RainfallFill;
                    myCurve.Bar.Border.Color = System.Drawing.Color.Black;
                    _zedGraph.GraphPane = myPane;

                    using( System.Drawing.Graphics g = _zedGraph.CreateGraphics() )
                    {
                        masterPane.SetLayout( g, PaneLayout.SingleRow );

                    }
                    // Recomputes axis ranges from the new points; without it the scales would not
                    // match the data.
                    _zedGraph.AxisChange();
                    _zedGraph.IsShowHScrollBar = false;
                    _zedGraph.IsEnableVZoom = false;
                }
            }
            catch( Exception exception )
            {
                // Errors are logged at debug level and swallowed, so the chart keeps whatever
                // state it had reached.
                Logger.Log.Debug( exception );
            }
        }
    }
}
