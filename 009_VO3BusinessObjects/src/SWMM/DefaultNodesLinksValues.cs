/*
 * Stores nine defaults for nodes and links: invert, maximum depth and ponded area for nodes,
 * conduit length and roughness, flow units, pipe shape, routing method and force main equation.
 * Each property has a [DataMember] backing field, and the field initializer, where there is one,
 * gives the starting value. Setters report the old and new value to SetModified, store the value,
 * then call OnPropertyChanged. The grid layout follows PropertyOrder, not declaration order, so
 * the three node properties (0 to 2) come before the conduit ones.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Like the prefix class, this relies on SetModified and OnPropertyChanged provided through
    /// VALRENOObject.
    /// </summary>
    public class DefaultNodesLinksValues : VALRENOObject
    {
        #region [Properties]
        /// <summary>
        /// Starts at 400.0 when an instance is constructed. Nothing here rejects zero or negative
        /// lengths.
        /// </summary>
        [DataMember]
        private double _conduitLength = 400.0;
        /// <summary>
        /// Order 3 places this right after the three node properties. No property uses order 4, so
        /// roughness comes next at 5.
        /// </summary>
        [DisplayName("Conduit Length")]
        [Description("Conduit Length Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(3)]
        public double ConduitLength
        {
            get { return _conduitLength; }
            set
            {
                // The old value is read before the assignment below, so SetModified sees both
                // values. The same order holds in every setter in this class.
                SetModified(_conduitLength, value);
                _conduitLength = value;
                OnPropertyChanged("ConduitLength");
            }
        }

        [DataMember]
        private double _conduitRoughness = 0.01;
        [DisplayName("Conduit Roughness")]
        [Description("Conduit Roughness Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(5)]
        public double ConduitRoughness
        {
            get { return _conduitRoughness; }
            set
            {
                SetModified(_conduitRoughness, value);
                _conduitRoughness = value;
                OnPropertyChanged("ConduitRoughness");
            }
        }

        [DataMember]
        private SWMMUnits _flowUnits = SWMMUnits.CMS;
        [DisplayName("Flow Units")]
        [Description("Flow Units Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(6)]
        public SWMMUnits FlowUnits
        {
            get { return _flowUnits; }
            set
            {
                SetModified(_flowUnits, value);
                _flowUnits = value;
                OnPropertyChanged("FlowUnits");
            }
        }

        /// <summary>
        /// This is declared after the conduit and flow-unit fields, but it appears first in the
        /// grid because its PropertyOrder is 0.
        /// </summary>
        [DataMember]
        private double _nodeInvert = 0.0;
        [DisplayName("Node Invert")]
        [Description("Node Invert Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(0)]
        public double NodeInvert
        {
            get { return _nodeInvert; }
            set
            {
                SetModified(_nodeInvert, value);
                _nodeInvert = value;
                OnPropertyChanged("NodeInvert");
            }
        }

        /// <summary>
        /// There is no initializer, so this starts at 0.0. That is the same value NodeInvert and
        /// NodePondedArea set explicitly.
        /// </summary>
        [DataMember]
        private double _nodeMaxDepth;
        [DisplayName("Node Max Depth")]
        [Description("Node Max Depth Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(1)]
        public double NodeMaxDepth
        {
            get { return _nodeMaxDepth; }
            set
            {
                SetModified(_nodeMaxDepth, value);
                _nodeMaxDepth = value;
                OnPropertyChanged("NodeMaxDepth");
            }
        }

        /// <summary>
        /// Order 2 ends the node group. Together with orders 0 and 1, the three node defaults
        /// appear above ConduitLength at 3.
        /// </summary>
        [DataMember]
        private double _nodePondedArea = 0.0;
        [DisplayName("Node Ponded Area")]
        [Description("Node Ponded Area Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(2)]
        public double NodePondedArea
        {
            get { return _nodePondedArea; }
            set
            {
                SetModified(_nodePondedArea,value);
                _nodePondedArea = value;
                OnPropertyChanged("NodePondedArea");
            }
        }

        [DataMember]
        private PipeShape _pipeShape = VO3.BusinessObjects.SWMM.PipeShape.CIRCULAR;
        [DisplayName("Pipe Shape")]
        [Description("Shape of the pipe")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(8)]
        public PipeShape PipeShape
        {
            get { return _pipeShape; }
            set 
            {
                // This is the only setter in the class that calls the four-argument SetModified,
                // passing the owning object and the property name as well as the old and new
                // shape.
                SetModified(this, "PipeShape", _pipeShape, value);
                _pipeShape = value;
                OnPropertyChanged("PipeShape");
            }
        }

        /// <summary>
        /// Starts as RoutingModel.KinematicWave. Order 9 follows PipeShape at 8, and no property
        /// uses order 7.
        /// </summary>
        [DataMember]
        private RoutingModel _routingMethod = RoutingModel.KinematicWave;
        [DisplayName("Routing Method")]
        [Description("Routing Method Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(9)]
        public RoutingModel RoutingMethod
        {
            get { return _routingMethod; }
            set 
            {
                SetModified(_routingMethod, value);
                _routingMethod = value;
                OnPropertyChanged("RoutingMethod");
            }
        }

        /// <summary>
        /// There is no initializer, so the default is whichever ForceMainEquation member has the
        /// underlying value zero.
        /// </summary>
        [DataMember]
        private ForceMainEquation _forceMainEquation;
        [DisplayName("Force Main Equation")]
        [Description("Force Main Equation Default")]
        [System.ComponentModel.Category("Parameter")]
        [PropertyOrder(10)]
        public ForceMainEquation ForceMainEquation
        {
            get { return _forceMainEquation; }
            set
            {
                SetModified(_forceMainEquation, value);
                _forceMainEquation = value;
                OnPropertyChanged("ForceMainEquation");
            }
        }
        #endregion
    }
}
