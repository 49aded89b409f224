/*
 * Works out how much of each subcatchment is impervious, using roof polygons and other chosen
 * layers. It can also create small, directly connected roof subcatchments, each drained to a storm
 * conduit. CalculateExecute runs the steps in order. First, when a roof layer is set,
 * CreateDirectlyConnectedSubcatchment groups roofs by their nearest storm conduit, and
 * CreateSubcatchmentPolygon builds one square subcatchment per group. Groups of more than one roof
 * also get connection lines in a new roof-line shapefile. The new glyphs go into one undo entry.
 * UpdateCatchmentImperviousness then intersects every ordinary subcatchment with each selected
 * layer to cut its area and set its percent imperviousness.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using ESRI.ArcGIS.esriSystem;
using GIS.BusinessObjects;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;

namespace VO3.GIS.SWMM
{
    public class CatchmentPerviousCalculationViewModel : ViewModelBase
    {
        #region Member variable/s

        /// <summary>
        /// Backing field for RoofLayer. Assign through the property so RoofLayerAttributes is
        /// rebuilt for the new layer.
        /// </summary>
        private GenericLayer _roofLayer;
        /// <summary>
        /// Layers intersected with each subcatchment. The roof layer gets the roof-specific
        /// reduction only when it has also been added here, because UpdateCatchmentImperviousness
        /// walks this collection and compares each entry with RoofLayer.
        /// </summary>
        private ObservableCollection<GenericLayer> _selectedLayers = new ObservableCollection<GenericLayer>();
        private ObservableCollection<string> _roofLayerAttributes = new ObservableCollection<string>();
        /// <summary>
        /// Subcatchments created by the current CalculateExecute run. The list is replaced on every
        /// run and handed to the undo command.
        /// </summary>
        private List<Glyph> _addedFeatures;
        private CreateMajorNode _createMajorNode;
        private RelayCommand _addLayer;
        private RelayCommand _outputFolder;

        #endregion

        #region Properties
        /// <summary>
        /// Gets the map from which the selected layers are read from.
        /// </summary>
        public GenericMap Map
        {
            get
            {
                // Read through the singleton on every access, so it always follows the currently
                // active scenario.
                return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap;
            }
        }

        /// <summary>
        /// Gets the observable collection of the selected layers.
        /// </summary>
        public ObservableCollection<GenericLayer> SelectedLayers
        {
            get { return _selectedLayers; }
        }

        /// <summary>
        /// Gets the observable collection of the selected roof layer attributes.
        /// </summary>
        public ObservableCollection<string> RoofLayerAttributes
        {
            get { return _roofLayerAttributes; }
        }

        /// <summary>
        /// Gets or sets the selected roof layer.
        /// </summary>
        public GenericLayer RoofLayer
        {
            set
            {
                _roofLayer = value;
                GetRoofLayerAttributes();
            }
            get { return _roofLayer; }
        }

        /// <summary>
        /// Gets or sets the layer to be removed from the analysis.
        /// </summary>
        public GenericLayer LayerToRemoved { get; set; }

        /// <summary>
        /// Gets or sets the selected layer that will be added in the analysis.
        /// </summary>
        public GenericLayer SelectedLayer { get; set; }

        /// <summary>
        /// Gets or sets the attribute of the percent connection of the roof layer.
        /// </summary>
        public string RoofPercentConnectionAttribute { get; set; }

        /// <summary>
        /// Gets or sets the attribute of the id of the roof layer.
        /// </summary>
        public string RoofIdAttribute { get; set; }

        /// <summary>
        /// Gets or sets the boolean indicating whether driveway area is assumed.
        /// </summary>
        public bool IsAssumedDriveway { get; set; }

        /// <summary>
        /// Gets or sets the attribute of the residential roof layer.
        /// </summary>
        public string ResidentialRoofAttribute { get; set; }

        /// <summary>
        /// Gets or sets the driveway area as a percent of the roof area.
        /// </summary>
        public double PercentRoofToDriveway { get; set; }

        /// <summary>
        /// Gets or sets the output file path where the created shapefile will be saved.
        /// </summary>
        public string OutputFilePath { get; set; }
        #endregion

        #region Constructor
        public CatchmentPerviousCalculationViewModel()
        {
            // Defaults the shapefile folder to the current project directory until the user picks
            // another one.
            OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the instance of the command for adding layer.
        /// </summary>
        public ICommand AddLayerCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance.
                if (_addLayer == null)
                    _addLayer = new RelayCommand(param => AddLayerExecute());

                return _addLayer;
            }
        }

        /// <summary>
        /// Adds the selected layer to the analysis.
        /// </summary>
        private void AddLayerExecute()
        {
            try
            {
                // A null selection is ignored, and a layer already in the list is not added a
                // second time.
                if (SelectedLayer != null)
                {
                    if (!SelectedLayers.Contains(SelectedLayer))
                        SelectedLayers.Add(SelectedLayer);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gets the instance of the command getting the folder where the created shapefile is to be saved.
        /// </summary>
        public ICommand OutputFolderCommand
        {
            get
            {
                if (_outputFolder == null)
                    _outputFolder = new RelayCommand(param => OutputFolderExecute());
                return _outputFolder;
            }
        }

        /// <summary>
        /// Opens the dialog for selecting the folder to which the shapefile will be saved.
        /// </summary>
        private void OutputFolderExecute()
        {
            try
            {
                // The current path seeds the dialog, and whatever the dialog returns replaces it.
                // The change notification lets a bound view show the new folder.
                OutputFilePath = FileDialogs.OpenFolderDialog(OutputFilePath);
                OnPropertyChanged("OutputFilePath");
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Perform when calculation executes.
        /// </summary>
        public void CalculateExecute()
        {
            try
            {
                // create scratch area
                var tempScratchWorkspace = GISFunctions.OpenScratchWorkspace();
                // Spatial reference of the Subcatchment layer. The roof-line shapefile and the
                // scratch polygon classes are created with it, so their geometry lines up with the
                // subcatchments.
                var spatialReference = ((Map.TypeLayerMap[typeof(Subcatchment).Name] as GenericLayer).ArcLayer as IGeoDataset).SpatialReference;

                _addedFeatures = new List<Glyph>();

                // Without a roof layer, no subcatchments or roof lines are created. The undo entry
                // is still inserted with an empty list, and the imperviousness update still runs.
                if (RoofLayer != null)
                {
                    _createMajorNode = new CreateMajorNode(Map);
                    IFeatureLayer catchmentRoofLineLayer = CreateNewCatchmentRoofLineLayer(spatialReference);

                    CreateDirectlyConnectedSubcatchment(catchmentRoofLineLayer);
                }

                // Inserted before the imperviousness update. The new subcatchments carry
                // IsRoofDirectlyConnected = 1, so that update skips them.
                Map.Scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(Map.Scenario, _addedFeatures, null), true);

                UpdateCatchmentImperviousness(Map, tempScratchWorkspace, spatialReference);
                // Reached only when every earlier step finished without throwing.
                MessageBox.Show(Properties.Resources.CATCHMENTPERVIOUSNESSCALCULATION_SUCCESSFUL);
            }
            catch (Exception ex)
            {
                // Any failure is only logged at debug level, and no message is shown. Work done
                // before the failing step, such as created shapefile features, is left in place.
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Removes the selected layer from the analysis.
        /// </summary>
        public void RemoveLayer()
        {
            if (LayerToRemoved != null)
            {
                SelectedLayers.Remove(LayerToRemoved);
            }
        }

        private IFeatureLayer CreateNewCatchmentRoofLineLayer(ISpatialReference spatialReference)
        {
            // The file name is fixed, so every run targets the same shapefile inside the chosen
            // output folder.
            IFeatureClass fClass = GISFunctions.CreateFeatureClass(OutputFilePath, "catchtmentRoofLine.shp", esriGeometryType.esriGeometryPolyline, "", "DISABLED", "DISABLED", spatialReference);
            IField field = new FieldClass();
            IFieldEdit fieldEdit = (IFieldEdit)field;
            // The prefixed name has to match the one CreateRoofCatchmentLineFeatures looks up when
            // it writes roof IDs.
            fieldEdit.Name_2 = "Roof_" + RoofIdAttribute;
            fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;

            fClass.AddField(field);
            // Loaded as a layer object for writing features, and separately registered with the
            // map below so it shows up there.
            IFeatureLayer catchmentRoofLineLayer = (IFeatureLayer)GISFunctions.LoadEsriLayer(OutputFilePath + "\\catchtmentRoofLine.shp");

            // add layer to map
            Map.AddImportedLayer(OutputFilePath + "\\catchtmentRoofLine.shp", null);

            return catchmentRoofLineLayer;
        }

        /// <summary>
        /// Creates the directly connected subcatchment.
        /// </summary>
        /// <param name="catchementRoofLineLayer"></param>
        private void CreateDirectlyConnectedSubcatchment(IFeatureLayer catchementRoofLineLayer)
        {
            // create directly connected subcatchment
            FeatureLayer roofLineFeatureLayer = RoofLayer.ArcLayer as FeatureLayer;

            // Maps each storm conduit to the OIDs of the roofs that drain to it. One subcatchment
            // is later built per key.
            Dictionary<Conduit, List<int>> channelRoofList = new Dictionary<Conduit, List<int>>();

            List<IFeature> lineFeatures = GISFunctions.GetFeatures(roofLineFeatureLayer, "", false).ToList();

            Conduit conduit;
            int fieldIndex = roofLineFeatureLayer.FeatureClass.FindField(RoofPercentConnectionAttribute);
            FeatureLayerClass channelFeauteLayer = (Map.GetLocalLayer(typeof(Conduit)) as GenericLayer).ArcLayer as FeatureLayerClass;

            // Called once on the conduit layer, before the nearest-feature searches in the loop
            // below.
            GISFunctions.GetFeatureIndex(channelFeauteLayer);

            foreach (IFeature roofFeature in lineFeatures)
            {
                // Only roofs with a connection percent above zero take part. A value of 0 or less
                // leaves the roof out of every group.
                if (Convert.ToDouble(roofFeature.Value[fieldIndex]) > 0)
                {
                    // Searches from the roof polygon's centroid and considers only conduits whose
                    // SewerType is 'Storm'. The matching feature is turned back into its Conduit
                    // glyph.
                    conduit = Map.GetGlyph(GISFunctions.GetNearestFeature(channelFeauteLayer, (roofFeature.Shape as IArea).Centroid, "SewerType = 'Storm'")) as Conduit;

                    if (channelRoofList.ContainsKey(conduit))
                    {
                        channelRoofList[conduit].Add(roofFeature.OID);
                    }
                    else
                    {
                        channelRoofList.Add(conduit, new List<int>() { roofFeature.OID });
                    }
                }
            }

            Subcatchment directImperviousSub;
            List<Subcatchment> directImperviousSubsCreated = new List<Subcatchment>();

            // Builds one candidate subcatchment per conduit. Groups below the area threshold
            // return null and are dropped.
            foreach (Conduit channel in channelRoofList.Keys)
            {
                if ((directImperviousSub = CreateSubcatchmentPolygon(channel, channelRoofList[channel], catchementRoofLineLayer)) != null)
                {
                    directImperviousSubsCreated.Add(directImperviousSub);
                }
            }

            // Only subcatchments that were actually created are recorded for the undo entry.
            _addedFeatures.AddRange(directImperviousSubsCreated);
        }

        private Subcatchment CreateSubcatchmentPolygon(Conduit channel, List<int> roofOIDs, IFeatureLayer catchementRoofLineLayer)
        {
            Subcatchment directImperv = null;
            IPolygon polygon = null;
            IPoint centroid;
            double imperviousArea = 0;

            // Index of the percent-connection field, used to weight each roof's area by the share
            // of it that is connected.
            int fieldIndex = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.FindField(RoofPercentConnectionAttribute);
            IFeature roofLineFeature;

            // create subcatchments
            if (roofOIDs.Count > 1)
            {
                // Loads roof 0 on the first pass, then unions in roof i+1 on each pass. With 3
                // roofs: i=0 takes roof 0 and adds roof 1, and i=1 adds roof 2, so every roof is
                // included once.
                for (int i = 0; i < roofOIDs.Count - 1; i++)
                {
                    if (i == 0)
                    {
                        roofLineFeature = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(roofOIDs[0]);

                        polygon = roofLineFeature.ShapeCopy as IPolygon;
                        // Connected area is roof area times percent/100. For example, a 200 roof
                        // at 50 gives 100, and a 100 roof at 100 adds 100, for a total impervious
                        // area of 200.
                        imperviousArea = (roofLineFeature.ShapeCopy as IArea).Area * (Convert.ToDouble(roofLineFeature.Value[fieldIndex]) / 100);

                    }
                    roofLineFeature = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(roofOIDs[i + 1]);
                    polygon = (polygon as ITopologicalOperator).Union(roofLineFeature.ShapeCopy) as IPolygon;
                    imperviousArea += (roofLineFeature.ShapeCopy as IArea).Area * (Convert.ToDouble(roofLineFeature.Value[fieldIndex]) / 100);
                }

                // The centroid of the merged roof shape becomes the location of the new
                // subcatchment and the end point of every connection line.
                centroid = (polygon as IArea).Centroid;

                // create directly connected subcatchment lines
                CreateRoofCatchmentLineFeatures(roofOIDs, centroid, catchementRoofLineLayer);
            }
            else
            {
                // A single roof uses its own centroid, and no connection lines are drawn for it.
                roofLineFeature = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(roofOIDs[0]);
                centroid = (roofLineFeature.Shape as IArea).Centroid;
                imperviousArea = (roofLineFeature.ShapeCopy as IArea).Area * (Convert.ToDouble(roofLineFeature.Value[fieldIndex]) / 100);
            }

            // Groups whose connected area is under 5 produce no subcatchment. For example, one
            // roof of area 8 at 50 percent gives 4, so null is returned.
            if (imperviousArea >= 5)
            {
                object missing = Type.Missing;
                // A 10 by 10 square centred on the centroid. A centroid at (1000, 2000) gives
                // corners (995, 1995), (995, 2005), (1005, 2005) and (1005, 1995). The square only
                // marks a location: its Area is set separately from the roof total.
                IPolygon dcPolygon = new PolygonClass();
                IPoint point = new PointClass();
                point.X = centroid.X - 5;
                point.Y = centroid.Y - 5;

                (dcPolygon as IPointCollection).AddPoint(point, ref missing, ref missing);

                point = new PointClass();
                point.X = centroid.X - 5;
                point.Y = centroid.Y + 5;

                (dcPolygon as IPointCollection).AddPoint(point, ref missing, ref missing);

                point = new PointClass();
                point.X = centroid.X + 5;
                point.Y = centroid.Y + 5;

                (dcPolygon as IPointCollection).AddPoint(point, ref missing, ref missing);

                point = new PointClass();
                point.X = centroid.X + 5;
                point.Y = centroid.Y - 5;

                (dcPolygon as IPointCollection).AddPoint(point, ref missing, ref missing);

                // A new Subcatchment glyph, whose number comes from the scenario's
                // NextHydrographNumber.
                directImperv = GlyphFactory.CreateGlyphInstance(typeof(Subcatchment), Map.Scenario.NextHydrographNumber(), null, null) as Subcatchment;

                directImperv.Geometry = dcPolygon;
                // The area is the summed connected roof area, not the area of the square drawn
                // above.
                directImperv.Area = Math.Round(imperviousArea, 5);
                // Flag 1 marks this as a directly connected roof subcatchment, which
                // UpdateCatchmentImperviousness skips.
                directImperv.IsRoofDirectlyConnected = 1;
                directImperv.PercentSlope = 15;
                directImperv.PercentImperv = 100;

                point = new PointClass();
                point.X = centroid.X + 2.5;
                point.Y = centroid.Y - 2.5;

                // Links the subcatchment to the first entry of the conduit's ParentGlyphs.
                directImperv.AddLink(channel.ParentGlyphs[0], false, null);
            }
            // Null when the connected area was below the threshold. The caller checks for this
            // before collecting the result.
            return directImperv;
        }

        /// <summary>
        /// Updates the subcatchment imperviousness based on the intersection with selected layers.
        /// </summary>
        /// <param name="tempScratchWorkspace"></param>
        /// <param name="spatialReference"></param>
        private void UpdateCatchmentImperviousness(GenericMap map, IWorkspace tempScratchWorkspace, ISpatialReference spatialReference)
        {
            IFeatureLayer baseLayer;
            double pervPercentReduc;
            double pervArea;
            double pervReducedArea = 0;
            int indexRoofConn = -1;
            int indexResidential = -1;

            // Each subcatchment whose flag is 0 is processed on its own, with a fresh one-feature
            // scratch layer.
            foreach (var baseArea in map.Scenario.Glyphs.OfType<Subcatchment>())
            {
                if (baseArea.IsRoofDirectlyConnected == 0)
                {
                    // The pervious reduction accumulator is reset per subcatchment. The two field
                    // indexes, by contrast, keep their last values across subcatchments.
                    pervReducedArea = 0;

                    // create shpFile and store to temporary location
                    baseLayer = (IFeatureLayer)GISFunctions.LoadEsriLayer(tempScratchWorkspace.PathName + "\\" + GISFunctions.CreateFeatureClass(tempScratchWorkspace.PathName,
                    Path.GetFileNameWithoutExtension(Path.GetTempFileName()),
                    esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", spatialReference).AliasName);

                    // The subcatchment geometry is cloned into the scratch feature, so the scratch
                    // class never holds the glyph's own geometry object.
                    IFeature baseFeature = baseLayer.FeatureClass.CreateFeature();
                    baseFeature.Shape = (baseArea.Geometry as IClone).Clone() as IGeometry;
                    baseFeature.Store();

                    foreach (var layer in SelectedLayers)
                    {
                        // Every intersection is written to the same tempshp path and loaded at
                        // once, so each result is read before the next layer's intersection is
                        // made.
                        if (GISFunctions.Intersect(baseLayer, layer.ArcLayer as IFeatureLayer, tempScratchWorkspace.PathName + "\\tempshp"))
                        {
                            var intersectedLayer = GISFunctions.LoadEsriLayer(tempScratchWorkspace.PathName + "\\tempshp") as IFeatureLayer;

                            // Field indexes are looked up in the intersection output, because that
                            // is where the roof attributes are read from.
                            if (layer == RoofLayer)
                            {
                                indexRoofConn = intersectedLayer.FeatureClass.FindField(RoofPercentConnectionAttribute);
                                indexResidential = intersectedLayer.FeatureClass.FindField(ResidentialRoofAttribute);
                            }

                            foreach (var feature in GISFunctions.GetFeatures(intersectedLayer, string.Empty, true))
                            {
                                pervArea = ((IArea)feature.Shape).Area;

                                if (layer == RoofLayer) // if roof layer
                                {
                                    // Connection percent as a fraction, for example 40 becomes
                                    // 0.4.
                                    pervPercentReduc = Convert.ToDouble(feature.Value[indexRoofConn]) / 100;

                                    // For residential roofs (field value 1), when the driveway
                                    // option is on, the roof area is enlarged by the driveway
                                    // percent. For example, 100 at 20 percent becomes 120.
                                    if (IsAssumedDriveway && indexResidential != -1 && Convert.ToInt32(feature.Value[indexResidential]) == 1)
                                    {
                                        pervArea *= 1 + PercentRoofToDriveway / 100;
                                    }
                                    // The connected share is removed from the subcatchment area,
                                    // and the remainder counts toward the reduced pervious area.
                                    // With 120 and 0.4, the area falls by 48 and the accumulator
                                    // grows by 72.
                                    baseArea.Area = Math.Round(baseArea.Area - (pervArea * pervPercentReduc), 4);
                                    pervReducedArea += pervArea * (1 - pervPercentReduc);
                                }
                                else
                                    pervReducedArea += pervArea;
                            }
                        }
                    }
                    
                    // Percent is the accumulated area over the remaining area. For example, 1000
                    // reduced by 48 leaves 952, and 72 + 30 = 102 gives 102 / 952 × 100 = 10.7143.
                    // If the area has fallen to zero, the double division yields infinity or NaN
                    // instead of throwing.
                    baseArea.PercentImperv = Math.Round(((pervReducedArea / baseArea.Area)) * 100, 4);
                }
            }
        }

        /// <summary>
        /// Generates the possible roof layer attributes that can be used in the calculation.
        /// </summary>
        private void GetRoofLayerAttributes()
        {
            try
            {
                // The list is cleared first, so a null roof layer, or one that is not a feature
                // layer, leaves it empty.
                RoofLayerAttributes.Clear();

                if (_roofLayer != null)
                {
                    IFeatureLayer roofLayer;

                    if ((roofLayer = _roofLayer.ArcLayer as IFeatureLayer) != null)
                    {
                        // Every field name of the roof feature class is offered, in field order,
                        // for the ID, percent and residential selections.
                        for (int i = 0; i < roofLayer.FeatureClass.Fields.FieldCount; i++)
                        {
                            RoofLayerAttributes.Add(roofLayer.FeatureClass.Fields.Field[i].Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void CreateRoofCatchmentLineFeatures(List<int> roofOIDs, IPoint centroid, IFeatureLayer catchmentRoofLineLayer)
        {
            IFeature roofLineFeature;
            IPolyline polyline;
            object missing = Type.Missing;
            // The roof ID is read from the roof layer and written into the matching prefixed field
            // of the roof-line layer.
            int roofAttributeIndex = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.FindField(RoofIdAttribute);
            int catchmentRoofLineAttributeIndex = catchmentRoofLineLayer.FeatureClass.FindField("Roof_" + RoofIdAttribute);

            // One two-point line per roof, running from the roof's own centroid to the shared
            // group centroid.
            for (int i = 0; i < roofOIDs.Count; i++)
            {
                roofLineFeature = (RoofLayer.ArcLayer as IFeatureLayer).FeatureClass.GetFeature(roofOIDs[i]);
                IFeature catchmentLine = catchmentRoofLineLayer.FeatureClass.CreateFeature();

                polyline = new PolylineClass();

                (polyline as IPointCollection).AddPoint((roofLineFeature.Shape as IArea).Centroid, ref missing, ref missing);
                (polyline as IPointCollection).AddPoint(centroid, ref missing, ref missing);
                catchmentLine.Shape = polyline;
                catchmentLine.set_Value(catchmentRoofLineAttributeIndex, roofLineFeature.get_Value(roofAttributeIndex));

                // Each line is stored immediately, so lines already written stay in the shapefile
                // even if a later roof fails.
                catchmentLine.Store();
            }
        }

        #endregion
    }
}
