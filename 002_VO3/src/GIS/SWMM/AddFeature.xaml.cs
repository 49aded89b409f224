/*
 * A WPF window for adding drainage network features: the user picks a category (node or link), an
 * object type and a sewage type, then map input creates the features. CreateNode snaps a clicked
 * point to the flow-path layer when there is one and passes it to a CreateMajorNode helper, then
 * records what the helper added or deleted as one undoable command. CreateLink needs FromFeature
 * set first; it builds a two-point polyline from FromFeature to the given node, connects both ends
 * and keeps the link only if the user confirms the property editor. The selected category, object
 * type and sewage type live in static fields, so they carry over between instances of the window.
 * Closing the window resets the current GIS tool to none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VALRENO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.Windows.PropertyEditor;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for AddFeature.xaml
    /// </summary>
    public partial class AddFeature : Window, INotifyPropertyChanged
    {
        #region Constructor

        public AddFeature(Scenario scenario)
        {
            _scenario = scenario;
            _createMajorNode = new CreateMajorNode(_scenario.GISMap);

            // Each category gets its own ordered type list; the first entry (Junction for nodes,
            // Conduit for links) is what ObjectTypes picks when no object type is selected yet.
            _objectTypes.Add(HydraulicType.Node, new List<Type>());
            _objectTypes.Add(HydraulicType.Link, new List<Type>());

            _objectTypes[HydraulicType.Node].Add(typeof (Junction));
            _objectTypes[HydraulicType.Node].Add(typeof (Divider));
            _objectTypes[HydraulicType.Node].Add(typeof (StorageUnit));
            _objectTypes[HydraulicType.Node].Add(typeof (Outfall));

            _objectTypes[HydraulicType.Link].Add(typeof (Conduit));
            _objectTypes[HydraulicType.Link].Add(typeof (Weir));
            _objectTypes[HydraulicType.Link].Add(typeof (Pump));
            _objectTypes[HydraulicType.Link].Add(typeof (Orifice));
            _objectTypes[HydraulicType.Link].Add(typeof (Outlet));

            // With no flow-path layer there is nothing to snap onto, so channels are drawn
            // straight and ForceOnFlowPath is switched off; left on, CreateNode would never create
            // anything, because its unsnapped branch requires ForceOnFlowPath to be false.
            if (_scenario.GISMap.LayerFlowPath == null)
            {
                CreateMajorNode.IsChannelStraight = true;
                ForceOnFlowPath = false;
            }
            

            InitializeComponent();
            
        }
        #endregion

        #region Public Methods 
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion
        
        #region Private Methods

		private Dictionary<HydraulicType, List<Type>> _objectTypes = new Dictionary<HydraulicType, List<Type>>();

		/// <summary>
		/// Returns the stored list for the current category itself, not a copy, or a new empty list
		/// for a category without one, such as Subcatchment.
		/// </summary>
		public List<Type> ObjectTypes
		{
			get
			{
				var objectTypes = new List<Type>();
				if (_objectTypes.ContainsKey(SelectedHydraulicType))
				{
					objectTypes = _objectTypes[SelectedHydraulicType];
					// Side effect of reading: with no object type chosen, the first type of the
					// category is selected and announced. For example, switching from Node to Link
					// clears the selection and then lands on Conduit.
					if (SelectedObjectType == null)
					{
						SelectedObjectType = objectTypes[0];
						OnPropertyChanged("SelectedObjectType");
					}
				}
				return objectTypes;
			}
		}

        /// <summary>
        /// Selected Type; Link or Node.
        /// </summary>
        public HydraulicType SelectedHydraulicType
        {
            get { return _selectedHydraulicType; }
            set
            {
                // A real change of category drops the start node of a pending link and the object
                // type, so the next ObjectTypes read re-selects a default from the new list;
                // setting the same value keeps both.
                if (_selectedHydraulicType != value)
                {
                    FromFeature = null;
                    SelectedObjectType = null;
                }
                
                _selectedHydraulicType = value;
                // These notifications are raised even when the value did not change, so bound
                // controls re-read the list and the enable flags on every set.
                OnPropertyChanged("ObjectTypes");
                OnPropertyChanged("EnableObjectSewageType");
                OnPropertyChanged("IsNodeSelected");
            }
        }

        /// <summary>
        /// Selected Object, i.e Junction, Conduit etc
        /// </summary>
        public Type SelectedObjectType
        {
            get { return _selectedObjectType; }
            set
            {
                _selectedObjectType = value;
            }
        }

        /// <summary>
        /// These static fields are shared by every AddFeature window, so a reopened window starts
        /// with the previous choices.
        /// </summary>
        private static HydraulicType _selectedHydraulicType;
        private static SewageType _selectedSewageType = SewageType.Blank;
        private Scenario _scenario;
        private CreateMajorNode _createMajorNode;

        private static Type _selectedObjectType;

        /// <summary>
        /// Selected Sewage Type. Sanitary, Storm or Universal.
        /// </summary>
        public SewageType SelectedSewageType
        {
            get { return _selectedSewageType; }
            set { _selectedSewageType = value; }
        }

        /// <summary>
        /// The Node instance from which a link will be drawn to another Node.
        /// </summary>
        public Node FromFeature { get; set; }

        /// <summary>
        /// Enable the sewage type drop list.
        /// </summary>
        public bool EnableObjectSewageType
        {
            // Sewage type can be chosen for every category except Subcatchment.
            get { return SelectedHydraulicType != HydraulicType.Subcatchment; }
        }

        /// <summary>
        /// Enable Major Widgets.
        /// </summary>
        public bool IsNodeSelected
        {
            get { return SelectedHydraulicType == HydraulicType.Node; }
        }

        /// <summary>
        /// Should the Major Node be created on a flowpath?
        /// </summary>
        public bool ForceOnFlowPath { get; set; }

        /// <summary>
        /// Is there a current flow path layer?
        /// </summary>
        public bool HasFlowPathLayer
        {
            get { return _scenario.GISMap.LayerFlowPath != null; }
        }

        /// <summary>
        /// Is the form closed?
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// Marks the window closed and clears the active GIS tool; any failure is only logged, so
        /// closing is not cancelled.
        /// </summary>
        private void AddFeatureScreen_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                IsClosed = true;
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.SetCurrentTool(
                    GISViewModel.ToolType.None, null);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private void bnClearSelection_Click(object sender, RoutedEventArgs e)
        {
            _scenario.ClearSelectedGlyphs();
        }


        /// <summary>
        /// Create a node. Either on a flow path or by it's own.
        /// </summary>
        /// <param name="point"></param>
        public void CreateNode(IPoint point)
        {
            try
            {
                // featureLocation stays null when there is no flow-path layer or the snap with
                // tolerance 0.002 finds nothing; in that case the raw point is used only if
                // ForceOnFlowPath is off.
                IPoint featureLocation = null;
                if (_scenario.GISMap.LayerFlowPath != null)
                {
                    featureLocation = GISFunctions.GetPointSnappedToLayer(point,
                                                                              _scenario.GISMap.LayerFlowPath.ArcLayer as
                                                                              FeatureLayerClass,
                                                                              _scenario.GISMap.ArcMap,
                                                                              0.002);
                }

                if (featureLocation != null)
                {
                    _createMajorNode.GenerateNode(featureLocation, false, true, null, SelectedObjectType,
                                                  SelectedSewageType);
                }
                else if (!ForceOnFlowPath)
                {
                    _createMajorNode.CreateMajorNodeFeature(point, SelectedObjectType, SelectedSewageType);
                }

                // An undo entry is made only when the helper reports added or deleted features;
                // deleted ones are included so undo can restore them.
                if (_createMajorNode.AddedFeatures.Count > 0 || _createMajorNode.DeletedFeatures.Count > 0)
                {
                    UndoRedo undoRedo = _scenario.UndoRedo;
                    var addModifyNode = new InsertRemoveGlyphsCommand(_scenario, _createMajorNode.AddedFeatures,
                                                                      _createMajorNode.DeletedFeatures);
                    addModifyNode.Name = "Create Major Node/Link(s)";
                    // A false return from InsertUndoRedo means the command was not recorded, and
                    // the user sees the create error message.
                    if (!undoRedo.InsertUndoRedo(addModifyNode, true))
                    {
                        MessageBox.Show(Properties.Resources.CREATEMAJORNODE_E_CREATE,
                                        Properties.Resources.ADDFEATURE_TITLE,
                                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }
            }
            catch (Exception exception)
            {
                // All errors are logged and swallowed, so a failed click leaves the window open
                // for another attempt.
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Create a link between the two selected node instances.
        /// </summary>
        /// <param name="toFeature"></param>
        public void CreateLink(Node toFeature)
        {
            // linkInstance stays null unless both end nodes are present, in which case the dialog
            // and wiring below are skipped.
            Link linkInstance = null;
            try
            {
                if (FromFeature != null && toFeature != null)
                {
                    var scenario = _scenario as ScenarioSWMM;
                    //create a new glyph on the appropriate layer. i.e. Subcatchment, Node or Link.
                    linkInstance = GlyphFactory.CreateGlyphInstance(SelectedObjectType, _scenario.NextHydrographNumber(), _scenario) as Link;
                    // The geometry is built before UpdateGeometryData so the link's derived data
                    // comes from the new polyline.
                    linkInstance.Geometry = GenerateLinkGeometry(toFeature);
                    linkInstance.UpdateGeometryData();
                    // Assign the link's node properties to eachother
                    if (scenario != null && scenario.SwmmOptions.LinkOffsets == LinkOffsets.Depth)
                    {
                        // Only for SWMM scenarios whose link offsets are measured as depth: the
                        // end nodes' invert elevations are copied into the link's upstream and
                        // downstream inverts.
                        linkInstance.SetPropertyValue("UpStreamInvert", FromFeature.InvertEl);
                        linkInstance.SetPropertyValue("DownStreamInvert", toFeature.InvertEl);
                    }
                    linkInstance.SystemType = _selectedSewageType;
                }

                if (linkInstance != null)
                {
                    var windowProperties = new WPGEditor(linkInstance);
                    windowProperties.Owner = Application.Current.MainWindow;
                    windowProperties.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    // Both connections are made before the property dialog opens; on cancel they
                    // are removed again, so the nodes are left as they were.
                    FromFeature.AddLink(linkInstance, false, null);
                    linkInstance.AddLink(toFeature, false, null);
                    // ShowDialog returns true only when the editor is confirmed; only then is the
                    // link recorded through an undoable insert.
                    if (windowProperties.ShowDialog().Value)
                    {
                        if (!_scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, linkInstance), true))
                        {
                            MessageBox.Show(Properties.Resources.ADDFEATURE_E_CREATELINK,
                                            Properties.Resources.ADDFEATURE_TITLE,
                                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                    else
                    {
                        //if they don't save the properties remove the link
                        FromFeature.DeleteLink(linkInstance);
                        linkInstance.DeleteLink(toFeature);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        /// <summary>
        /// Generate the link's geometry
        /// </summary>
        /// <param name="toFeature"></param>
        /// <returns></returns>
        private IGeometry GenerateLinkGeometry(Node toFeature)
        {
            // The spatial reference comes from the local layer that holds SelectedObjectType, so
            // the new polyline matches the layer the link belongs to.
            Scenario scenario = _scenario;
            IGeoDataset tempGeoDataset =
                (IGeoDataset)((GenericLayer) scenario.GISMap.GetLocalLayer(SelectedObjectType)).ArcLayer;
            ISpatialReference spatialReference = tempGeoDataset.SpatialReference;

            // The node points are cloned before projecting, so the nodes' own geometries are not
            // changed.
            var fromNode = ((IClone)FromFeature.Geometry).Clone() as IPoint;
            var toNode = ((IClone)toFeature.Geometry).Clone() as IPoint;
            fromNode.Project(spatialReference);
            toNode.Project(spatialReference);
            var polyline = new PolylineClass();
            polyline.AddPoint(fromNode);
            polyline.AddPoint(toNode);
            polyline.Project(spatialReference);

            return polyline;
        }

        /// <summary>
        /// Raises PropertyChanged for the given name; it does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
