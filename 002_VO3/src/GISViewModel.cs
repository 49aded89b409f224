/*
 * Drives the GIS map pane of one scenario. It builds an ArcGIS map control and a table-of-contents
 * control inside WinForms hosts, hooks ESRI commands and tools to them, and exposes lazily built
 * WPF RelayCommands. Each command clicks an ESRI command, switches the active map tool, or opens a
 * dialog. Drawing commands register callbacks on GISGeometryCaptureEvent that turn captured
 * geometry into glyphs and push them onto the scenario's undo stack. Engine editor events flow the
 * other way, copying selection and edited shapes onto glyphs. The constructor must run
 * InitializeMapControls before InitializeMapCommands, and SetCurrentTool is the single place where
 * tools change and capture state and modeless forms are torn down.
 */
using VALRENO;
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Xml;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Otthymo.LID;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.Otthymo.Utility;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.SWMM.Infiltration;
using VO3.GIS;
using VO3.GIS.Calculation;
using VO3.GIS.DEMReconditioning;
using VO3.GIS.SWMM;
using VO3.Windows;
using VO3.Windows.PropertyEditor;
using VO3.Windows.SWMM;
using ICommand = System.Windows.Input.ICommand;
using Logger = ThirdParty.Logger.Logger;

namespace VO3
{
    public partial class GISViewModel : PaneViewModel
    {
        #region Fields

        /// <summary>
        /// ESRI one-shot commands. Each is created and hooked to the map control with OnCreate in
        /// InitializeMapCommands, and the matching Execute method calls its OnClick, so these stay
        /// null until that method has run.
        /// </summary>
        private ESRI.ArcGIS.SystemUI.ICommand _fullExtentICommand;
        private ESRI.ArcGIS.SystemUI.ICommand _lastExtentICommand;
        private ESRI.ArcGIS.SystemUI.ICommand _nextExtentICommand;
        private ESRI.ArcGIS.SystemUI.ICommand _fixedZoomInICommand;
        private ESRI.ArcGIS.SystemUI.ICommand _fixedZoomOutICommand;
        private ESRI.ArcGIS.SystemUI.ICommand _findICommand;
        /// <summary>
        /// ESRI interactive tools handed to SetCurrentTool. The editing tool also serves as the map
        /// control's tool whenever CurrentTool is None.
        /// </summary>
        private ITool _editingEditTool;
        private ITool _identifyTool;
        private ITool _zoomInTool;
        private ITool _zoomOutTool;
        private ITool _zoomPanTool;
        private ITool _panTool;
        private ITool _mapMeasureTool;
        /// <summary>
        /// Public, and also passed to the GeometryCaptureEvents constructor in
        /// InitializeMapCommands, so the capture code, the Select command and outside callers all
        /// share this one selection tool instance.
        /// </summary>
        public ITool _selectionTool;
        /// <summary>
        /// Custom map tool built over this scenario's GISMap and made current by the AddLink
        /// command; it is hooked to the map control like the ESRI tools.
        /// </summary>
        private GIS.MapTools.AddLinkGlyphToolClass _addLinkGlyphTool;
        /// <summary>
        /// Backing fields for the lazily built RelayCommands below. Each is created on the first
        /// read of its property and reused afterwards, so every binding and menu item sees the same
        /// command object and the same can-execute logic.
        /// </summary>
        private RelayCommand _addLinkCommand;
        private RelayCommand _addLayerCommand;
        private RelayCommand _addBaseMapLayerCommand;
        private RelayCommand _addGroupLayerCommand;
        private RelayCommand _fullExtentCommand;
        private RelayCommand _lastExtentCommand;
        private RelayCommand _nextExtentCommand;
        private RelayCommand _fixedZoomInCommand;
        private RelayCommand _fixedZoomOutCommand;
        private RelayCommand _findFeatureCommand;
        private RelayCommand _identifyFeatureCommand;
        private RelayCommand _zoomInCommand;
        private RelayCommand _zoomOutCommand;
        private RelayCommand _zoomPanCommand;
        private RelayCommand _formulaMappingCommand;
        private RelayCommand _formulaMappingGetDataCommand;
        private RelayCommand _mapPanCommand;
        private RelayCommand _mapEditSelectCommand;
        private RelayCommand _mapSelectCommand;
        private RelayCommand _mapMeasureCommand;
        private RelayCommand _snapPointCommand;
        private RelayCommand _snapEdgeCommand;
        private RelayCommand _snapVertexCommand;
        private RelayCommand _snapEndPointCommand;
        private RelayCommand _snapMidPointCommand;
        private RelayCommand _snapIntersectionCommand;
        private RelayCommand _attributeTableCommand;
        private RelayCommand _addVertexCommand;
        private RelayCommand _removeVertexCommand;
        private RelayCommand _clipShapeFileCommand;
        private RelayCommand _clipRasterCommand;
        private RelayCommand _addGlyphCommand;
        /// <summary>
        /// True while AddGlyphCommandExecute is capturing a polygon or polyline.
        /// mapControl_OnMouseDown reads it so a right click during drawing does not open the
        /// context menu. Both the finish and the cancel callbacks set it back to false.
        /// </summary>
        private bool _isDrawing;
        private RelayCommand _generateSelectedPolygonAsCommand;
        private RelayCommand _subcatchmentCutCommand;
        private RelayCommand _generateDRMT;
        private RelayCommand _updateGeometryDataCommand;
        private RelayCommand _zoomToSchematicExtentCommand;
        private RelayCommand _updateGlyphCommand;
        private RelayCommand _mapLayerDetailsCommand;
        private RelayCommand _demReconditioningMassPointToRasterCommand;
        private RelayCommand _demReconditioningFillSinksCommand;
        private RelayCommand _demReconditioningMosaicCommand;
        private RelayCommand _demReconditioningBuildWallsCommand;
        private RelayCommand _demReconditioningCulvertConditioningCommand;
        private RelayCommand _demReconditioningInterpolateToRasterCommand;
        private RelayCommand _demReconditioningRasterCorrectionCommand;
        private RelayCommand _demReconditioningLidarFilteringCommand;
        private RelayCommand _demReconditioningCalculatorRasterCommand;
        private RelayCommand _rasterToPointCommand;
        private RelayCommand _rasterToPolygonCommand;
        private RelayCommand _rasterToPolylineCommand;
        private RelayCommand _pointToRasterCommand;
        private RelayCommand _polygonToRasterCommand;
        private RelayCommand _flowPathGenerationCommand;
        private RelayCommand _microDrainageFindSagsCommand;
        private RelayCommand _microDrainageAssignLayersCommand;
        private RelayCommand _microDrainageImportLayersCommand;
        private RelayCommand _microDrainageExportAsShapeFileCommand;
        private RelayCommand _microDrainageExportAsCSVCommand;
        /// <summary>
        /// Modeless forms are kept in fields so SetCurrentTool can close them when the tool
        /// changes; the add-feature, assign-catch-basin and sag-node forms below are held the same
        /// way.
        /// </summary>
        private FeatuerSelectionForm _featureSelectionForm;
        private AddFeature _addFeatureForm;
        private RelayCommand _microDrainageCreateFeatureCommand;
        /// <summary>
        /// Static, so the missing-DEM warning in MicroDrainageCreateFeatureExecute is shown at most
        /// once for all GISViewModel instances, until the ShownWarningMessage setter puts the flag
        /// back to false.
        /// </summary>
        private static bool _shownWarningMessage;
        private RelayCommand _microDrainageMergeMajorNodeCommand;
        private RelayCommand _createDelineationNodeCommand;
        private RelayCommand _microDrainageAddCatchBasinCommand;
        private AssignCatchBasinForm _assignCatchBasinForm;
        private RelayCommand _microDrainageAssignCatchBasinToNodeCommand;
        private RelayCommand _microDrainageCatchmentDelineationCommand;
        private RelayCommand _microDrainageAssignTransectChannelDemCrossSection;
        private CreateSagNode _createSagNode;
        private RelayCommand _microDrainageCreateSagNode;
        private RelayCommand _microDrainageAssignSanitaryStormGroundElevation;
        private RelayCommand _microDrainageGenerateCaptureCurveCommand;
        private RelayCommand _microDrainageMajorIrregularDepth;
        private RelayCommand _microDrainageCatchmentPerviousness;
        private RelayCommand _microDrainageCalculateCNNumber;
        private RelayCommand _microDrainageUpdateMapResults;
        private RelayCommand _microDrainageFloodPlainAnalysis;
        private RelayCommand _microDrainageInterpolateCrossSection;
        private RelayCommand _microDrainageInterpolateBetweenCrossSection;
        private RelayCommand _microDrainageInterpolateBreakLines;
        private RelayCommand _radarProcessingCommand;
        private RelayCommand _gisTEMPCommand;
        private RelayCommand _gisTEMP2Command;
        /// <summary>
        /// ESRI popup menus shown by tocControl_OnMouseUp: one for a layer row and one for the map
        /// row. CreateTocContextMenu builds both and hooks them to MapControl.
        /// </summary>
        private IToolbarMenu _tocLayerMenu;
        private IToolbarMenu _tocMapMenu;
        /// <summary>
        /// WPF context menu for the map, filled by CreateGISContextMenu and opened from
        /// mapControl_OnMouseDown on a right click.
        /// </summary>
        private ContextMenu _contextMenu;
        /// <summary>
        /// Backing value of CurrentTool; only SetCurrentTool writes it. A new instance starts at
        /// None because None is 0.
        /// </summary>
        private ToolType _currentTool;
        /// <summary>
        /// Set while the middle mouse button pans the display; the mouse move and mouse up handlers
        /// read and clear it.
        /// </summary>
        private bool _isPanning;
        /// <summary>
        /// Reentrancy guard for EngineEditEvents_OnVertexMoved, so the sketch update that handler
        /// makes is not handled again as a new vertex move.
        /// </summary>
        private bool _adjustingVertex;
        /// <summary>
        /// Scenario whose GIS map this pane shows. HasGIS and most commands read it without a null
        /// check.
        /// </summary>
        private Scenario _scenario;
        /// <summary>
        /// Last mouse position in map units, exposed through MapX and MapY for display.
        /// </summary>
        private double _mapX;
        private double _mapY;
        /// <summary>
        /// Static, so all panes share one engine editor. It is created on the first read of the
        /// EngineEditor property. AddPointToGeometry and the other sketch helpers use this field
        /// directly and rely on InitializeMapControls having already read the property through
        /// EngineEditEvents.
        /// </summary>
        private static IEngineEditor _engineEditor;

        #endregion

        #region Commands

        /// <summary>
        /// Lazy-command pattern used throughout this region. The getter builds the RelayCommand
        /// once, with an execute lambda and a can-execute lambda, and returns the cached instance
        /// on every later read.
        /// </summary>
        public ICommand AddLinkCommand
        {
            get
            {
                if (_addLinkCommand == null)
                {

                    _addLinkCommand = new RelayCommand(param => GISAddLinkExecute(),
                                                       param => GISAddLinkCanExecute());
                }
                return _addLinkCommand;
            }
        }

        /// <summary>
        /// Enabled only when the scenario has a GIS map. HasGIS reads the scenario directly, so it
        /// re-evaluates whenever WPF requeries can-execute.
        /// </summary>
        bool GISAddLinkCanExecute()
        {
            return HasGIS;
        }

        void GISAddLinkExecute()
        {
            // Hands the map control the custom add-link tool. Linking itself happens inside that
            // tool, not in this class.
            SetCurrentTool(GISViewModel.ToolType.AddLink, _addLinkGlyphTool);
        }

        public ICommand AddLayer
        {
            get
            {
                if (_addLayerCommand == null)
                {
                    _addLayerCommand = new RelayCommand(param => AddLayerExecute(),
                                                        param => GISAddLayerCanExecute());
                }
                return _addLayerCommand;
            }
        }

        bool GISAddLayerCanExecute()
        {
            return HasGIS;
        }

        /// <summary>
        /// Lets the user pick several files and adds them as imported layers. A picked geodatabase
        /// path is replaced by one path per feature class inside it, so a file geodatabase holding
        /// Roads and Parcels turns into '&lt;gdb path&gt;\Roads' and '&lt;gdb path&gt;\Parcels'
        /// before the layers are added.
        /// </summary>
        void AddLayerExecute()
        {
            List<string> fileNameList = ThirdParty.Controls.FileDialogs.OpenMultiFileDialog(Properties.Resources.GIS_ADDLAYER).ToList();

            // Loops over a copy because matching entries are removed from and added to
            // fileNameList inside the loop. The test is a lower-cased substring match, so any path
            // containing .gdb or .mdb qualifies, wherever it appears.
            foreach (string str in fileNameList.ToList())
                if (str.ToLower().Contains(".gdb") || str.ToLower().ToLower().Contains(".mdb"))
                {
                    fileNameList.Remove(str);
                    // If the loaded dataset is not a workspace, the entry is only removed and
                    // nothing replaces it.
                    IWorkspace workSpace = GISFunctions.LoadDataset(str) as IWorkspace;
                    if (workSpace != null)
                    {
                        // Only feature classes are enumerated, so rasters and plain tables stored
                        // in the geodatabase are not added as layers.
                        IEnumDataset enumDataset = workSpace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                        IDataset dataset;

                        while ((dataset = enumDataset.Next()) != null)
                            fileNameList.Add(workSpace.PathName + "\\" + dataset.Name);
                    }
                }

            // Distinct drops duplicate paths, for example a feature class that was both picked
            // directly and found inside its geodatabase.
            Scenario.GISMap.AddImportedLayer(fileNameList.Distinct(), null);
        }

        public ICommand AddBaseMapLayer
        {
            get
            {
                if (_addBaseMapLayerCommand == null)
                {
                    _addBaseMapLayerCommand = new RelayCommand(param => AddBaseMapLayerExecute(),
                                                               param => HasGIS);
                }
                return _addBaseMapLayerCommand;
            }
        }

        void AddBaseMapLayerExecute()
        {
            try
            {
                // Errors are only logged at debug level; the user gets no message if the base map
                // cannot be added.
                _scenario.GISMap.AddBaseMapLayer();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand AddGroupLayer
        {
            get
            {
                if (_addGroupLayerCommand == null)
                {
                    _addGroupLayerCommand = new RelayCommand(param => AddGroupLayerExecute(),
                                                             param => AddGroupLayerCanExecute());
                }
                return _addGroupLayerCommand;
            }
        }

        bool AddGroupLayerCanExecute()
        {
            return HasGIS;
        }

        void AddGroupLayerExecute()
        {
            // Adds an empty grouped layer bound to this scenario's map; layers are moved into it
            // through other means.
            Scenario.GISMap.AddLayer(new VO3.BusinessObjects.GIS.Layer.GroupedLayer(Scenario.GISMap));
        }

        public ICommand FullExtent
        {
            get
            {
                if (_fullExtentCommand == null)
                {
                    _fullExtentCommand = new RelayCommand(param => FullExtentExecute(),
                                                          param => FullExtentCanExecute());
                }
                return _fullExtentCommand;
            }
        }

        bool FullExtentCanExecute()
        {
            return HasGIS;
        }

        void FullExtentExecute()
        {
            // Delegates to the ESRI full-extent command. This works only after
            // InitializeMapCommands has created and hooked _fullExtentICommand, which the
            // constructor guarantees.
            _fullExtentICommand.OnClick();
        }

        public ICommand LastExtent
        {
            get
            {
                if (_lastExtentCommand == null)
                {
                    _lastExtentCommand = new RelayCommand(param => LastExtentExecute(),
                                                          param => LastExtentCanExecute());
                }
                return _lastExtentCommand;
            }
        }

        bool LastExtentCanExecute()
        {
            return HasGIS;
        }

        void LastExtentExecute()
        {
            // Steps back through the map control's extent history through the ESRI command hooked
            // in InitializeMapCommands.
            _lastExtentICommand.OnClick();
        }

        public ICommand NextExtent
        {
            get
            {
                if (_nextExtentCommand == null)
                {
                    _nextExtentCommand = new RelayCommand(param => NextExtentExecute(),
                                                          param => NextExtentCanExecute());
                }
                return _nextExtentCommand;
            }
        }

        bool NextExtentCanExecute()
        {
            return HasGIS;
        }

        void NextExtentExecute()
        {
            // Steps forward through the extent history; the ESRI command itself handles the case
            // where there is no later extent.
            _nextExtentICommand.OnClick();
        }

        public ICommand FixedZoomIn
        {
            get
            {
                if (_fixedZoomInCommand == null)
                {
                    _fixedZoomInCommand = new RelayCommand(param => FixedZoomInExecute(),
                                                           param => FixedZoomInCanExecute());
                }
                return _fixedZoomInCommand;
            }
        }

        bool FixedZoomInCanExecute()
        {
            return HasGIS;
        }

        void FixedZoomInExecute()
        {
            // ESRI fixed zoom-in around the current view, with no rectangle drawn by the user.
            _fixedZoomInICommand.OnClick();
        }

        public ICommand FixedZoomOut
        {
            get
            {
                if (_fixedZoomOutCommand == null)
                {
                    _fixedZoomOutCommand = new RelayCommand(param => FixedZoomOutExecute(),
                                                            param => FixedZoomOutCanExecute());
                }
                return _fixedZoomOutCommand;
            }
        }

        bool FixedZoomOutCanExecute()
        {
            return HasGIS;
        }

        void FixedZoomOutExecute()
        {
            // Fixed-step zoom out, the counterpart of FixedZoomInExecute.
            _fixedZoomOutICommand.OnClick();
        }

        public ICommand FindFeature
        {
            get
            {
                if (_findFeatureCommand == null)
                {
                    _findFeatureCommand = new RelayCommand(param => FindFeatureExecute(),
                                                           param => FindFeatureCanExecute());
                }
                return _findFeatureCommand;
            }
        }

        bool FindFeatureCanExecute()
        {
            return HasGIS;
        }

        void FindFeatureExecute()
        {
            // Opens the ESRI find command for the hooked map control.
            _findICommand.OnClick();
        }

        public ICommand IdentifyFeature
        {
            get
            {
                if (_identifyFeatureCommand == null)
                {
                    _identifyFeatureCommand = new RelayCommand(param => IdentifyFeatureExecute(),
                                                               param => IdentifyFeatureCanExecute());
                }
                return _identifyFeatureCommand;
            }
        }

        bool IdentifyFeatureCanExecute()
        {
            return HasGIS;
        }

        void IdentifyFeatureExecute()
        {
            try
            {
                // HasGIS is checked again because ICommand.Execute can be called without a prior
                // can-execute check.
                if (HasGIS)
                {
                    SetCurrentTool(GISViewModel.ToolType.Identify, _identifyTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand ZoomIn
        {
            get
            {
                if (_zoomInCommand == null)
                {
                    _zoomInCommand = new RelayCommand(param => ZoomInExecute(),
                                                      param => ZoomInCanExecute());
                }
                return _zoomInCommand;
            }
        }

        bool ZoomInCanExecute()
        {
            return HasGIS;
        }

        void ZoomInExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Makes the interactive zoom-in tool current; the clicks and rectangles that
                    // follow are handled by the ESRI tool.
                    SetCurrentTool(GISViewModel.ToolType.ZoomIn, _zoomInTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand ZoomOut
        {
            get
            {
                if (_zoomOutCommand == null)
                {
                    _zoomOutCommand = new RelayCommand(param => ZoomOutExecute(),
                                                       param => ZoomOutCanExecute());
                }
                return _zoomOutCommand;
            }
        }

        bool ZoomOutCanExecute()
        {
            return HasGIS;
        }

        void ZoomOutExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Makes the interactive zoom-out tool current, with the same HasGIS guard and
                    // debug logging as zoom in.
                    SetCurrentTool(GISViewModel.ToolType.ZoomOut, _zoomOutTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand ZoomPan
        {
            get
            {
                if (_zoomPanCommand == null)
                {
                    _zoomPanCommand = new RelayCommand(param => ZoomPanExecute(),
                                                       param => ZoomPanCanExecute());
                }
                return _zoomPanCommand;
            }
        }

        bool ZoomPanCanExecute()
        {
            return HasGIS;
        }

        void ZoomPanExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Zoom-pan tool; like the other tool commands, a failure is logged and the
                    // previous tool may stay current.
                    SetCurrentTool(GISViewModel.ToolType.ZoomPan, _zoomPanTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand FormulaMapping
        {
            get
            {
                if (_formulaMappingCommand == null)
                {
                    _formulaMappingCommand = new RelayCommand(param => FormulaMappingExecute(),
                                                              param => FormulaMappingCanExecute());
                }
                return _formulaMappingCommand;
            }
        }

        bool FormulaMappingCanExecute()
        {
            return HasGIS;
        }

        void FormulaMappingExecute()
        {
            // Opens the formula-mapping dialog modally, centred on the main window.
            GISMapping formulaMapping = new GISMapping();
            try
            {
                formulaMapping.Owner = Application.Current.MainWindow;
                formulaMapping.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                formulaMapping.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand FormulaMappingGetData
        {
            get
            {
                if (_formulaMappingGetDataCommand == null)
                {
                    _formulaMappingGetDataCommand = new RelayCommand(param => FormulaMappingGetDataExecute(),
                                                                     param => HasGIS);
                }
                return _formulaMappingGetDataCommand;
            }
        }

        void FormulaMappingGetDataExecute()
        {
            // Requires at least one selected glyph; the error is shown and the method returns
            // before the GIS check or any question.
            if (_scenario.SelectedGlyphs.Count == 0)
            {
                MessageBox.Show(Properties.Resources.VO3MAIN_E_SELECTGLYPHS, Properties.Resources.VO3MAIN_VO3,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            if (HasGIS)
            {
                // Continues only when the user answers Yes; the title comes from the main window.
                if (MessageBox.Show(Properties.Resources.MAPDATA_Q_OVERWRITEGLYPHS, Application.Current.MainWindow.Title,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {

                    // GetData collects results for the selected glyphs; an empty list stops here
                    // with an error instead of opening an empty grid.
                    List<DataCollectionResult> results = Scenario.GetData(_scenario.SelectedGlyphs);
                    if (results.Count == 0)
                    {
                        MessageBox.Show(Properties.Resources.MAPDATA_E_MAPPABLEPROPERTIES,
                                         Properties.Resources.VO3MAIN_VO3, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        return;
                    }

                    // Results are shown in a read-only DataGrid inside an 800 by 600 modal tool
                    // window owned by the main window. DataGrid generates columns automatically by
                    // default, so the columns come from DataCollectionResult's public properties.
                    var w = new Window();
                    var dg = new DataGrid();
                    w.WindowStyle = WindowStyle.ToolWindow;
                    w.Title = Properties.Resources.MAPDATA_RESULTS;
                    w.Height = 600;
                    w.Width = 800;
                    w.Content = dg;
                    dg.ItemsSource = results;
                    dg.IsReadOnly = true;
                    w.Owner = Application.Current.MainWindow;
                    w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    w.ShowDialog();

                }
            }
        }
        public ICommand MapPan
        {
            get
            {
                if (_mapPanCommand == null)
                {
                    _mapPanCommand = new RelayCommand(param => MapPanExecute(),
                                                      param => MapPanCanExecute());
                }
                return _mapPanCommand;
            }
        }

        bool MapPanCanExecute()
        {
            return HasGIS;
        }

        void MapPanExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Pan tool for dragging the map with the left button. Middle-button panning is
                    // separate and handled in the map control mouse handlers.
                    SetCurrentTool(GISViewModel.ToolType.Pan, _panTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand EditSelectFeature
        {
            get
            {
                if (_mapEditSelectCommand == null)
                {
                    _mapEditSelectCommand = new RelayCommand(param => MapEditSelectExecute(),
                                                             param => MapEditSelectCanExecute());
                }
                return _mapEditSelectCommand;
            }
        }

        bool MapEditSelectCanExecute()
        {
            return HasGIS;
        }

        void MapEditSelectExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Edit-select uses the same ESRI editing tool that SetCurrentTool falls back
                    // to for None, but under its own tool type, so CurrentTool reports EditSelect.
                    SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand SelectFeature
        {
            get
            {
                if (_mapSelectCommand == null)
                {
                    _mapSelectCommand = new RelayCommand(param => MapSelectExecute(),
                                                         param => MapSelectCanExecute());
                }
                return _mapSelectCommand;
            }
        }

        bool MapSelectCanExecute()
        {
            return HasGIS;
        }

        void MapSelectExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Uses the shared _selectionTool, the same instance GeometryCaptureEvents
                    // holds.
                    SetCurrentTool(GISViewModel.ToolType.Select, _selectionTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MapMeasure
        {
            get
            {
                if (_mapMeasureCommand == null)
                {
                    _mapMeasureCommand = new RelayCommand(param => MapMeasureExecute(),
                                                          param => MapMeasureCanExecute());
                }
                return _mapMeasureCommand;
            }
        }

        bool MapMeasureCanExecute()
        {
            return HasGIS;
        }

        void MapMeasureExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Measure tool; measuring and its display are handled by the ESRI tool.
                    SetCurrentTool(GISViewModel.ToolType.MapMeasure, _mapMeasureTool);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Gives the same result as HasGIS; all six snap commands share it.
        /// </summary>
        bool GISSnapCanExecute()
        {
            bool result = false;
            if (HasGIS)
            {
                result = true;
            }
            return result;
        }

        public ICommand SnapPoint
        {
            get
            {
                if (_snapPointCommand == null)
                {
                    _snapPointCommand = new RelayCommand(param => SnapPointExecute(),
                                                         param => GISSnapCanExecute());
                }
                return _snapPointCommand;
            }
        }

        void SnapPointExecute()
        {
            if (HasGIS)
            {
                // XOR toggles one snapping flag and leaves the others as they are. If SnapType is
                // Vertex|Edge, SnapPoint turns it into Vertex|Edge|Point, and a second SnapPoint
                // returns it to Vertex|Edge. MicroDrainageCreateFeatureExecute overwrites the
                // whole value.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypePoint;
            }
        }

        public ICommand SnapEdge
        {
            get
            {
                if (_snapEdgeCommand == null)
                {
                    _snapEdgeCommand = new RelayCommand(param => SnapEdgeExecute(),
                                                        param => GISSnapCanExecute());
                }
                return _snapEdgeCommand;
            }
        }

        void SnapEdgeExecute()
        {
            if (HasGIS)
            {
                // Toggles only edge snapping, the same way as SnapPointExecute.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypeEdge;
            }
        }

        public ICommand SnapVertex
        {
            get
            {
                if (_snapVertexCommand == null)
                {
                    _snapVertexCommand = new RelayCommand(param => SnapVertexExecute(),
                                                          param => GISSnapCanExecute());
                }
                return _snapVertexCommand;
            }
        }

        void SnapVertexExecute()
        {
            if (HasGIS)
            {
                // Toggles only vertex snapping.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypeVertex;
            }
        }

        public ICommand SnapEndPoint
        {
            get
            {
                if (_snapEndPointCommand == null)
                {
                    _snapEndPointCommand = new RelayCommand(param => SnapEndPointExecute(),
                                                            param => GISSnapCanExecute());
                }
                return _snapEndPointCommand;
            }
        }

        void SnapEndPointExecute()
        {
            if (HasGIS)
            {
                // Toggles only end-point snapping.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypeEnd;
            }
        }

        public ICommand SnapMidPoint
        {
            get
            {
                if (_snapMidPointCommand == null)
                {
                    _snapMidPointCommand = new RelayCommand(param => SnapMidPointExecute(),
                                                            param => GISSnapCanExecute());
                }
                return _snapMidPointCommand;
            }
        }

        void SnapMidPointExecute()
        {
            if (HasGIS)
            {
                // Toggles only midpoint snapping.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypeMidpoint;
            }
        }

        public ICommand SnapIntersection
        {
            get
            {
                if (_snapIntersectionCommand == null)
                {
                    _snapIntersectionCommand = new RelayCommand(param => SnapIntersectionExecute(),
                                                                param => GISSnapCanExecute());
                }
                return _snapIntersectionCommand;
            }
        }

        void SnapIntersectionExecute()
        {
            if (HasGIS)
            {
                // Toggles only intersection snapping.
                GISGeometryCaptureEvent.SnapType = GISGeometryCaptureEvent.SnapType ^ esriSnappingType.esriSnappingTypeIntersection;
            }
        }

        public ICommand AttributeTable
        {
            get
            {
                if (_attributeTableCommand == null)
                {
                    _attributeTableCommand = new RelayCommand(param => AttributeTableExecute(),
                                                              param => GISAttributeTableCanExecute());
                }
                return _attributeTableCommand;
            }
        }

        /// <summary>
        /// Enabled only when the table of contents has a feature layer selected. When GIS is
        /// absent, or the control is null or disposed, the reference is cleared, so later calls
        /// take the else branch without touching a dead control.
        /// </summary>
        bool GISAttributeTableCanExecute()
        {
            bool result = false;
            try
            {
                if (HasGIS && TableOfContentsControl != null && !TableOfContentsControl.IsDisposed)
                {
                    // GetSelectedLayer reads the layer highlighted in the TOC control; group,
                    // raster and other non-feature layers give false.
                    result = GISFunctions.GetSelectedLayer(TableOfContentsControl) is IFeatureLayer;
                }
                else
                {
                    TableOfContentsControl = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return result;
        }

        void AttributeTableExecute()
        {
            if (HasGIS)
            {
                try
                {
                    IMap map = (_scenario.GISMap.ActiveView.FocusMap as IActiveView).FocusMap;
                    // Reads the TOC selection again because it may have changed since the
                    // can-execute check.
                    ILayer activeLayer = GISFunctions.GetSelectedLayer(TableOfContentsControl);
                    if (activeLayer is IFeatureLayer)
                    {
                        // Opens the attribute table as a new document pane. Null is passed for the
                        // feature list, unlike MapLayerDetailsExecute, which passes only the
                        // selected features.
                        ScenarioMainViewModel.DocumentPanes.Add(
                            new ContentControlViewModel(ContentControlViewModel.ContentControlType.GISAttributeTable,
                                                        "Attribute Table",
                                                        new GIS.ArcDataBinding.DataTableViewer(
                                                            GIS.ArcDataBinding.HelperFunctions.ConvertToDataGridView(
                                                                activeLayer as IFeatureLayer, null))));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
        }

        public ICommand AddVertexCommand
        {
            get
            {
                if (_addVertexCommand == null)
                {
                    _addVertexCommand = new RelayCommand(param => AddVertexExecute(),
                                                         param => AddVertexCanExecute());
                }
                return _addVertexCommand;
            }
        }

        /// <summary>
        /// Puts the pane into add-vertex mode; each later map click inserts a vertex into the
        /// current edit sketch.
        /// </summary>
        void AddVertexExecute()
        {
            // A null tool clears MapControl.CurrentTool, leaving the clicks to the capture
            // callback registered below.
            SetCurrentTool(GISViewModel.ToolType.AddVertex, null);

            // Checked because SetCurrentTool swallows its exceptions and may leave the tool
            // unchanged. If the pane is already in this mode, SetCurrentTool returns early, this
            // test still passes, and CapturePoint is called again.
            if (CurrentTool == GISViewModel.ToolType.AddVertex)
            {
                GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry point, IFeature from, IFeature to)
                {
                    // The captured geometry is a point. It is inserted into whatever geometry the
                    // shared engine sketch holds at click time, not the geometry at the moment the
                    // command started.
                    AddPointToGeometry((IPoint)point, EngineEditSketch.Geometry);
                }, false, false);
            }
        }

        /// <summary>
        /// Enabled only while the engine sketch holds a polygon or polyline, the two types whose
        /// parts AddPointToGeometry can handle as point collections.
        /// </summary>
        bool AddVertexCanExecute()
        {
            return ((EngineEditSketch.Geometry != null) && ((EngineEditSketch.GeometryType == esriGeometryType.esriGeometryPolygon) || (EngineEditSketch.GeometryType == esriGeometryType.esriGeometryPolyline)));
        }

        public ICommand RemoveVertexCommand
        {
            get
            {
                if (_removeVertexCommand == null)
                {
                    // Uses method groups that take the command parameter, where the other commands
                    // use lambdas that ignore it.
                    _removeVertexCommand = new RelayCommand(RemoveVertexExecute,
                                                            RemoveVertexCanExecute);
                }
                return _removeVertexCommand;
            }
        }

        void RemoveVertexExecute(object sender)
        {
            // Same flow as AddVertexExecute, with RemovePointFromGeometry as the click callback.
            SetCurrentTool(GISViewModel.ToolType.RemoveVertex, null);
            if (CurrentTool == GISViewModel.ToolType.RemoveVertex)
            {
                GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry point, IFeature from, IFeature to)
                {
                    RemovePointFromGeometry((IPoint)point, EngineEditSketch.Geometry);
                }, false, false);
            }
        }

        bool RemoveVertexCanExecute(object sender)
        {
            return ((EngineEditSketch.Geometry != null) && ((EngineEditSketch.GeometryType == esriGeometryType.esriGeometryPolygon) || (EngineEditSketch.GeometryType == esriGeometryType.esriGeometryPolyline)));
        }

        public ICommand ClipShapeFileCommand
        {
            get
            {
                if (_clipShapeFileCommand == null)
                {
                    // No can-execute is given, so the command is always enabled, even for a
                    // scenario without GIS.
                    _clipShapeFileCommand = new RelayCommand(param => ClipShapeFileExecute());
                }
                return _clipShapeFileCommand;
            }
        }

        void ClipShapeFileExecute()
        {
            try
            {
                // The clip dialog does the actual work; this method only opens it modally over the
                // main window.
                ClipFeatures clipShapeFile = new ClipFeatures();
                clipShapeFile.Owner = Application.Current.MainWindow;
                clipShapeFile.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand ClipRasterCommand
        {
            get
            {
                if (_clipRasterCommand == null)
                {
                    // Like clip shape file, always enabled; the raster clip dialog opens modally.
                    _clipRasterCommand = new RelayCommand(param => ClipRasterExecute());
                }
                return _clipRasterCommand;
            }
        }

        void ClipRasterExecute()
        {
            try
            {
                ClipRaster clipRaster = new ClipRaster();
                clipRaster.Owner = Application.Current.MainWindow;
                clipRaster.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand AddGlyphCommand
        {
            get
            {
                if (_addGlyphCommand == null)
                {
                    // The command parameter is the glyph Type to create. The GIS context menu and
                    // the map drop handler both pass one.
                    _addGlyphCommand = new RelayCommand(param => AddGlyphCommandExecute(param));
                }
                return _addGlyphCommand;
            }
        }

        /// <summary>
        /// Starts capturing a shape whose kind comes from the glyph type's ShapeTypeAttribute, then
        /// builds and inserts the glyph when the user finishes. Point types create one glyph at the
        /// click. Polygon and polyline types also set _isDrawing and supply a cancel handler. Any
        /// other shape value matches no case, and nothing is captured.
        /// </summary>
        void AddGlyphCommandExecute(object parameter)
        {
            try
            {
                // Resetting to None first clears earlier capture state and closes modeless forms
                // through SetCurrentTool, and puts the edit tool back on the map control.
                SetCurrentTool(GISViewModel.ToolType.None, null);
                switch (ShapeTypeAttribute.GetShapeType(parameter as Type))
                {
                    case ShapeTypes.Points:
                        GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry geometry, IFeature from, IFeature to)
                        {
                            // An empty point is refused with a message, and no glyph is created.
                            if (geometry.IsEmpty)
                            {
                                System.Windows.MessageBox.Show("The point is invalid. Please draw another one.", "Editing", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }

                            int pscrmap_x, pscrmap_y;
                            // Converts the map point to screen pixels for a first Left and Top.
                            // AssignGlyphLocationFromGeometry replaces them with values scaled by
                            // five, so these stay only if that method fails, because it swallows
                            // its exceptions.
                            _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint((IPoint)geometry, out pscrmap_x, out pscrmap_y);

                            // NextHydrographNumber supplies the number for the new glyph.
                            Glyph glyph = GlyphFactory.CreateGlyphInstance(parameter as Type, _scenario.NextHydrographNumber(), _scenario);
                            glyph.Left = pscrmap_x;
                            glyph.Top = pscrmap_y;
                            // The captured geometry object itself becomes the glyph's geometry,
                            // and AssignGlyphLocationFromGeometry then projects it in place to the
                            // spatial reference in Settings.
                            glyph.Geometry = geometry;

                            AssignGlyphLocationFromGeometry(glyph, geometry);
                            // Geometry-derived values are refreshed before the glyph is inserted.
                            glyph.UpdateGeometryData();
                            // Insertion goes through the undo stack, so the new glyph can be
                            // undone as one step.
                            _scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, glyph), true);

                            // LID glyphs additionally get a junction through their own
                            // AddJunctionCommand.
                            if (glyph is LID)
                            {
                                (glyph as LID).AddJunctionCommand(glyph);
                            }

                            // The new glyph becomes the only selection, and the map is redrawn so
                            // it shows.
                            _scenario.ClearSelectedGlyphs();
                            glyph.IsSelected = true;
                            _scenario.GISMap.Refresh();

                            // Returns to edit-select after one glyph, so each Add command places a
                            // single glyph; the schematic canvas is then zoomed to the map extent.
                            SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                            ScenarioMainViewModel.ZoomCanvasToMapExtent();

                        }, false, false);
                        break;

                    case ShapeTypes.Polygons:
                        // Set before capture starts so right clicks during drawing do not open the
                        // context menu; both callbacks below clear it.
                        _isDrawing = true;
                        GISGeometryCaptureEvent.CapturePolygon(delegate(IGeometry geometry, IFeature from, IFeature to)
                        {
                            if (geometry.IsEmpty)
                            {
                                System.Windows.MessageBox.Show("The polygon is invalid. Please draw another one.", "Editing", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }

                            // Glyph creation needs a GIS map; without one the callback goes
                            // straight to resetting the tool.
                            if (_scenario.HasGIS && _scenario.GISMap != null)
                            {

                                // Affects only the message wording: SWMM projects call polygon
                                // glyphs sub-catchments, other project types hydrographs.
                                string message = "hydrographs";
                                if (_scenario.Project.Type == ProjectType.SWMM)
                                    message = "sub-catchments";

                                // Checks run in this order, and the first failing one decides:
                                // covering another polygon glyph, cutting one into several pieces,
                                // then overlapping one. An overlap is rejected only when
                                // PolygonOverlapAction is 0; any other setting lets an overlapping
                                // polygon through.
                                if (_scenario.GISMap.IsGeometryCoverOtherGlyphs(geometry as IPolygon))

                                    System.Windows.MessageBox.Show("The new polygon would cover existing " + message + ". Please draw another one.", "Editing", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                                else if (_scenario.GISMap.IsGeometryCutOtherGlyphs(geometry as IPolygon))

                                    System.Windows.MessageBox.Show("The new polygon would cut existing " + message + " into multiple pieces. Please draw another one.", "Editing", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                                else if (_scenario.GISMap.IsGeometryOverlapOtherGlyphs(geometry as IPolygon) && Settings.Singleton.PolygonOverlapAction == 0)

                                    System.Windows.MessageBox.Show("The new polygon would overlap existing " + message + " and it's set to reject this in the setting. Please draw another one. " + Environment.NewLine + Environment.NewLine + "To change the setting, please go to Options window.", "Editing", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                                else
                                {
                                    int pscrmap_x, pscrmap_y;
                                    // A polygon glyph first gets the screen position of its
                                    // centroid, before AssignGlyphLocationFromGeometry rescales
                                    // it.
                                    _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint((geometry as IArea).Centroid, out pscrmap_x, out pscrmap_y);

                                    Glyph glyph = GlyphFactory.CreateGlyphInstance(parameter as Type, _scenario.NextHydrographNumber(), _scenario);
                                    glyph.Left = pscrmap_x;
                                    glyph.Top = pscrmap_y;
                                    glyph.Geometry = geometry;

                                    AssignGlyphLocationFromGeometry(glyph, geometry);
                                    glyph.UpdateGeometryData();
                                    _scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, glyph), true);
                                    _scenario.ClearSelectedGlyphs();
                                    glyph.IsSelected = true;
                                    _scenario.GISMap.Refresh();
                                }
                            }
                            // Runs both after success and after a rejected polygon, so the user
                            // must choose Add again to retry.
                            SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                            _isDrawing = false;
                            ScenarioMainViewModel.ZoomCanvasToMapExtent();
                        }, delegate()
                        {
                            // Cancel callback: restores edit-select and clears _isDrawing without
                            // creating anything.
                            SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                            _isDrawing = false;
                        }, false);
                        break;

                    case ShapeTypes.Polylines:
                        _isDrawing = true;

                        GISGeometryCaptureEvent.CapturePolyLine(delegate(IGeometry geometry, IFeature from, IFeature to)
                        {
                            if (geometry.IsEmpty)
                            {
                                System.Windows.MessageBox.Show("The polyline is invalid. Please draw another one.", "Editing", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                            // QueryPoint with asRatio true and 0.5 gives the point halfway along
                            // the line's length, for example 50 m along a 100 m polyline. That
                            // first screen position is later replaced by the scaled midpoint of
                            // the two end points.
                            IPoint point = new ESRI.ArcGIS.Geometry.Point();
                            (geometry as IPolyline).QueryPoint(esriSegmentExtension.esriExtendTangents, 0.5, true, point);
                            int pscrmap_x, pscrmap_y;
                            _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(point, out pscrmap_x, out pscrmap_y);

                            Glyph glyph = GlyphFactory.CreateGlyphInstance(parameter as Type, _scenario.NextHydrographNumber(), _scenario);
                            glyph.Left = pscrmap_x;
                            glyph.Top = pscrmap_y;
                            glyph.Geometry = geometry;

                            AssignGlyphLocationFromGeometry(glyph, geometry);
                            glyph.UpdateGeometryData();
                            _scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, glyph), true);
                            _scenario.ClearSelectedGlyphs();
                            glyph.IsSelected = true;
                            _scenario.GISMap.Refresh();
                            SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                            _isDrawing = false;
                            ScenarioMainViewModel.ZoomCanvasToMapExtent();
                        }, delegate()
                        {
                            SetCurrentTool(GISViewModel.ToolType.EditSelect, _editingEditTool);
                            _isDrawing = false;
                        }, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures while choosing or starting the capture are logged with the full
                // exception text.
                Logger.Log.Debug(ex.ToString());
            }
        }

        public ICommand GenerateSelectedPolygonAsCommand
        {
            get
            {
                if (_generateSelectedPolygonAsCommand == null)
                {
                    _generateSelectedPolygonAsCommand = new RelayCommand(param => GenerateSelectedPolygonAsExecute(param),
                                                                         param => GenerateSelectedPolygonAsCanExecute(param));
                }
                return _generateSelectedPolygonAsCommand;
            }
        }

        /// <summary>
        /// Per glyph type, the geometries found by GenerateSelectedPolygonAsCanExecute. Execute
        /// reads the list that the last can-execute query built, so it depends on WPF having
        /// queried can-execute for the same type before running.
        /// </summary>
        private Dictionary<Type, List<IGeometry>> _selectedGeometries = new Dictionary<Type, List<IGeometry>>();

        /// <summary>
        /// Creates one glyph of the requested type for each matching selected feature and adds them
        /// all in one GlyphAdd call. A type missing from the dictionary throws inside the try, and
        /// the exception is only logged.
        /// </summary>
        void GenerateSelectedPolygonAsExecute(object parameter)
        {
            try
            {
                Type commandType = parameter as Type;
                List<Glyph> glyphs = new List<Glyph>();
                foreach (IGeometry shp in _selectedGeometries[commandType])
                {
                    // This factory overload is given no scenario, unlike the one used when
                    // drawing.
                    Glyph glyph = GlyphFactory.CreateGlyphInstance(commandType, _scenario.NextHydrographNumber());
                    // Each glyph gets a clone, so the in-place projection in
                    // AssignGlyphLocationFromGeometry leaves the source feature's shape object
                    // untouched.
                    glyph.Geometry = (shp as IClone).Clone() as IGeometry;

                    AssignGlyphLocationFromGeometry(glyph, glyph.Geometry);
                    glyph.UpdateGeometryData();
                    glyphs.Add(glyph);
                }
                if (glyphs.Count > 0)
                {
                    // Glyphs are added in metric units; nothing is added and no message appears
                    // when no feature matched.
                    _scenario.GlyphAdd(glyphs, BusinessObjects.Unit.Metric);
                    // Reports the count with the type name, for example '3 StandHyds are created.'
                    // for three StandHyd glyphs.
                    System.Windows.MessageBox.Show(String.Format("{0} {1}s are created.", glyphs.Count, commandType.Name), "Visual OTTHYMO", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex.ToString());
            }
        }

        /// <summary>
        /// Points map to ESRI points and Polygons to ESRI polygons. Every other shape value,
        /// including an unmarked type, maps to polylines.
        /// </summary>
        private esriGeometryType getOtthymoGeometryTypeFromGlypyType(Type glyphType)
        {
            ShapeTypes type = ShapeTypeAttribute.GetShapeType(glyphType);
            if (type == ShapeTypes.Points)
                return esriGeometryType.esriGeometryPoint;
            else if (type == ShapeTypes.Polygons)
                return esriGeometryType.esriGeometryPolygon;
            else
                return esriGeometryType.esriGeometryPolyline;
        }

        /// <summary>
        /// Rebuilds the cached geometry list on every can-execute query, so the menu item is
        /// enabled exactly when an imported feature layer of the matching shape type has selected
        /// features. The parameter must be a non-null Type, because the dictionary calls run before
        /// the try.
        /// </summary>
        bool GenerateSelectedPolygonAsCanExecute(object parameter)
        {
            Type commandType = parameter as Type;
            if (!_selectedGeometries.ContainsKey(commandType))
                _selectedGeometries.Add(commandType, new List<IGeometry>());
            // Replaces the list each time, so geometries from an earlier query never carry over.
            _selectedGeometries[commandType] = new List<IGeometry>();
            try
            {
                esriGeometryType geometryType = getOtthymoGeometryTypeFromGlypyType(parameter as Type);
                foreach (BusinessObjects.GIS.Layer.ImportedLayer layer in _scenario.GISMap.Layers.OfType<BusinessObjects.GIS.Layer.ImportedLayer>())
                {
                    // Only imported layers whose feature class shape type matches the glyph's
                    // shape qualify; local glyph layers are not scanned.
                    if (layer.ArcLayer is IFeatureLayer && ((layer.ArcLayer) as IFeatureLayer).FeatureClass.ShapeType == geometryType)
                    {
                        foreach (IFeature feature in layer.GetSelectedArcFeatures())
                        {
                            // Stores feature.Shape as it is; the copy is made later in Execute.
                            _selectedGeometries[commandType].Add(feature.Shape);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex.ToString());
            }
            // After a caught exception, it still returns true if geometries were gathered before
            // the failure.
            return _selectedGeometries[commandType].Count > 0;
        }

        public ICommand SubcatchmentCutCommand
        {
            get
            {
                if (_subcatchmentCutCommand == null)
                {
                    _subcatchmentCutCommand = new RelayCommand(param => SubcatchmentCutExecute(),
                                                               param => SubcatchmentCutCanExecute());
                }
                return _subcatchmentCutCommand;
            }
        }

        /// <summary>
        /// Cuts the selected IRainGauge glyph along a polyline the user draws. A glyph with child
        /// glyphs is refused before any drawing starts.
        /// </summary>
        void SubcatchmentCutExecute()
        {
             // Takes the first selected feature glyph that implements IRainGauge; can-execute
             // enables the command only when there is exactly one.
             Glyph catchment = _scenario.GISMap.GetSelectedFeatureGlyphs().OfType<VO3.BusinessObjects.Interfaces.IRainGauge>().FirstOrDefault() as Glyph;
             if (catchment != null)
             {
                 if (catchment.ChildGlyphs.Count > 0)
                 {
                     MessageBox.Show(Properties.Resources.SCENARIOMAINVIEWMODEL_E_CUTCATCHMENT,
                                     Properties.Resources.SCENARIOMAINVIEWMODEL_TITLE_CUTCATCHMENT, MessageBoxButton.OK,
                                     MessageBoxImage.Error, MessageBoxResult.OK);
                     return;
                 }

                 // The cut runs as an undo command; a false return from InsertUndoRedo means the
                 // cut was not applied, and an error is shown. Null is passed as the cancel
                 // callback.
                 GISGeometryCaptureEvent.CapturePolyLine(delegate(IGeometry geometry, IFeature from, IFeature to)
                 {
                     if (_scenario.UndoRedo.InsertUndoRedo(new GISCutSubcatchmentCommand(_scenario, catchment, geometry), true))
                     {
                         // Capture variables are cleared only after a successful cut.
                         GISGeometryCaptureEvent.CleanUpVariables();
                     }
                     else
                     {
                         MessageBox.Show(Properties.Resources.SCENARIOMAINVIEWMODEL_E_CUTCATCHMENTGEOMETRY,
                                         Properties.Resources.SCENARIOMAINVIEWMODEL_TITLE_CUTCATCHMENT, MessageBoxButton.OK,
                                         MessageBoxImage.Error, MessageBoxResult.OK);
                         return;
                     }
                 }, null, false);
             }
        }

        bool SubcatchmentCutCanExecute()
        {
            // Requires a scenario with a map and exactly one selected IRainGauge glyph; zero, or
            // two or more, disable the command.
            return _scenario != null && _scenario.GISMap != null && _scenario.GISMap.GetSelectedFeatureGlyphs().OfType<VO3.BusinessObjects.Interfaces.IRainGauge>().Count() == 1;
        }

        public ICommand GenerateDRMT
        {
            get
            {
                if (_generateDRMT == null)
                {
                   _generateDRMT = new RelayCommand(param => GenerateDRMTExecute(),
                                                         param => GenerateDRMTCanExecute());
                }
                return _generateDRMT;
            }
        }

        bool GenerateDRMTCanExecute()
        {
            return HasGIS;
        }

        /// <summary>
        /// Opens the rain-group dialog that matches the project type; other project types do
        /// nothing. Exceptions are swallowed without logging.
        /// </summary>
        void GenerateDRMTExecute()
        {
            try
            {
                if (Scenario.Project.Type == ProjectType.Otthymo)
                {
                    DRMTRainGroup drmtRainGroup = new DRMTRainGroup();
                    drmtRainGroup.Owner = Application.Current.MainWindow;
                    drmtRainGroup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    drmtRainGroup.ShowDialog();
                }
                else if (Scenario.Project.Type == ProjectType.ContinuousOtthymo)
                {
                    ContinuousDRMTRainGroup drmtRainGroup = new ContinuousDRMTRainGroup();
                    drmtRainGroup.Owner = Application.Current.MainWindow;
                    drmtRainGroup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    drmtRainGroup.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        public ICommand UpdateGeometryDataCommand
        {
            get
            {
                if (_updateGeometryDataCommand == null)
                {
                    _updateGeometryDataCommand = new RelayCommand(param => UpdateGeometryDataExecute(),
                                                                   param => UpdateGeometryDataCanExecute());
                }
                return _updateGeometryDataCommand;
            }
        }

        void UpdateGeometryDataExecute()
        {
            try
            {
                // Each selected glyph recomputes its geometry-derived values. An exception stops
                // the loop at that glyph, and the glyphs before it keep their updates.
                foreach (Glyph glyph in _scenario.SelectedGlyphs)
                {
                    glyph.UpdateGeometryData();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        bool UpdateGeometryDataCanExecute()
        {
            // Needs a scenario with a map and a non-empty glyph selection.
            return _scenario != null && _scenario.GISMap != null && _scenario.SelectedGlyphs.Count > 0;
        }

        public ICommand ZoomToShcematicExtentCommand
        {
            get
            {
                if (_zoomToSchematicExtentCommand == null)
                {
                    _zoomToSchematicExtentCommand = new RelayCommand(param => ZoomToSchematicExtentExecute());
                }
                return _zoomToSchematicExtentCommand;
            }
        }

        void ZoomToSchematicExtentExecute()
        {
            // Acts on the application's active scenario view model rather than this pane's
            // ScenarioMainViewModel.
            VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.ZoomMapToCanvasExtent();
        }

        public ICommand UpdateGlyphPositionCommand
        {
            get
            {
                if (_updateGlyphCommand == null)
                {
                    _updateGlyphCommand = new RelayCommand(param => UpdateGlyphAddExecute());
                }
                return _updateGlyphCommand;
            }
        }

        /// <summary>
        /// Sets a glyph's schematic Left and Top to five times its current screen position on the
        /// map. The geometry argument is projected in place to the spatial reference from Settings,
        /// so callers that must keep the original pass a clone. The point branch tests the
        /// argument, while the polyline and area branches test glyph.Geometry. Any exception is
        /// swallowed and leaves Left and Top unchanged.
        /// </summary>
        private void AssignGlyphLocationFromGeometry(Glyph glyph, IGeometry geometry)
        {
            try
            {
                IProjectedCoordinateSystem5 spatialReference = Settings.Singleton.SpatialReference.ArcInterface;
                geometry.Project(spatialReference);
                IPoint point;
                IPolyline polyline;
                IArea area;
                if ((point = geometry as IPoint) != null)
                {
                    int x, y;
                    _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(point, out x, out y);
                    // Example: a point at screen pixel (120, 40) gives Left 600 and Top 200.
                    glyph.Left = 5 * x;
                    glyph.Top = 5 * y;
                }
                else if ((polyline = glyph.Geometry as IPolyline) != null)
                {
                    int x1, y1, x2, y2;
                    _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(polyline.FromPoint, out x1, out y1);
                    _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(polyline.ToPoint, out x2, out y2);
                    // Uses the midpoint of the two end points in integer arithmetic. Ends at (10,
                    // 20) and (30, 60) give Left 5*40/2 = 100 and Top 5*80/2 = 200; with x1+x2 = 3
                    // the result is 15/2 = 7.
                    glyph.Left = 5 * (x1 + x2) / 2;
                    glyph.Top = 5 * (y1 + y2) / 2;
                }
                else if ((area = glyph.Geometry as IArea) != null)
                {
                    int x, y;
                    // Areas use the centroid, which for a concave polygon can lie outside the
                    // shape.
                    _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint(area.Centroid, out x, out y);
                    glyph.Left = 5 * x;
                    glyph.Top = 5 * y;
                }
            }
            catch
            {
            }
        }

        void UpdateGlyphAddExecute()
        {
            // Only Yes continues; No and Cancel both leave the layout as it is.
            if (MessageBox.Show("The position of all glyphs in shcematic view would be affected. The current layout will be lost. Do you want to continue?", "Visual OTTHYMO", MessageBoxButton.YesNoCancel, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            try
            {
                foreach (Glyph glyph in _scenario.Glyphs)
                {
                    if (glyph.Geometry != null)
                    {
                        // A clone is projected, so the glyph's stored geometry keeps its spatial
                        // reference.
                        IGeometry geometry = (glyph.Geometry as IClone).Clone() as IGeometry;
                        AssignGlyphLocationFromGeometry(glyph, geometry);
                    }
                }
                // Positions changed, so the visual items' quadtree is re-indexed before the canvas
                // is zoomed to the map.
                _scenario.VisualItemSource.ReIndexQuadTree();
                ScenarioMainViewModel.ZoomCanvasToMapExtent();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex.ToString());
            }
        }

        public ICommand MapLayerDetailsCommand
        {
            get
            {
                if (_mapLayerDetailsCommand == null)
                {
                    _mapLayerDetailsCommand = new RelayCommand(param => MapLayerDetailsExecute());
                }
                return _mapLayerDetailsCommand;
            }
        }

        /// <summary>
        /// Builds one grid for each feature layer that has selected features and shows them all in
        /// one 'GIS Details' pane; with nothing selected anywhere, no pane opens.
        /// </summary>
        void MapLayerDetailsExecute()
        {
            List<System.Windows.Forms.DataGridView> dataGridViews = new List<System.Windows.Forms.DataGridView>();
            try
            {
                foreach (IFeatureLayer activeLayer in GISFunctions.GetFeatureLayers(MapControl.Map))
                {
                    // The selection is enumerated twice, once by Count and once by ToList.
                    IEnumerable<IFeature> selectedFeatures = GISFunctions.GetSelectedFeatures(activeLayer);
                    if (selectedFeatures.Count() > 0)
                    {
                        dataGridViews.Add(GIS.ArcDataBinding.HelperFunctions.ConvertToDataGridView(activeLayer, selectedFeatures.ToList()));
                    }
                }
                if (dataGridViews.Count > 0)
                {
                    ScenarioMainViewModel.DocumentPanes.Add(
                        new ContentControlViewModel(ContentControlViewModel.ContentControlType.GISAttributeTable,
                                                    "GIS Details",
                                                    new GIS.ArcDataBinding.DataTableViewer(dataGridViews)));
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

        }

        #region DEM Reconditioning

        public ICommand DemReconditioningMassPointToRaster
        {
            get
            {
                if (_demReconditioningMassPointToRasterCommand == null)
                {
                    _demReconditioningMassPointToRasterCommand = new RelayCommand(param => DemReconditioningMassPointToRasterExecute(),
                                                                                  param => HasGIS);
                }
                return _demReconditioningMassPointToRasterCommand;
            }
        }

        /// <summary>
        /// Opens the mass-point-to-raster dialog modally; the dialog is constructed without any
        /// argument from this pane.
        /// </summary>
        void DemReconditioningMassPointToRasterExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // HasGIS is checked again here as well as in can-execute.
                    MassPointToRaster massPointToRaster = new MassPointToRaster();
                    massPointToRaster.Owner = Application.Current.MainWindow;
                    massPointToRaster.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningFillSinks
        {
            get
            {
                if (_demReconditioningFillSinksCommand == null)
                {
                    _demReconditioningFillSinksCommand = new RelayCommand(param => DemReconditioningFillSinksExecute(),
                                                                          param => HasGIS);
                }
                return _demReconditioningFillSinksCommand;
            }
        }

        void DemReconditioningFillSinksExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Fill sinks runs entirely in its dialog, which gets nothing from this pane.
                    FillSinks fillSinks = new FillSinks();
                    fillSinks.Owner = Application.Current.MainWindow;
                    fillSinks.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningMosaic
        {
            get
            {
                if (_demReconditioningMosaicCommand == null)
                {
                    _demReconditioningMosaicCommand = new RelayCommand(param => DemReconditioningMosaicExecute(),
                                                                       param => HasGIS);
                }
                return _demReconditioningMosaicCommand;
            }
        }

        void DemReconditioningMosaicExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Mosaic dialog, opened modally over the main window.
                    Mosaic mosaic = new Mosaic();
                    mosaic.Owner = Application.Current.MainWindow;
                    mosaic.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningBuildWalls
        {
            get
            {
                if (_demReconditioningBuildWallsCommand == null)
                {
                    _demReconditioningBuildWallsCommand = new RelayCommand(param => DemReconditioningBuildWallsExecute(),
                                                                           param => HasGIS);
                }
                return _demReconditioningBuildWallsCommand;
            }
        }

        void DemReconditioningBuildWallsExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Build walls dialog, opened after the same HasGIS check.
                    BuildWalls buildWalls = new BuildWalls();
                    buildWalls.Owner = Application.Current.MainWindow;
                    buildWalls.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningCulvertConditioning
        {
            get
            {
                if (_demReconditioningCulvertConditioningCommand == null)
                {
                    _demReconditioningCulvertConditioningCommand = new RelayCommand(param => DemReconditioningCulvertConditioningExecute(),
                                                                                    param => HasGIS);
                }
                return _demReconditioningCulvertConditioningCommand;
            }
        }

        void DemReconditioningCulvertConditioningExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Unlike most dialogs here, culvert conditioning receives this pane's
                    // scenario.
                    var culvertConditioning = new CulvertConditioning(Scenario);
                    culvertConditioning.Owner = Application.Current.MainWindow;
                    culvertConditioning.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningInterpolateToRaster
        {
            get
            {
                if (_demReconditioningInterpolateToRasterCommand == null)
                {
                    _demReconditioningInterpolateToRasterCommand = new RelayCommand(param => DemReconditioningInterpolateToRasterExecute(),
                                                                                    param => HasGIS);
                }
                return _demReconditioningInterpolateToRasterCommand;
            }
        }

        void DemReconditioningInterpolateToRasterExecute()
        {
            try
            {
                // Opens without re-checking HasGIS and relies on can-execute alone.
                InterpolateToRaster interpolateToRaster = new InterpolateToRaster();
                interpolateToRaster.Owner = Application.Current.MainWindow;
                interpolateToRaster.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningRasterCorrection
        {
            get
            {
                if (_demReconditioningRasterCorrectionCommand == null)
                {
                    _demReconditioningRasterCorrectionCommand = new RelayCommand(param => DemReconditioningRasterCorrectionExecute(),
                                                                                 param => HasGIS);
                }
                return _demReconditioningRasterCorrectionCommand;
            }
        }

        void DemReconditioningRasterCorrectionExecute()
        {
            try
            {
                // Receives the static active scenario, not this pane's _scenario.
                RasterCorrection rasterCorrection = new RasterCorrection(BusinessObjects.Scenario.ActiveScenario);
                rasterCorrection.Owner = Application.Current.MainWindow;
                rasterCorrection.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningLidarFiltering
        {
            get
            {
                if (_demReconditioningLidarFilteringCommand == null)
                {
                    _demReconditioningLidarFilteringCommand = new RelayCommand(param => DemReconditioningLidarFilteringExecute(),
                                                                               param => HasGIS);
                }
                return _demReconditioningLidarFilteringCommand;
            }
        }

        void DemReconditioningLidarFilteringExecute()
        {
            try
            {
                // LIDAR filtering dialog, also relying on can-execute alone for the GIS check.
                LidarFiltering lidarFiltering = new LidarFiltering();
                lidarFiltering.Owner = Application.Current.MainWindow;
                lidarFiltering.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand DemReconditioningCalculatorRaster
        {
            get
            {
                if (_demReconditioningCalculatorRasterCommand == null)
                {
                    _demReconditioningCalculatorRasterCommand = new RelayCommand(param => DemReconditioningCalculatorRasterExecute(),
                                                                                 param => HasGIS);
                }
                return _demReconditioningCalculatorRasterCommand;
            }
        }

        void DemReconditioningCalculatorRasterExecute()
        {
            try
            {
                // Raster calculator dialog; errors while opening it are only logged.
                RasterCalculator calFunction = new RasterCalculator();
                calFunction.Owner = Application.Current.MainWindow;
                calFunction.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Conversion Tools

        public ICommand RasterToPoint
        {
            get
            {
                if (_rasterToPointCommand == null)
                {
                    _rasterToPointCommand = new RelayCommand(param => RasterToPointExecute(),
                                                             param => HasGIS);
                }
                return _rasterToPointCommand;
            }
        }

        void RasterToPointExecute()
        {
            try
            {
                // Raster-to-point dialog. Like the other conversion tools, it is guarded only by
                // HasGIS in can-execute.
                RasterToPoint rasterToPoint = new RasterToPoint();
                rasterToPoint.Owner = Application.Current.MainWindow;
                rasterToPoint.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand RasterToPolygon
        {
            get
            {
                if (_rasterToPolygonCommand == null)
                {
                    _rasterToPolygonCommand = new RelayCommand(param => RasterToPolygonExecute(),
                                                               param => HasGIS);
                }
                return _rasterToPolygonCommand;
            }
        }

        void RasterToPolygonExecute()
        {
            try
            {
                // Raster-to-polygon dialog, opened modally.
                RasterToPolygon rasterToPolygon = new RasterToPolygon();
                rasterToPolygon.Owner = Application.Current.MainWindow;
                rasterToPolygon.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand RasterToPolyline
        {
            get
            {
                if (_rasterToPolylineCommand == null)
                {
                    _rasterToPolylineCommand = new RelayCommand(param => RasterToPolylineExecute(),
                                                                param => HasGIS);
                }
                return _rasterToPolylineCommand;
            }
        }

        void RasterToPolylineExecute()
        {
            try
            {
                // Raster-to-polyline dialog, opened modally.
                RasterToPolyline rasterToPolyline = new RasterToPolyline();
                rasterToPolyline.Owner = Application.Current.MainWindow;
                rasterToPolyline.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand PointToRaster
        {
            get
            {
                if (_pointToRasterCommand == null)
                {
                    _pointToRasterCommand = new RelayCommand(param => PointToRasterExecute(),
                                                             param => HasGIS);
                }
                return _pointToRasterCommand;
            }
        }

        void PointToRasterExecute()
        {
            try
            {
                // Point-to-raster dialog, opened modally.
                PointToRaster pointToRaster = new PointToRaster();
                pointToRaster.Owner = Application.Current.MainWindow;
                pointToRaster.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand PolygonToRaster
        {
            get
            {
                if (_polygonToRasterCommand == null)
                {
                    _polygonToRasterCommand = new RelayCommand(param => PolygonToRasterExecute(),
                                                               param => HasGIS);
                }
                return _polygonToRasterCommand;
            }
        }

        void PolygonToRasterExecute()
        {
            try
            {
                // Polygon-to-raster dialog, opened modally.
                PolygonToRaster polygonToRaster = new PolygonToRaster();
                polygonToRaster.Owner = Application.Current.MainWindow;
                polygonToRaster.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand FlowPathGeneration
        {
            get
            {
                if (_flowPathGenerationCommand == null)
                {
                    _flowPathGenerationCommand = new RelayCommand(param => FlowPathGenerationExecute(),
                                                                 param => HasGIS);
                }
                return _flowPathGenerationCommand;
            }
        }

        void FlowPathGenerationExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Opens the flow-path dialog after a HasGIS check.
                    FlowPath flowPath = new FlowPath();
                    flowPath.Owner = Application.Current.MainWindow;
                    flowPath.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region MicroDrainage GIS Commands

        public ICommand MicroDrainageFindSags
        {
            get
            {
                if (_microDrainageFindSagsCommand == null)
                {
                    _microDrainageFindSagsCommand = new RelayCommand(param => MicroDrainageFindSagsExecute(),
                                                                     param => HasGIS);
                }
                return _microDrainageFindSagsCommand;
            }
        }

        void MicroDrainageFindSagsExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // The sag finder receives this scenario's GIS map.
                    FindSags findSags = new FindSags(_scenario.GISMap);
                    findSags.Owner = Application.Current.MainWindow;
                    findSags.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageAssignLayers
        {
            get
            {
                if (_microDrainageAssignLayersCommand == null)
                {
                    _microDrainageAssignLayersCommand = new RelayCommand(param => MicroDrainageAssignLayersExecute(),
                                                                         param => HasGIS);
                }
                return _microDrainageAssignLayersCommand;
            }
        }

        void MicroDrainageAssignLayersExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // The layer assignment dialog works on this scenario's GIS map.
                    AssignLayers assignLayers = new AssignLayers(Scenario.GISMap);
                    assignLayers.Owner = Application.Current.MainWindow;
                    assignLayers.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageImportLayers
        {
            get
            {
                if (_microDrainageImportLayersCommand == null)
                {
                    _microDrainageImportLayersCommand = new RelayCommand(param => MicroDrainageImportLayersExecute(),
                                                                         param => HasGIS);
                }
                return _microDrainageImportLayersCommand;
            }
        }

        void MicroDrainageImportLayersExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // The layer import dialog also receives the GIS map and runs modally.
                    ImportLayers importLayers = new ImportLayers(Scenario.GISMap);
                    importLayers.Owner = Application.Current.MainWindow;
                    importLayers.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageExportAsShapeFile
        {
            get
            {
                if (_microDrainageExportAsShapeFileCommand == null)
                {
                    _microDrainageExportAsShapeFileCommand = new RelayCommand(param => MicroDrainageExportAsShapeFileExecute(),
                                                                              param => HasGIS);
                }
                return _microDrainageExportAsShapeFileCommand;
            }
        }

        /// <summary>
        /// Exports every local and connector layer of the map as a shapefile named after the layer
        /// into a picked folder; for example, layer 'Junction' with folder 'D:\out' gives
        /// 'D:\out\Junction.shp'. A failed layer marks the run as partial, but the loop goes on,
        /// and one summary message follows.
        /// </summary>
        void MicroDrainageExportAsShapeFileExecute()
        {
            bool status = true;
            try
            {
                string location;
                // A blank or whitespace result from the folder dialog counts as cancel, and
                // nothing is exported.
                if (!string.IsNullOrWhiteSpace(location = ThirdParty.Controls.FileDialogs.OpenFolderDialog("")))
                {
                    // The warning appears before any file is written; export continues once it is
                    // dismissed.
                    MessageBox.Show(Properties.Resources.GISCOMMAND_W_EXPORTLAYER, Properties.Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    foreach (BusinessObjects.GIS.GenericLayer layer in Scenario.GISMap.Layers)
                    {
                        // Only local and connector layers are exported; imported and base map
                        // layers are skipped.
                        if (layer is BusinessObjects.GIS.Layer.LocalLayer || layer is BusinessObjects.GIS.Layer.ConnectorLayer)
                        {
                            if (Scenario.GISMap.Layers.Contains(layer))
                            {
                                if (!GISFunctions.ExportFeatureClassToShapefile(layer.ArcLayer as IFeatureLayer, location + System.IO.Path.DirectorySeparatorChar + layer.Name + ".shp"))
                                {
                                    status = false;
                                    continue;
                                }
                            }
                        }
                    }
                    if (status)
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_MULTIPLEEXPORTSUCCESS, Properties.Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    else
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_EXPORTCOMPLETEWITHERRORS, Properties.Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageExportAsCSV
        {
            get
            {
                if (_microDrainageExportAsCSVCommand == null)
                {
                    _microDrainageExportAsCSVCommand = new RelayCommand(param => MicroDrainageExportAsCSVExecute(),
                                                                        param => HasGIS);
                }
                return _microDrainageExportAsCSVCommand;
            }
        }

        /// <summary>
        /// CSV counterpart: only local layers are written, one '&lt;layer name&gt;.csv' per layer,
        /// so connector layers are not included.
        /// </summary>
        void MicroDrainageExportAsCSVExecute()
        {
            bool status = true;
            try
            {
                string location;
                if (!string.IsNullOrWhiteSpace(location = ThirdParty.Controls.FileDialogs.OpenFolderDialog("")))
                {
                    foreach (BusinessObjects.GIS.GenericLayer layer in Scenario.GISMap.Layers.OfType<BusinessObjects.GIS.Layer.LocalLayer>())
                    {
                        if (Scenario.GISMap.Layers.Contains(layer))
                        {
                            // The path is built with a literal backslash here instead of
                            // DirectorySeparatorChar.
                            if (!GISFunctions.ExportFeatureClassToCSVFile(layer.ArcLayer as IFeatureLayer, location + "\\" + layer.Name + ".csv"))
                            {
                                status = false;
                                continue;
                            }
                        }
                    }
                    if (status)
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_MULTIPLEEXPORTSUCCESS, Properties.Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    else
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_EXPORTCOMPLETEWITHERRORS, Properties.Resources.SCENARIOMAIN_SHAPEEXPORT, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Read by SetCurrentTool to close the delineation form when the tool changes.
        /// </summary>
        private FeatuerSelectionForm FeatureSelectionForm
        {
            get { return _featureSelectionForm; }
        }

        /// <summary>
        /// Write-only. Setting false lets the missing-DEM warning show again on the next Create
        /// Feature.
        /// </summary>
        public static bool ShownWarningMessage
        {
            set { _shownWarningMessage = value; }
        }

        public ICommand MicroDrainageCreateFeature
        {
            get
            {
                if (_microDrainageCreateFeatureCommand == null)
                {
                    _microDrainageCreateFeatureCommand = new RelayCommand(param => MicroDrainageCreateFeatureExecute(),
                                                                          param => HasGIS);
                }
                return _microDrainageCreateFeatureCommand;
            }
        }

        /// <summary>
        /// Exposes the current add-feature form; SetCurrentTool closes it when the tool changes.
        /// </summary>
        public AddFeature AddFeatureForm
        {
            get { return _addFeatureForm; }
        }

        /// <summary>
        /// Toggles create-feature mode: a second call while active switches back to None. On entry
        /// it opens the modeless AddFeature form and registers one point-capture callback. On each
        /// click, that callback creates a node, builds a link from two node clicks, or draws a
        /// subcatchment, depending on the form's selected type.
        /// </summary>
        void MicroDrainageCreateFeatureExecute()
        {
            try
            {
                if (CurrentTool == ToolType.CreateFeature)
                {
                    SetCurrentTool(ToolType.None, null);
                    return;
                }
                SetCurrentTool(ToolType.CreateFeature, null);
                if (CurrentTool == ToolType.CreateFeature)
                {
                    // Without a DEM layer, the warning appears once while the static flag stays
                    // set, and creation still goes ahead.
                    if (_scenario.GISMap.LayerDEM == null && !_shownWarningMessage)
                    {
                        _shownWarningMessage = true;
                        MessageBox.Show(Properties.Resources.MICRODRAINAGE_W_REQUIREDEMLAYER, Properties.Resources.ADDFEATURE_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    }
                    // A new form is created on every entry; the previous one was closed by
                    // SetCurrentTool.
                    _addFeatureForm = new AddFeature(_scenario);
                    _addFeatureForm.Owner = Application.Current.MainWindow;
                    _addFeatureForm.Show();
                    // Replaces any snapping the user toggled with vertex, edge and point snapping.
                    GISGeometryCaptureEvent.SnapType = esriSnappingType.esriSnappingTypeVertex | esriSnappingType.esriSnappingTypeEdge | esriSnappingType.esriSnappingTypePoint;
                    GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry point, IFeature from, IFeature to)
                    {
                        switch (_addFeatureForm.SelectedHydraulicType)
                        {
                            case HydraulicType.Node:
                                _addFeatureForm.CreateNode(point as IPoint);
                                break;

                            case HydraulicType.Link:
                                IFeature selectedPoint;
                                // Looks for the nearest node feature within a tolerance of 0.002
                                // of the click; a click away from any node does nothing.
                                if ((selectedPoint = GISFunctions.GetNearestFeatureCloseToPoint(point as IPoint, _scenario.GISMap.GetNodeArcLayer(), _scenario.GISMap.ArcMap, 0.002, "")) != null)
                                {
                                    _scenario.ClearSelectedGlyphs();

                                    // Two-click protocol: the first node hit is stored as
                                    // FromFeature, and a later click on a different node creates
                                    // the link and clears it. Clicking the stored node again
                                    // leaves it waiting.
                                    if (_addFeatureForm.FromFeature == null)
                                    {
                                        _addFeatureForm.FromFeature = _scenario.GISMap.GetGlyph(selectedPoint) as Node;
                                        _addFeatureForm.FromFeature.IsSelected = true;
                                    }
                                    else
                                    {
                                        Node toFeature;
                                        if ((toFeature = _scenario.GISMap.GetGlyph(selectedPoint) as Node) != _addFeatureForm.FromFeature)
                                        {
                                            _addFeatureForm.CreateLink(toFeature);
                                            _addFeatureForm.FromFeature = null;
                                        }
                                    }
                                }
                                break;

                            case HydraulicType.Subcatchment:
                                int x, y;
                                // The clicked point is ignored. The user draws a polygon
                                // interactively on the active view, and the glyph is placed at its
                                // centroid's screen position, without the scaling by five that
                                // AssignGlyphLocationFromGeometry applies.
                                IPolygon polygon = GISFunctions.CapturePolygon(_scenario.GISMap.ActiveView);
                                _scenario.GISMap.ActiveView.ScreenDisplay.DisplayTransformation.FromMapPoint((polygon as IArea).Centroid, out x, out y);
                                Glyph glyph = GlyphFactory.CreateGlyphInstance(typeof(Subcatchment), _scenario.NextHydrographNumber(), _scenario);
                                glyph.Left = x;
                                glyph.Top = y;
                                glyph.Geometry = polygon;
                                // Inserted through undo like the other drawing commands; no cover,
                                // cut or overlap checks run on this polygon.
                                _scenario.UndoRedo.InsertUndoRedo(new InsertGlyphCommand(_scenario, glyph), true);
                                break;
                        }
                    }, false, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageMergeMajorNode
        {
            get
            {
                if (_microDrainageMergeMajorNodeCommand == null)
                {
                    _microDrainageMergeMajorNodeCommand = new RelayCommand(param => MicroDrainageMergeMajorNodeExecute(),
                                                                           param => HasGIS);
                }
                return _microDrainageMergeMajorNodeCommand;
            }
        }

        /// <summary>
        /// Merges selected overland nodes. majorNodes holds the selected overland nodes,
        /// upstreamChannels every active-scenario link ending at one of them, and upstreamNodes the
        /// selected nodes that start none of those links. For a selected chain A→B→C fed by X→A,
        /// the links are X→A, A→B and B→C, their from-nodes are X, A and B, so upstreamNodes is
        /// just C and the merge goes ahead.
        /// </summary>
        void MicroDrainageMergeMajorNodeExecute()
        {
            try
            {
                if (HasGIS)
                {
                    // Resetting the tool closes any modeless forms before validation starts.
                    SetCurrentTool(GISViewModel.ToolType.None, null);
                    CreateMajorNode majorNode = new CreateMajorNode(_scenario.GISMap);

                    // Only selected nodes whose SystemType is Overland take part; other selected
                    // nodes are ignored.
                    List<Node> majorNodes = Scenario.SelectedGlyphs.OfType<Node>().Where(item => item.SystemType == SewageType.Overland).ToList();
                    List<Link> upstreamChannels = new List<Link>();
                    // Links come from the static active scenario, not from this pane's _scenario.
                    foreach (Link link in BusinessObjects.Scenario.ActiveScenario.Glyphs.OfType<Link>())
                    {
                        if (majorNodes.IndexOf(link.ToNode) >= 0)
                        {
                            upstreamChannels.Add(link);
                        }
                    }
                    // Distinct collapses duplicates before the count test below.
                    List<Node> upstreamNodes = majorNodes.Except(upstreamChannels.Select(item => item.FromNode)).Distinct().ToList();

                    // Rules, checked in order: at least two nodes, every selected node has an
                    // incoming link, and exactly one selected node starts none of those links.
                    if (majorNodes.Count < 2)
                    {
                        MessageBox.Show(Properties.Resources.MAJORNODEMERGE_E_MERGESELECTMAJORNODES, System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                    else if (majorNodes.Where(node =>
                                              (upstreamChannels.Where(channel => channel.ToNode == node).FirstOrDefault()) == null).FirstOrDefault() != null)
                    {
                        MessageBox.Show(Properties.Resources.MAJORNODEMERGE_E_MERGEPARENTREQUIRED, System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                    else if (upstreamNodes.Count != 1)
                    {
                        MessageBox.Show(Properties.Resources.MAJORNODEMERGE_E_MERGECONNECTEDNODE, System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                    else
                    {
                        // The CreateMajorNode helper fills AddedFeatures and DeletedFeatures;
                        // nothing is recorded when it added nothing.
                        majorNode.MergeMajorNodes(majorNodes, upstreamChannels, upstreamNodes.FirstOrDefault());

                        if (majorNode.AddedFeatures.Count > 0)
                        {
                            bool isForRemoval = majorNode.DeletedFeatures.Count > 0;
                            // The single & means InsertUndoRedo always runs. The error appears
                            // only when deletions exist and the insert fails, so with no deletions
                            // the command is still inserted and a failed insert is not reported.
                            if (isForRemoval & !Scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(Scenario, majorNode.AddedFeatures, majorNode.DeletedFeatures) { Name = "Merge Nodes" }, true))
                            {
                                MessageBox.Show(Properties.Resources.CREATEMAJORNODE_E_CREATE, Properties.Resources.CREATEMAJORNODE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageCreateDelineationNodeCommand
        {
            get
            {
                if (_createDelineationNodeCommand == null)
                {
                    _createDelineationNodeCommand = new RelayCommand(param => MicroDrainageCreateDelineationNodeExecute(),
                                                                     param => HasGIS);
                }
                return _createDelineationNodeCommand;
            }
        }

        /// <summary>
        /// In delineation-node mode, each click either picks a node (a node-layer hit within 0.002)
        /// or else snaps to the flow-path layer. A picked node is remembered on the
        /// FeatuerSelectionForm. A snapped flow-path point, with a node remembered, creates a
        /// DelineationNode linked to that node.
        /// </summary>
        void MicroDrainageCreateDelineationNodeExecute()
        {
            // Declared outside the callback, so the closure shares them across clicks; they are
            // reset at the end of each click that does not return early.
            IFeature snappedFeature = null;
            IPoint snappedPoint = null;
            try
            {
                SetCurrentTool(GISViewModel.ToolType.CreateDelineationNode, null);
                if (CurrentTool == ToolType.CreateDelineationNode)
                {
                    // The flow-path layer must be set and still present in the map; otherwise an
                    // error is shown and the tool goes back to None.
                    if (_scenario.GISMap.LayerFlowPath == null ||
                        !_scenario.GISMap.Layers.Contains(_scenario.GISMap.LayerFlowPath))
                    {
                        MessageBox.Show(Properties.Resources.MICRODRAINAGE_E_FLOWPATH, Properties.Resources.CreateDelineationMajorNode_TITLE,
                                        MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        SetCurrentTool(GISViewModel.ToolType.None, null);
                    }
                    else
                    {
                        // Topmost keeps the modeless form visible above the main window while the
                        // user clicks on the map.
                        _featureSelectionForm = new FeatuerSelectionForm(_scenario.GISMap);
                        _featureSelectionForm.Owner = Application.Current.MainWindow;
                        _featureSelectionForm.Topmost = true;
                        _featureSelectionForm.Show();

                        GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry point, IFeature from, IFeature to)
                        {
                            // The || stops after a node hit, so the flow-path snap is computed
                            // only when no node is near the click.
                            if ((snappedFeature = GISFunctions.GetNearestFeatureCloseToPoint(point as IPoint, _scenario.GISMap.GetNodeArcLayer(), _scenario.GISMap.ArcMap, 0.002, "")) != null || (snappedPoint = GISFunctions.GetPointSnappedToLayer(point as IPoint, _scenario.GISMap.LayerFlowPath.ArcLayer as FeatureLayerClass, _scenario.GISMap.ArcMap, 0.002)) != null)
                            {
                                Node selectedFeature = null;
                                if (snappedFeature != null)
                                {
                                    if ((selectedFeature = _scenario.GISMap.GetGlyph(snappedFeature) as Node) != null)
                                    {
                                        Scenario.ClearSelectedGlyphs();
                                        _featureSelectionForm.SelectedFeature = selectedFeature;
                                        selectedFeature.IsSelected = true;
                                        // A node pick ends the click here, before the resets
                                        // below.
                                        return;
                                    }
                                }
                                if (_featureSelectionForm.SelectedFeature != null && snappedPoint != null)
                                {
                                    // The new node gets the next hydrograph number and a name such
                                    // as 'DelineationNode - 57' for number 57, and a link is added
                                    // from it to the remembered node.
                                    DelineationNode newFeature = new DelineationNode();
                                    newFeature.Geometry = snappedPoint;
                                    newFeature.NHYD = Scenario.NextHydrographNumber();
                                    newFeature.Name = typeof(DelineationNode).Name + " - " + newFeature.NHYD;
                                    newFeature.AddLink(_featureSelectionForm.SelectedFeature);

                                    // Inserted through the undo stack; a false return shows an
                                    // error.
                                    if (!Scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(Scenario, newFeature) { Name = "Insert Node" }, true))
                                    {
                                        MessageBox.Show(Properties.Resources.ADDFEATURE_E_CREATENODE, Properties.Resources.ADDFEATURE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                                    }
                                }
                            }
                            snappedPoint = null;
                            snappedFeature = null;

                        }, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageAddCatchBasin
        {
            get
            {
                if (_microDrainageAddCatchBasinCommand == null)
                {
                    _microDrainageAddCatchBasinCommand = new RelayCommand(param => MicroDrainageAddCatchBasinExecute(),
                                                                          param => HasGIS);
                }
                return _microDrainageAddCatchBasinCommand;
            }
        }

        /// <summary>
        /// Each click in add-catch-basin mode builds a CatchBasin, projects the click point to the
        /// catch-basin layer's spatial reference, and opens the property editor. The basin is
        /// inserted only when the editor returns true.
        /// </summary>
        void MicroDrainageAddCatchBasinExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.AddCatchBasin, null);
                if (CurrentTool == ToolType.AddCatchBasin)
                {
                    GISGeometryCaptureEvent.CapturePoint(delegate(IGeometry point, IFeature from, IFeature to)
                    {
                        // Created with the next hydrograph number, through the factory overload
                        // that takes no scenario.
                        CatchBasin catchBasin = GlyphFactory.CreateGlyphInstance(typeof(CatchBasin), _scenario.NextHydrographNumber()) as CatchBasin;
                        // The captured point is projected in place before it becomes the basin's
                        // geometry.
                        point.Project((_scenario.GISMap.GetLocalLayer(typeof(CatchBasin)).ArcLayer as IGeoDataset).SpatialReference);
                        catchBasin.Geometry = point;

                        WPGEditor catchBasinEditor = new WPGEditor(catchBasin);
                        catchBasinEditor.Owner = Application.Current.MainWindow;
                        catchBasinEditor.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        // Cancelling or closing the editor drops the basin; it was never added to
                        // the scenario.
                        if (catchBasinEditor.ShowDialog().Value)
                        {
                            if (!Scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(Scenario, catchBasin), true))
                            {
                                MessageBox.Show(Properties.Resources.GISCOMMAND_E_CREATECATCHBASIN, Properties.Resources.ADDFEATURE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            }
                        }
                    }, false, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public AssignCatchBasinForm AssignCatchBasinForm
        {
            get { return _assignCatchBasinForm; }
        }

        public ICommand MicroDrainageAssignCatchBasinToNode
        {
            get
            {
                if (_microDrainageAssignCatchBasinToNodeCommand == null)
                {
                    _microDrainageAssignCatchBasinToNodeCommand = new RelayCommand(param => MicroDrainageAssignCatchBasinToNodeExecute(),
                                                                                   param => HasGIS);
                }
                return _microDrainageAssignCatchBasinToNodeCommand;
            }
        }

        /// <summary>
        /// Assign mode needs at least one catch-basin glyph. It opens the modeless assign form. On
        /// each rubber-band box, it selects node and catch-basin features in the box and passes the
        /// result to AssigningCatchBasin.
        /// </summary>
        void MicroDrainageAssignCatchBasinToNodeExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.AssignCatchBasin, null);
                if (CurrentTool == ToolType.AssignCatchBasin)
                {
                    if (_scenario.GISMap.GetLocalLayer(typeof(CatchBasin)).GetGlyphs().Count == 0)
                    {
                        MessageBox.Show(Properties.Resources.MICRODRAINAGE_E_NOCATCHBASIN, Properties.Resources.ASSIGNCATCHBASIN_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        SetCurrentTool(GISViewModel.ToolType.None, null);
                    }
                    else
                    {
                        // Topmost keeps the form above the main window during map clicks.
                        _assignCatchBasinForm = new AssignCatchBasinForm(_scenario.GISMap);
                        _assignCatchBasinForm.Owner = Application.Current.MainWindow;
                        _assignCatchBasinForm.Topmost = true;
                        _assignCatchBasinForm.Show();
                        // Feature selection is cleared once, when the mode starts.
                        _scenario.GISMap.ClearFeatureSelection();
                        GISGeometryCaptureEvent.CaptureRubberBand(delegate(IGeometry polygon, IFeature from, IFeature to)
                        {
                            // Every Node-derived command type has its own local layer, and each
                            // one is rubber-band selected with true; the catch-basin layer is
                            // selected last, with false.
                            foreach (Type type in Scenario.GetCommandTypes())
                            {
                                if (typeof(Node).IsAssignableFrom(type))
                                {
                                    GISFunctions.SelectByRubberBand(polygon, (_scenario.GISMap.GetLocalLayer(type) as BusinessObjects.GIS.Layer.LocalLayer).ArcLayer as IFeatureLayer, _scenario.GISMap.ArcMap, true);
                                }
                            }
                            GISFunctions.SelectByRubberBand(polygon, (_scenario.GISMap.GetLocalLayer(typeof(CatchBasin)) as BusinessObjects.GIS.Layer.LocalLayer).ArcLayer as IFeatureLayer, _scenario.GISMap.ArcMap, false);
                            AssigningCatchBasin();
                        }, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Merges the selected catch basins that have no outlet node into the form's list, skipping
        /// any already there, and sets the form's node when exactly one overland node is selected.
        /// Two or more overland nodes raise an error; none leaves the node unchanged.
        /// </summary>
        public void AssigningCatchBasin()
        {
            try
            {
                // The list is read from the form, extended and written back, so basins from
                // earlier boxes accumulate.
                List<CatchBasin> selectedCatchBasins = _assignCatchBasinForm.SelectedCatchBasins;
                foreach (CatchBasin glyph in _scenario.SelectedGlyphs.OfType<CatchBasin>())
                {
                    // Basins that already drain to an outlet node are left out.
                    if (glyph.OutletNode == null && !selectedCatchBasins.Contains(glyph))
                    {
                        selectedCatchBasins.Add(glyph);
                    }
                }
                _assignCatchBasinForm.SelectedCatchBasins = selectedCatchBasins;
                // Only overland nodes count; storm and sanitary nodes in the box are ignored.
                List<Node> selectedNodes = _scenario.SelectedGlyphs.OfType<Node>().Where(item => item.SystemType == SewageType.Overland).ToList();
                if (selectedNodes.Count > 1)
                {
                    MessageBox.Show(Properties.Resources.ASSIGNCATCHBASIN_E_MULTIPLEJUNCTION, Properties.Resources.ASSIGNCATCHBASIN_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (selectedNodes.Count > 0)
                {
                    Node selectedNode;
                    if ((selectedNode = selectedNodes[0]) != null)
                    {
                        _assignCatchBasinForm.SelectedNode = selectedNode;
                        selectedNode.IsSelected = true;
                    }
                }
                _scenario.GISMap.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageCatchmentDelineationCreation
        {
            get
            {
                if (_microDrainageCatchmentDelineationCommand == null)
                {
                    _microDrainageCatchmentDelineationCommand = new RelayCommand(param => MicroDrainageCatchmentDelineationExecute(),
                                                                                 param => HasGIS);
                }
                return _microDrainageCatchmentDelineationCommand;
            }
        }

        /// <summary>
        /// Builds subcatchments from delineation nodes and the flow rasters. Preconditions, in
        /// order: some node with Delineate set or a DelineationNode, then a flow-direction layer,
        /// then a flow-accumulation layer.
        /// </summary>
        void MicroDrainageCatchmentDelineationExecute()
        {
            try
            {
                if (_scenario.Glyphs.OfType<Node>().Where(item => item.Delineate).Count() == 0 && _scenario.Glyphs.OfType<DelineationNode>().Count() == 0)
                {
                    MessageBox.Show(Properties.Resources.MICRODRAINAGE_E_NODE, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (_scenario.GISMap.LayerFlowDirection == null)
                {
                    MessageBox.Show(Properties.Resources.CATCHMENTCREATION_E_FLOWDIRECTIONLAYER, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else if (_scenario.GISMap.LayerFlowAccumulation == null)
                {
                    MessageBox.Show(Properties.Resources.CATCHMENTCREATION_E_FLOWACCUMULATIONLAYER, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else
                {
                    MessageBoxResult messageResult = MessageBoxResult.Yes;
                    // When subcatchments already exist, the user chooses: Yes replaces them, No
                    // keeps them and adds the new ones, Cancel stops. When there are none, the
                    // answer is taken as Yes.
                    if (_scenario.Glyphs.OfType<Subcatchment>().Count() > 0)
                    {
                        messageResult = MessageBox.Show(Properties.Resources.CATCHMENTCREATION_Q_OVERWRITE, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
                    }
                    if (messageResult != MessageBoxResult.Cancel)
                    {
                        bool overwrite = messageResult == MessageBoxResult.Yes;
                        // Created and removed glyphs go into one undo command. In overwrite mode
                        // the removal list is every existing subcatchment, otherwise it is empty.
                        if (!Scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(Scenario, Subcatchment.CreateCatchments(_scenario.GISMap, overwrite), (overwrite ? new List<Glyph>(Scenario.Glyphs.OfType<Subcatchment>()) : new List<Glyph>())), true))
                        {
                            MessageBox.Show(Properties.Resources.CATCHMENTCREATION_E_FAILED, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                        else
                        {
                            MessageBox.Show(Properties.Resources.CATCHMENTCREATION_I_SUCESS, Properties.Resources.CATCHMENTCREATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                        }
                    }
                }
                // The tool returns to None whichever branch ran.
                SetCurrentTool(GISViewModel.ToolType.None, null);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageAssignTransectChannelDemCrossSection
        {
            get
            {
                if (_microDrainageAssignTransectChannelDemCrossSection == null)
                {
                    _microDrainageAssignTransectChannelDemCrossSection = new RelayCommand(param => MicroDrainageAssignTransectChannelDemCrossSectionExecute(),
                                                                                          param => HasGIS);
                }
                return _microDrainageAssignTransectChannelDemCrossSection;
            }
        }

        /// <summary>
        /// For the selected conduits, opens a transect editor and fills it from a DEM profile along
        /// each polyline the user draws. Needs a DEM layer and at least one selected Conduit; if
        /// either is missing, the tool is reset.
        /// </summary>
        void MicroDrainageAssignTransectChannelDemCrossSectionExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.AssignTransectChannel, null);
                if (CurrentTool == ToolType.AssignTransectChannel)
                {
                    if (Scenario.GISMap.LayerDEM == null)
                    {
                        MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_DEMLAYER, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        SetCurrentTool(GISViewModel.ToolType.None, null);
                    }
                    else
                    {
                        // Only selected Conduit glyphs are passed on; other selected links are
                        // ignored.
                        List<Conduit> conduits = Scenario.SelectedGlyphs.OfType<Conduit>().ToList();
                        if (conduits.Count == 0)
                        {
                            MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_SELECTMAJORCHANNELFEATURE, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            SetCurrentTool(GISViewModel.ToolType.None, null);
                        }
                        else
                        {
                            ChannelTransectEditor assignChannelCrossSection = new ChannelTransectEditor(new Transect(), conduits);
                            assignChannelCrossSection.Scenario = _scenario;
                            // The scenario is cast to ScenarioSWMM to reach its Transects, and the
                            // new transect gets a name unique among them.
                            assignChannelCrossSection.Transect.Name = Functions.GetUniqueCollectionDataName((Scenario as ScenarioSWMM).Transects);
                            // Closing the editor ends the mode by resetting the tool.
                            assignChannelCrossSection.Closed += delegate(object par1, EventArgs par2)
                            {
                                SetCurrentTool(GISViewModel.ToolType.None, null);
                            };
                            GISGeometryCaptureEvent.CapturePolyLine(delegate(IGeometry geometry, IFeature from, IFeature to)
                            {
                                // Each new line replaces the previous profile in the same editor.
                                assignChannelCrossSection.Transect.DataCollection.Clear();
                                // Undo recording is switched off while entries are added and
                                // switched back on after the loop.
                                Scenario.EnableUndoRedo = false;
                                // Gives (station, elevation) pairs sampled from the DEM along the
                                // line. Each value is rounded to three decimals below, so a
                                // station of 12.34567 becomes 12.346.
                                List<Tuple<double, double>> result = GISFunctions.PolylineCrossSectionInPoints(Scenario.GISMap.LayerDEM.ArcLayer as IGeoDataset, geometry as IPolyline, true);
                                if (result.Count > 0)
                                {
                                    foreach (Tuple<double, double> twopoint in result)
                                    {
                                        assignChannelCrossSection.Transect.DataCollection.Add(new TransectDataEntry()
                                        {
                                            Station = Math.Round(twopoint.Item1, 3),
                                            Elevation = Math.Round(twopoint.Item2, 3)
                                        });
                                    }
                                }
                                Scenario.EnableUndoRedo = true;
                                assignChannelCrossSection.Owner = Application.Current.MainWindow;
                                assignChannelCrossSection.Show();
                            }, null, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageCreateSagNode
        {
            get
            {
                if (_microDrainageCreateSagNode == null)
                {
                    _microDrainageCreateSagNode = new RelayCommand(param => MicroDrainageCreateSagNodeExecute(),
                                                                   param => HasGIS);
                }
                return _microDrainageCreateSagNode;
            }
        }

        /// <summary>
        /// Opens the modeless sag-node form and gives it the capture events. A missing flow-path
        /// layer only triggers a warning; the form opens anyway.
        /// </summary>
        void MicroDrainageCreateSagNodeExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.CreateSagNode, null);
                if (CurrentTool == ToolType.CreateSagNode)
                {
                    if (Scenario.GISMap.LayerFlowPath == null || !Scenario.GISMap.Layers.Contains(Scenario.GISMap.LayerFlowPath))
                    {
                        MessageBox.Show(Properties.Resources.CREATESAGNODE_W_FLOWPATHLAYER, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    }
                    _createSagNode = new CreateSagNode(Scenario.GISMap, GISGeometryCaptureEvent);
                    _createSagNode.Owner = Application.Current.MainWindow;
                    _createSagNode.Topmost = true;
                    _createSagNode.Show();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageAssignSanitaryStormGroundElevation
        {
            get
            {
                if (_microDrainageAssignSanitaryStormGroundElevation == null)
                {
                    _microDrainageAssignSanitaryStormGroundElevation = new RelayCommand(param => MicroDrainageAssignSanitaryStormGroundElevationExecute(),
                                                                                       param => HasGIS);
                }
                return _microDrainageAssignSanitaryStormGroundElevation;
            }
        }

        /// <summary>
        /// Fills in the ground elevation of storm and sanitary nodes from the DEM, after a Yes to a
        /// confirmation that defaults to No.
        /// </summary>
        void MicroDrainageAssignSanitaryStormGroundElevationExecute()
        {
            try
            {
                if (_scenario.GISMap.LayerDEM == null)
                {
                    MessageBox.Show(Properties.Resources.MICRODRAINAGE_E_REQUIREDEMLAYER, Properties.Resources.MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (MessageBox.Show(Properties.Resources.MICRODRAINAGE_Q_ASSIGNSANITARYSTORMGROUNDELEVATION, Properties.Resources.MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Overland nodes are not touched; only storm and sanitary system types are
                    // processed.
                    foreach (Node glyph in _scenario.Glyphs.OfType<Node>().Where(item => item.SystemType == SewageType.Storm || item.SystemType == SewageType.Sanitary))
                    {
                        // Only nodes whose GroundLevel equals 0 are filled. A null level compares
                        // unequal to 0 and is skipped, as is any non-zero level.
                        if (glyph.GroundLevel == 0)
                        {
                            IPoint point = glyph.Geometry as IPoint;
                            // The node's own point is projected in place to the DEM's spatial
                            // reference before sampling.
                            point.Project((_scenario.GISMap.LayerDEM.ArcLayer as IGeoDataset).SpatialReference);
                            // The DEM pixel under the point, rounded to three decimals, becomes
                            // GroundLevel and then ZTop.
                            glyph.GroundLevel = Math.Round(GISFunctions.IdentifyPixelValue((_scenario.GISMap.LayerDEM.ArcLayer as IRasterLayer).Raster, point.X, point.Y), 3);
                            glyph.SetPropertyValue("ZTop", glyph.GroundLevel);
                            // MaxDepth is set only when the ground is above the invert: ground
                            // 101.2346 rounds to 101.235, and with an invert of 98.5 MaxDepth
                            // becomes 2.735.
                            if (glyph.GroundLevel > glyph.InvertEl)
                            {
                                glyph.SetPropertyValue("MaxDepth", Math.Round(glyph.GroundLevel.Value - glyph.InvertEl, 3));
                            }
                            // A fixed note is appended to the comments so the user can see which
                            // nodes got a DEM elevation.
                            glyph.Comments = glyph.Comments + " " + Properties.Resources.MICRODRAINAGE_ASSIGNEDSANITARYSTORMGROUNDELEVATION;
                        }
                    }

                    MessageBox.Show(Properties.Resources.GISCOMMANDS_OPERATIONSUCCESSFUL, Properties.Resources.MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the earlier nodes updated and shows the
                // failure message.
                MessageBox.Show(Properties.Resources.GISCOMMANDS_OPERATIONFAILED, Properties.Resources.MICRODRAINAGE_ASSIGNSANITARYSTORMGROUNDELEVATION, MessageBoxButton.OK);
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageGenerateCaptureCurve
        {
            get
            {
                if (_microDrainageGenerateCaptureCurveCommand == null)
                {
                    _microDrainageGenerateCaptureCurveCommand = new RelayCommand(param => MicroDrainageGenerateCaptureCurveExecute(),
                                                                                 param => HasGIS);
                }
                return _microDrainageGenerateCaptureCurveCommand;
            }
        }

        void MicroDrainageGenerateCaptureCurveExecute()
        {
            try
            {
                // The dialog receives the scenario as ScenarioSWMM, which is null for other
                // scenario types.
                GenerateCaptureCurves generateCaptureCurves = new GenerateCaptureCurves(Scenario as ScenarioSWMM);
                generateCaptureCurves.Owner = Application.Current.MainWindow;
                generateCaptureCurves.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageMajorIrregularDepth
        {
            get
            {
                if (_microDrainageMajorIrregularDepth == null)
                {
                    _microDrainageMajorIrregularDepth = new RelayCommand(param => MicroDrainageMajorIrregularDepthExecute(),
                                                                         param => HasGIS);
                }
                return _microDrainageMajorIrregularDepth;
            }
        }

        void MicroDrainageMajorIrregularDepthExecute()
        {
            try
            {
                // The irregular-depth dialog takes no arguments from this pane.
                AdjustIrregularShapeDepth adjustShapeDepth = new AdjustIrregularShapeDepth();

                adjustShapeDepth.Owner = Application.Current.MainWindow;
                adjustShapeDepth.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageCatchmentPerviousness
        {
            get
            {
                if (_microDrainageCatchmentPerviousness == null)
                {
                    _microDrainageCatchmentPerviousness = new RelayCommand(param => MicroDrainageCatchmentPerviousnessExecute(),
                                                                           param => HasGIS);
                }
                return _microDrainageCatchmentPerviousness;
            }
        }

        void MicroDrainageCatchmentPerviousnessExecute()
        {
            // Resets the tool before the perviousness dialog opens, so capture state and modeless
            // forms are cleared.
            CatchmentPerviousCalculation perviousCalculation = new CatchmentPerviousCalculation();
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                perviousCalculation.Owner = Application.Current.MainWindow;
                perviousCalculation.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageCalculateCNNumber
        {
            get
            {
                if (_microDrainageCalculateCNNumber == null)
                {
                    _microDrainageCalculateCNNumber = new RelayCommand(param => MicroDrainageCalculateCNNumberExecute(),
                                                                       param => HasGIS);
                }
                return _microDrainageCalculateCNNumber;
            }
        }

        void MicroDrainageCalculateCNNumberExecute()
        {
            try
            {
                // Unlike the other confirmations in this region, this one defaults to Yes.
                if (MessageBox.Show(Properties.Resources.MICRODRAINAGE_Q_UPDATECNNUMBER, Properties.Resources.MICRODRAINAGE_RAISESTORAGECURVE, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    foreach (Subcatchment subcatchment in _scenario.Glyphs.OfType<Subcatchment>())
                    {
                        // Only subcatchments with CurveNumber infiltration change. CN blends 98
                        // for the impervious share with 76 for the rest, rounded to two decimals:
                        // 40 percent impervious gives 0.4*98 + 0.6*76 = 84.8.
                        if (subcatchment.Infiltration is CurveNumber)
                        {
                            (subcatchment.Infiltration as CurveNumber).Number = Math.Round(subcatchment.PercentImperv / 100.0 * 98.0 +
                                                                                           (1.0 - subcatchment.PercentImperv / 100.0) * 76.0, 2);
                        }
                    }
                    MessageBox.Show(Properties.Resources.MICRODRAINAGE_SUCCESS, Properties.Resources.MICRODRAINAGE_RAISESTORAGECURVE, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageUpdateMapResults
        {
            get
            {
                if (_microDrainageUpdateMapResults == null)
                {
                    _microDrainageUpdateMapResults = new RelayCommand(param => MicroDrainageUpdateMapResultsExecute(),
                                                                      param => HasGIS);
                }
                return _microDrainageUpdateMapResults;
            }
        }

        void MicroDrainageUpdateMapResultsExecute()
        {
            // Receives the static active scenario together with this pane scenario's Run.
            UpdateMapResults updateMapResults = new UpdateMapResults(BusinessObjects.Scenario.ActiveScenario, Scenario.Run);
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                updateMapResults.Owner = Application.Current.MainWindow;
                updateMapResults.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageFloodPlainAnalysis
        {
            get
            {
                if (_microDrainageFloodPlainAnalysis == null)
                {
                    // Always enabled; the execute method checks for overland conduits instead of
                    // HasGIS.
                    _microDrainageFloodPlainAnalysis = new RelayCommand(param => MicroDrainageFloodPlainAnalysisExecute(),
                                                                        param => true);
                }
                return _microDrainageFloodPlainAnalysis;
            }
        }

        void MicroDrainageFloodPlainAnalysisExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                // Needs at least one Conduit whose SystemType is Overland; otherwise only an error
                // is shown.
                if (Scenario.Glyphs.OfType<Conduit>().Where(item => item.SystemType == SewageType.Overland).Count() < 1)
                {
                    MessageBox.Show(Properties.Resources.GISCOMMAND_E_FLOODPLAINANALYSIS, Properties.Resources.GISCOMMAND_FLOODPLAINANALYSIS, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else
                {
                    // The analysis dialog receives this pane's scenario.
                    FloodPlainAnalysis floodPlainAnalysis = new FloodPlainAnalysis(Scenario);
                    floodPlainAnalysis.Owner = Application.Current.MainWindow;
                    floodPlainAnalysis.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageInterpolateCrossSection
        {
            get
            {
                if (_microDrainageInterpolateCrossSection == null)
                {
                    _microDrainageInterpolateCrossSection = new RelayCommand(param => MicroDrainageInterpolateCrossSectionExecute(),
                                                                             param => HasGIS);
                }
                return _microDrainageInterpolateCrossSection;
            }
        }

        void MicroDrainageInterpolateCrossSectionExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                InterpolateCrossSection interpolateCrossSection = new InterpolateCrossSection();
                interpolateCrossSection.Owner = Application.Current.MainWindow;
                // Opened modelessly with Show, so the user can keep working on the map.
                interpolateCrossSection.Show();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageInterpolateBetweenCrossSection
        {
            get
            {
                if (_microDrainageInterpolateBetweenCrossSection == null)
                {
                    _microDrainageInterpolateBetweenCrossSection = new RelayCommand(param => MicroDrainageInterpolateBetweenCrossSectionExecute(),
                                                                                    param => HasGIS);
                }
                return _microDrainageInterpolateBetweenCrossSection;
            }
        }

        void MicroDrainageInterpolateBetweenCrossSectionExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                // Also modeless, and also preceded by a tool reset.
                InterpolateBetweenCrossSections interpolateBetweenCrossSections = new InterpolateBetweenCrossSections();
                interpolateBetweenCrossSections.Owner = Application.Current.MainWindow;
                interpolateBetweenCrossSections.Show();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand MicroDrainageInterpolateBreakLines
        {
            get
            {
                if (_microDrainageInterpolateBreakLines == null)
                {
                    _microDrainageInterpolateBreakLines = new RelayCommand(param => MicroDrainageInterpolateBreakLinesExecute(),
                                                                           param => HasGIS);
                }
                return _microDrainageInterpolateBreakLines;
            }
        }

        void MicroDrainageInterpolateBreakLinesExecute()
        {
            try
            {
                SetCurrentTool(GISViewModel.ToolType.None, null);
                // The breaklines window receives the capture events to draw with; closing it
                // resets the tool.
                InterpolateBreaklines interpolateBreakLines = new InterpolateBreaklines(GISGeometryCaptureEvent);
                interpolateBreakLines.Closed += delegate(object par1, EventArgs par2)
                {
                    SetCurrentTool(GISViewModel.ToolType.None, null);
                };
                interpolateBreakLines.Owner = Application.Current.MainWindow;
                interpolateBreakLines.Show();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        public ICommand RadarProcessing
        {
            get
            {
                if (_radarProcessingCommand == null)
                {
                    // Enabled only with GIS and both the spatial analyst and 3D analyst
                    // permissions.
                    _radarProcessingCommand = new RelayCommand(param => RadarProcessingExecute(),
                                                               param => HasGIS && VHPermission.Singleton.HasPermission(VHPermission.ArcSpatialAnalystLicensed) && VHPermission.Singleton.HasPermission(VHPermission.Arc3DAnalystLicensed));
                }
                return _radarProcessingCommand;
            }
        }

        void RadarProcessingExecute()
        {
            try
            {
                // The radar processing dialog takes no arguments and runs modally.
                RadarProcessing radarProcessing = new RadarProcessing();

                radarProcessing.Owner = Application.Current.MainWindow;
                radarProcessing.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Temporary Command For Testing Usage

        public ICommand GISTEMPCommand
        {
            get
            {
                if (_gisTEMPCommand == null)
                {
                    _gisTEMPCommand = new RelayCommand(param => GISTEMPExecute());
                }
                return _gisTEMPCommand;
            }
        }

        /// <summary>
        /// Developer command. It finds the project scenario with one fixed name and rebuilds the
        /// active scenario's AddHyd wiring from it: every AddHyd is unlinked, reference AddHyds
        /// missing by NHYD are copied over, and each is relinked by matching NHYD at both ends.
        /// Nothing happens when no scenario has that name.
        /// </summary>
        void GISTEMPExecute()
        {
            try
            {
                BusinessObjects.Scenario referenceScenario = null;
                foreach (BusinessObjects.Scenario loopScenario in BusinessObjects.Scenario.ActiveScenario.Project.Scenarios)
                {
                    if (loopScenario.Name == "Existing Model for Regional Model-CNIII Without Pond")
                    {
                        referenceScenario = loopScenario;
                        break;
                    }
                }
                if (referenceScenario != null)
                {
                    BusinessObjects.Scenario scenario = BusinessObjects.Scenario.ActiveScenario;

                    foreach (AddHyd addNode in scenario.Glyphs.OfType<AddHyd>())
                    {
                        // ToList copies the link collections because DeleteLink changes them
                        // during the loop.
                        foreach (Glyph child in addNode.ChildGlyphs.ToList())
                        {
                            addNode.DeleteLink(child);
                        }
                        foreach (Glyph parent in addNode.ParentGlyphs.ToList())
                        {
                            parent.DeleteLink(addNode);
                        }
                    }
                    foreach (AddHyd addNode in referenceScenario.Glyphs.OfType<AddHyd>())
                    {
                        // NHYD is compared case-insensitively, and a copy keeps the reference
                        // glyph's Id.
                        if (scenario.Glyphs.Where(item => string.Compare(item.NHYD, addNode.NHYD, true) == 0).FirstOrDefault() == null)
                        {
                            Glyph newGlyph = addNode.Clone() as Glyph;
                            newGlyph.Id = addNode.Id;
                            scenario.GlyphAdd(newGlyph, BusinessObjects.Unit.Metric, false);
                        }
                    }
                    foreach (AddHyd addNode in referenceScenario.Glyphs.OfType<AddHyd>())
                    {
                        // Finds this scenario's counterpart of the reference AddHyd; the copy step
                        // above ensures one exists.
                        Glyph sourceScenarioAddNode = scenario.Glyphs.Where(item => string.Compare(item.NHYD, addNode.NHYD, true) == 0).FirstOrDefault();

                        foreach (Glyph childGlyph in addNode.ChildGlyphs)
                        {
                            Glyph targetScenarioNode = scenario.Glyphs.Where(item => string.Compare(item.NHYD, childGlyph.NHYD, true) == 0).FirstOrDefault();
                            if (targetScenarioNode != null)
                            {
                                if (!sourceScenarioAddNode.AddLink(targetScenarioNode, false))
                                {
                                    // If AddLink refuses a child, the first parent of that target
                                    // that is not a rain gauge and has no parents of its own is
                                    // tried instead.
                                    targetScenarioNode = targetScenarioNode.ParentGlyphs.Where(item => !(item is VO3.BusinessObjects.Interfaces.IRainGauge) && item.ParentGlyphs.Count == 0).FirstOrDefault();
                                    if (targetScenarioNode != null)
                                    {
                                        sourceScenarioAddNode.AddLink(targetScenarioNode, false);
                                    }
                                }
                            }
                        }
                        foreach (Glyph parentGlyph in addNode.ParentGlyphs)
                        {
                            Glyph targetScenarioNode = scenario.Glyphs.Where(item => string.Compare(item.NHYD, parentGlyph.NHYD, true) == 0).FirstOrDefault();
                            if (targetScenarioNode != null)
                            {
                                if (!targetScenarioNode.AddLink(sourceScenarioAddNode, false))
                                {
                                    // If the parent link is refused, the target's first child is
                                    // tried, and it is linked only when that child has no children
                                    // of its own.
                                    targetScenarioNode = targetScenarioNode.ChildGlyphs.FirstOrDefault();
                                    if (targetScenarioNode.ChildGlyphs.Count == 0)
                                    {
                                        targetScenarioNode.AddLink(sourceScenarioAddNode, false);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #region ManholeIdAssigner

        public ICommand GISTEMP2Command
        {
            get
            {
                if (_gisTEMP2Command == null)
                {
                    _gisTEMP2Command = new RelayCommand(param => GISTEMP2CommandExecute());
                }
                return _gisTEMP2Command;
            }
        }

        void GISTEMP2CommandExecute()
        {
            try
            {
                // Manhole id assignment runs entirely inside its dialog.
                ManholeIdAssigner manholeIdAssigner = new ManholeIdAssigner();
                manholeIdAssigner.Owner = Application.Current.MainWindow;
                manholeIdAssigner.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #endregion

        #endregion

        #region GIS Related Methods

        /// <summary>
        /// Builds the map and table-of-contents controls of this pane, shows the scenario's map in
        /// them, and hooks the map, table-of-contents and editor events and the context menus.
        /// </summary>
        public void InitializeMapControls()
        {
            // The ActiveX controls are created here and wrapped in WinForms hosts, so the WPF
            // views can show them.
            MapControl = new AxMapControl();
            TableOfContentsControl = new AxTOCControl();
            MainMapHost = new WindowsFormsHost { Child = MapControl };
            TableOfContentsHost = new WindowsFormsHost { Child = TableOfContentsControl };
            // The ActiveX controls take their properties only once their handles exist.
            MapControl.CreateControl();
            TableOfContentsControl.CreateControl();

            // The control shows the scenario's existing ArcMap. Its ActiveView is stored back on
            // GISMap, where screen-position conversions such as AssignGlyphLocationFromGeometry
            // read it.
            MapControl.Map = _scenario.GISMap.ArcMap;
            _scenario.GISMap.ActiveView = MapControl.ActiveView;
            // Buddying lets the TOC list and control the map control's layers.
            TableOfContentsControl.SetBuddyControl(MapControl);
            ScenarioMainViewModel.TableOfContentsHost = TableOfContentsHost;

            // Map control events drive panning, coordinates display, drops and the context menu.
            MapControl.OnMouseMove += mapControl_OnMouseMove;
            MapControl.OnMouseDown += mapControl_OnMouseDown;
            MapControl.OnMouseUp += mapControl_OnMouseUp;
            MapControl.OnOleDrop += mapControl_OnOleDrop;
            TableOfContentsControl.OnMouseUp += tocControl_OnMouseUp;
            TableOfContentsControl.OnMouseMove += tocControl_OnMouseMove;

            // These handlers attach to the one static editor, so the handlers from every pane
            // receive every edit. Each handler checks Scenario == Scenario.ActiveScenario so that
            // only the active pane acts.
            EngineEditEvents.OnSelectionChanged += EngineEditor_OnSelectionChanged;
            EngineEditEvents.OnVertexMoved += EngineEditEvents_OnVertexMoved;
            EngineEditEvents.OnChangeFeature += EngineEditor_OnChangeFeature;

            // Menus come last: the TOC menus hook MapControl, and the map menu reads commands and
            // ScenarioMainViewModel, which the constructor sets first.
            CreateTocContextMenu();
            CreateGISContextMenu();
        }

        public void InitializeMapCommands()
        {
            // Creates fresh ESRI command and tool objects; each one must get OnCreate with the map
            // control before use, which the lines below do.
            _fullExtentICommand = new ControlsMapFullExtentCommandClass();
            _lastExtentICommand = new ControlsMapZoomToLastExtentBackCommandClass();
            _nextExtentICommand = new ControlsMapZoomToLastExtentForwardCommandClass();
            _fixedZoomInICommand = new ControlsMapZoomInFixedCommandClass();
            _fixedZoomOutICommand = new ControlsMapZoomOutFixedCommandClass();
            _findICommand = new ControlsMapFindCommandClass();

            // The editing tool is the fallback tool that SetCurrentTool applies for None.
            _editingEditTool = new ControlsEditingEditToolClass();
            _identifyTool = new ControlsMapIdentifyToolClass();
            _zoomInTool = new ControlsMapZoomInToolClass();
            _zoomOutTool = new ControlsMapZoomOutToolClass();
            _zoomPanTool = new ControlsMapZoomPanToolClass();
            _panTool = new ControlsMapPanToolClass();
            _selectionTool = new ControlsSelectFeaturesToolClass();
            _mapMeasureTool = new ControlsMapMeasureToolClass();
            _addLinkGlyphTool = new GIS.MapTools.AddLinkGlyphToolClass(_scenario.GISMap);

            // OnCreate hooks each command to this map control's object.
            _fullExtentICommand.OnCreate(MapControl.Object);
            _lastExtentICommand.OnCreate(MapControl.Object);
            _nextExtentICommand.OnCreate(MapControl.Object);
            _fixedZoomInICommand.OnCreate(MapControl.Object);
            _fixedZoomOutICommand.OnCreate(MapControl.Object);
            _findICommand.OnCreate(MapControl.Object);

            (_editingEditTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_identifyTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_zoomInTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_zoomOutTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_zoomPanTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_panTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_mapMeasureTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            (_selectionTool as ESRI.ArcGIS.SystemUI.ICommand).OnCreate(MapControl.Object);
            // The custom add-link tool is hooked the same way.
            _addLinkGlyphTool.OnCreate(MapControl.Object);
            // Geometry capture works on this map control with the shared selection tool; every
            // capture callback in this class goes through this object.
            GISGeometryCaptureEvent = new GeometryCaptureEvents(MapControl, _selectionTool);

            SetCurrentTool(ToolType.None, null);
        }

        public void SetCurrentTool_Select()
        {
            SetCurrentTool(GISViewModel.ToolType.Select, _selectionTool);
        }

        /// <summary>
        /// The only place the tool changes. Asking for the current tool returns at once, without
        /// cleanup. Otherwise it clears capture state, closes whichever of the four modeless forms
        /// are open, stores the new type, raises CurrentTool, and sets the map control's tool: the
        /// editing tool for None, or else the tool given, which may be null.
        /// </summary>
        public void SetCurrentTool(ToolType toolType, ITool tool = null)
        {
            try
            {
                // Same type: the cleanup below is skipped, and only the caller's own follow-up
                // code runs.
                if (CurrentTool == toolType)
                    return;
                if (CurrentTool != toolType)
                {
                    if (GISGeometryCaptureEvent != null)
                    {
                        GISGeometryCaptureEvent.CleanUpVariables();
                    }
                    // Each form is closed only if it exists and is not already closed, so repeated
                    // tool changes do not close a form twice.
                    if (AssignCatchBasinForm != null && !AssignCatchBasinForm.IsClosed)
                        AssignCatchBasinForm.Close();
                    if (AddFeatureForm != null && !AddFeatureForm.IsClosed)
                        AddFeatureForm.Close();
                    if (_createSagNode != null && !_createSagNode.IsClosed)
                        _createSagNode.Close();
                    if (FeatureSelectionForm != null && !FeatureSelectionForm.IsClosed)
                        FeatureSelectionForm.Close();
                }

                _currentTool = toolType;
                // Raised before the map control's tool changes.
                OnPropertyChanged("CurrentTool");

                if (MapControl != null && !MapControl.IsDisposed)
                {
                    // For None, the ESRI editing tool is made current, so plain clicks still
                    // select and edit. Passing null for any other type clears the control's tool.
                    MapControl.CurrentTool = (CurrentTool == ToolType.None) ? _editingEditTool : tool;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Inserts a vertex into the part nearest the click. The hit test, with unlimited search
        /// distance, returns the part index and the index of the nearest vertex. The point is added
        /// before that index in the part, and the part is removed and re-added at the same index,
        /// so part order is kept. Example: with ring vertices 0 to 4 and the click nearest vertex
        /// 2, the new point takes index 2 and the old vertex 2 moves to 3.
        /// </summary>
        private void AddPointToGeometry(IPoint point, IGeometry geometry)
        {
            try
            {
                double distance = 0;
                int partIndex = 0, segmentIndex = 0;
                bool bRightSide = false;
                object missing = Type.Missing;
                object before = new object();
                object after = new object();
                IPoint hitPoint = new ESRI.ArcGIS.Geometry.Point();

                (geometry as IHitTest).HitTest(point, double.PositiveInfinity, esriGeometryHitPartType.esriGeometryPartVertex, hitPoint, ref distance, ref partIndex, ref segmentIndex, ref bRightSide);

                IEngineSketchOperation engineSketchOperation = new EngineSketchOperationClass();
                // Wrapping the change in a sketch operation on the shared editor lets the editor
                // undo it as one step.
                engineSketchOperation.Start(_engineEditor);
                IGeometryCollection geometryCollection = geometry as IGeometryCollection;
                // The part is changed as a point collection; polygons give rings and polylines
                // give paths here.
                IPointCollection pointCollection = geometryCollection.get_Geometry(partIndex) as IPointCollection;

                before = segmentIndex;
                after = partIndex;

                esriEngineSketchOperationType opType =esriEngineSketchOperationType.esriEngineSketchOperationTypeChangedGeometry;
                // before holds the vertex index from the hit test, so the new point goes in front
                // of the nearest vertex.
                pointCollection.AddPoint(point, ref missing, ref before);
                geometryCollection.RemoveGeometries(partIndex, 1);
                // after holds partIndex, so the rebuilt part goes back into its old slot.
                geometryCollection.AddGeometry(pointCollection as IGeometry, ref after, ref missing);
                engineSketchOperation.Finish(null, opType, point);
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Removes the vertex that equals the click exactly. The hit test only chooses the part;
        /// the loop compares each vertex with the clicked point and removes the first equal one.
        /// When none matches, nothing is removed, but the sketch operation still finishes. The
        /// rebuilt part is appended at the end of the collection.
        /// </summary>
        private void RemovePointFromGeometry(IPoint point, IGeometry geometry)
        {
            double distance = 0;
            int partIndex = 0, segmentIndex = 0;
            bool bRightSide = false;
            IPoint hitPoint = new ESRI.ArcGIS.Geometry.Point();

            (geometry as IHitTest).HitTest(point, double.PositiveInfinity, esriGeometryHitPartType.esriGeometryPartVertex, hitPoint, ref distance, ref partIndex, ref segmentIndex, ref bRightSide);

            IEngineSketchOperation engineSketchOperation = new EngineSketchOperationClass();
            engineSketchOperation.Start(_engineEditor);

            esriEngineSketchOperationType opType =esriEngineSketchOperationType.esriEngineSketchOperationTypeVertexRemoved;

            IGeometryCollection geometryCollection = geometry as IGeometryCollection;
            IPointCollection pointCollection = geometryCollection.get_Geometry(partIndex) as IPointCollection;
            for (int i = 0; i < pointCollection.PointCount; i++)
            {
                // Compare returns 0 only for coincident points, so a click near a vertex that is
                // not on it removes nothing.
                if (point.Compare(pointCollection.get_Point(i)) == 0)
                {
                    pointCollection.RemovePoints(i, 1);
                    geometryCollection.RemoveGeometries(partIndex, 1);
                    geometryCollection.AddGeometry(pointCollection as IGeometry);
                    break;
                }
            }
            engineSketchOperation.Finish(null, opType, point);
        }

        /// <summary>
        /// Rebinds the shared static editor to this scenario's workspace when it is editing another
        /// one. StopEditing(true) saves the current edits before editing restarts on this map.
        /// </summary>
        public void ResetEngineEditor()
        {
            // Skipped while the map control does not exist yet.
            if (EngineEditor.EditWorkspace != Scenario.GISMap.Workspace && MapControl != null)
            {
                try
                {
                    EngineEditor.StopEditing(true);
                    EngineEditor.StartEditing(Scenario.GISMap.Workspace, MapControl.Map);
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }
        }

        public void RefreshGISTableOfContents()
        {
            // Redraws the TOC after layer changes made outside the control.
            TableOfContentsControl.Refresh();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a new scenario only raises PropertyChanged; the map control keeps the map bound
        /// in InitializeMapControls.
        /// </summary>
        public Scenario Scenario
        {
            get
            {
                return _scenario;
            }
            set
            {
                _scenario = value;
                OnPropertyChanged("Scenario");
            }
        }

        public ScenarioMainViewModel ScenarioMainViewModel
        {
            get;
            private set;
        }

        public WindowsFormsHost MainMapHost
        {
            get;
            set;
        }

        public WindowsFormsHost TableOfContentsHost
        {
            get;
            set;
        }

        /// <summary>
        /// Set on every map mouse move, already rounded to five decimals.
        /// </summary>
        public double MapX
        {
            get
            {
                return _mapX;
            }
            set
            {
                _mapX = value;
                OnPropertyChanged("MapX");
            }
        }

        public double MapY
        {
            get
            {
                return _mapY;
            }
            set
            {
                _mapY = value;
                OnPropertyChanged("MapY");
            }
        }

        /// <summary>
        /// Read-only; SetCurrentTool is the only writer.
        /// </summary>
        public ToolType CurrentTool
        {
            get
            {
                return _currentTool;
            }
        }

        /// <summary>
        /// Reads straight through to the scenario, so a null _scenario throws here and therefore in
        /// nearly every can-execute.
        /// </summary>
        public bool HasGIS
        {
            get { return _scenario.HasGIS; }
        }

        public AxMapControl MapControl
        {
            get;
            private set;
        }

        public AxTOCControl TableOfContentsControl
        {
            get;
            private set;
        }

        /// <summary>
        /// Created in InitializeMapCommands; the drawing, vertex and micro-drainage commands all
        /// register their callbacks on it.
        /// </summary>
        public GeometryCaptureEvents GISGeometryCaptureEvent
        {
            get;
            set;
        }

        /// <summary>
        /// Created on the first read and then shared by all instances through the static field.
        /// </summary>
        private static IEngineEditor EngineEditor
        {
            get
            {
                if (_engineEditor == null)
                {
                    _engineEditor = new EngineEditorClass();
                }
                return _engineEditor;
            }
        }

        /// <summary>
        /// The event view and the sketch view below are casts of the same editor object.
        /// </summary>
        private IEngineEditEvents_Event EngineEditEvents
        {
            get { return EngineEditor as IEngineEditEvents_Event; }
        }

        private IEngineEditSketch EngineEditSketch
        {
            get { return EngineEditor as IEngineEditSketch; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The wait cursor covers control and command setup. The scenario and the main view model
        /// are set first because both initializers read them.
        /// </summary>
        public GISViewModel(VO3.BusinessObjects.Scenario scenario, ScenarioMainViewModel scenarioMainViewModel)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            Title = Properties.Resources.GISVIEWMODEL_TITLE;
            _scenario = scenario;
            this.ScenarioMainViewModel = scenarioMainViewModel;
            
            InitializeMapControls();
            InitializeMapCommands();
            Mouse.OverrideCursor = null;
        }

        #endregion

        #region GIS Events

        /// <summary>
        /// While a middle-button pan is active, moves the display. Otherwise, when the editing tool
        /// is current, a sketch exists, no capture edit is running and the left button is down, the
        /// snapped point is updated. The coordinates are always published, rounded to five
        /// decimals, so 43.6532187 becomes 43.65322.
        /// </summary>
        private void mapControl_OnMouseMove(object sender, IMapControlEvents2_OnMouseMoveEvent e)
        {
            if (_isPanning)
            {
                Mouse.OverrideCursor = Cursors.Hand;
                // The hand cursor is forced for as long as the pan lasts and cleared on mouse up.
                MapControl.ActiveView.ScreenDisplay.PanMoveTo(new PointClass { X = e.mapX, Y = e.mapY });
            }
            else if ((MapControl.CurrentTool is ControlsEditingEditToolClass) && (EngineEditSketch.Geometry != null) && GISGeometryCaptureEvent.NotEditing && e.button == 1)
            {
                GISGeometryCaptureEvent.UpdateSnappedPoint(new PointClass { X = e.mapX, Y = e.mapY } as IPoint, true);
            }

            MapX = Math.Round(e.mapX, 5);
            MapY = Math.Round(e.mapY, 5);
        }

        /// <summary>
        /// Handles drops. A toolbox drag whose XAML is an Image tagged with a glyph type name
        /// starts the add-glyph capture for that type, and dropped files are opened as layers.
        /// </summary>
        private void mapControl_OnOleDrop(object sender, IMapControlEvents2_OnOleDropEvent e)
        {
            try
            {
                IDisplayTransformation displayTransformation = MapControl.ActiveView.ScreenDisplay.DisplayTransformation;
                if (e.dropAction == esriControlsDropAction.esriDropped)
                {
                    IDataObjectHelper dataObject = (IDataObjectHelper)e.dataObjectHelper;
                    System.Windows.IDataObject winDataObject = dataObject.InternalObject as System.Windows.IDataObject;
                    if (winDataObject != null)
                    {
                        Toolbox.DragObject dragObject = winDataObject.GetData(typeof(Toolbox.DragObject)) as Toolbox.DragObject;
                        if (dragObject != null && !string.IsNullOrEmpty(dragObject.Xaml))
                        {
                            // The glyph type name sits in the Image's Tag. The drop only starts
                            // capture; the user then draws the glyph.
                            Image xamlGlyph = XamlReader.Load(XmlReader.Create(new StringReader(dragObject.Xaml))) as Image;
                            AddGlyphCommandExecute(GlyphFactory.GetGlyphType(xamlGlyph.Tag.ToString()));
                        }
                    }
                    else if (dataObject.CanGetFiles())
                    {
                        // Dropped file paths are passed to OpenGISLayers as they are.
                        Scenario.GISMap.OpenGISLayers(dataObject.GetFiles() as String[]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void mapControl_OnMouseDown(object sender, IMapControlEvents2_OnMouseDownEvent e)
        {
            // Button 2 (right) opens the WPF context menu unless a shape is being drawn; button 4
            // (middle) starts a pan at the map point.
            if (e.button == 2 && !_isDrawing)
            {
                _contextMenu.IsOpen = true;
            }
            else if (e.button == 4)
            {
                _isPanning = true;
                MapControl.ActiveView.ScreenDisplay.PanStart(new PointClass { X = e.mapX, Y = e.mapY });
            }
        }

        private void mapControl_OnMouseUp(object sender, IMapControlEvents2_OnMouseUpEvent e)
        {
            // Any button release ends a middle-button pan and restores the cursor.
            if (_isPanning)
            {
                _isPanning = false;
                Mouse.OverrideCursor = null;
                MapControl.ActiveView.ScreenDisplay.PanStop();
            }
        }


        /// <summary>
        /// Copies the map's feature selection onto glyphs. Glyphs from layers that are not globally
        /// visible are dropped, glyphs no longer selected are cleared, and the rest are selected.
        /// Connectors are then reselected from each connector layer's selected features through the
        /// per-type OID lookup.
        /// </summary>
        public void EngineEditor_OnSelectionChanged()
        {
            // The editor is shared, so only the pane of the active scenario reacts.
            if (Scenario == Scenario.ActiveScenario)
            {
                IEnumerable<Glyph> glyphs = _scenario.GISMap.GetSelectedFeatureGlyphs();
                foreach (IGrouping<Type, Glyph> group in glyphs.GroupBy(item => item.GetType()))
            	{
                    // The group key is the glyph type, used to find that type's local layer and
                    // its global visibility.
                    if (!(_scenario.GISMap.GetLocalLayer(group.Key) as BusinessObjects.GIS.Layer.LocalLayer).IsGloballyVisible)
                    {
                        // Except is deferred, so glyphs becomes a query chain over
                        // GetSelectedFeatureGlyphs that is evaluated in the loops below.
                        glyphs = glyphs.Except(group);
                    }
            	}
                // ToList copies the selection because clearing IsSelected may change
                // SelectedGlyphs during the loop.
                foreach (Glyph item in _scenario.SelectedGlyphs.ToList().Except(glyphs))
                {
                    item.IsSelected = false;
                }

                foreach (Glyph glyph in glyphs)
                {
                    glyph.IsSelected = true;
                }
                // All connectors are cleared first, so only those whose feature is selected now
                // end up selected.
                _scenario.VisualItemSource.OfType<Connector>().ToList().ForEach(item => item.IsSelected = false);
                foreach (BusinessObjects.GIS.Layer.ConnectorLayer arcLayer in _scenario.GISMap.ConnectorLayerMap.Values)
                {
                    foreach (IFeature iFeature in arcLayer.GetSelectedArcFeatures())
                    {
                        // Features with no entry in the lookup for their connector type are
                        // ignored.
                        if (_scenario.GISMap.FeatureOIDConnectorLookup[arcLayer.ConnectorType].ContainsKey(iFeature.OID))
                        {
                            _scenario.GISMap.FeatureOIDConnectorLookup[arcLayer.ConnectorType][iFeature.OID].IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adapter with the EventHandler signature for the same selection logic.
        /// </summary>
        private void SelectionChangedHandler(object sender, EventArgs e)
        {
            EngineEditor_OnSelectionChanged();
        }

        /// <summary>
        /// Snaps a moved vertex. The boundary hit test finds the part and segment index nearest the
        /// new position, that point is replaced by the snapped position, and the part is re-added
        /// in its slot, all in one sketch operation.
        /// </summary>
        private void EngineEditEvents_OnVertexMoved(IPoint point)
        {
            if (Scenario == Scenario.ActiveScenario)
            {
                if (!_adjustingVertex)
                {
                    // The sketch change below can raise this event again; the flag makes that
                    // nested call do nothing.
                    _adjustingVertex = true;
                    try
                    {
                        double distance = 0;
                        int partIndex = 0, segmentIndex = 0;
                        bool bRightSide = false;
                        object missing = Type.Missing;
                        object after;
                        IGeometry geometry = EngineEditSketch.Geometry;
                        IPoint hitPoint = new ESRI.ArcGIS.Geometry.Point();
                        (geometry as IHitTest).HitTest(point, double.PositiveInfinity, esriGeometryHitPartType.esriGeometryPartBoundary, hitPoint, ref distance, ref partIndex, ref segmentIndex, ref bRightSide);

                        IEngineSketchOperation engineSketchOperation = new EngineSketchOperationClass();
                        engineSketchOperation.Start(_engineEditor);
                        IGeometryCollection geometryCollection = geometry as IGeometryCollection;
                        IPointCollection pointCollection = geometryCollection.get_Geometry(partIndex) as IPointCollection;
                        after = partIndex;

                        esriEngineSketchOperationType opType = esriEngineSketchOperationType.esriEngineSketchOperationTypeMovedPoint;
                        // The value UpdateSnappedPoint returns is the one written into the part at
                        // segmentIndex.
                        pointCollection.UpdatePoint(segmentIndex, GISGeometryCaptureEvent.UpdateSnappedPoint(point, false));
                        geometryCollection.RemoveGeometries(partIndex, 1);
                        geometryCollection.AddGeometry(pointCollection as IGeometry, ref after, ref missing);
                        engineSketchOperation.Finish(null, opType, point);

                        _adjustingVertex = false;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while GenericMap.IsAddOrMoveFeature is set; code here sets it around its own
        /// feature writes so those are not treated as user edits.
        /// </summary>
        public void EngineEditor_OnChangeFeature(IObject changedObject)
        {
            if (Scenario == Scenario.ActiveScenario)
            {
                if (!BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature)
                {
                    RecordFeatureChange(changedObject as IFeature);
                }
            }
        }

        /// <summary>
        /// Turns an edited feature shape into a glyph move. Nothing happens when the feature has no
        /// glyph or the shapes are spatially equal. Polygon edits that cover, cut or, when
        /// PolygonOverlapAction is 0, overlap other polygon glyphs are reverted by storing the
        /// glyph's old geometry back.
        /// </summary>
        private void RecordFeatureChange(IFeature iFeature)
        {
            try
            {
                Glyph glyph = Scenario.GISMap.GetGlyph(iFeature);
                if (glyph != null &&
                    !(glyph.Geometry as IRelationalOperator).Equals(iFeature.Shape))
                {
                    // The cover, cut and overlap checks apply only to polygons; point and polyline
                    // edits go straight to the move step.
                    if (iFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        if (Scenario.GISMap.IsGeometryCoverOtherGlyphs(iFeature.ShapeCopy as IPolygon))
                        {
                            System.Windows.MessageBox.Show("The new shape covers other polygon-glyphs. The previous shape will be recovered. ",
                                                            "Editing",
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Exclamation);
                            // The flag stays set while the old shape is stored, so the change
                            // event that results is ignored.
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = true;
                            iFeature.Shape = glyph.Geometry;
                            iFeature.Store();
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = false;
                            return;
                        }
                        if (Scenario.GISMap.IsGeometryCutOtherGlyphs(iFeature.ShapeCopy as IPolygon))
                        {
                            System.Windows.MessageBox.Show("The new shape cuts other polygon-glyphs. The previous shape will be recovered. ",
                                                            "Editing",
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Exclamation);
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = true;
                            iFeature.Shape = glyph.Geometry;
                            iFeature.Store();
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = false;
                            return;
                        }
                        if (Scenario.GISMap.IsGeometryOverlapOtherGlyphs(iFeature.ShapeCopy as IPolygon) && Settings.Singleton.PolygonOverlapAction == 0)
                        {
                            System.Windows.MessageBox.Show("The new shape overlaps other polygon-glyphs and it's set to reject the change in the setting. The previous shape will be recovered. " + Environment.NewLine + Environment.NewLine + "To change the setting, please go to Options window. ",
                                                            "Editing",
                                                            MessageBoxButton.OK,
                                                            MessageBoxImage.Exclamation);
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = true;
                            iFeature.Shape = glyph.Geometry;
                            iFeature.Store();
                            BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = false;
                            return;
                        }
                    }

                    // A move command is recorded unless the feature belongs to the command feature
                    // layer, compared by ObjectClassID. The command holds the old geometry and a
                    // copy of the new shape.
                    BusinessObjects.GIS.Layer.LocalLayer layer = Scenario.GISMap.CommandFeatureLayer;
                    if (layer == null || (layer.ArcLayer as IFeatureLayer).FeatureClass.ObjectClassID != iFeature.Class.ObjectClassID)
                    {
                        if (!Scenario.UndoRedo.InsertUndoRedo(new GISMoveCommand(glyph, glyph.Geometry, iFeature.ShapeCopy, Scenario), false))
                        {
                            MessageBox.Show(Properties.Resources.SCENARIOMAIN_E_MOVEFEATURE, Scenario.Name, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                        else
                        {
                            // Commands and connectors are updated to follow the glyph only after a
                            // successful move entry.
                            _scenario.GISMap.UpdateCommandAndConnector(glyph);
                        }
                    }
                    // Neighbouring polygons are adjusted whether or not the move entry succeeded,
                    // with the flag set so their writes are ignored.
                    BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = true;
                    Scenario.GISMap.AdjustNeighbouringPolygons(glyph);
                    BusinessObjects.GIS.GenericMap.IsAddOrMoveFeature = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region GIS Related Events

        /// <summary>
        /// Right click on the TOC: selects the clicked map or layer row, stores the layer (null on
        /// the map row) in the map control's CustomProperty where the menu commands can read it,
        /// and pops up the matching menu. Clicks on other kinds of row pop up nothing.
        /// </summary>
        private void tocControl_OnMouseUp(object sender, ITOCControlEvents_OnMouseUpEvent e)
        {
            if (e.button != 2)
            {
                return;
            }

            esriTOCControlItem item = esriTOCControlItem.esriTOCControlItemNone;
            IBasicMap basicMap = null;
            ILayer layer = null;
            object other = null;
            object index = null;

            this.TableOfContentsControl.HitTest(e.x, e.y, ref item, ref basicMap, ref layer, ref other, ref index);

            if (item == esriTOCControlItem.esriTOCControlItemMap)
            {
                this.TableOfContentsControl.SelectItem(basicMap, null);
            }
            else if (layer != null)
            {
                this.TableOfContentsControl.SelectItem(layer, null);
            }

            this.MapControl.CustomProperty = layer;

            if (item == esriTOCControlItem.esriTOCControlItemMap)
            {
                this._tocMapMenu.PopupMenu(e.x, e.y, TableOfContentsControl.hWnd);
            }

            if (item == esriTOCControlItem.esriTOCControlItemLayer)
            {
                this._tocLayerMenu.PopupMenu(e.x, e.y, TableOfContentsControl.hWnd);
            }
        }

        private void tocControl_OnMouseMove(object sender, ITOCControlEvents_OnMouseMoveEvent e)
        {
            // Called on every mouse move over the TOC, so it runs very often.
            _scenario.GISMap.UpdateArcLayerProperties();
        }

        #endregion

        #region Context Menus

        /// <summary>
        /// The ESRI AddItem arguments are item, subtype, index, begin-group and style. Commands
        /// listed twice use subtypes 1 and 2 to show two variants of one class, and begin-group
        /// true puts a separator before the item. Both menus are hooked to MapControl.
        /// </summary>
        private void CreateTocContextMenu()
        {
            _tocLayerMenu = new ToolbarMenuClass();
            _tocLayerMenu.AddItem(new GIS.TableOfContents.AttributeTable(), -1, 0, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.RemoveLayer(), -1, 1, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerMove(), 1, 2, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerMove(), 2, 3, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerSelectable(), 1, 4, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerSelectable(), 2, 5, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.ZoomToLayer(), -1, 6, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerVisibilityButThis(), 1, 7, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerVisibilityButThis(), 2, 8, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerDisplayArrow(), -1, 9, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerExportShapeFile(), -1, 10, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerExportCSV(), -1, 11, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.FileSource(), 1, 12, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.AddItem(new GIS.TableOfContents.LayerProperties(), 1, 13, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocLayerMenu.SetHook(MapControl);

            _tocMapMenu = new ToolbarMenuClass();
            _tocMapMenu.AddItem(new GIS.TableOfContents.LayerVisibility(), 1, 0, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocMapMenu.AddItem(new GIS.TableOfContents.LayerVisibility(), 2, 1, false, esriCommandStyles.esriCommandStyleTextOnly);
            _tocMapMenu.AddItem(new GIS.TableOfContents.SpatialReference(), 1, 2, true, esriCommandStyles.esriCommandStyleTextOnly);
            _tocMapMenu.SetHook(MapControl);
        }

        /// <summary>
        /// Builds the map's right-click menu. Items created without a parent go straight into
        /// _contextMenu, so top-level order follows the order of the calls. Some parts depend on
        /// project type: SWMM gets node and link converters, while Otthymo-family projects get
        /// hydrograph converters, the Link entry, the generate-from-selection menu and the type
        /// icons.
        /// </summary>
        private void CreateGISContextMenu()
        {
            MenuItem parentMenuItem, convertMenuItem, adjustmentsMenuItem, typeMenuItem, menuItem;
            string lastNamespace = "";
            _contextMenu = new ContextMenu();

            menuItem = CreateMenuItem("Pan");
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/Operation/Pan.png")) };
            menuItem.Command = MapPan;
            // This separator is added right after Pan, so Pan sits alone at the top.
            _contextMenu.Items.Add(new Separator());

            parentMenuItem = CreateMenuItem("Add");
            parentMenuItem.ToolTip = "Create a new glyph by manual drawing";
            parentMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/Operation/add.png")) };
            foreach (Type type in _scenario.GetCommandTypes())
            {
                if (!type.Equals(typeof(Glyph)))
                {
                    // A separator starts each run of types that share a namespace, including the
                    // first run, since lastNamespace starts empty: namespaces A, A, B give
                    // separator, A, A, separator, B.
                    if (lastNamespace != type.Namespace)
                    {
                        parentMenuItem.Items.Add(new Separator());
                        lastNamespace = type.Namespace;
                    }
                    typeMenuItem = CreateMenuItem(type.Name, parentMenuItem);
                    typeMenuItem.Command = AddGlyphCommand;
                    typeMenuItem.CommandParameter = type;
                    // Only Otthymo-family projects get icons, read from an image named after the
                    // type's full name; Raingauge has its own image.
                    if (_scenario.Project.Type == ProjectType.Otthymo || _scenario.Project.Type == ProjectType.ContinuousOtthymo)
                    {
                        if (type.Equals(typeof(Raingauge)))
                        {
                            typeMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/stormlibrary/raingauge.png")) };
                        }
                        else
                        {
                            typeMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/" + type.FullName + ".png")) };
                        }
                    }
                }
            }

            if (Scenario.Project.Type == ProjectType.Otthymo || Scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                parentMenuItem.Items.Add(new Separator());
                menuItem = CreateMenuItem("Link", parentMenuItem, null, AddLinkCommand);
                menuItem.ToolTip = "Create a link to connect two commands";
                menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/Operation/addlink.png")) };
            }

            if (_scenario.Project.Type == ProjectType.Otthymo || _scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                parentMenuItem = CreateMenuItem("Generate selected geometry as...");
                parentMenuItem.ToolTip = "Create new glyphs and associate the selected geometry with them. This utilizes existing GIS data to create model structures.";
                foreach (Type type in _scenario.GetCommandTypes())
                {
                    // ReadHyd, StoreHyd, Raingauge and the Glyph base class are not offered;
                    // separators go in before AddHyd and RouteChannel.
                    if (!type.Equals(typeof(ReadHyd)) && !type.Equals(typeof(StoreHyd)) && !type.Equals(typeof(Raingauge)) && !type.Equals(typeof(Glyph)))
                    {
                        if (type.Equals(typeof(AddHyd)) || type.Equals(typeof(RouteChannel)))
                        {
                            parentMenuItem.Items.Add(new Separator());
                        }
                        typeMenuItem = CreateMenuItem(type.Name, parentMenuItem);
                        typeMenuItem.Command = GenerateSelectedPolygonAsCommand;
                        typeMenuItem.CommandParameter = type;
                        typeMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/" + type.FullName + ".png")) };
                    }
                }
            }
            // This separator ends up in the generate submenu for Otthymo-family projects and in
            // the Add submenu otherwise, because parentMenuItem was last assigned there.
            parentMenuItem.Items.Add(new Separator());

            if (_scenario.Project.Type == ProjectType.SWMM)
            {
                convertMenuItem = CreateMenuItem("Convert To...");
                CreateMenuItem("Junction", convertMenuItem).Command = ScenarioMainViewModel.NodeConvertToJunctionCommand;
                CreateMenuItem("Storage Unit", convertMenuItem).Command = ScenarioMainViewModel.NodeConvertToStorageCommand;
                CreateMenuItem("Divider", convertMenuItem).Command = ScenarioMainViewModel.NodeConvertToDividerCommand;
                CreateMenuItem("Outfall", convertMenuItem).Command = ScenarioMainViewModel.NodeConvertToOutfallCommand;
                CreateMenuItem("Conduit", convertMenuItem).Command = ScenarioMainViewModel.LinkConvertToConduitCommand;
                CreateMenuItem("Outlet", convertMenuItem).Command = ScenarioMainViewModel.LinkConvertToOutletCommand;
                CreateMenuItem("Pump", convertMenuItem).Command = ScenarioMainViewModel.LinkConvertToPumpCommand;
                CreateMenuItem("Weir", convertMenuItem).Command = ScenarioMainViewModel.LinkConvertToWeirCommand;
            }
            else if (_scenario.Project.Type == ProjectType.Otthymo)
            {
                convertMenuItem = CreateMenuItem("Convert To...");
                convertMenuItem.ToolTip = "Change selected polygon-glyphs to another type. A common case is to convert a NasHyd to a StandHyd for post-development scenario.";
                CreateMenuItem("StandHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToStandHydCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.StandHyd.png")) };
                CreateMenuItem("NasHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToNashHydCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.NasHyd.png")) };
                CreateMenuItem("WilHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToWilHydCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.WilHyd.png")) };
                CreateMenuItem("ScsHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToScsHydlCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.ScsHyd.png")) };
            }
            else if (_scenario.Project.Type == ProjectType.ContinuousOtthymo)
            {
                convertMenuItem = CreateMenuItem("Convert To...");
                convertMenuItem.ToolTip = "Change selected polygon-glyphs to another type. A common case is to convert a NasHyd to a StandHyd for post-development scenario.";
                CreateMenuItem("StandHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToStandHydCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.StandHyd.png")) };
                CreateMenuItem("NasHyd", convertMenuItem, null, ScenarioMainViewModel.HydrographConvertToNashHydCommand).Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/VO/VO3.BusinessObjects.Otthymo.HydroGraph.NasHyd.png")) };
            }
            _contextMenu.Items.Add(new Separator());

            // The selection submenu is inserted between the convert section and the editing items.
            AddSelectionGISContextMenu();

            menuItem = CreateMenuItem("Edit Tool");
            menuItem.Command = EditSelectFeature;
            menuItem.ToolTip = "Select features by clicking on them or dragging a box over them. " + Environment.NewLine + "Double-click one feature to disply and edit the vertex. " + Environment.NewLine + "Hold the left button to move the select feature to a new location. Moving is only allowed when on feature is selected.";
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/Operation/edittool.png")) };

            menuItem = CreateMenuItem("Cut");
            menuItem.Command = SubcatchmentCutCommand;
            menuItem.ToolTip = "Draw a polyline and cut selected polygon-glyph into pieces. This helps refine the watershed delineation.";

            menuItem = CreateMenuItem("Delete");
            // Delete reuses the tree view's delete command, so it acts on the shared glyph
            // selection.
            menuItem.Command = ScenarioMainViewModel.TreeviewViewModel.DeleteCommand;
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/Operation/delete.png")) };
            menuItem.ToolTip = "Delete selected glyphs";

            menuItem = CreateMenuItem("Update Geometry Parameters");
            menuItem.Command = UpdateGeometryDataCommand;
            menuItem.ToolTip = "Update geometry-related parameters based on the geometry. For polygon-glyphs, it's area. For polyline-glyphs, it's length.";

            menuItem = CreateMenuItem("Details");
            menuItem.Command = MapLayerDetailsCommand;
            menuItem.ToolTip = "Show the attribute table of selected glyphs in a new window";
            _contextMenu.Items.Add(new Separator());

            menuItem = CreateMenuItem("Update Schematic Position");
            menuItem.Command = UpdateGlyphPositionCommand;
            menuItem.ToolTip = "Re-arrange the position of glyphs in schematic view based on the their geospaital locations. This would affect all glyphs.";

            menuItem = CreateMenuItem("Show Same Glyphs as in Schematic View");
            menuItem.Command = ZoomToShcematicExtentCommand;
            menuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/SyncGISFeature.png")) };
            menuItem.ToolTip = "Change the extent to show same glyphs currently shown in schematic view";

            // The developer adjustments menu appears only with the developer tools permission.
            if (VHPermission.Singleton.LicenseService.HasPermission(VHPermission.EnabledDeveloperTools))
            {
                _contextMenu.Items.Add(new Separator());
                adjustmentsMenuItem = CreateMenuItem("Adjustments...");
                CreateMenuItem("Developer Test Command", adjustmentsMenuItem).Command = GISTEMPCommand;
            }
        }

        private void AddSelectionGISContextMenu()
        {
            MenuItem selectionMenuItem = CreateMenuItem("Selection");
            selectionMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/Images/DiagramDesigner/16x16/Select.png")) };
            MenuItem selectMenuItem = CreateMenuItem("Select", selectionMenuItem);
            selectMenuItem.Command = SelectFeature;
            selectMenuItem.Icon = new Image { Source = new BitmapImage(new Uri("pack://application:,,,/VO;component/images/Operation/Select.png")) };
            selectionMenuItem.Items.Add(new Separator());
            // Controls are moved in from the main view model's SelectionMenu. A WPF element can
            // have only one logical parent, so they must not already sit in another items control.
            foreach (System.Windows.Controls.Control control in ScenarioMainViewModel.SelectionMenu)
            {
                selectionMenuItem.Items.Add(control);
            }
        }

        /// <summary>
        /// Adds a MenuItem to the top-level context menu or to subMenu. Command and parameter are
        /// set only when not null, so callers may also assign them afterwards; the type goes into
        /// Tag.
        /// </summary>
        private MenuItem CreateMenuItem(string header, MenuItem subMenu = null, Type type = null, ICommand command = null, object commandParameter = null)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Header = header;
            menuItem.Tag = type;
            if (subMenu == null)
            {
                _contextMenu.Items.Add(menuItem);
            }
            else
            {
                subMenu.Items.Add(menuItem);
            }
            if (command != null)
            {
                menuItem.Command = command;
            }
            if (commandParameter != null)
            {
                menuItem.CommandParameter = commandParameter;
            }
            return menuItem;
        }

        #endregion

        /// <summary>
        /// Tool modes. Each value is a distinct power of two (ZoomIn is 4, that is 1&lt;&lt;2), but
        /// the code only compares them with == and never combines them.
        /// </summary>
        public enum ToolType
        {
            None = 0,
            Identify = 1,
            Pan = 2,
            ZoomIn = 4,
            ZoomOut = 8,
            ZoomPan = 16,
            AssignCatchBasin = 32,
            AddVertex = 64,
            RemoveVertex = 128,
            CreateSagNode = 256,
            AssignTransectChannel = 512,
            CreateFeature = 1024,
            MapMeasure = 2048,
            AddCatchBasin = 4096,
            CreateDelineationNode = 8192,
            AssignManholeDepth = 16384,
            AssignFloodPlainDepth = 32768,
            AssignSanitaryManholeRatingCurve = 65536,
            ConnectMajorSanitary = 131072,
            CatchmentConnection = 262144,
            FilterSystemType = 524288,
            Select = 1048576,
            EditSelect = 2097152,
            AddLink = 4194304,
        }
    }
}
