#region
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ThirdParty.Logger;
using QuikGraph;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.ShortestPath;
using GIS.BusinessObjects;
#endregion

namespace VO3.BusinessObjects.SWMM.Hydraulics.Nodes
{
    /// <summary>
    /// The engine for creating the major node, by generating flowpath and also major channel
    /// </summary>
    public class CreateMajorNode
    {
        #region Local Variables

        //Local variables to store the current flowpath feature layer, raster feature layer, global map and type of node are initialised
        private IFeatureLayer _flowPathLayer;
        private IRasterLayer _demRasterLayer;
        private GenericMap _map;
        private Type _nodeType;
        private SewageType _sewageType;

        //Local variables to store the node index and the global variables to  store if it is dummy node or not and  default curb height are initialised
        private int _fromNodeIndex, _toNodeIndex;
        private const double _defaultCurbHeight = 0.3;

        private BidirectionalGraph<string, FlowPathEdge> _flowPathGraph;
        #endregion

        #region Public Variables
        //A default constructor is initialised
        public CreateMajorNode()
        {
        }

        public List<Glyph> AddedFeatures { get; set; }

        public List<Glyph> DeletedFeatures { get; set; }

        public static bool IsChannelStraight { get; set; }

        public static bool IsDummyNode { get; set; }
        #endregion

        #region Constructors

        //The flowpath and the raster feature layer is acquired and the foreach loop will go through each glyph and create intersecting major nodes and links.
        //From node and to node are initialised to the respective field layers

        public CreateMajorNode(GenericMap map)
        {
            AddedFeatures = new List<Glyph>();
            DeletedFeatures = new List<Glyph>();
            _flowPathGraph = new BidirectionalGraph<string, FlowPathEdge>();
            _map = map;
            _nodeType = typeof(Junction); //Default Junction
            if (map.LayerDEM != null)
                _demRasterLayer = map.LayerDEM.ArcLayer as IRasterLayer;
            if (map.LayerFlowPath != null)
            {
                _flowPathLayer = map.LayerFlowPath.ArcLayer as IFeatureLayer;
                _fromNodeIndex = _flowPathLayer.FeatureClass.Fields.FindField("FROM_NODE");
                _toNodeIndex = _flowPathLayer.FeatureClass.Fields.FindField("TO_NODE");

                using (ComReleaser comReleaser = new ComReleaser())
                {
                    IQueryFilter queryFilter = new QueryFilterClass();

                    queryFilter.SubFields = "FROM_NODE, TO_NODE";

                    ICursor cursor = (_flowPathLayer as ITable).Search(queryFilter, true);
                    comReleaser.ManageLifetime(cursor);
                    comReleaser.ManageLifetime(queryFilter);

                    string fromVertex, toVertex;
                    IRow row;
                    while ((row = cursor.NextRow()) != null)
                    {
                        // Vertices are keyed by the FROM_NODE and TO_NODE values in text form.
                        // Rows that share a value therefore share a vertex, and this is what joins
                        // the flowpath features into a network.
                        _flowPathGraph.AddVertex(fromVertex = row.Value[_fromNodeIndex].ToString());
                        _flowPathGraph.AddVertex(toVertex = row.Value[_toNodeIndex].ToString());
                        // One edge is added per flowpath row. Many lookups below take only
                        // OutEdge(vertex, 0), so they assume each vertex has at most one outgoing
                        // flowpath.
                        _flowPathGraph.AddEdge(new FlowPathEdge(fromVertex, toVertex, row.OID));
                    }
                }
                IFeature tempSelection;

                // Existing nodes are registered on the edges they lie on, so that new nodes can
                // find their neighbours. Nodes not on a flowpath are skipped inside
                // CreateInsertMajorNodeFeature.
                foreach (Node selected in _map.Scenario.Glyphs.OfType<Node>())
                {
                    CreateInsertMajorNodeFeature(selected.Geometry as IPoint, selected, out tempSelection);
                }
            }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Creates the major node feature.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="nodeType">Type of the node.</param>
        /// <param name="sewageType">Type of the sewage.</param>
        /// <returns></returns>
        public Node CreateMajorNodeFeature(IPoint point, Type nodeType = null, SewageType sewageType = SewageType.Overland)
        {
            Node tempNode = null;
            Link tempLink;
            IPoint tempPoint;
            double groundLevel = double.MinValue;

            //A node of defined type is initialised and the geometry of the node is set to the point.
            try
            {
                //Clears the list of the added features and the deleted features.
                AddedFeatures.Clear();
                DeletedFeatures.Clear();

                //If the DEM Raster Layer is present then the point is projected to the spatial reference of the raster.
                if (_demRasterLayer != null)
                {
                    point.Project(((IGeoDataset)_demRasterLayer).SpatialReference);
                }
                tempNode = Activator.CreateInstance(nodeType ?? _nodeType) as Node;
                tempNode.Geometry = point;

                //The scenario local layer, next hydrograph number, the system type, is initialised.
                tempNode.Scenario = _map.Scenario;
                tempNode.NHYD = tempNode.Name = tempNode.GetDefaultPrefix() + (IsDummyNode ? "Dummy_" : "") + _map.Scenario.NextHydrographNumber();
                tempNode.SystemType = sewageType;

                //A comment is set to the node, saying it is a dummy node
                if (IsDummyNode)
                {
                    tempNode.Comments = Properties.Resources.ADDFEATURE_DUMMYNODE;
                }

                //The x and y coordinates from the shape is set as well
                tempNode.X = point.X;
                tempNode.Y = point.Y;

                //The inlet and delineate properties of the node are set.
                tempNode.SetPropertyValue("Inlet", 0);
                tempNode.SetPropertyValue("Delineate", 0);

                //The boolean variables for the node being either a upstream node or downstream node are initialised with false value
                bool isLinkFrom = false, isFromNode = false;

                //Once the getting the geometry from the point of this node feature the ground level is obtained using the raster feature layer.
                if (_demRasterLayer != null)
                {
                    groundLevel = _demRasterLayer.Raster.IdentifyPixelValue(point.X, point.Y);
                }

                //If the ground level returned is not the minimum the the ground level, invert elevation, and maximum depth is set for the node feature.
                if (groundLevel != double.MinValue)
                {
                    tempNode.GroundLevel = Math.Round(groundLevel, 3);
                    if (sewageType == SewageType.Overland)
                    {
                        tempNode.InvertEl = groundLevel;
                        tempNode.Top = tempNode.InvertEl + _defaultCurbHeight;
                        tempNode.SetPropertyValue("MaxDepth", _defaultCurbHeight);
                    }
                }

                //Links close to the point are connected to the node or split by it
                foreach (IFeature feature in GISFunctions.GetAllFeatureCloseToPoint(point, _map.GetLinkArcLayer(), _map.ArcMap, 0.002, ""))
                {
                    if ((tempLink = _map.GetGlyph(feature) as Link) != null)
                    {
                        tempPoint = (feature.Shape as IPolyline).FromPoint;
                        // The tolerance is 0.0001 in map units. A link that starts here becomes a
                        // child of the node, and one that ends here becomes a parent.
                        if (Math.Abs(tempPoint.X - point.X) < 0.0001 && Math.Abs(tempPoint.Y - point.Y) < 0.0001)
                        {
                            tempNode.AddLink(tempLink, false, null);
                            isFromNode = true;
                        }
                        tempPoint = (feature.Shape as IPolyline).ToPoint;
                        if (Math.Abs(tempPoint.X - point.X) < 0.0001 && Math.Abs(tempPoint.Y - point.Y) < 0.0001)
                        {
                            tempLink.AddLink(tempNode, false, null);
                            isLinkFrom = true;
                        }
                        // The flags are declared outside the loop. Once one link touches an
                        // endpoint, later close links are never split.
                        if (!isFromNode && !isLinkFrom)
                        {
                            SplitMajorChannel(tempLink, tempNode);
                            DeletedFeatures.Add(tempLink);
                        }
                    }
                }
                AddedFeatures.Add(tempNode);

                //if the Invert of the node is 0 then
                if (tempNode.InvertEl == 0)
                {
                    Node fromMajorNode = null, toMajorNode = null;

                    // With more than one link on either side there is no single line to
                    // interpolate along, so the node is only flagged.
                    if (tempNode.ChildGlyphs.Count > 1 || tempNode.ParentGlyphs.Count > 1)
                    {
                        tempNode.Comments = tempNode.Comments + " " + Properties.Resources.ADDFEATURE_E_INTERPOLATION;
                    }
                    else
                    {
                        //A node Invert elevation is calculated using surrounding nodes Invert elevation and the distance between them
                        //The ground level is then calculated using the calculated Invert Elevation and the difference between the surrounding nodes ground level.
                        double firstChannelLength = 0;
                        double secondChannelLength = 0;
                        if (isFromNode && tempNode.ChildGlyphs[0].ChildGlyphs.Count > 0)
                        {
                            toMajorNode = tempNode.ChildGlyphs[0].ChildGlyphs[0] as Node;
                            secondChannelLength = tempNode.ChildGlyphs[0] is Conduit ? (tempNode.ChildGlyphs[0] as Conduit).Length : (tempNode.ChildGlyphs[0].Geometry as IPolyline).Length;
                        }
                        if (isLinkFrom && tempNode.ParentGlyphs[0].ParentGlyphs.Count > 0)
                        {
                            fromMajorNode = tempNode.ParentGlyphs[0].ParentGlyphs[0] as Node;
                            firstChannelLength = tempNode.ParentGlyphs[0] is Conduit ? (tempNode.ParentGlyphs[0] as Conduit).Length : (tempNode.ParentGlyphs[0].Geometry as IPolyline).Length;
                        }
                        if (toMajorNode != null && fromMajorNode != null)
                        {
                            // The invert is interpolated by channel length. For example, with
                            // invert 12 upstream, invert 10 downstream, and channels of 40 and 60,
                            // the result is 12 − 2 × 0.4 = 11.2.
                            tempNode.InvertEl = fromMajorNode.InvertEl + (toMajorNode.InvertEl - fromMajorNode.InvertEl) * (firstChannelLength / (firstChannelLength + secondChannelLength));

                            if (fromMajorNode.GroundLevel != 0 && toMajorNode.GroundLevel != 0)
                            { //The ground level is interpolated from the ground levels of the 2 surrounding nodes.
                                tempNode.GroundLevel = fromMajorNode.GroundLevel + ((toMajorNode.GroundLevel - fromMajorNode.GroundLevel) * (firstChannelLength / (firstChannelLength + secondChannelLength)));
                            }
                        }
                        else if (toMajorNode != null)
                        {
                            // With only one neighbour, a 2% grade is assumed. A node 50 upstream
                            // of an invert of 10 gets 10 + 1 = 11.
                            tempNode.InvertEl = toMajorNode.InvertEl + secondChannelLength * 0.02;
                            if (toMajorNode.GroundLevel != 0)
                            {
                                tempNode.GroundLevel = toMajorNode.GroundLevel + secondChannelLength * 0.02;
                            }
                        }
                        else if (fromMajorNode != null)
                        {
                            tempNode.InvertEl = fromMajorNode.InvertEl - firstChannelLength * 0.02;
                            if (fromMajorNode.GroundLevel != 0)
                            {
                                tempNode.GroundLevel = fromMajorNode.GroundLevel - firstChannelLength * 0.02;
                            }
                        }
                        tempNode.InvertEl = Math.Round(tempNode.InvertEl, 3);
                        // The depth never falls below the curb height of 0.3.
                        tempNode.SetPropertyValue("MaxDepth", Math.Max(_defaultCurbHeight, Math.Round(tempNode.GroundLevel.Value - tempNode.InvertEl, 3)));
                        tempNode.Comments = tempNode.Comments + " " + Properties.Resources.ADDFEATURE_INTERPOLATED;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return tempNode;
        }

        /// <summary>
        /// Generates the node.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="isSystemCreated">if set to <c>true</c> [is system created].</param>
        /// <param name="createMajorChannel">if set to <c>true</c> [create major channel].</param>
        /// <param name="flowPathContainNode">The flow path contain node.</param>
        /// <param name="nodeType">Type of the node.</param>
        /// <param name="sewageType">Type of the sewage.</param>
        /// <returns></returns>
        public Node GenerateNode(IPoint point, bool isSystemCreated, bool createMajorChannel = true, IFeature flowPathContainNode = null, Type nodeType = null, SewageType sewageType = SewageType.Overland)
        {
            //A node feature is initialised to null.
            Node majorNode = null;
            try
            {
                //Clears the list of the added features and the deleted features.
                AddedFeatures.Clear();
                DeletedFeatures.Clear();

                //Clears the selection of the scenario local layer.
                _map.ArcMap.ClearSelection();

                //nodetype initalised
                if (nodeType != null)
                    _nodeType = nodeType;
                _sewageType = sewageType;

                IFeature flowPath;

                //If the point lies on a flowpath then a node is created at the point value and inserted in the graph.
                if ((majorNode = CreateInsertMajorNodeFeature(point, null, out flowPath)) != null)
                {
                    string fromVertex = flowPath.Value[_fromNodeIndex].ToString();

                    // The downstream edge is taken before the upstream nodes are created, because
                    // that step can add nodes to the graph.
                    FlowPathEdge downStreamMajorNodeEdge = FindDownStreamMajorNodeEdge(fromVertex, majorNode);
                    CreateUpstreamNodes(FindUpstreamMajorNodeEdges(fromVertex, majorNode).ToList(), majorNode, fromVertex);

                    //A check is made to return the Flowpath edge of the downstream node
                    if (downStreamMajorNodeEdge != null)
                    {
                        //If the edge is available then the major upstream node is created using the edge.
                        CreateUpstreamNodes(FindUpstreamMajorNodeEdges(downStreamMajorNodeEdge.Source,
                            downStreamMajorNodeEdge.InMajorNode.FirstOrDefault()).ToList(), downStreamMajorNodeEdge.InMajorNode.FirstOrDefault(), downStreamMajorNodeEdge.Source);
                    }
                    CreateChannels();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return majorNode;
        }

        /// <summary>
        /// Merges major node into one
        /// </summary>
        /// <param name="majorNodes"></param>
        /// <param name="upstreamChannels"></param>
        /// <param name="downstreamNode"></param>
        public void MergeMajorNodes(List<Node> majorNodes, List<Link> upstreamChannels, Node downstreamNode)
        {
            // The downstream node survives the merge. The others are removed from every edge, so
            // the channel rebuild spans the gap.
            majorNodes.Remove(downstreamNode);
            //Removes the individual edges from the source, node
            foreach (var edge in _flowPathGraph.Edges)
            {
                foreach (var node in majorNodes)
                {
                    edge.InMajorNode.Remove(node);
                }
            }
            AddedFeatures.Add(downstreamNode);  // Added downstream node to added features
            DeletedFeatures.AddRange(majorNodes);
            DeletedFeatures.AddRange(upstreamChannels);
            CreateChannels(false, false);
            // The downstream node was only listed so that CreateChannels would reconnect it, and
            // it is not reported as newly added.
            AddedFeatures.Remove(downstreamNode);
        }

        #endregion public Methods

        #region private Methods

        private FlowPathEdge FindDownStreamMajorNodeEdge(string startVertex, Node node)
        {
            //This method is used to returns the downstream edge
            FlowPathEdge majorNodeEdge = null, edge;
            string vertex = startVertex;
            // If the node is not the last one on its own edge, the next node downstream lies on
            // this same edge. In that case the start edge itself is returned. When the node is
            // absent, IndexOf is -1, so this branch is also taken for any edge that is not empty.
            if (_flowPathGraph.OutEdges(vertex).FirstOrDefault().InMajorNode.IndexOf(node)
                < _flowPathGraph.OutEdges(vertex).FirstOrDefault().InMajorNode.Count - 1)
            {
                return _flowPathGraph.OutEdges(vertex).FirstOrDefault();
            }

            // Otherwise the search follows the single outgoing edge downstream until it reaches an
            // edge that carries a major node. The start edge is excluded. The result is null when
            // the walk runs off the end of the network.
            while ((edge = _flowPathGraph.OutEdges(vertex).FirstOrDefault()) != null)
            {
                //Condition to check if it the downstream edge of not
                if (edge.Source != startVertex && edge.InMajorNode.Count > 0)
                {
                    majorNodeEdge = edge;
                    break;
                }
                vertex = edge.Target;
            }
            return majorNodeEdge;
        }

        //This method is used to return the upwstream edge
        private IEnumerable<FlowPathEdge> FindUpstreamMajorNodeEdges(string startVertex, Node node)
        {
            List<string> vertices = new List<string>();
            vertices.Add(startVertex);
            // A node with another node before it on the same edge has its upstream neighbour on
            // that edge, so only that edge is yielded.
            if (_flowPathGraph.OutEdges(startVertex).FirstOrDefault().InMajorNode.IndexOf(node) > 0)
            {
                yield return _flowPathGraph.OutEdges(startVertex).FirstOrDefault();
                yield break;
            }

            // This is a breadth-first walk up the in-edges. Each branch stops at the first edge
            // that holds a major node, and all other sources are expanded further. The walk keeps
            // no visited set, so it assumes the flowpath network has no cycles.
            while (vertices.Count > 0)
            {
                List<string> currentVertices = new List<string>(vertices);
                vertices.Clear();

                foreach (var vertex in currentVertices)
                {
                    foreach (var edge in _flowPathGraph.InEdges(vertex))
                    {
                        // The start vertex is excluded as a source, so the walk can never stop on
                        // the node's own edge.
                        if (edge.Source != startVertex && edge.InMajorNode.Count > 0)
                        {
                            yield return edge;
                        }
                        else
                            vertices.Add(edge.Source);
                    }

                }
            }
        }

        private Node FindDownstreamMajorNodeFeature(string startVertex, FlowPathEdge edge, Node currentMajorNode)
        {
            Node downstream = null;
            int index = 0;
            //Sets the value of the major node

            if (edge.InMajorNode.Count > 0)
            {
                // When the edge starts below the start vertex, the downstream neighbour is the
                // first node on that edge. When it is the node's own edge, the neighbour is the
                // node that follows it in the list.
                if (startVertex != edge.Source)
                {
                    downstream = edge.InMajorNode.FirstOrDefault();
                }
                else if ((index = edge.InMajorNode.IndexOf(currentMajorNode) + 1) < edge.InMajorNode.Count)
                {
                    downstream = edge.InMajorNode[index];
                }
            }
            return downstream;
        }

        private Node FindUpstreamMajorNodeFeature(FlowPathEdge edge, string endVertex, Node currentMajorNode)
        {
            Node upstream = null;
            int index = 0;
            if (edge.InMajorNode.Count > 0)
            {
                // This mirrors FindDownstreamMajorNodeFeature. On an edge further upstream the
                // nearest node is the last one. On the node's own edge it is the entry just before
                // it.
                if (edge.Source != endVertex)
                {
                    upstream = edge.InMajorNode.LastOrDefault();
                }
                else if ((index = edge.InMajorNode.IndexOf(currentMajorNode) - 1) >= 0)
                {
                    upstream = edge.InMajorNode[index];
                }
            }
            return upstream;
        }

        private IEnumerable<FlowPathEdge> GetPathBetweenMajorNodes(string fromVertex, string toVertex)
        {
            // Every edge costs 1, so the Dijkstra search finds the path with the fewest flowpath
            // features, not the shortest length.
            Func<FlowPathEdge, double> edgeCost = (FlowPathEdge e) => 1.0;
            TryFunc<string, IEnumerable<FlowPathEdge>> tryGetPaths;
            // When both nodes lie on the same vertex's edge, the path is just that one outgoing
            // edge.
            if (fromVertex == toVertex)
            {
                yield return _flowPathGraph.OutEdge(fromVertex, 0);
                yield break;
            }
            tryGetPaths = _flowPathGraph.ShortestPathsDijkstra(edgeCost, fromVertex);
            IEnumerable<FlowPathEdge> path;

            // An unreachable or null target yields no edges. The caller then leaves the polyline
            // empty.
            if (toVertex != null && tryGetPaths(toVertex, out path))
            {
                foreach (var edge in path)
                {
                    yield return edge;
                }
            }
            yield break;
        }

        private IPolyline GetPolylinePath(string fromVertex, string toVertex, Node fromFeature, Node toFeature, bool isChannelStraight)
        {
            IPolyline polyline = new PolylineClass();
            object missing = Type.Missing;

            ISpatialReference spatialReference = (_map.GetLocalLayer(typeof(Conduit)).ArcLayer as IGeoDataset).SpatialReference;
            if (isChannelStraight == false)
            {
                List<FlowPathEdge> straightPathEdges = GetPathBetweenMajorNodes(fromVertex, toVertex).ToList();
                IGeometryCollection multiGeometry = (new GeometryBagClass()) as IGeometryCollection;
                if (straightPathEdges.Count > 0)
                {
                    foreach (var edge in straightPathEdges)
                    {
                        IGeometry geometry = _flowPathLayer.FeatureClass.GetFeature(edge.OID).ShapeCopy;
                        geometry.Project(spatialReference);
                        multiGeometry.AddGeometry(geometry, ref missing, ref missing);
                    }

                    (polyline as ITopologicalOperator).ConstructUnion(multiGeometry as IEnumGeometry);
                    polyline.Project(spatialReference);
                    polyline = polyline.GetSubCurve(fromFeature.Geometry as IPoint, toFeature.Geometry as IPoint);
                }
            }
            else
            {
                // The points are cloned so that projecting them here does not move the nodes' own
                // geometry.
                IPoint fromPoint = (fromFeature.Geometry as IClone).Clone() as IPoint;
                IPoint toPoint = (toFeature.Geometry as IClone).Clone() as IPoint;
                fromPoint.Project(spatialReference);
                toPoint.Project(spatialReference);
                (polyline as IPointCollection).AddPoint(fromPoint, ref missing, ref missing);
                (polyline as IPointCollection).AddPoint(toPoint, ref missing, ref missing);
                polyline.Project(spatialReference);
            }
            return polyline;
        }

        private void CreateUpstreamNodes(List<FlowPathEdge> upstreamMajorNodeVertices, Node downstream, string toFlowPathVertex)
        {
            IFeature divertFeature;

            List<FlowPathEdge> paths = new List<FlowPathEdge>();

            foreach (var vertex in upstreamMajorNodeVertices)
            {
                paths.AddRange(GetPathBetweenMajorNodes(vertex.Source, toFlowPathVertex));
            }

            // Where two or more upstream paths share a target vertex, the flowpaths converge
            // there. A node is inserted at the start of the outgoing flowpath so that the
            // confluence gets its own node.
            foreach (var group in paths.Distinct().GroupBy(item => item.Target))
            {
                if (group.Count() > 1)
                {
                    IFeature nextFeature = _flowPathLayer.FeatureClass.GetFeature(_flowPathGraph.OutEdge(group.First().Target, 0).OID);
                    CreateInsertMajorNodeFeature((nextFeature.Shape as IPolyline).FromPoint, null, out divertFeature);
                }
            }
        }

        private void CreateChannels(bool createDownStreamFeature = true, bool deleteChannels = true)
        {
            // The keys are "fromId|toId" pairs. They stop the same channel from being created
            // twice when both ends are in AddedFeatures.
            HashSet<string> dictNodes = new HashSet<string>();
            FlowPathEdge downStreamMajorNodeEdge;
            Node neighbourNode;

            //Finds the flowpath feature at which each added node was created and connects it to its neighbouring major nodes
            foreach (Node majorNode in AddedFeatures.OfType<Node>().Distinct().ToList())
            {
                IFeature flowPath = GISFunctions.GetFeaturePointBelongsOn(majorNode.Geometry as IPoint, _flowPathLayer as FeatureLayerClass, _map.ArcMap);
                string fromVertex = flowPath.Value[_fromNodeIndex].ToString();
                string toVertex = flowPath.Value[_toNodeIndex].ToString();

                foreach (var edge in FindUpstreamMajorNodeEdges(fromVertex, majorNode))
                {
                    if ((neighbourNode = FindUpstreamMajorNodeFeature(edge, fromVertex, majorNode)) != null)
                    {
                        if (deleteChannels)
                        {
                            foreach (Link link in _map.Scenario.Glyphs.OfType<Link>())
                            {
                                // Links leaving the neighbour are marked for deletion because the
                                // new channel replaces them. Pairs that have already been rebuilt
                                // in this pass are left alone.
                                if (link.ParentGlyphs.Contains(neighbourNode) && !dictNodes.Contains(link.FromNode.Id + "|" + link.ToNode.Id))
                                {
                                    DeletedFeatures.Add(link);
                                }
                            }
                        }
                        if (dictNodes.Add(neighbourNode.Id + "|" + majorNode.Id))
                        {
                            CreateMajorChannel(neighbourNode, majorNode, GetPolylinePath(edge.Source, toVertex,
                                neighbourNode, majorNode, IsChannelStraight), GetDeletedFeaturesFromNode(neighbourNode));
                        }
                    }
                }

                if (createDownStreamFeature)
                {
                    if ((downStreamMajorNodeEdge = FindDownStreamMajorNodeEdge(fromVertex, majorNode)) != null)
                    {
                        neighbourNode = FindDownstreamMajorNodeFeature(fromVertex, downStreamMajorNodeEdge, majorNode);
                        if (neighbourNode != null && dictNodes.Add(majorNode.Id + "|" + neighbourNode.Id))
                        {
                            CreateMajorChannel(majorNode, neighbourNode, GetPolylinePath(fromVertex, downStreamMajorNodeEdge.Target,
                                majorNode, neighbourNode, IsChannelStraight), GetDeletedFeaturesToNode(neighbourNode));
                        }
                    }
                }
            }
        }

        private Link GetDeletedFeaturesToNode(Node majorNode)
        {
            // The downstream old channel is found among the links entering the neighbour. If the
            // neighbour has no incoming links, the most recently deleted link is used as the
            // attribute template.
            if (majorNode.ParentGlyphs.Count > 0)
            {
                return DeletedFeatures.OfType<Link>().Intersect(majorNode.ParentGlyphs.OfType<Link>()).FirstOrDefault();
            }
            return DeletedFeatures.OfType<Link>().LastOrDefault();
        }

        private Link GetDeletedFeaturesFromNode(Node majorNode)
        {
            return DeletedFeatures.OfType<Link>().Intersect(majorNode.ChildGlyphs.OfType<Link>()).FirstOrDefault();
        }
        #endregion

        #region local Methods

        private Node CreateInsertMajorNodeFeature(IPoint point, Node nodeFeature, out IFeature flowPath)
        {
            string fromVertex;
            bool featureAdded = false;
            flowPath = null;

            //This checks if the point falls on a flow path feature.
            if ((flowPath = GISFunctions.GetFeaturePointBelongsOn(point, _flowPathLayer as FeatureLayerClass, _map.ArcMap)) != null) // If it is none -> not in the flowpath, it does not belong
            {
                foreach (var addedFeature in AddedFeatures)
                {
                    // This skips creating a second node at a point already added in this
                    // operation.
                    if (addedFeature.Geometry is IPoint && (addedFeature.Geometry as IPoint).Compare(point) == 0)
                    {
                        featureAdded = true;
                    }
                }

                // A new node is created only when none was passed in, no node of this type lies
                // within 0.002 of the point, and none was just added there. Otherwise an existing
                // node is only registered on the edge.
                if (nodeFeature == null && GISFunctions.GetNearestFeatureCloseToPoint(point, (FeatureLayerClass)_map.GetLocalLayer(_nodeType).ArcLayer, _map.ArcMap, 0.002, "") == null && featureAdded == false)
                {
                    if (_demRasterLayer != null)
                    {
                        point.Project(((IGeoDataset)_demRasterLayer).SpatialReference);
                    }
                    nodeFeature = Activator.CreateInstance(_nodeType) as Node;

                    nodeFeature.Geometry = point;
                    nodeFeature.Scenario = _map.Scenario;
                    nodeFeature.NHYD = nodeFeature.Name = nodeFeature.GetDefaultPrefix() + (IsDummyNode ? "Dummy_" : "") + _map.Scenario.NextHydrographNumber();
                    nodeFeature.Delineate = true;
                    nodeFeature.SystemType = _sewageType;

                    if (IsDummyNode)
                    {
                        nodeFeature.Comments = Properties.Resources.ADDFEATURE_DUMMYNODE;
                    }
                    // Ground level and invert are both taken from the DEM. This line reads
                    // LayerDEM directly, so it assumes a DEM is loaded.
                    nodeFeature.GroundLevel = nodeFeature.InvertEl = ((_map.LayerDEM.ArcLayer as IRasterLayer).Raster).IdentifyPixelValue(point.X, point.Y);

                    nodeFeature.SetPropertyValue("MaxDepth", _defaultCurbHeight);
                    nodeFeature.SetPropertyValue("Inlet", 0);

                    nodeFeature.X = point.X;
                    nodeFeature.Y = point.Y;
                    AddedFeatures.Add(nodeFeature);
                }
                if (nodeFeature != null)
                {
                    fromVertex = flowPath.Value[_fromNodeIndex].ToString();

                    // The node is recorded on the outgoing edge of the flowpath's FROM vertex,
                    // ordered by distance along that flowpath.
                    _flowPathGraph.OutEdge(fromVertex, 0).AddMajorNode(nodeFeature, (flowPath.Shape as IPolyline));
                }
            }
            return nodeFeature;
        }

        /// <summary>
        /// Creates a channel between two nodes, taking the attributes of the old feature when given.
        /// </summary>
        private Link CreateMajorChannel(Node fromNode, Node toNode, IPolyline channelGeometry, Link oldFeature = null)
        {
            Link tempLink = GlyphFactory.CreateGlyphInstance(typeof(Conduit), _map.Scenario.NextHydrographNumber(), _map.Scenario, null) as Link;
            if (oldFeature != null)
            {
                channelGeometry.Project((_map.GetLocalLayer(oldFeature).ArcLayer as IGeoDataset).SpatialReference);
                Guid tempGuid = tempLink.Id;
                string tempNHYD = tempLink.NHYD;
                // Attributes are copied from the old channel, but the new link keeps the fresh Id
                // and NHYD, so it does not clash with the link it replaces.
                tempLink = oldFeature.Clone() as Link;
                tempLink.Id = tempGuid;
                tempLink.NHYD = tempNHYD;
            }
            else
            {
                channelGeometry.Project((_map.GetLocalLayer(typeof(Conduit)).ArcLayer as IGeoDataset).SpatialReference);
            }
            tempLink.Geometry = channelGeometry;

            if (_sewageType != SewageType.Blank && oldFeature == null)
            {
                tempLink.SystemType = _sewageType;
            }

            fromNode.AddLink(tempLink, false, null);
            tempLink.AddLink(toNode, false, null);

            // When a node has an Outlet below it, the channel end uses the node's Top instead of
            // its invert.
            tempLink.SetPropertyValue("UpStreamInvert", (fromNode.ChildGlyphs.OfType<Outlet>().Count() > 0 ? fromNode.Top : fromNode.InvertEl));
            tempLink.SetPropertyValue("DownStreamInvert", (toNode.ChildGlyphs.OfType<Outlet>().Count() > 0 ? toNode.Top : toNode.InvertEl));
            tempLink.SetPropertyValue("Length", channelGeometry.Length);
            tempLink.Scenario = _map.Scenario;

            AddedFeatures.Add(tempLink);
            return tempLink;
        }

        /// <summary>
        /// Splits a channel in two at the new node.
        /// </summary>
        private void SplitMajorChannel(Link channel, Node newNode)
        {
            IFeature channelFeature = (_map.GetLocalLayer(channel).ArcLayer as IFeatureLayer).FeatureClass.GetFeature(_map.GetFeatureOID(channel));
            Node fromNode = channel.ParentGlyphs[0] as Node, toNode = channel.ChildGlyphs[0] as Node;
            newNode.Geometry.Project(((FeatureLayerClass)_map.GetLocalLayer(channel).ArcLayer).SpatialReference);
            IPoint fromPoint = fromNode.Geometry as IPoint;
            double length = Math.Round((channel.Geometry as IPolyline).Length, 4);
            IPolyline firstPortionPolyline = new PolylineClass(),
                       secondPortionPolyline = new PolylineClass();
            bool rightSide;
            int newPartIndex, newSegmentIndex;
            IPolyline tempFeature = channelFeature.ShapeCopy as IPolyline;
            tempFeature.SplitAtPoint(newNode.Geometry as IPoint, true, true, out rightSide, out newPartIndex, out newSegmentIndex);
            (firstPortionPolyline as IPointCollection).AddPointCollection((tempFeature as IGeometryCollection).get_Geometry(0) as IPointCollection);
            (secondPortionPolyline as IPointCollection).AddPointCollection((tempFeature as IGeometryCollection).get_Geometry(1) as IPointCollection);
            // The two split parts are ordered so that the first one starts at the upstream node.
            // Without this the halves would be joined to the wrong ends.
            if (firstPortionPolyline.FromPoint.X != fromPoint.X || firstPortionPolyline.FromPoint.Y != fromPoint.Y)
            {
                IPolyline swap = firstPortionPolyline;
                firstPortionPolyline = secondPortionPolyline;
                secondPortionPolyline = swap;
            }

            Conduit tempConduit = CreateMajorChannel(fromNode, newNode, firstPortionPolyline, channel) as Conduit;
            if (tempConduit != null && tempConduit.SystemType != SewageType.Overland && channel is Conduit)
            {
                // Find the Invert value for the node feature that is being created using linear increment concept
                newNode.InvertEl = Math.Round((channel as Conduit).UpStreamInvert + ((channel as Conduit).DownStreamInvert - (channel as Conduit).UpStreamInvert) * firstPortionPolyline.Length / length, 4);
                if (fromNode.GroundLevel != 0 && toNode.GroundLevel != 0)
                {
                    //Find the ground level value of the node feature that is being created using linear increment concept.
                    newNode.GroundLevel = Math.Round(fromNode.GroundLevel.Value + (toNode.GroundLevel.Value - fromNode.GroundLevel.Value) * firstPortionPolyline.Length / length, 4);
                    if (newNode is Junction)
                    {
                        (newNode as Junction).MaxDepth = Math.Round(newNode.GroundLevel.Value - newNode.InvertEl, 4);
                    }
                }
                else if (fromNode is Junction && toNode is Junction && (fromNode as Junction).MaxDepth != 0 && (toNode as Junction).MaxDepth != 0)
                {
                    //Assigns a max depth value to the node feature based on its being created using a linear incrementation principle.
                    newNode.SetPropertyValue("MaxDepth", Math.Round((fromNode as Junction).MaxDepth + ((toNode as Junction).MaxDepth - (fromNode as Junction).MaxDepth) * firstPortionPolyline.Length / length, 4));
                }
                //Find the length of each section of the link feature splitted by the node feature
                tempConduit.Length = Math.Round((channel as Conduit).Length * firstPortionPolyline.Length / length, 4);

                //Assigns the Up-Stream invert value for the first portion of the link splitted by the node feature
                tempConduit.UpStreamInvert = (channel as Conduit).UpStreamInvert;
                //Assigns the down-Stream invert value for the first portion of the link splitted by the node feature
                tempConduit.DownStreamInvert = newNode.InvertEl;
            }
            tempConduit = CreateMajorChannel(newNode, toNode, secondPortionPolyline, channel) as Conduit;
            if (tempConduit != null && tempConduit.SystemType != SewageType.Overland && channel is Conduit)
            {   //Find the length of each section of the link feature splitted by the node feature
                // The second part gets the remaining share of the old length. For example, 100 m
                // scaled by (100 − 30) / 100 gives 70 m.
                tempConduit.Length = Math.Round((channel as Conduit).Length * (length - firstPortionPolyline.Length) / length, 4);
                //Assigns the down-Stream invert value for the second portion of the link splitted by the node feature
                tempConduit.DownStreamInvert = (channel as Conduit).DownStreamInvert;
                //Assigns the Up-Stream invert value for the second portion of the link splitted by the node feature
                tempConduit.UpStreamInvert = newNode.InvertEl;
            }
        }
        #endregion

        #region Combining an edge of the graph with a node

        private class FlowPathEdge : Edge<string>
        {
            public int OID;
            public List<Node> InMajorNode = new List<Node>();
            public FlowPathEdge(string source, string target, int oid)
                : base(source, target)
            {
                OID = oid;
            }

            /// <summary>
            /// Adds major node to the list, ordered by distance along the flowpath
            /// </summary>
            /// <param name="feature"></param>
            public void AddMajorNode(Node feature, IPolyline flowPathGeometry)
            {
                int index;
                // The distance is measured along this edge's own polyline. If the geometry passed
                // in is not the feature behind this edge, the ordering does not hold.
                double distance = flowPathGeometry.GetDistanceAlong(feature.Geometry as IPoint);

                // This is a linear insertion. A node at the same distance as an existing entry
                // goes after it, so equal distances keep the order in which they were added.
                for (index = 0; index < InMajorNode.Count; index++)
                {
                    if (distance < flowPathGeometry.GetDistanceAlong(InMajorNode[index].Geometry as IPoint))
                        break;
                }
                InMajorNode.Insert(index, feature);
            }
        }
        #endregion
    }
}
