/*
 * Models a map layer of polyline connectors between two model items, keyed by a ConnectorType that
 * also names the layer. ArcLayer builds the ArcGIS feature layer lazily, the first time it is read
 * while the parent map's scenario has GIS. The build uses the CoordinateSystem getter, which falls
 * back to the global spatial reference setting. The static helpers pick the connector type for a
 * parent and child glyph, and list the types a scenario offers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VO3.BusinessObjects.GIS.Geometry.CoordinateSystem;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using ESRI.ArcGIS.Carto;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects.SWMM.Hydrology;
using ESRI.ArcGIS.Geodatabase;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.Properties;

namespace VO3.BusinessObjects.GIS.Layer
{
    /// <summary>
    /// Represents a line connection which connects two other items together
    /// </summary>
    [DataContract]
    public class ConnectorLayer : GenericLayer
    {
        /// <summary>
        /// Serialized; the constructor uses it as the default layer name, and it becomes the
        /// feature class name when the ArcGIS layer is built.
        /// </summary>
        [DataMember]
        private ConnectorType _connectorType;
        public ConnectorType ConnectorType
        {
            get { return _connectorType; }
            set { _connectorType = value; }
        }

        public ShapeTypes ShapeType
        {
            get { return ShapeTypes.Polylines; }
        }

        public override ILayer ArcLayer
        {
            get
            {
                try
                {
                    // Built once: a stored layer is reused, and with no parent map, no scenario or
                    // no GIS it stays null. An existing Name wins over the ArcGIS default;
                    // otherwise the generated name is copied back.
                    if (ParentMap != null && ParentMap.Scenario != null && ParentMap.Scenario.HasGIS && _arcLayer == null)
                    {
                        // The feature class gets no extra attribute fields, and its spatial
                        // reference comes through the CoordinateSystem getter, so the global
                        // fallback applies.
                        _arcLayer = GISFunctions.AddFeatureLayerClass(ParentMap.Workspace, ShapeType, _connectorType.ToString(), new List<Tuple<string, string, esriFieldType>>(), CoordinateSystem.ArcObject);
                        if (_arcLayer != null)
                        {
                            if (!String.IsNullOrEmpty(Name))
                                _arcLayer.Name = Name;
                            else
                                Name = _arcLayer.Name;

                            _arcLayer.Visible = Visible;
                            SetupSymbolRenderer();
                            GISFunctions.CollapseLayerLegendGroup(_arcLayer);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the getter returns whatever is stored, possibly
                    // null, instead of throwing.
                    Logger.Log.Debug(ex);
                }

                return _arcLayer;

            }
            set
            {
                SetModified(_arcLayer, value);
                _arcLayer = value;
                OnPropertyChanged("ArcLayer");
            }
        }

        public override BaseCoordinateSystem CoordinateSystem
        {
            get
            {
                // The fallback is stored, so later reads return the same object.
                if (_coordinateSystem == null)
                    _coordinateSystem = Settings.Singleton.SpatialReference;

                return _coordinateSystem;
            }
            set
            {
                SetModified(this, "CoordinateSystem", _coordinateSystem, value);
                _coordinateSystem = value;
                // Reading ArcLayer here may build the layer, using the value just stored; a null
                // value passes null as the spatial reference.
                GISFunctions.ChangeSpatialReference(ArcLayer, value != null ? _coordinateSystem.ArcObject : null);
                OnPropertyChanged("CoordinateSystem");
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorLayer" /> class.
        /// </summary>
        /// <param name="genericMap">The generic map.</param>
        public ConnectorLayer(GenericMap genericMap, ConnectorType connectorType)
            : base(genericMap)
        {
            _connectorType = connectorType;
            Name = _connectorType.ToString();
        }

        public static ConnectorType GetConnectorType(Glyph parent, Glyph child)
        {
            // Checks run in order and the first match wins. A HydroGraph parent gives
            // CatchmentLine whatever the child is, and the other cases need a Node child. Anything
            // unmatched stays Connector, so a CatchBasin parent with a non-Node child returns
            // Connector.
            var type = ConnectorType.Connector;
            try
            {
                if (parent is HydroGraph)
                {
                    type = ConnectorType.CatchmentLine;
                }
                else if (parent is CatchBasin && child is Node)
                {
                    type = ConnectorType.CatchBasinLine;
                }
                else if (parent is Subcatchment && child is Node)
                {
                    type = ConnectorType.CatchmentLine;
                }
                else if (parent is DelineationNode && child is Node)
                {
                    type = ConnectorType.DelineationNodeLine;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return type;
        }

        public static IEnumerable<ConnectorType> GetConectorTypes(Scenario scenario)
        {
            // Yielded lazily: Connector and CatchmentLine for any scenario, including null, and
            // the two extra line types only for SWMM scenarios.
            yield return ConnectorType.Connector;
            yield return ConnectorType.CatchmentLine;
            if (scenario is ScenarioSWMM)
            {
                yield return ConnectorType.CatchBasinLine;
                yield return ConnectorType.DelineationNodeLine;
            }
        }
    }
}
