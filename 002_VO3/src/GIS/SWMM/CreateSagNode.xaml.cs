/*
 * Lets the user choose a sag area on the map and drop a storage node on the flow path by clicking,
 * with CreateSagNodeViewModel holding the selection and the storage curve. The constructor
 * registers a point-capture callback. A click near a sag polygon of another group selects that
 * group and recalculates the curve. Any other click that snaps to the flow-path layer inserts a
 * node once a sag is selected. Closing clears the capture state and sets the GIS tool back to
 * None.
 */
using System.Diagnostics;
using System.Linq;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Curves;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;

namespace VO3.GIS.SWMM
{
    using global::GIS.BusinessObjects;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using VO3.BusinessObjects;
    using VO3.BusinessObjects.GIS;
    using VO3.BusinessObjects.Extention;
    using System.Windows.Interop;
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using Properties;
    using ThirdParty.Logger;


    /// <summary>
    /// Interaction logic for CreateSagNode.xaml
    /// </summary>
    public partial class CreateSagNode : Window {
        
        private readonly GeometryCaptureEvents _gisGeometryCaptureEvent;

        public CreateSagNodeViewModel ViewModel { get; set; }
        /// <summary>
        /// Becomes true when SagCalculator_Closing runs.
        /// </summary>
        public bool IsClosed { get; set; } 

        public CreateSagNode(GenericMap map, GeometryCaptureEvents gisGeometryCaptureEvent) {
            try {
                ViewModel = new CreateSagNodeViewModel(map);
                InitializeComponent();
                _datagrid.SetupDataGridColumns(typeof (StorageCurveEntry));
                if (ViewModel.SelectedSagFeature != null) {
                    ViewModel.CalculateSag.Execute(null);
                }

                _gisGeometryCaptureEvent = gisGeometryCaptureEvent;
                // Leftover capture state is cleared before the new callback is registered.
                _gisGeometryCaptureEvent.CleanUpVariables();
                _gisGeometryCaptureEvent.CapturePoint(
                    delegate(IGeometry point, IFeature from, IFeature to) {
                        if (ViewModel.LayerSag != null) {
                            // Both lookups use a tolerance of 1 around the clicked point: one
                            // finds the nearest sag polygon, the other finds a point snapped to
                            // the flow-path layer.
                            IFeature sagFeature = GISFunctions.GetNearestFeatureCloseToPoint(point as IPoint, ViewModel.LayerSag.ArcLayer as FeatureLayerClass, map.ArcMap, 1, "");
                            IPoint potentialNodeLocation = GISFunctions.GetPointSnappedToLayer(point as IPoint, map.LayerFlowPath.ArcLayer as FeatureLayerClass, map.ArcMap, 1);
                            // A polygon whose FID_MULTIP differs from the current UniqueFID
                            // switches the selection; a click on the current group or away from
                            // any sag polygon falls through to node placement.
                            if (sagFeature != null && Convert.ToInt32(sagFeature.Value[ViewModel.UniqueFIDIndex]) != ViewModel.UniqueFID) {
                                ViewModel.SelectedSagFeature = sagFeature;
                                ViewModel.CalculateSag.Execute(null);
                            } else {
                                // A click that does not snap to the flow path does nothing.
                                if (potentialNodeLocation != null) {
                                    if (ViewModel.SelectedSagFeature != null) {
                                        ViewModel.InsertStorageNode(potentialNodeLocation);
                                    } else {
                                        MessageBox.Show(this, VO3.Properties.Resources.CREATESAGNODE_E_SELECTSAGAREABEFORENODE, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                            }
                        } else {
                            MessageBox.Show(this, VO3.Properties.Resources.CREATESAGNODE_E_SAGLAYER, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }, false, false);

            } catch(Exception exception) {
                Logger.Log.Debug(exception);
            }
        }



        private void SagCalculator_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            try {
                _gisGeometryCaptureEvent.CleanUpVariables();
                IsClosed = true;
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.SetCurrentTool(GISViewModel.ToolType.None);
            } catch (Exception exception) {
                Logger.Log.Debug(exception);
            }
        }
    }
}
