/*
 * Builds a tabular storage curve of depth against cumulative area from the polygons of a sag
 * layer, and inserts a storage unit node that carries it. Setting LayerSag looks up the FID_MULTIP
 * and GRIDCODE (or GRID_CODE) field indexes. Selecting a sag feature then loads every polygon that
 * shares its FID_MULTIP value. CalculateSag rebuilds Storage from those polygons, and
 * InsertStorageNode creates the node through one shared CreateMajorNode and records the change for
 * undo. The calls must come in that order, since each step reads what the one before stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using System.Collections.Generic;
using System.Windows.Input;
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;
using VO3.Properties;
using ThirdParty.Logger;
using CreateMajorNode = VO3.BusinessObjects.SWMM.Hydraulics.Nodes.CreateMajorNode;

namespace VO3.GIS.SWMM {
    public class CreateSagNodeViewModel : ViewModelBase {
        private ObservableCollection<StorageCurveEntry> _storage;


        
        private ImportedLayer _layerSag;
        /// <summary>
        /// Stays -1 until a sag feature is selected.
        /// </summary>
        private int _uniqueFID = -1;


        private List<IFeature> _sagFeatures;
        private IFeature _selectedSagFeature;


        /// <summary>
        /// Number of depth steps; starts at 10 and is raised to at least 2 when the curve is built.
        /// </summary>
        private int _level;

        private int _gridCodeIndex;
        private int _uniqueFidIndex;
        private CreateMajorNode _createMajorNode;

        public int Level {
            get { return _level; }
            set { _level = value; OnPropertyChanged("Level"); }
        }

        public ObservableCollection<StorageCurveEntry> Storage {
            get { return _storage ?? (_storage = new ObservableCollection<StorageCurveEntry>()); }
        }

        public GenericMap Map { get; set; }

        

        /// <summary>
        /// The getter drops a layer that is no longer among the map's layers and returns null. The
        /// setter rejects a layer missing either field by setting the property back to null.
        /// </summary>
        public ImportedLayer LayerSag {
            get {
                if (_layerSag != null && !Map.Layers.Contains(_layerSag)) {
                    _layerSag = null;
                }
                return _layerSag;
            }
            set {
                _layerSag = value;
                OnPropertyChanged("LayerSag");

                if (value != null) {
                    _uniqueFidIndex = ((IFeatureLayer)LayerSag.ArcLayer).FeatureClass.FindField("FID_MULTIP");
                    _gridCodeIndex = ((IFeatureLayer)LayerSag.ArcLayer).FeatureClass.FindField("GRIDCODE");
                    if (_gridCodeIndex == -1) {
                        _gridCodeIndex = ((IFeatureLayer)LayerSag.ArcLayer).FeatureClass.FindField("GRID_CODE");
                    }
                    if (_uniqueFidIndex == -1 || _gridCodeIndex == -1) {
                        LayerSag = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only a new, non-null feature reloads the group; setting null clears the selection but
        /// keeps UniqueFID and the loaded polygons.
        /// </summary>
        public IFeature SelectedSagFeature {
            get { return _selectedSagFeature; }
            set {
                if (value != null && value != _selectedSagFeature) {
                    UniqueFID = Convert.ToInt32(value.Value[_uniqueFidIndex]);
                    _sagFeatures = GISFunctions.GetFeatures((IFeatureLayer)LayerSag.ArcLayer, string.Format("FID_MULTIP = {0}", _uniqueFID), false).ToList();
                }
                _selectedSagFeature = value;
            }
        }

        public int UniqueFID {
            get { return _uniqueFID; }
            set { _uniqueFID = value; OnPropertyChanged("UniqueFID"); }
        }

        public int UniqueFIDIndex {
            get { return _uniqueFidIndex; }
        }

        /// <summary>
        /// One CreateMajorNode serves every insertion, and its AddedFeatures and DeletedFeatures
        /// feed the undo command.
        /// </summary>
        public CreateSagNodeViewModel(GenericMap map) {
            Map = map;
            _level = 10;
            _createMajorNode = new CreateMajorNode(map);
        }

        #region ICommands

        RelayCommand _calculateSag;
        public ICommand CalculateSag {
            get {
                return _calculateSag ?? (_calculateSag = new RelayCommand(param => this.CalculateSagExecute()));
            }
        }

        private void CalculateSagExecute() {
            try {
                if (_layerSag == null) {
                    System.Windows.MessageBox.Show(Resources.CREATESAGNODE_E_SAGLAYER, System.Windows.Application.Current.MainWindow.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }

                Storage.Clear();
                UpdateStorageCurve();
            } catch (Exception exception) {
                Logger.Log.Debug(exception);
            }
        }


        #endregion



        /// <summary>
        /// Storage must already hold a calculated curve. Its entries go into a new StorageCurve
        /// whose name gets the node's NHYD, the last entry's Depth becomes MaxDepth, and Top is
        /// InvertEl plus MaxDepth, e.g. 100 + 2.5 = 102.5. With Storage empty, Last throws and the
        /// exception is only logged.
        /// </summary>
        public void InsertStorageNode(IPoint point) {
            try {
                var node =
                    _createMajorNode.GenerateNode(
                        point, false, true, null, typeof(StorageUnit), SewageType.Combined)
                        as StorageUnit;
                var curve = new StorageCurve();
                curve.Collection = new ObservableCollection<StorageCurveEntry>(Storage);
                curve.Name = curve.Name+"-"+node.NHYD;
                (Map.Scenario as VO3.BusinessObjects.SWMM.ScenarioSWMM).AddCurves(curve);
                node.StorageCurve = curve;
                node.MaxDepth = curve.Collection.Last().Depth;
                node.Top = node.InvertEl + node.MaxDepth;
                node.StorageCurveMethod = StorageCurveMethod.Tabular;

                var undoRedo =  Map.Scenario.UndoRedo;
                var command = new InsertRemoveGlyphsCommand(Map.Scenario, _createMajorNode.AddedFeatures, _createMajorNode.DeletedFeatures);
                command.Name = "Insert Node";
                // A refused undo entry is reported with an error message.
                if ( !undoRedo.InsertUndoRedo(command, true) ) {
                    System.Windows.MessageBox.Show(Resources.CREATESAGNODE_E_INSERTNODE, Resources.CREATESAGNODE_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);   
                }

            } catch (Exception exception) {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Each polygon contributes its area, rounded to 3 decimals, at level GRIDCODE / 100. Row 0
        /// is a default entry, and rows 1 to Level get depths of i times the step (max - min) /
        /// (Level - 1). With Level 3 and levels 10 to 11, the step is 0.5 and rows 1 to 3 get
        /// depths 0.5, 1.0 and 1.5. If no feature was selected, _sagFeatures is null, the loop
        /// throws, and Storage stays empty after the logged exception.
        /// </summary>
        private void UpdateStorageCurve() {

            var min = Double.MaxValue;
            var max = Double.MinValue;
            double area, coli;
            var elemList = new List<Tuple<double, double>>();
            var runningArea = 0.0;
            try {

                foreach (IFeature feature in _sagFeatures) {
                    area = Math.Round(Convert.ToDouble((feature.Shape as IArea).Area), 3);
                    coli = Convert.ToDouble(feature.Value[_gridCodeIndex]) / 100;
                    min = Math.Min(min, coli);
                    max = Math.Max(max, coli);
                    elemList.Add(new Tuple<double, double>(coli, area));
                }
                Level = Math.Max(Level, 2);
                var rangeDepth = (max - min) / (Level - 1);


                Storage.Add(new StorageCurveEntry());
                for (int i = 1; i < Level + 1; i++) {
                    Storage.Add(
                        new StorageCurveEntry {
                            Depth = Math.Round(i * rangeDepth, 3),
                            Area = 0
                        });
                }

                // Example with Level 3, min 10 and step 0.5: level 11 gives (11 - 10) / 0.5 = 2
                // and lands in row 1; level 10.6 gives about 1.2, which rounds to 1 and lands in
                // row 2.
                foreach (var tuple in elemList) {
	                // The highest level goes to row 1 and the lowest to row Level, so lower
	                // polygons add to deeper rows. If all levels are equal the step is zero and
	                // every polygon goes to row Level.
	                Storage[rangeDepth > 0 ? Level - Convert.ToInt32(((tuple.Item1 - min)/rangeDepth)) : Level].Area += tuple.Item2;
                }

                // Turns row areas into running totals down the table, rounded to 3 decimals; with
                // row 0 at zero area, areas 50, 30 and 20 in rows 1 to 3 become 50, 80 and 100.
                foreach (var storage in Storage) {
                    storage.Area = runningArea = Math.Round(runningArea + storage.Area, 3);
                }
            } catch (Exception exception) {
                Logger.Log.Debug(exception);
            }
        }
    }
}
