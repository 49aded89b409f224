/*
 * Converts a SWMM input file into a new Otthymo scenario and adds it to the project of the
 * scenario that was active when the conversion started. ConvertToOtthymo reads the file into a
 * temporary SWMM scenario. It then builds one Otthymo glyph per subcatchment, node, conduit and
 * other link, recording each pair in a dictionary, and copies the SWMM parent-child links across
 * through that dictionary. Finally it simplifies the network by removing parallel pipes,
 * collapsing pass-through junctions and merging short channels. The bound properties set the input
 * path and the thresholds for these steps, and the geometry helpers turn storage curves into
 * volumes for reservoir tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRENO;
using VALRENO.Common;
using GIS.BusinessObjects;
using ThirdParty.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Schema;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;

namespace VO3.Windows
{

    /// <summary>
    /// View model for the conversion window; the settable properties are read only while
    /// ConvertToOtthymo runs, so changing them afterwards does not affect an already converted
    /// scenario.
    /// </summary>
    public class ConvertSWMMToOtthymoViewModel : ViewModelBase
    {
        public ConvertSWMMToOtthymoViewModel()
        {
        }

        /// <summary>
        /// Each setter below returns early on an equal value, so assigning the current value raises
        /// no change notification.
        /// </summary>
        private string _inputFilePath;
        public string InputFilePath
        {
            get => _inputFilePath;
            set
            {
                if (_inputFilePath == value)
                    return;
                _inputFilePath = value;
                OnPropertyChanged("InputFilePath");
            }
        }

        /// <summary>
        /// When true, conversion deletes any RoutePipe that has no upstream glyph and whose first
        /// child is an AddHyd with more than one parent.
        /// </summary>
        private bool _removeParallel = true;
        public bool RemoveParallelPipes
        {
            get => _removeParallel;
            set
            {
                if (_removeParallel == value)
                    return;
                _removeParallel = value;
                OnPropertyChanged("RemoveParallel");
            }
        }

        /// <summary>
        /// Lower bound applied with Math.Max to every roughness written into a channel's roughness
        /// table; with the default, a transect roughness of 0.02 becomes 0.025.
        /// </summary>
        private decimal _minimumRoughnessChannel = 0.025M;
        public decimal MinimumRoughnessChannel
        {
            get => _minimumRoughnessChannel;
            set
            {
                if (_minimumRoughnessChannel == value)
                    return;
                _minimumRoughnessChannel = value;
                OnPropertyChanged("MinimumRoughnessChannel");
            }
        }

        /// <summary>
        /// Lower bound applied with Math.Max to each RoutePipe roughness; a conduit roughness of
        /// 0.010 becomes 0.013 with the default.
        /// </summary>
        private decimal _minimumRoughnessPipe = 0.013M;
        public decimal MinimumRoughnessPipe
        {
            get => _minimumRoughnessPipe;
            set
            {
                if (_minimumRoughnessPipe == value)
                    return;
                _minimumRoughnessPipe = value;
                OnPropertyChanged("MinimumRoughnessPipe");
            }
        }

        /// <summary>
        /// RouteChannels shorter than this are merged into a neighbouring channel after conversion;
        /// zero or less switches the merge off.
        /// </summary>
        private decimal _minimumChannelLength = 50;
        public decimal MinimumChannelLength
        {
            get => _minimumChannelLength;
            set
            {
                if (_minimumChannelLength == value)
                    return;
                _minimumChannelLength = value;
                OnPropertyChanged("MinimumChannelLength");
            }
        }

        /// <summary>
        /// The scenario made by the last successful conversion.
        /// </summary>
        public ScenarioOtthymo ConvertedScenario { get; private set; }

        /// <summary>
        /// Created on first read of BrowseCommand and reused afterwards.
        /// </summary>
        RelayCommand _browseCommand;

        /// <summary>
        /// Gets the BrowseCommand.
        /// </summary>
        public System.Windows.Input.ICommand BrowseCommand
        {
            get
            {
                if (_browseCommand == null)
                {
                    _browseCommand = new RelayCommand(param => this.BrowseCommandExecute(param));
                }

                return _browseCommand;
            }
        }

        /// <summary>
        /// A null result from the dialog keeps the previous path, so a cancelled dialog leaves
        /// InputFilePath unchanged.
        /// </summary>
        public void BrowseCommandExecute(object param)
        {
            // Display OpenFileDialog by calling ShowDialog method 
            this.InputFilePath = FileDialogs.OpenFileDialog(Properties.Resources.VO3_PROJECT_SWMMINPUTFILE, "") ?? this.InputFilePath;
        }

        /// <summary>
        /// Volume of a frustum of a cone with end radii r1 and r2 and height h:
        /// π/3·(r1²+r1·r2+r2²)·h; r1=1, r2=2, h=3 gives 7π ≈ 21.99.
        /// </summary>
        private double VolumneOfPartialCone(double r1, double r2, double h)
        {
            return System.Math.PI / 3d * (r1 * r1 + r1 * r2 + r2 * r2) * h;
        }

        /// <summary>
        /// Radius of a circle with the given area, so an area of π gives 1; GetStorageFromDepth
        /// uses it to treat each storage-curve area as a circular cross-section.
        /// </summary>
        private double RadiusOfArea(double area)
        {
            return System.Math.Sqrt(area / System.Math.PI);
        }

        /// <summary>
        /// Straight-line interpolation of y at x between (x0,y0) and (x1,y1); x=1.5 between (1,10)
        /// and (2,20) gives 15. When x0 equals x1 the two y values are averaged instead of dividing
        /// by zero.
        /// </summary>
        private double LinearInterpolate(double x, double x0, double x1, double y0, double y1)
        {
            if ((x1 - x0) == 0)
                return (y0 + y1) / 2;
            return y0 + ((x - x0) * (y1 - y0) / (x1 - x0));
        }

        /// <summary>
        /// Integrates the storage curve from its shallowest entry up to depth, treating each slice
        /// between neighbouring entries as a cone frustum whose end areas are the entry areas. With
        /// entries at depths 0 and 2 and a depth of 1, the area at depth 1 is interpolated and one
        /// frustum of height 1 is added. A null curve gives 0, and a depth beyond the last entry
        /// gives the volume of the whole curve without extrapolation.
        /// </summary>
        private double GetStorageFromDepth(double depth, StorageUnit storageUnit)
        {
            var cumm = 0.0;
            StorageCurveEntry previous = null;
            if (storageUnit.StorageCurve != null)
            {
                foreach (var cur in storageUnit.StorageCurve.Collection.OrderBy(item => item.Depth))
                {
                    // On the first entry previous is the entry itself, so the first slice has
                    // height zero and adds nothing.
                    previous = previous ?? cur;
                    var radiusPrev = RadiusOfArea(previous.Area);
                    var radiusCurr = RadiusOfArea(cur.Area);
                    // Entries at or below the requested depth add their whole slice; the first
                    // deeper entry adds a partial slice up to depth and ends the loop.
                    if (cur.Depth <= depth)
                    {
                        cumm += VolumneOfPartialCone(radiusPrev, radiusCurr, cur.Depth - previous.Depth);
                    }
                    else
                    {
                        var areaDepth = LinearInterpolate(depth, previous.Depth, cur.Depth, previous.Area, cur.Area);
                        var radiusDepth = RadiusOfArea(areaDepth);
                        cumm += VolumneOfPartialCone(radiusPrev, radiusDepth, depth - previous.Depth);
                        break;
                    }
                    previous = cur;
                }
            }
            return cumm;
        }

        /// <summary>
        /// Returns true and sets ConvertedScenario only when every step completes. Any exception is
        /// caught, leaves retVal false and leaves ConvertedScenario unchanged. The cursor, active
        /// scenario and undo/redo setting are restored in finally on both paths.
        /// </summary>
        public bool ConvertToOtthymo()
        {
            // Saved so it can be restored in finally and so its project receives the new scenario.
            Scenario defaultScenario = Scenario.ActiveScenario;
            bool retVal = false;
            try
            {
                // Undo/redo is off for the whole conversion and switched back on in finally.
                VALRENOObject.EnableUndoRedo = false;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                int RoundPrecision = 4;
                // The SWMM data is read into a scenario of its own, made active while
                // ImportSWMM.ReadSWMM runs.
                var scenarioSWMM = new ScenarioSWMM(new Project(ProjectType.SWMM));
                Scenario.ActiveScenario = scenarioSWMM;
                
                var scenario = ImportSWMM.ReadSWMM(scenarioSWMM, this.InputFilePath);
                var scenarioOtthymo = new ScenarioOtthymo(Project.ActiveProject);
                scenarioOtthymo.Name = scenario.Name;

                if (scenario == null)
                    return false; 
                if (scenarioOtthymo.HasGIS)
                {
                    var ma = scenarioOtthymo.GISMap.ArcMap;
                }

                // The imported SWMM scenario stays active while its glyphs are read; finally
                // restores defaultScenario.
                Scenario.ActiveScenario = scenario;
                // Maps each SWMM glyph to the Otthymo glyph made from it, so the link step can
                // copy connections; a source glyph is added only once, and a second Add of the
                // same key would throw.
                var glyphDictionary = new Dictionary<Glyph, Glyph>();
                SimplifyLine simplifyLine = new SimplifyLine(20);
                foreach (Subcatchment subcatchment in scenario.Glyphs.OfType<Subcatchment>())
                {
                    Glyph glyph = null;
                    // Subcatchments below 20 % impervious become NasHyd and the rest StandHyd; 15
                    // % gives 0.15 and a NasHyd, 35 % gives a StandHyd with Timp and Ximp of 0.35.
                    if ((subcatchment.PercentImperv/100) < 0.2)
                    {
                        var nasHyd = new NasHyd();
                        glyph = nasHyd;
                        nasHyd.DT = 5;
                        nasHyd.Area = System.Convert.ToDecimal(subcatchment.Area);
                        nasHyd.Dwf = 0M;
                        nasHyd.Ia = System.Convert.ToDecimal(subcatchment.DstorePerv);
                        nasHyd.N = 3;
                    }
                    else
                    {
                        var standHyd = new StandHyd();
                        glyph = standHyd;
                        standHyd.DT = 5;
                        standHyd.Area = System.Convert.ToDecimal(subcatchment.Area);
                        // Timp and Ximp are capped at 0.99, so a fully impervious subcatchment
                        // gets 0.99 rather than 1.
                        standHyd.Timp = System.Math.Min(0.99M, System.Convert.ToDecimal(subcatchment.PercentImperv / 100));
                        standHyd.Ximp = System.Math.Min(0.99M, System.Convert.ToDecimal(subcatchment.PercentImperv / 100));
                        standHyd.Dwf = 0M;
                        standHyd.LossMethod.Type = LossMethodType.SCS;
                        standHyd.LossMethod.Ia = System.Convert.ToDecimal(subcatchment.DstorePerv);
                        standHyd.Slpp = System.Convert.ToDecimal(subcatchment.PercentSlope);
                        standHyd.Slpi = System.Convert.ToDecimal(subcatchment.PercentSlope);
                        standHyd.Lgp = 40;
                        standHyd.Scp = 0;
                        standHyd.Dpsi = System.Convert.ToDecimal(subcatchment.DstoreImperv);
                        standHyd.Mni = 0.013M;
                        standHyd.Sci = 0M;
                    }
                    // The SWMM identifier becomes the glyph name, while NHYD gets the next
                    // hydrograph number from the Otthymo scenario.
                    glyph.Name = subcatchment.NHYD;
                    glyph.NHYD = scenarioOtthymo.NextHydrographNumber();
                    glyph.Top = subcatchment.Top;
                    glyph.Left = subcatchment.Left;
                    glyph.Geometry = subcatchment.Geometry;
                    scenarioOtthymo.GlyphAdd(glyph, Unit.Metric, false);
                    glyphDictionary.Add(subcatchment, glyph);
                }
                // Every SWMM node, storage units included, becomes an AddHyd junction; storage
                // units are reused below as reservoir positions and volumes.
                foreach (Node node in scenario.Glyphs.OfType<Node>())
                {
                    AddHyd addHyd = new AddHyd();
                    addHyd.Name = node.NHYD;
                    addHyd.NHYD = scenarioOtthymo.NextHydrographNumber();
                    addHyd.Top = node.Top;
                    addHyd.Left = node.Left;
                    addHyd.Geometry = node.Geometry;
                    scenarioOtthymo.GlyphAdd(addHyd, Unit.Metric, false);
                    glyphDictionary.Add(node, addHyd);
                }
                foreach (Conduit conduit in scenario.Glyphs.OfType<Conduit>())
                {
                    // Irregular conduits, which carry a transect, become RouteChannels; every
                    // other shape becomes a RoutePipe.
                    if (conduit.Shape.PipeShape == PipeShape.IRREGULAR)
                    {
                        RouteChannel routeChannel = new RouteChannel();
                        routeChannel.DT = 5;
                        routeChannel.ChLgth = System.Convert.ToDecimal(conduit.Length);
                        routeChannel.FpLgth = routeChannel.ChLgth;
                        routeChannel.ChSlope = System.Convert.ToDecimal(conduit.Slope);
                        routeChannel.FpSlope = routeChannel.ChSlope;
                        routeChannel.RoughnessSegmentTable.Clear();
                        routeChannel.DistanceElevationTable.Clear();
                        // Without a transect the channel keeps empty distance-elevation and
                        // roughness tables.
                        if (conduit.Shape.Transect != null)
                        {
                            simplifyLine.ClearPoints();
                            foreach (TransectDataEntry transectDataEntry in conduit.Shape.Transect.DataCollection.OrderBy(item => item.Station))
                                simplifyLine.AddValue(transectDataEntry.Station, transectDataEntry.Elevation);
                            // Tracks the previous station so that two consecutive points at the
                            // same station are written as x and x + 0.01; station 5 followed by
                            // station 5 becomes 5 and 5.01.
                            decimal railingDistance = decimal.MinValue;
                            foreach (var point in simplifyLine.Simplify())
                            {
                                var stationDistance = System.Convert.ToDecimal(point.X);
                                if (railingDistance == stationDistance)
                                {
                                    railingDistance = stationDistance;
                                    stationDistance += 0.01M;
                                }
                                else
                                    railingDistance = stationDistance;
                                routeChannel.DistanceElevationTable.Add(new DistanceElevation()
                                {
                                    Distance = stationDistance,
                                    Elevation = System.Convert.ToDecimal(point.Y)
                                });
                            }
                            // leftChannel is the distance of the last simplified point and
                            // rightChannel that of the one before it.
                            var leftChannel = routeChannel.DistanceElevationTable.Count > 0 ? routeChannel.DistanceElevationTable[routeChannel.DistanceElevationTable.Count - 1].Distance : 0;
                            var rightChannel = routeChannel.DistanceElevationTable.Count > 0 ? routeChannel.DistanceElevationTable[routeChannel.DistanceElevationTable.Count - 2].Distance : 0;
                            // rightChannel is lowered to Transect.Right when Right is greater than
                            // LeftBank and the second-to-last distance lies beyond Right.
                            if (conduit.Shape.Transect.Right > conduit.Shape.Transect.LeftBank && rightChannel > System.Convert.ToDecimal(conduit.Shape.Transect.Right))
                                rightChannel = System.Convert.ToDecimal(conduit.Shape.Transect.Right);
                            // The roughness table gets four rows: left bank roughness at 0,
                            // channel roughness at Transect.Left (at least 0.01), right bank
                            // roughness at rightChannel (at least 0.02) and right bank roughness
                            // again at the last distance. The two middle rows hold negated values,
                            // and every roughness is first raised to MinimumRoughnessChannel.
                            routeChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                            {
                                SegmentDistance = 0M,
                                Rough = System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Transect.LeftBank), this.MinimumRoughnessChannel)
                            });
                            routeChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                            {
                                SegmentDistance = System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Transect.Left), 0.01M),
                                Rough = -1 * System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Transect.Channel), this.MinimumRoughnessChannel)
                            });
                            routeChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                            {
                                SegmentDistance = System.Math.Max(System.Convert.ToDecimal(rightChannel), 0.02M),
                                Rough = -1 * System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Transect.RightBank), this.MinimumRoughnessChannel)
                            });
                            routeChannel.RoughnessSegmentTable.Add(new RoughnessSegment()
                            {
                                SegmentDistance = System.Convert.ToDecimal(leftChannel),
                                Rough = System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Transect.RightBank), this.MinimumRoughnessChannel)
                            });
                        }
                        routeChannel.Name = conduit.NHYD;
                        routeChannel.NHYD = scenarioOtthymo.NextHydrographNumber();
                        routeChannel.Top = conduit.Top;
                        routeChannel.Left = conduit.Left;
                        routeChannel.Geometry = conduit.Geometry;
                        scenarioOtthymo.GlyphAdd(routeChannel, Unit.Metric, false);
                        glyphDictionary.Add(conduit, routeChannel);
                    }
                    else
                    {
                        RoutePipe routePipe = new RoutePipe();
                        switch (conduit.Shape.PipeShape)
                        {
                            case PipeShape.CUSTOM:
                                var areaTrapezoid = 0.0;
                                ShapeCurveEntry previous = null;
                                foreach (ShapeCurveEntry current in conduit.Shape.ShapeCurve.Collection.OrderBy(item => item.DepthOverFullDepth))
                                {
                                    previous = previous ?? current;
                                    // Each pair of neighbouring entries adds a trapezoid: the mean
                                    // width times the change in DepthOverFullDepth. An empty curve
                                    // gives 0.
                                    areaTrapezoid += 0.5 * (previous.WidthOverFullDepth + current.WidthOverFullDepth) * (current.DepthOverFullDepth - previous.DepthOverFullDepth);
                                    previous = current;
                                }
                                // The trapezoid area is turned into 2·√(A/(2π)) and scaled by 1000
                                // for Diameter; A = 0.5 gives about 0.5642 and a diameter of
                                // 564.2.
                                var equivalentRadius = 2 * System.Math.Sqrt(areaTrapezoid / (System.Math.PI * 2));
                                routePipe.Type = RoutePipeType.Circular;
                                routePipe.Diameter = System.Math.Round(System.Convert.ToDecimal(equivalentRadius * 1000), RoundPrecision);
                                break;
                            case PipeShape.CIRCULAR:
                            case PipeShape.ARCH:
                            case PipeShape.FORCE_MAIN:
                            case PipeShape.TRIANGULAR:
                            case PipeShape.RECT_ROUND:
                            case PipeShape.PARABOLIC:
                            case PipeShape.POWER:
                            case PipeShape.BASKETHANDLE:
                            case PipeShape.RECT_TRIANGULAR:
                            case PipeShape.FILLED_CIRCULAR:
                            case PipeShape.SEMIELLIPTICAL:
                            case PipeShape.SEMICIRCULAR:
                            case PipeShape.HORSESHOE:
                            case PipeShape.MODBASKETHANDLE:
                                // These shapes are all written as circular pipes, with Geometry1
                                // scaled by 1000 as the diameter.
                                routePipe.Type = RoutePipeType.Circular;
                                routePipe.Diameter = System.Math.Round(System.Convert.ToDecimal(conduit.Shape.Geometry1 * 1000), RoundPrecision);
                                break;
                            case PipeShape.RECT_CLOSED:
                            case PipeShape.RECT_OPEN:
                            case PipeShape.TRAPEZOIDAL:
                            case PipeShape.IRREGULAR:
                            case PipeShape.HORIZ_ELLIPSE:
                            case PipeShape.VERT_ELLIPSE:
                            case PipeShape.EGG:
                            case PipeShape.GOTHIC:
                                // These shapes are written as rectangular pipes, with Geometry1
                                // scaled by 1000 as height and Geometry2 scaled by 1000 as width.
                                routePipe.Type = RoutePipeType.Rectangular;
                                routePipe.Height = System.Math.Round(System.Convert.ToDecimal(conduit.Shape.Geometry1 * 1000), RoundPrecision);
                                routePipe.Width = System.Math.Round(System.Convert.ToDecimal(conduit.Shape.Geometry2 * 1000), RoundPrecision);
                                break;
                            // An unlisted shape still gives a circular pipe, with a diameter of 0.
                            default:
                                routePipe.Type = RoutePipeType.Circular;
                                routePipe.Diameter = 0M;
                                break;
                        }
                        routePipe.Name = conduit.NHYD;
                        routePipe.NHYD = scenarioOtthymo.NextHydrographNumber();
                        routePipe.Top = conduit.Top;
                        routePipe.Left = conduit.Left;
                        routePipe.Geometry = conduit.Geometry;
                        routePipe.DT = 5;
                        routePipe.Length = System.Convert.ToDecimal(conduit.Length);
                        routePipe.Slope = System.Convert.ToDecimal(conduit.Slope);
                        routePipe.Rough = System.Math.Max(System.Convert.ToDecimal(conduit.Shape.Roughness), this.MinimumRoughnessPipe);
                        scenarioOtthymo.GlyphAdd(routePipe, Unit.Metric, false);
                        glyphDictionary.Add(conduit, routePipe);
                    }
                }
                // Every link that is not a Conduit becomes a RouteReservoir, tied to the first
                // StorageUnit among its parents when there is one.
                foreach (Glyph glyph in scenario.Glyphs.Where((Func<Glyph, bool>)(item => item is Link && !(item is Conduit))))
                {
                    var storage = glyph.ParentGlyphs.OfType<StorageUnit>().FirstOrDefault();
                    RouteReservoir routeReservoir = new RouteReservoir();
                    routeReservoir.DischargeStorage.Clear();
                    // A discharge-storage table is built only for an Outlet below a tabular
                    // StorageUnit with a rating curve; in every other case the table stays empty.
                    if (storage != null && glyph is Outlet && storage.StorageCurveMethod == StorageCurveMethod.Tabular && (glyph as Outlet).RatingCurve != null)
                    {
                        simplifyLine.ClearPoints();
                        foreach (RatingCurveEntry ratingCurve in (glyph as Outlet).RatingCurve.Collection)
                        {
                            // Each rating-curve head is turned into a storage volume through
                            // GetStorageFromDepth, so the points pair volume with outflow before
                            // simplification.
                            simplifyLine.AddValue(GetStorageFromDepth(ratingCurve.Head, storage), ratingCurve.Outflow);
                        }
                        foreach (var point in simplifyLine.Simplify())
                        {
                            routeReservoir.DischargeStorage.Add(new DischargeStorage()
                            {
                                Storage = System.Math.Round(System.Convert.ToDecimal(point.X) / 10000, RoundPrecision),
                                Discharge = System.Math.Round(System.Convert.ToDecimal(point.Y), RoundPrecision),
                            });
                        }
                    }
                    routeReservoir.NHYD = scenarioOtthymo.NextHydrographNumber();
                    routeReservoir.Top = glyph.Top;
                    routeReservoir.Left = glyph.Left;
                    // Without a storage unit the reservoir is placed at the midpoint of the link's
                    // end points and named after the link; the geometry is read as a polyline.
                    if (storage == null)
                    {
                        ESRI.ArcGIS.Geometry.IPoint centerPoint = new ESRI.ArcGIS.Geometry.PointClass();
                        centerPoint.X = ((glyph.Geometry as ESRI.ArcGIS.Geometry.IPolyline).FromPoint.X + (glyph.Geometry as ESRI.ArcGIS.Geometry.IPolyline).ToPoint.X) / 2;
                        centerPoint.Y = ((glyph.Geometry as ESRI.ArcGIS.Geometry.IPolyline).FromPoint.Y + (glyph.Geometry as ESRI.ArcGIS.Geometry.IPolyline).ToPoint.Y) / 2;
                        centerPoint.SpatialReference = (glyph.Geometry as ESRI.ArcGIS.Geometry.IPolyline).FromPoint.SpatialReference;
                        routeReservoir.Geometry = centerPoint;
                        routeReservoir.Name = glyph.NHYD;
                    }
                    else
                    {
                        routeReservoir.Geometry = storage.Geometry;
                        routeReservoir.Name = storage.NHYD;
                    }
                    routeReservoir.DT = 5;
                    scenarioOtthymo.GlyphAdd(routeReservoir, Unit.Metric, false);
                    glyphDictionary.Add(glyph, routeReservoir);
                }
                // Copies every SWMM parent-child link whose ends both have converted glyphs; pairs
                // missing from glyphDictionary are skipped.
                foreach (Glyph parentGlyph in scenario.Glyphs)
                {
                    // The bool key sorts irregular conduits first, so links to RouteChannels are
                    // added before other children; the later steps read only the first child of a
                    // glyph.
                    foreach (Glyph childGlyph in parentGlyph.ChildGlyphs.OrderBy(item => !(item is Conduit && (item as Conduit).Shape.PipeShape == PipeShape.IRREGULAR)))
                    {
                        if (glyphDictionary.ContainsKey(parentGlyph) && glyphDictionary.ContainsKey(childGlyph))
                        {
                            glyphDictionary[parentGlyph].AddLink(glyphDictionary[childGlyph], false);
                        }
                    }
                }
                // Iterates a copy of the list because GlyphDelete changes the scenario's glyphs
                // during the loop.
                if (this.RemoveParallelPipes)
                {
                    foreach (RoutePipe routePipe in scenarioOtthymo.Glyphs.OfType<RoutePipe>().ToList())
                    {
                        if (routePipe.ParentGlyphs.Count == 0 && (routePipe.ChildGlyphs.FirstOrDefault() as AddHyd) is AddHyd addHyd && addHyd.ParentGlyphs.Count > 1)
                            scenarioOtthymo.GlyphDelete(routePipe);
                    }
                }

                // An AddHyd with exactly one parent only passes flow through, so it is deleted and
                // its parent linked to its first child; A → junction → B becomes A → B. Junctions
                // with no parent or several parents are kept.
                foreach (AddHyd addHyd in scenarioOtthymo.Glyphs.OfType<AddHyd>().ToList())
                {
                    if (addHyd.ParentGlyphs.Count == 1)
                    {
                        var parent = addHyd.ParentGlyphs[0];
                        var child = addHyd.ChildGlyphs.Count == 0 ? null : addHyd.ChildGlyphs[0];
                        scenarioOtthymo.GlyphDelete(addHyd);
                        if (child != null)
                            parent.AddLink(child, false);
                    }
                }
                // Each selected channel is merged into a neighbouring RouteChannel, preferring its
                // parent, then deleted, and its parent linked to its child.
                if (this.MinimumChannelLength > 0)
                {
                    // The short channels are chosen once, before any merge, so lengths added
                    // during this loop do not change which channels are processed.
                    foreach (RouteChannel channel in scenarioOtthymo.Glyphs.OfType<RouteChannel>().Where(item => item.ChLgth < this.MinimumChannelLength).ToList())
                    {
                        var parent = channel.ParentGlyphs.FirstOrDefault();
                        var child = channel.ChildGlyphs.FirstOrDefault();
                        // The parent is the host when it is a RouteChannel, otherwise the child;
                        // with neither, the channel is still deleted but no length is carried
                        // over.
                        var hostPipe = parent as RouteChannel ?? child as RouteChannel;
                        if (hostPipe != null)
                        {
                            hostPipe.ChLgth += channel.ChLgth;
                            hostPipe.FpLgth += channel.FpLgth;
                            if (hostPipe.Geometry != null && channel.Geometry != null)
                            {
                                // Points are joined in flow order: parent points then channel
                                // points when the parent hosts, or channel points then child
                                // points when the child hosts; the result becomes the host's
                                // geometry.
                                var pointCollection = (parent is RouteChannel? parent.Geometry : channel.Geometry) as ESRI.ArcGIS.Geometry.IPointCollection;
                                var pointCollectionToAdd = (parent is RouteChannel? channel.Geometry : child.Geometry) as ESRI.ArcGIS.Geometry.IPointCollection;
                                pointCollection.AddPointCollection(pointCollectionToAdd);
                                hostPipe.Geometry = pointCollection as ESRI.ArcGIS.Geometry.IGeometry;
                                scenarioOtthymo.GISMap.AddGlyph(hostPipe, true);

                            }
                        }
                        scenarioOtthymo.GlyphDelete(channel);
                        if (parent != null && child != null)
                            parent.AddLink(child, false);
                    }
                }
                // Rebuilt after the glyph deletions and geometry edits above.
                scenarioOtthymo.VisualItemSource.ReIndexQuadTree();
                // The new scenario joins the project of the scenario that was active before
                // conversion.
                defaultScenario.Project.AddScenario(scenarioOtthymo);
                ConvertedScenario = scenarioOtthymo;
                retVal = true;
            }
            catch (Exception)
            { }
            finally
            {
                // Runs on success and failure alike, undoing the cursor, active scenario and
                // undo/redo changes made at the start.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                Scenario.ActiveScenario = defaultScenario;
                VALRENOObject.EnableUndoRedo = true;
            }
            return retVal;
        }
    }
}
