/*
 * Models a routing channel whose cross-section is a list of distance/elevation points divided into
 * roughness segments, where a negative roughness marks a main-channel segment and its absolute
 * value is the roughness used. The depth properties, the flood-plain section and a 20-row stage
 * table of area, flow, volume and travel time are all recomputed from those two tables on every
 * read, with nothing cached. ToQUALHYMO fits a depth-flow power law and a stage-volume list from
 * that stage table. The GenerateParameters methods flatten the values and tables into fixed-layout
 * float arrays. PopulateProperties fills the object from parameter text, the indexer and
 * GetWarnings check the tables and values, and when GeometryLink is set the channel length follows
 * the polyline length.
 */
namespace VO3.BusinessObjects.Otthymo.Route
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Windows.Controls.WpfPropertyGrid;
    using VALRENO.Common.Metadata;
    using ESRI.ArcGIS.Geometry;
    using global::GIS.BusinessObjects.Attributes;
    using ThirdParty.Logger;
    using VO3.BusinessObjects.CustomEditors;
    using VO3.BusinessObjects.Schema;

    /// <summary>
    /// Defines a channel route.
    /// </summary>
    [DataContract(Name="Channel1")]
    [ShapeType(global::GIS.BusinessObjects.ShapeTypes.Polylines)]
    public class RouteChannel : Route
    {
        /// <summary>
        /// Holds a value indicating the channel length
        /// in the valley section.
        /// </summary>
        [DataMember]
        private decimal _chLgth = Convert.ToDecimal(500m);

        /// <summary>
        /// The length of channel.
        /// </summary>
        [Category("Parameter"), DisplayName("CHLGTH")]
        [Description("Length of Channel (main channel).")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(19)]
        [VisibleInFormula(true)]
        [NumberRange(0.0001, 100000000, 1)]
        [ShowInAttributeTable]
        public decimal ChLgth
        {
            get
            {
                return _chLgth;
            }

            set
            {
                // SetModified receives the old field value as an argument, so this call has to
                // stay ahead of the assignment or it would see the new value twice.
                this.SetModified(this, "ChLgth", _chLgth, value);
                _chLgth = value;
                OnPropertyChanged("ChLgth");
                // With GeometryLink on, the shape wins: UpdateGeometryData puts the rounded
                // polyline length back into ChLgth whenever it differs, which calls this setter
                // once more; that nested call finds the lengths equal and stops.
                if (GeometryLink)
                {
                    UpdateGeometryData();
                }
            }
        }        

        #region flood plain        

        /// <summary>
        /// Value holding the length of channel flood plain.
        /// </summary>
        [DataMember]
        private decimal _fpLgth = Convert.ToDecimal(500m);

        /// <summary>
        /// The length of channel flood plain.
        /// </summary>
        [Category("Parameter"), DisplayName("FPLGTH")]
        [Description("Length of Channel (flood plain).")]
        [PropertyUnits("m", "ft", 3.2808399, 3)]
        [PropertyOrder(20)]
        [VisibleInFormula(true)]
        [NumberRange(0.0001, 100000000, 1)]
        [Browsable(false)]
        public virtual decimal FpLgth
        {
            get
            {
                return _fpLgth;
            }

            set
            {
                this.SetModified(this, "FpLgth", _fpLgth, value);
                _fpLgth = value;
                OnPropertyChanged("FpLgth");
                // UpdateGeometryData clamps FpLgth only when the polyline length differs from
                // ChLgth, so a flood-plain length above an already synced ChLgth stays as set here
                // and is reported by GetWarnings instead.
                if (GeometryLink)
                {
                    UpdateGeometryData();
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds a value indicating the average
        /// slope of main channel.
        /// </summary>
        [DataMember]
        private decimal _chslope = Convert.ToDecimal(0.2m);

        /// <summary>
        /// Holds a value indicating the average
        /// slope of flood plain.
        /// </summary>
        [DataMember]
        private decimal _fpSlope = Convert.ToDecimal(0.2m);

        /// <summary>
        /// The average slope of channel.
        /// </summary>
        [Category("Parameter"), DisplayName("CHSLOPE [%]")]
        [Description("Average channel slope.")]
        [PropertyOrder(21)]
        [NumberRange(0, 100, 3)]
        [ShowInAttributeTable]
        public decimal ChSlope
        {
            get
            {
                return _chslope;
            }

            // Unlike the lengths, the slopes do not touch the geometry. The value is a percentage
            // that TravelTimeTable divides by 100 under a square root for every negative-roughness
            // segment.
            set
            {
                this.SetModified(this, "ChSlope", _chslope, value);
                _chslope = value;
                OnPropertyChanged("ChSlope");
            }
        }

        /// <summary>
        /// The average slope of flood plain.
        /// </summary>
        [Category("Parameter"), DisplayName("FPSLOPE [%]")]
        [Description("Average flood plain slope.")]
        [PropertyOrder(22)]
        [NumberRange(0, 100, 3)]
        [ShowInAttributeTable]
        public decimal FpSlope
        {
            get
            {
                return _fpSlope;
            }

            // FpSlope is the slope TravelTimeTable uses for segments with zero or positive
            // roughness; the indexer and GetWarnings check only ChSlope, never this value.
            set
            {
                this.SetModified(this, "FpSlope", _fpSlope, value);
                _fpSlope = value;
                OnPropertyChanged("FpSlope");
            }
        }

        /// <summary>
        /// Holds a value indiciating the valley section
        /// number used for identification and printout 
        /// purposes.
        /// </summary>
        [DataMember]
        private decimal _vsn = Convert.ToDecimal(1.1m);

        /// <summary>
        /// The valley section number used for identification and printout 
        /// purposes.
        /// </summary>
        [Category("Parameter"), DisplayName("VSN")]
        [Description("The valley section number used for identification and printout purposes.")]
        [PropertyOrder(23)]
        [NumberRange(0, 10000, 1)]
        [ShowInAttributeTable]
        public virtual decimal Vsn
        {
            get
            {
                return _vsn;
            }

            // Vsn is only passed through: it is written into each binary float array and copied by
            // ConvertTo, and no calculation in this class reads it.
            set
            {
                this.SetModified(this, "Vsn", _vsn, value);
                _vsn = value;
                OnPropertyChanged("Vsn");
            }
        }

        /// <summary>
        /// Serialized roughness segments; the getter replaces a null value with defaults. Each
        /// SegmentDistance is the right end of its segment across the section, and a negative Rough
        /// marks a main-channel segment whose absolute value is the roughness.
        /// </summary>
        [DataMember]
        private ObservableCollection<RoughnessSegment> _roughnessSegmentTable = null;

        /// <summary>
        /// The number of roughness segments.
        /// </summary>
        [Category("Parameter"), DisplayName("NSEG")]
        [Description("Number of roughness segments.")]
        [MergableProperty(true)]
        [PropertyOrder(24)]
        [ShowInAttributeTable]
        [CrossSectionEditor(
            "Distance Elevation Editor", 20,
            "", false,
            SortedColumnName = "Distance",
            DisplayChart = true, ChartTitle = "Route Channel",
            ChartXAxis = "Distance", ChartYAxis = "Elevation")]
        public ObservableCollection<RoughnessSegment> RoughnessSegmentTable
        {
            get
            {
                // Seeds three default segments: flood plain up to 1.5, main channel from 1.5 to
                // 4.5 (negative roughness) and flood plain up to 6. The last distance equals the
                // last default cross-section point, so the indexer's maximum-distance check
                // passes.
                if (_roughnessSegmentTable == null)
                {
                    _roughnessSegmentTable = new ObservableCollection<RoughnessSegment>();
                    _roughnessSegmentTable.Add(new RoughnessSegment()
                    {
                        SegmentDistance = 1.5m, Rough = 0.05m
                    });
                    _roughnessSegmentTable.Add(new RoughnessSegment()
                    {
                        SegmentDistance = 4.5m, Rough = -0.03m
                    });
                    _roughnessSegmentTable.Add(new RoughnessSegment()
                    {
                        SegmentDistance = 6m, Rough = 0.05m
                    });
                }

                return _roughnessSegmentTable;
            }

            set
            {
                // Only assigning a new collection goes through here and raises the change notice;
                // Add or Clear on the current collection, as PopulateProperties does, bypasses
                // this setter.
                this.SetModified(_roughnessSegmentTable, value);
                _roughnessSegmentTable = value;               
                OnPropertyChanged("RoughnessSegmentTable");
            }
        }

        /// <summary>
        /// Serialized cross-section points. Most calculations walk them in list order and pair
        /// neighbouring entries, so the points are expected in ascending distance; only
        /// getElevationForDistance sorts them first.
        /// </summary>
        [DataMember]
        private ObservableCollection<DistanceElevation> _distanceElevationTable = null;

        /// <summary>
        /// The cross section of the valley section.
        /// </summary>
        [Category("Parameter"), DisplayName("DIST/ELEV")]
        [Description("Cross section geometry.")]
        [MergableProperty(true)]
        [PropertyOrder(25)]
        [CrossSectionEditor(
            "Distance Elevation Editor", 20, "",
            false,
            SortedColumnName = "Distance",
            DisplayChart = true, ChartTitle = "Route Channel",
            ChartXAxis = "Distance", ChartYAxis = "Elevation")]
        public virtual ObservableCollection<DistanceElevation> DistanceElevationTable
        {
            get
            {
                // Seven default points from 0 to 6 with banks 101.5 and 101.45 and the bed at
                // 99.5. They give MaxDepth 1.95, a main channel top of 100.55 and MainChannelDepth
                // 1.05.
                if (_distanceElevationTable == null)
                {
                    _distanceElevationTable = new ObservableCollection<DistanceElevation>();
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 0, Elevation = 101.5m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 1, Elevation = 100.7m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 1.5m, Elevation = 100.55m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 2, Elevation = 99.5m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 3.5m, Elevation = 99.6m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 4.5m, Elevation = 100.65m });
                    _distanceElevationTable.Add(new DistanceElevation() { Distance = 6, Elevation = 101.45m });
                }

                return _distanceElevationTable;
            }

            set
            {
                this.SetModified(_distanceElevationTable, value);
                _distanceElevationTable = value;                
                OnPropertyChanged("DistanceElevationTable");
            }
        }

        /// <summary>
        /// Calculates the max depth.
        /// </summary>
        [Browsable(false)]
        public decimal MaxDepth
        {
            // Depth from the lowest point up to the lower bank. The left bank is the first point
            // and the right bank is the last point, in list order, at or beyond the final segment
            // distance. Defaults: min(101.5, 101.45) - 99.5 = 1.95. Both tables must be non-empty,
            // because Min and the indexing throw on empty collections.
            get
            {
                decimal minElevation = DistanceElevationTable.Min(item => item.Elevation);
                decimal topElevation = DistanceElevationTable[0].Elevation;
                decimal topElevation2 = 0;
                decimal minDistance = RoughnessSegmentTable[RoughnessSegmentTable.Count - 1].SegmentDistance;                

                // There is no break, so every later match overwrites the previous one and the last
                // qualifying point sets the right bank.
                foreach (DistanceElevation deItem in DistanceElevationTable)
                {
                    if (deItem.Distance >= minDistance)
                    {
                        topElevation2 = deItem.Elevation;
                    }
                }

                return Math.Min(topElevation, topElevation2) - minElevation;
            }
        }

        /// <summary>
        /// Calculates the max flow let this channel able to accomodate, or the
        /// max flow that this channel does not cause flooding. This max flow
        /// is estimated based on travel time table.
        /// </summary>
        [Browsable(false)]
        public decimal MainChannelMaxFlow
        {
            // Returns the flow of the TravelTimeTable row whose depth equals MainChannelDepth
            // within 0.0001, or 0 when no row matches. TravelTimeTable spaces its rows so that one
            // ends at the main channel top; with the defaults this is row 11 at depth 1.05. Each
            // call rebuilds the whole table.
            get
            {
                decimal depth = MainChannelDepth;               
                ObservableCollection<ChannelTravelTimeTableItem> travelTimeTable = TravelTimeTable;

                for (int i = 0; i < travelTimeTable.Count; i++)
                {
                    if (Math.Abs(travelTimeTable[i].Depth - depth) < 0.0001m)
                    {
                        return travelTimeTable[i].Flow;
                    }
                }

                return 0.0m;
            }
        }

        /// <summary>
        /// Calculates the max elevation resulting from traveling through
        /// all rough segments other than the flood plain segment.
        /// </summary>
        [Browsable(false)]
        private decimal MainChannelTopElevation
        {
            // Each segment gets an edge elevation, taken from the first cross-section point at or
            // beyond its distance. For each negative segment after the first entry, the lower of
            // its two edges is a candidate, and the smallest candidate is returned. Defaults:
            // edges 100.55, 100.65 and 101.45; segment 1 is negative, so the result is min(100.65,
            // 100.55) = 100.55. With no candidate the result stays decimal.MaxValue.
            get
            {
                decimal minElevation = decimal.MaxValue, minElevation2;
                List<decimal> topElevations = new List<decimal>();

                for (int i = 0; i < RoughnessSegmentTable.Count; i++)
                {
                    foreach (DistanceElevation deItem in DistanceElevationTable)
                    {
                        if (deItem.Distance >= RoughnessSegmentTable[i].SegmentDistance)
                        {
                            topElevations.Add(deItem.Elevation);
                            // The break keeps only the first point per segment, so topElevations
                            // lines up one to one with the segments as long as each segment
                            // distance is within the table.
                            break;
                        }
                    }
                }

                if (RoughnessSegmentTable.Count > 1)
                {
                    // Starts at 1 because each check also reads the edge of the preceding segment,
                    // so a negative roughness on the first entry is never a candidate.
                    for (int i = 1; i < RoughnessSegmentTable.Count; i++)
                    {
                        if (RoughnessSegmentTable[i].Rough < 0)
                        {
                            minElevation2 = Math.Min(topElevations[i], topElevations[i - 1]);
                            minElevation = Math.Min(minElevation, minElevation2);
                        }
                    }
                }

                return minElevation;
            }
        }

        /// <summary>
        /// Calculates the bottom elevation value.
        /// </summary>
        [Browsable(false)]
        private decimal BottomElevation
        {
            // The lowest cross-section elevation is the datum that every depth in this class is
            // measured from.
            get
            {
                return DistanceElevationTable.Min(item => item.Elevation);
            }
        }

        /// <summary>
        /// Calculates the max depth for main channel.
        /// </summary>
        [Browsable(false)]
        public decimal MainChannelDepth
        {
            // Defaults: 100.55 - 99.5 = 1.05.
            get
            {
                return this.MainChannelTopElevation - this.BottomElevation;
            }
        }

        /// <summary>
        /// Gets a value indicating whether main channel exists.
        /// </summary>
        [Browsable(false)]
        public bool MainChannelExist
        {
            get
            {
                // True exactly when MainChannelDepth is positive, that is, when the main channel
                // top lies above the bed.
                return MainChannelTopElevation > BottomElevation;
            }
        }

        /// <summary>
        /// Gets a value indicating whether flood plain exists.
        /// False if the lowest elevation in geometry is equal to the
        /// main channel edge elevation.
        /// </summary>
        [Browsable(false)]
        public bool FloodPlainExist
        {
            get
            {
                // The flood plain exists when the banks rise above the main channel top; with the
                // defaults 1.95 > 1.05, so the result is true.
                return MaxDepth > MainChannelDepth;
            }
        }

        /// <summary>
        /// Gets the distance elevation table for flood plain.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<DistanceElevation> DistanceElevationTableFloodPlain
        {
            get
            {
                // Builds the cross-section with the main channel cut out, for the flood-plain
                // binary array. The main-channel span runs from the distance of the segment before
                // the first negative one to the distance of the last negative one. Points outside
                // the span are copied and points inside are dropped, and interpolated points are
                // added at the span edges. The defaults give the span 1.5 to 4.5 and six output
                // points.
                ObservableCollection<DistanceElevation> arcDeTable = new ObservableCollection<DistanceElevation>();

                if (RoughnessSegmentTable.Count > 1)
                {
                    // -1 means not found yet. The first negative segment fixes the left edge, and
                    // every later negative segment moves the right edge outward.
                    decimal leftSegmentDistance = -1, rightSegmentDistance = -1, mainChannelElevation;

                    for (int i = 1; i < RoughnessSegmentTable.Count; i++)
                    {
                        if (RoughnessSegmentTable[i].Rough < 0)
                        {
                            if (leftSegmentDistance < 0)
                            {
                                leftSegmentDistance = RoughnessSegmentTable[i - 1].SegmentDistance;
                            }

                            rightSegmentDistance = RoughnessSegmentTable[i].SegmentDistance;
                        }
                    }

                    mainChannelElevation = MainChannelTopElevation;
                    // A span edge at distance 0, or no negative segment after the first entry,
                    // leaves the result empty.
                    if (leftSegmentDistance > 0 && rightSegmentDistance > 0)
                    {
                        for (int i = 0; i < DistanceElevationTable.Count; i++)
                        {
                            DistanceElevation deItem = DistanceElevationTable[i];

                            // Points lying exactly on a span edge are kept as copies, and they are
                            // the only points that can trigger the bank adjustment below.
                            if (deItem.Distance <= leftSegmentDistance || deItem.Distance >= rightSegmentDistance)
                            {
                                arcDeTable.Add(new DistanceElevation()
                                {
                                    Distance = deItem.Distance, Elevation = deItem.Elevation
                                });

                                // adjust the boundary for show
                                if (deItem.Elevation > MainChannelTopElevation)
                                {
                                    // A left edge above the main channel top gets an extra point
                                    // right after it where the line to the next point reaches that
                                    // top elevation, interpolated back from the next point.
                                    if (deItem.Distance == leftSegmentDistance)
                                    {
                                        DistanceElevation right = DistanceElevationTable[i + 1];
                                        arcDeTable.Add(new DistanceElevation()
                                        {
                                            Distance = right.Distance
                                                - (mainChannelElevation - right.Elevation)
                                                / (deItem.Elevation - right.Elevation) * (right.Distance - deItem.Distance),
                                            Elevation = mainChannelElevation
                                        });
                                    }
                                    else if (deItem.Distance == rightSegmentDistance)
                                    {
                                        // Defaults: edge (4.5, 100.65) lies above 100.55, and with
                                        // the previous point (3.5, 99.6) the added point is 3.5 +
                                        // 0.95 / 1.05 * 1 ≈ 4.405 at 100.55. It is appended after
                                        // the edge point, so the list is out of distance order
                                        // there.
                                        DistanceElevation left = DistanceElevationTable[i - 1];
                                        arcDeTable.Add(new DistanceElevation()
                                        {
                                            Distance = left.Distance
                                            + (mainChannelElevation - left.Elevation)
                                            / (deItem.Elevation - left.Elevation) * (deItem.Distance - left.Distance),
                                            Elevation = mainChannelElevation
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // An interior point whose predecessor lies left of the span adds a
                                // point exactly at the left edge, interpolated between the two.
                                // This covers edges that fall between cross-section points; with
                                // the defaults the edges coincide with points, so nothing is added
                                // here.
                                if (i > 0)
                                {
                                    DistanceElevation left = DistanceElevationTable[i - 1];
                                    if (left.Distance < leftSegmentDistance)
                                    {
                                        arcDeTable.Add(new DistanceElevation()
                                        {
                                            Distance = leftSegmentDistance,
                                            Elevation = deItem.Elevation
                                            + (left.Elevation - deItem.Elevation)
                                            * (deItem.Distance - leftSegmentDistance)
                                            / (deItem.Distance - left.Distance)
                                        });
                                    }
                                }

                                // Mirror case for the right edge: the following point lies beyond
                                // the span, so a point exactly at the right edge is interpolated
                                // between them.
                                if (i < DistanceElevationTable.Count - 1)
                                {
                                    DistanceElevation right = DistanceElevationTable[i + 1];
                                    if (right.Distance > rightSegmentDistance)
                                    {
                                        arcDeTable.Add(new DistanceElevation()
                                        {
                                            Distance = rightSegmentDistance,
                                            Elevation = deItem.Elevation
                                            + (right.Elevation - deItem.Elevation)
                                            * (rightSegmentDistance - deItem.Distance)
                                            / (right.Distance - deItem.Distance)
                                        });
                                    }
                                }
                            }                            
                        }
                    }
                }

                return arcDeTable;
            }
        }

        /// <summary>
        /// Gets the travel time table.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<ChannelTravelTimeTableItem> TravelTimeTable
        {
            get
            {
                // Builds a 20-row stage table from depth 0 up to MaxDepth, then fills rows 1 to 19
                // with wetted area, flow, volume, velocity and travel time at each row's water
                // level. The row spacing is split into two bands so that one row lands on the main
                // channel top. Flow per panel has the Manning form area * R^0.667 * sqrt(slope) /
                // n.
                ObservableCollection<ChannelTravelTimeTableItem> travelTimeTable = new ObservableCollection<ChannelTravelTimeTableItem>();
                // Nineteen steps above the zero row; the loop below adds numSegments + 1 = 20
                // rows, all starting at the bed with depth 0.
                int numSegments = 19;
                decimal maxDepth = this.MaxDepth;
                decimal minElevation = DistanceElevationTable.Min(item => item.Elevation);

                // add the edge line link
                for (int i = 1; i <= numSegments + 1; i++)
                {
                    travelTimeTable.Add(new ChannelTravelTimeTableItem()
                    {
                        Elevation = minElevation,
                        Depth = 0,
                    });
                }

                // Same edge-elevation lookup as MainChannelTopElevation, one entry per segment in
                // segment order.
                List<decimal> topElevations = new List<decimal>();
                for (int i = 0; i < RoughnessSegmentTable.Count; i++)
                {
                    foreach (DistanceElevation deItem in DistanceElevationTable)
                    {
                        if (deItem.Distance >= RoughnessSegmentTable[i].SegmentDistance)
                        {
                            topElevations.Add(deItem.Elevation);
                            break;
                        }
                    }
                }

                if (RoughnessSegmentTable.Count > 1)
                {
                    for (int i = 1; i < RoughnessSegmentTable.Count; i++)
                    {
                        if (RoughnessSegmentTable[i].Rough < 0)
                        {
                            // The main channel top for this segment is the lower of its two edges,
                            // matching MainChannelTopElevation.
                            decimal topElevation1 = topElevations[i];
                            decimal topElevation2 = topElevations[i - 1];
                            if (topElevation1 > topElevation2)
                            {
                                topElevation1 = topElevation2;
                            }

                            // The lower band gets the top's share of the 19 steps plus one, with
                            // Convert.ToInt32 rounding to nearest. Defaults: (100.55 - 99.5) /
                            // 1.95 * 19 ≈ 10.23, which rounds to 10, plus 1 gives 11 steps of 1.05
                            // / 11 ≈ 0.0955. The upper band then has 8 steps of 0.9 / 8 = 0.1125,
                            // ending at 101.45.
                            decimal numSegments1 = Convert.ToInt32((topElevation1 - minElevation) / maxDepth * numSegments) + 1;
                            // A top within 0.0001 of the bed gets no lower band, so all 19 steps
                            // go above it.
                            if (minElevation + 0.0001m >= topElevation1)
                            {
                                numSegments1 = 0;
                            }

                            // Capped at 19; in that case the upper band has no steps and
                            // segmentHeight2 stays 0.
                            if (numSegments1 > numSegments)
                            {
                                numSegments1 = numSegments;
                            }

                            decimal segmentHeight = 0;
                            if (numSegments1 > 0)
                            {
                                segmentHeight = (topElevation1 - minElevation) / numSegments1;
                            }

                            decimal segmentHeight2 = 0;
                            if (numSegments > numSegments1)
                            {
                                // maxDepth + minElevation is the bank elevation, so this spreads
                                // the depth left above the top over the remaining steps.
                                segmentHeight2 = (maxDepth + minElevation - topElevation1) / (numSegments - numSegments1);
                            }

                            // Each row builds on the one before it: rows rise in lower-band steps
                            // until the previous row reaches the top, within 0.0001, and in
                            // upper-band steps after that. Each negative segment after the first
                            // repeats this pass from the fixed zero row, so the last one decides
                            // the spacing.
                            for (int j = 1; j <= numSegments; j++)
                            {
                                if (travelTimeTable[j - 1].Elevation + 0.0001m < topElevation1)
                                {
                                    travelTimeTable[j].Elevation = travelTimeTable[j - 1].Elevation + segmentHeight;
                                    travelTimeTable[j].Depth
                                        = travelTimeTable[j].Elevation - minElevation;
                                }
                                else
                                {
                                    if (travelTimeTable[j - 1].Elevation == topElevation1)
                                    {
                                        travelTimeTable[j].Elevation -= segmentHeight;
                                    }

                                    travelTimeTable[j].Elevation = travelTimeTable[j - 1].Elevation + segmentHeight2;
                                    travelTimeTable[j].Depth
                                        = travelTimeTable[j].Elevation - minElevation;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A single roughness segment gives 19 equal steps of MaxDepth / 19 above the
                    // bed.
                    decimal segmentHeight = maxDepth / numSegments;
                    for (int j = 1; j <= numSegments; j++)
                    {
                        travelTimeTable[j].Elevation = minElevation + j * segmentHeight;
                        travelTimeTable[j].Depth = travelTimeTable[j].Elevation - minElevation;
                    }
                }

                // For each water level, area and flow are summed over every wet panel between
                // neighbouring cross-section points.
                for (int i = 1; i <= numSegments; i++)
                {
                    decimal waterElevation = travelTimeTable[i].Elevation;
                    decimal area = 0;
                    decimal flow = 0;

                    for (int j = 0; j < DistanceElevationTable.Count - 1; j++)
                    {
                        decimal deElevation1 = DistanceElevationTable[j].Elevation;
                        decimal deElevation2 = DistanceElevationTable[j + 1].Elevation;
                        decimal deDistance1 = DistanceElevationTable[j].Distance;
                        decimal deDistance2 = DistanceElevationTable[j + 1].Distance;
                        // Dry panels are skipped, which also keeps CalculateWettedPerimeter from
                        // ever being reached for a panel with zero area.
                        if (CalculateCrossSectionArea(deElevation1, deElevation2, deDistance1, deDistance2, waterElevation) > 0)
                        {
                            // Picks the roughness for this panel: the first segment whose distance
                            // is at or past the panel's right end. If a segment boundary lies
                            // strictly inside the panel, the panel is split there and each part
                            // takes the roughness on its side; only the first such boundary splits
                            // it. The last segment also takes any panel beyond its distance.
                            for (int k = 0; k < RoughnessSegmentTable.Count; k++)
                            {
                                decimal segmentDistance = RoughnessSegmentTable[k].SegmentDistance;
                                if (deDistance1 < segmentDistance && deDistance2 > segmentDistance && k < RoughnessSegmentTable.Count - 1)
                                {
                                    decimal rough1 = RoughnessSegmentTable[k].Rough;
                                    decimal rough2 = RoughnessSegmentTable[k + 1].Rough;

                                    // Bed elevation at the segment boundary, by linear
                                    // interpolation along the panel.
                                    decimal deElevation3 = deElevation1 + (deElevation2 - deElevation1) * (segmentDistance - deDistance1) / (deDistance2 - deDistance1);
                                    decimal area1 = CalculateCrossSectionArea(deElevation1, deElevation3, deDistance1, segmentDistance, waterElevation);
                                    decimal flow1 = 0;
                                    if (area1 > 0)
                                    {
                                        decimal wettedPerimeter = CalculateWettedPerimeter(deElevation1, deElevation3, deDistance1, segmentDistance, waterElevation);
                                        decimal hydraulicRadius = area1 / wettedPerimeter;
                                        // Negative roughness selects ChSlope and any other value
                                        // selects FpSlope; the percent slope is divided by 100,
                                        // and the roughness is used as its absolute value.
                                        // Math.Pow works in double, so these terms pass through
                                        // double precision and back.
                                        flow1 = area1 * Convert.ToDecimal(Math.Pow(Convert.ToDouble(hydraulicRadius), 0.667)) * Convert.ToDecimal(Math.Pow(Convert.ToDouble((rough1 < 0 ? ChSlope : FpSlope) / 100), 0.5)) / Math.Abs(rough1);
                                    }

                                    decimal area2 = CalculateCrossSectionArea(deElevation3, deElevation2, segmentDistance, deDistance2, waterElevation);
                                    decimal flow2 = 0;
                                    if (area2 > 0)
                                    {
                                        decimal wettedPerimeter = CalculateWettedPerimeter(deElevation3, deElevation2, segmentDistance, deDistance2, waterElevation);
                                        decimal hydraulicRadius = area2 / wettedPerimeter;
                                        flow2 = area2 * Convert.ToDecimal(Math.Pow(Convert.ToDouble(hydraulicRadius), 0.667)) * Convert.ToDecimal(Math.Pow(Convert.ToDouble((rough2 < 0 ? ChSlope : FpSlope) / 100), 0.5)) / Math.Abs(rough2);    
                                    }

                                    // The break ends the segment search once the panel is handled,
                                    // so no panel is counted twice.
                                    flow += flow1 + flow2;
                                    area += area1 + area2;

                                    break;
                                }
                                else if (deDistance2 <= segmentDistance || k == RoughnessSegmentTable.Count - 1)
                                {
                                    // The whole panel lies in one segment. Defaults at water
                                    // 100.55: panel (1.5, 100.55)-(2, 99.5) ends before 4.5, so it
                                    // takes segment 1's roughness 0.03 with ChSlope. Its area is
                                    // 0.2625, its wetted perimeter sqrt(1.05² + 0.5²) ≈ 1.163, and
                                    // its hydraulic radius ≈ 0.226.
                                    decimal rough = RoughnessSegmentTable[k].Rough;
                                    decimal area1 = CalculateCrossSectionArea(deElevation1, deElevation2, deDistance1, deDistance2, waterElevation);
                                    decimal wettedPerimeter = CalculateWettedPerimeter(deElevation1, deElevation2, deDistance1, deDistance2, waterElevation);
                                    decimal hydraulicRadius = area1 / wettedPerimeter;
                                    decimal flow1 = area1 * Convert.ToDecimal(Math.Pow(Convert.ToDouble(hydraulicRadius), 0.667)) * Convert.ToDecimal(Math.Pow(Convert.ToDouble((rough < 0 ? ChSlope : FpSlope) / 100), 0.5)) / Math.Abs(rough);
                                    
                                    flow += flow1;
                                    area += area1;

                                    break;
                                }
                            }
                        }
                    }

                    // Volume and travel time both use the channel length, not FpLgth. Velocity is
                    // flow over area, and travel time is ChLgth divided by velocity and then by
                    // 60.
                    travelTimeTable[i].Volume = area * ChLgth;
                    travelTimeTable[i].Flow = flow;
                    travelTimeTable[i].Velocity = flow / area;
                    travelTimeTable[i].TravelTime = ChLgth / travelTimeTable[i].Velocity / 60;
                }

                return travelTimeTable;
            }
        }

        /// <summary>
        /// Calculates the area of a cross section trapezoid section
        /// according to given parameters.
        /// </summary>
        /// <param name="elevation1">The elevation of distance1.</param>
        /// <param name="elevation2">The elevation of distance2.</param>
        /// <param name="distance1">The distance position 1.</param>
        /// <param name="distance2">The distance position 2.</param>
        /// <param name="waterElevation">The water elevation.</param>
        /// <returns>The calculated area.</returns>
        private decimal CalculateCrossSectionArea(
            decimal elevation1, decimal elevation2,
            decimal distance1, decimal distance2,
            decimal waterElevation)
        {
            // Returns the wetted area of one panel, as a triangle below the upper point plus a
            // rectangle above it. Example: elevations 99.5 and 99.6 over width 1.5 with water at
            // 100 give 0.4 * 1.5 + 0.1 * 1.5 / 2 = 0.675. A flat panel returns only its rectangle,
            // or 0 when the water is not above it.
            if (elevation1 == elevation2)
            {
                return waterElevation > elevation1 ? (waterElevation - elevation1) * Math.Abs(distance1 - distance2) : 0;
            }

            decimal minElevation = Math.Min(elevation1, elevation2);
            decimal maxElevation = Math.Max(elevation1, elevation2);

            // With water between the two ends, only a triangle is wet, its width scaled by depth
            // over rise. Example: ends 99.5 and 100.55 over width 0.5 with water at 100.55 give
            // 1.05 / 1.05 * 0.5 * 1.05 / 2 = 0.2625. Water exactly at the lower end gives 0.
            if (waterElevation >= minElevation && waterElevation <= maxElevation)
            {
                decimal depthToMax = waterElevation - minElevation;
                return depthToMax / (maxElevation - minElevation)
                    * Math.Abs(distance1 - distance2)
                    * depthToMax / 2;
            }
            else if (waterElevation > minElevation && waterElevation > maxElevation)
            {
                decimal area1 = (waterElevation - maxElevation) * Math.Abs(distance1 - distance2);
                decimal area2 = (maxElevation - minElevation) * Math.Abs(distance1 - distance2) / 2;
                return area1 + area2;
            }
            else
            {
                // Water below the lower end leaves the panel dry, so its area is 0.
                return 0;
            }
        }

        /// <summary>
        /// Calculates wetted parameter for section area between distance1 and distance2.
        /// </summary>
        /// <param name="elevation1">The elevation of distance1.</param>
        /// <param name="elevation2">The elevation of distance2.</param>
        /// <param name="distance1">The distance position 1.</param>
        /// <param name="distance2">The distance position 2.</param>
        /// <param name="waterElevation">The water elevation.</param>
        /// <returns>The calculated wetted perimeter.</returns>
        private decimal CalculateWettedPerimeter(
            decimal elevation1, decimal elevation2,
            decimal distance1, decimal distance2,
            decimal waterElevation)
        {
            // Counts only the sloping bed line under water, not the water surface. A partly wet
            // panel returns the hypotenuse of its wet triangle; the same example with depth 1.05
            // and wet width 0.5 gives sqrt(1.1025 + 0.25) ≈ 1.163.
            decimal minElevation = Math.Min(elevation1, elevation2);
            decimal maxElevation = Math.Max(elevation1, elevation2);

            // For a flat panel min equals max, so this branch would divide by zero. Callers only
            // come here after a positive area, which for a flat panel means the water is above it
            // and the second branch runs.
            if (waterElevation >= minElevation && waterElevation <= maxElevation)
            {
                decimal depthToMax = waterElevation - minElevation;
                decimal length2 = depthToMax / (maxElevation - minElevation) * Math.Abs(distance1 - distance2);
                return Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(depthToMax * depthToMax + length2 * length2)));
            }
            else if (waterElevation > minElevation && waterElevation > maxElevation)
            {
                // A fully submerged panel returns its whole sloped length; a flat panel returns
                // just its width.
                decimal height = (maxElevation - minElevation);
                decimal distance = Math.Abs(distance1 - distance2);
                return Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(height * height + distance * distance)));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Updates the geometry data from shape to sheet.
        /// </summary>
        public override void UpdateGeometryData()
        {
            // Only a polyline geometry is used, and any other shape leaves the lengths unchanged.
            // The length is rounded to Settings.Singleton.Precision decimals before comparing, so
            // differences below that precision do not rewrite ChLgth.
            ESRI.ArcGIS.Geometry.IPolyline polyline = this.Geometry as ESRI.ArcGIS.Geometry.IPolyline;
            if (polyline != null)
            {
                decimal length = Convert.ToDecimal(Math.Round(Math.Abs(polyline.Length), Settings.Singleton.Precision));
                // Setting ChLgth runs its setter, which with GeometryLink on calls back here; the
                // lengths then match, so the recursion stops. FpLgth is clamped to the new length.
                if (length != ChLgth)
                {
                    ChLgth = length;
                    if (FpLgth > length)
                    {
                        FpLgth = length;
                    }
                }
            }
        }

        /// <summary>
        /// Converts the current channel to a OTTHYMO format one.
        /// </summary>
        /// <returns>The OTTHYMO channel.</returns>
        public override Glyph ToContinuousOTTHYMO()
        {
            // Copies the shared glyph data through CopyBasicInformation, then the lengths and
            // slopes. Both tables are copied into new collections of new items, so the two
            // channels share no RoughnessSegment or DistanceElevation instances.
            COtthymo.Route.RouteChannel targetChannel = new COtthymo.Route.RouteChannel();
            this.CopyBasicInformation(targetChannel);

            targetChannel.ChLgth = this.ChLgth;
            targetChannel.FpLgth = this.FpLgth;
            targetChannel.ChSlope = this.ChSlope;
            targetChannel.FpSlope = this.FpSlope;
            targetChannel.RoughnessSegmentTable = new ObservableCollection<RoughnessSegment>();
            foreach (RoughnessSegment seg in this.RoughnessSegmentTable)
            {
                targetChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                {
                    SegmentDistance = seg.SegmentDistance,
                    Rough = seg.Rough
                });
            }

            targetChannel.DistanceElevationTable = new ObservableCollection<DistanceElevation>();
            foreach (DistanceElevation de in this.DistanceElevationTable)
            {
                targetChannel.DistanceElevationTable.Add(new DistanceElevation()
                {
                    Distance = de.Distance,
                    Elevation = de.Elevation
                });
            }

            return targetChannel;
        }

        /// <summary>
        /// Converts to QUALHYMO ipc model.
        /// </summary>
        /// <returns>Converted object.</returns>
        public override Glyph ToQUALHYMO()
        {
            // Maps to an arbitrary-shape QUALHYMO reach. SMAX is MaxDepth to 3 decimals, XLEN is
            // the channel length rounded to a whole number by Convert.ToInt32, and RTINC is DT
            // divided by 60 to 3 decimals.
            VO3.BusinessObjects.Qualhymo.Commands.Reach reach = new VO3.BusinessObjects.Qualhymo.Commands.Reach();
            this.CopyBasicInformation(reach);

            reach.IFAORM = Qualhymo.ChannelTypes.Arbitrary;
            reach.SMAX = Math.Round(MaxDepth, 3);
            reach.XLEN = Convert.ToInt32(ChLgth);
            reach.RTINC = Math.Round(Convert.ToDecimal(DT) / 60, 3);

            // The stage table is built once and reused for both the power-law fit and the
            // stage-volume list.
            ObservableCollection<ChannelTravelTimeTableItem> travelTime = TravelTimeTable;
            decimal coef = 0;
            decimal expon = 0;

            // Fits Flow = COEF * Depth^EXPON. Each pair of neighbouring rows gives a log-log slope
            // as the exponent plus a matching coefficient, and both are averaged over the Count -
            // 2 = 18 pairs from rows 1-2 to 18-19. Row 0 is left out because its depth and flow
            // are 0 and have no logarithm.
            for (int i = 1; i < travelTime.Count - 1; i++)
            {
                double exponent = (Math.Log10(Convert.ToDouble(travelTime[i + 1].Flow)) - Math.Log10(Convert.ToDouble(travelTime[i].Flow))) / (Math.Log10(Convert.ToDouble(travelTime[i + 1].Depth)) - Math.Log10(Convert.ToDouble(travelTime[i].Depth)));
                // 10^(log Q_i - exponent * log D_i) equals Q_i / D_i^exponent, the coefficient
                // that passes the fitted line through row i.
                double coef2 = Math.Pow(10, Math.Log10(Convert.ToDouble(travelTime[i].Flow)) - Math.Log10(Convert.ToDouble(travelTime[i].Depth)) * exponent);

                coef += Convert.ToDecimal(coef2) / (travelTime.Count - 2);
                expon += Convert.ToDecimal(exponent) / (travelTime.Count - 2);
            }

            reach.ArbitraryChannelInputCOEF = Math.Round(coef, 2);
            reach.ArbitraryChannelInputEXPON = Math.Round(expon, 2);
            reach.ArbitraryChannelInputSV = new ObservableCollection<StageVolume>();
            // The stage-volume list starts with an explicit (0, 0) entry; rows with zero depth are
            // skipped after it. Math.Round on decimal rounds volumes to whole numbers, with ties
            // going to even.
            reach.ArbitraryChannelInputSV.Add(new StageVolume() { Stage = 0, Volume = 0 });
            foreach (ChannelTravelTimeTableItem item in travelTime)
            {
                if (item.Depth != 0)
                {
                    reach.ArbitraryChannelInputSV.Add(new StageVolume() { Stage = Math.Round(item.Depth, 3), Volume = Math.Round(item.Volume) });
                }
            }

            return reach;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // Returns the errors for one property, or for the whole object when columnName is
                // null or empty, and sets ErrorFlag on every call. Base errors come first, and the
                // new line separates them from the checks below.
                string message = base[columnName] ?? string.Empty;
                if (!string.IsNullOrEmpty(message))
                {
                    message += Environment.NewLine;
                }

                // Requires the largest cross-section distance to equal the largest segment
                // distance, so the segments end at the section's right end; with the defaults both
                // are 6. The check is skipped when either table is empty.
                if (string.IsNullOrEmpty(columnName) || columnName == "DistanceElevationTable"
                    || columnName == "RoughnessSegmentTable")
                {
                    if (this.DistanceElevationTable.Count > 0 && this.RoughnessSegmentTable.Count > 0)
                    {
                        if (this.DistanceElevationTable.Max(item => item.Distance)
                            != this.RoughnessSegmentTable.Max(item => item.SegmentDistance))
                        {
                            message = message + Properties.Resources.ROUTECHANNEL_E_DISTANCE + Environment.NewLine;
                        }
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "ChSlope")
                {
                    if (this.ChSlope < 0)
                    {
                        message = message + Properties.Resources.ROUTE_E_SLOPE + Environment.NewLine;
                    }
                }

                // Since columnName == "" adds nothing to IsNullOrEmpty, this runs only in
                // whole-object validation. It requires at least one negative, main-channel
                // segment.
                if (string.IsNullOrEmpty(columnName) || columnName == "")
                {
                    if (this.RoughnessSegmentTable.Count(item => item.Rough < 0) == 0)
                    {
                        message = message + Properties.Resources.ROUTE_E_ROUGHNESS + Environment.NewLine;
                    }
                }

                // Runs only when CheckTimeStep is set and the glyph has parents: DT may not exceed
                // getUpstreamDT().
                if (this.CheckTimeStep)
                {
                    if (string.IsNullOrEmpty(columnName) || columnName == "DT")
                    {
                        if (this.ParentGlyphs.Count > 0 && this.DT > this.getUpstreamDT())
                        {
                            message = message + Properties.Resources.ROUTE_E_DT + Environment.NewLine;
                        }
                    }
                }

                // TrimEnd drops the trailing new line, so a result with no errors is the empty
                // string, which is what ErrorFlag tests.
                message = message.TrimEnd();

                ErrorFlag = !string.IsNullOrEmpty(message);
                return message;
            }
        }

        /// <summary>
        /// Gets the warnings about attribute.
        /// </summary>
        /// <param name="propertyName">A propertyname for which a warning should be retrieved.
        /// If the property name is null or empty, all warnings are returned.</param>
        /// <returns>Warnings about yield pattern.</returns>
        public override string GetWarnings(string propertyName)
        {
            string message = base.GetWarnings(propertyName);
            // Metric is assumed unless the scenario's Unit is Imperial; with no scenario the
            // metric limits apply.
            bool metricUnit = this.Scenario == null || (this.Scenario as ScenarioOtthymo).Unit != Unit.Imperial;

            if (string.IsNullOrEmpty(propertyName) || propertyName == "ChSlope")
            {
                // ChSlope is a percentage, so this warns below a slope of 0.005 %.
                if (this.ChSlope < 0.005m)
                {
                    message = message + Properties.Resources.ROUTE_W_SLOPE + Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(propertyName) || propertyName == "ChLgth")
            {
                // The two minimum lengths match across units: 100 m * 3.2808399 ≈ 328.08 ft, the
                // same factor that the PropertyUnits attribute on ChLgth uses.
                if (metricUnit && ChLgth < 100)
                {
                    message = message + Properties.Resources.ROUTE_W_LENGTHMETER + Environment.NewLine;
                }
                else if (!metricUnit && ChLgth < 328)
                {
                    message = message + Properties.Resources.ROUTE_W_LENGTHFEET + Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(propertyName) || propertyName == "FpLgth")
            {
                // A flood plain longer than the main channel is warned about, except on the
                // COtthymo channel type.
                if (!(this is VO3.BusinessObjects.COtthymo.Route.RouteChannel) && ChLgth < FpLgth)
                {
                    message = message + Properties.Resources.ROUTE_W_LENGTHFLOODPLAIN + Environment.NewLine;
                }
            }

            if (string.IsNullOrEmpty(propertyName) || propertyName == "RoughnessSegmentTable")
            {
                // The missing-main-channel check is repeated here so that property-level warning
                // lists also show it.
                if (this.RoughnessSegmentTable.Count(item => item.Rough < 0) == 0)
                {
                    message = message + Properties.Resources.ROUTE_E_ROUGHNESS + Environment.NewLine;
                }
            }

            return message;
        }

        /// <summary>
        /// Gets the float data after channel dataset that is for
        /// BINARY file.
        /// </summary>
        /// <returns>Encoded float data.</returns>
        public virtual float[] GenerateParametersMainChannel()
        {
            // Layout: 1, NHYD as an integer, 2, DT, then ChLgth twice, ChSlope twice and Vsn; next
            // the segment count capped at 6 with up to six (Rough, SegmentDistance) pairs; last
            // exactly 20 (Distance, Elevation) pairs. The length is 10 + 2 * min(6, segments) +
            // 40, so 56 for the defaults. Segments past the sixth and points past the twentieth
            // are dropped, and Convert.ToInt32 needs NHYD to hold integer text.
            List<float> floats = new List<float>();
            floats.Add(1);
            floats.Add(Convert.ToInt32(this.NHYD));
            floats.Add(2);
            floats.Add(this.DT);
            floats.Add((float)this.ChLgth);
            floats.Add((float)this.ChLgth);
            floats.Add((float)this.ChSlope);
            floats.Add((float)this.ChSlope);
            floats.Add((float)this.Vsn);

            floats.Add(Math.Min(6, RoughnessSegmentTable.Count));
            for (int i = 0; i < Math.Min(6, RoughnessSegmentTable.Count); i++)
            {
                RoughnessSegment seg = RoughnessSegmentTable[i];
                floats.Add(Convert.ToSingle(seg.Rough));
                floats.Add(Convert.ToSingle(seg.SegmentDistance));
            }

            for (int i = 0; i < Math.Min(20, DistanceElevationTable.Count); i++)
            {
                DistanceElevation de = DistanceElevationTable[i];
                floats.Add(Convert.ToSingle(de.Distance));
                floats.Add(Convert.ToSingle(de.Elevation));
            }

            // Pads with zero pairs up to the fixed count of 20 when the table has fewer points.
            for (int i = Math.Min(20, DistanceElevationTable.Count); i < 20; i++)
            {
                floats.Add(0);
                floats.Add(0);
            }

            return floats.ToArray();
        }

        /// <summary>
        /// Gets the float data after channel dataset that is for
        /// BINARY file for flood plain channel.
        /// </summary>
        /// <returns>Encoded float data.</returns>
        public virtual float[] GenerateParametersFloodPlain()
        {
            // Same layout as GenerateParametersMainChannel, but FpLgth and FpSlope fill the length
            // and slope slots, and the cross-section comes from DistanceElevationTableFloodPlain.
            List<float> floats = new List<float>();
            floats.Add(1);
            floats.Add(Convert.ToInt32(this.NHYD));
            floats.Add(2);
            floats.Add(this.DT);
            floats.Add((float)this.FpLgth);
            floats.Add((float)this.FpLgth);
            floats.Add((float)this.FpSlope);
            floats.Add((float)this.FpSlope);
            floats.Add((float)this.Vsn);

            floats.Add(Math.Min(6, RoughnessSegmentTable.Count));
            for (int i = 0; i < Math.Min(6, RoughnessSegmentTable.Count); i++)
            {
                RoughnessSegment seg = RoughnessSegmentTable[i];
                floats.Add(Convert.ToSingle(seg.Rough));
                floats.Add(Convert.ToSingle(seg.SegmentDistance));
            }

            // Read once, because each access rebuilds the table. The table may be out of distance
            // order or empty, and an empty one yields 20 zero pairs.
            ObservableCollection<DistanceElevation> arcDeTable = this.DistanceElevationTableFloodPlain;

            for (int i = 0; i < Math.Min(20, arcDeTable.Count); i++)
            {
                DistanceElevation de = arcDeTable[i];
                floats.Add(Convert.ToSingle(de.Distance));
                floats.Add(Convert.ToSingle(de.Elevation));
            }

            for (int i = Math.Min(20, arcDeTable.Count); i < 20; i++)
            {
                floats.Add(0);
                floats.Add(0);
            }

            return floats.ToArray();
        }

        /// <summary>
        /// Gets the float data after channel dataset that is for
        /// BINARY file.
        /// </summary>
        /// <returns>Encoded float data.</returns>
        public override float[] GenerateParameters()
        {
            // Same positions as the two variants: ChLgth fills both length slots, the slope slots
            // carry ChSlope then FpSlope, and the full cross-section follows.
            List<float> floats = new List<float>();
            floats.Add(1);
            floats.Add(Convert.ToInt32(this.NHYD));
            floats.Add(2);
            floats.Add(this.DT);

            floats.Add((float)this.ChLgth);
            floats.Add((float)this.ChLgth);
            floats.Add((float)this.ChSlope);
            floats.Add((float)this.FpSlope);
            floats.Add((float)this.Vsn);

            floats.Add(Math.Min(6, RoughnessSegmentTable.Count));
            for (int i = 0; i < Math.Min(6, RoughnessSegmentTable.Count); i++)
            {
                RoughnessSegment seg = RoughnessSegmentTable[i];
                floats.Add(Convert.ToSingle(seg.Rough));
                floats.Add(Convert.ToSingle(seg.SegmentDistance));
            }

            for (int i = 0; i < Math.Min(20, DistanceElevationTable.Count); i++)
            {
                DistanceElevation de = DistanceElevationTable[i];
                floats.Add(Convert.ToSingle(de.Distance));
                floats.Add(Convert.ToSingle(de.Elevation));
            }

            for (int i = Math.Min(20, DistanceElevationTable.Count); i < 20; i++)
            {
                floats.Add(0);
                floats.Add(0);
            }

            return floats.ToArray();
        }

        /// <summary>
        /// Converts glyph to a give type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Converted new type.</returns>
        public override Glyph ConvertTo(Type type)
        {
            // The base conversion creates the target glyph. Only a CompoundChannel target gets the
            // channel values copied here, with UseCompoundChannelAlgorithm switched on and new
            // copies of both tables; every other target is returned as the base produced it.
            Glyph glyph = base.ConvertTo(type);

            if (glyph != null)
            {
                if (type == typeof(CompoundChannel))
                {
                    CompoundChannel channel = glyph as CompoundChannel;
                    channel.DT = this.DT;
                    channel.ChLgth = this.ChLgth;
                    channel.FpLgth = this.FpLgth;
                    channel.UseCompoundChannelAlgorithm = true;
                    channel.ChSlope = this.ChSlope;
                    channel.FpSlope = this.FpSlope;
                    channel.Vsn = this.Vsn;
                    
                    ObservableCollection<RoughnessSegment> rsTable = new ObservableCollection<RoughnessSegment>();
                    foreach (RoughnessSegment item in this.RoughnessSegmentTable)
                    {
                        rsTable.Add(new RoughnessSegment()
                        {
                            Rough = item.Rough,
                            SegmentDistance = item.SegmentDistance
                        });
                    }
                    channel.RoughnessSegmentTable = rsTable;

                    ObservableCollection<DistanceElevation> deTable = new ObservableCollection<DistanceElevation>();
                    foreach (DistanceElevation item in this.DistanceElevationTable)
                    {
                        deTable.Add(new DistanceElevation()
                        {
                            Distance = item.Distance,
                            Elevation = item.Elevation
                        });
                    }

                    channel.DistanceElevationTable = deTable;
                }
            }

            return glyph;
        }

        /// <summary>
        /// Populates the properties for parameters.
        /// </summary>
        /// <param name="parameter">The string parameter.</param>
        /// <param name="glyphIdBlocks">The glyph Id blocks.</param>
        public override void PopulateProperties(string parameter, Dictionary<int, Tuple<Glyph, int>> glyphIdBlocks)
        {
            // Reads the numeric tokens of the text in order: 0 is the node id to register, 1 is
            // NHYD kept as text, 2 the target id, 3 DT, 4 the channel length, 5 and 6 the channel
            // and flood-plain slopes, 7 Vsn, and 8 the number of roughness lines. Then come that
            // many (Rough, SegmentDistance) pairs, and every remaining pair is read as (Distance,
            // Elevation).
            int emptyNodeId, target, numberOfLines;
            int lastIndex = 8;
            int numbers = 0;
            // Any failure, such as a missing token or an unparsable number, is logged at debug
            // level and swallowed; values set before the failure keep their new contents.
            try
            {
                // Matches numbers such as 12, -0.5 or .5; all other text only separates them.
                Regex regex = new Regex(@"-?[0-9]+\.?[0-9]+|\.?[0-9]+");
                MatchCollection matches = regex.Matches(parameter);

                emptyNodeId = ParseInt32(matches[0].Value);
                this.NHYD = matches[1].Value;

                target = ParseInt32(matches[2].Value);
                this.DT = ParseInt32(matches[3].Value);
                this.ChLgth = Convert.ToDecimal(matches[4].Value);
                // The text carries no separate flood-plain length, so FpLgth takes the channel
                // length.
                this.FpLgth = this.ChLgth;
                this.ChSlope = Convert.ToDecimal(matches[5].Value);
                this.FpSlope = Convert.ToDecimal(matches[6].Value);
                this.Vsn = Convert.ToDecimal(matches[7].Value);
                numberOfLines = ParseInt32(matches[8].Value);

                // Clearing through the getters first seeds the defaults if a table is still null,
                // so Clear always has a collection to work on.
                this.RoughnessSegmentTable.Clear();
                this.DistanceElevationTable.Clear();

                for (int i = 0; i < numberOfLines; i++)
                {
                    RoughnessSegment rs = new RoughnessSegment();
                    rs.Rough = Convert.ToDecimal(matches[i * 2 + 9].Value);
                    rs.SegmentDistance = Convert.ToDecimal(matches[i * 2 + 10].Value);
                    this.RoughnessSegmentTable.Add(rs);
                    // lastIndex ends at the token after the last roughness pair. With 3 lines the
                    // pairs sit at 9-10, 11-12 and 13-14, so the cross-section pairs start at 15.
                    lastIndex = i * 2 + 11;
                }

                // Reads pairs until the tokens run out. An odd leftover token makes the second
                // read fail, and the catch absorbs it after the earlier pairs have already been
                // added.
                while (numbers * 2 + lastIndex < matches.Count)
                {
                    DistanceElevation de = new DistanceElevation();
                    de.Distance = Convert.ToDecimal(matches[numbers * 2 + lastIndex].Value);
                    de.Elevation = Convert.ToDecimal(matches[numbers * 2 + lastIndex + 1].Value);
                    this.DistanceElevationTable.Add(de);
                    numbers++;
                }

                // Connects this glyph to the target id, then registers it under its own node id
                // with -1 as the second value, replacing any entry already stored for that id.
                ConnectGlyphBlocks(glyphIdBlocks, target);
                glyphIdBlocks[emptyNodeId] = new Tuple<Glyph, int>(this, -1);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the left overbank.
        /// </summary>
        [Browsable(false)]
        public DistanceElevation LeftOverbank
        {
            get
            {
                // The left overbank is the distance of the last zero-or-positive segment before
                // the first negative run, with its elevation interpolated from the cross-section;
                // the defaults give (1.5, 100.55). If the first segment is already negative, both
                // values stay -1.
                bool match = false;
                decimal leftOverbankDistance = -1;
                decimal leftOverbankElevation = -1;

                foreach (RoughnessSegment rsItem in this.RoughnessSegmentTable)
                {
                    if (rsItem.Rough >= 0)
                    {
                        // The first non-negative segment after the negative run ends the search,
                        // so later flood-plain segments cannot move the left bank.
                        if (match)
                        {
                            break;
                        }

                        leftOverbankDistance = rsItem.SegmentDistance;
                    }
                    else
                    {
                        match = true;
                    }
                }

                if (leftOverbankDistance >= 0)
                {
                    leftOverbankElevation = this.getElevationForDistance(leftOverbankDistance);
                }

                return new DistanceElevation()
                {
                    Elevation = leftOverbankElevation,
                    Distance = leftOverbankDistance
                };
            }
        }

        /// <summary>
        /// Gets the right overbank for this profile.
        /// </summary>
        [Browsable(false)]
        public DistanceElevation RightOverbank
        {
            get
            {
                // The right overbank is the distance of the last negative segment in the first
                // negative run, so the defaults give (4.5, 100.65). With no negative segment both
                // values stay -1.
                bool match = false;
                decimal rightOverbankDistance = -1;
                decimal rightOverbankElevation = -1;

                foreach (RoughnessSegment rsItem in this.RoughnessSegmentTable)
                {
                    if (rsItem.Rough >= 0)
                    {
                        if (match)
                        {
                            break;
                        }
                    }
                    else
                    {
                        match = true;
                        rightOverbankDistance = rsItem.SegmentDistance;
                    }
                }

                if (rightOverbankDistance >= 0)
                {
                    rightOverbankElevation = this.getElevationForDistance(rightOverbankDistance);
                }

                return new DistanceElevation()
                {
                    Elevation = rightOverbankElevation,
                    Distance = rightOverbankDistance
                };
            }
        }

        /// <summary>
        /// Linear interpolation on the cross-section sorted by distance, returning -1 for a
        /// distance outside the table's range or for an empty table. Example: 4.4 lies between
        /// (3.5, 99.6) and (4.5, 100.65), giving 99.6 + 0.9 / 1.0 * 1.05 = 100.545.
        /// </summary>
        private decimal getElevationForDistance(decimal distance)
        {
            if (this.DistanceElevationTable.Count > 0)
            {
                if (distance > this.DistanceElevationTable.Max(item => item.Distance)
                    || distance < this.DistanceElevationTable.Min(item => item.Distance))
                {
                    return -1;
                }
            }

            DistanceElevation arcBeforeItem = null;
            DistanceElevation arcItem = null;
            // arcBeforeItem ends as the last point at or before the distance and arcItem as the
            // first point at or after it; on an exact hit both hold that same point.
            foreach (DistanceElevation deItem in this.DistanceElevationTable.OrderBy(item => item.Distance))
            {
                if (deItem.Distance <= distance)
                {
                    arcBeforeItem = deItem;
                }

                if (deItem.Distance >= distance)
                {
                    arcItem = deItem;
                    break;
                }
            }

            if (arcBeforeItem != null && arcItem != null)
            {
                // Equal distances mean an exact hit, and returning here also avoids dividing by
                // zero.
                if (arcItem.Distance == arcBeforeItem.Distance)
                {
                    return arcItem.Elevation;
                }
                else
                {
                    return arcBeforeItem.Elevation + (distance - arcBeforeItem.Distance) / (arcItem.Distance - arcBeforeItem.Distance) * (arcItem.Elevation - arcBeforeItem.Elevation);
                }
            }
            else
            {
                return -1;
            }
        }
    }
}
