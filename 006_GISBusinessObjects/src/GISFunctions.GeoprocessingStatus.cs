/*
 * Wraps ArcGIS geoprocessing and ArcObjects calls for raster conversion, polygon-to-polyline
 * copying, symbology lookup, JPEG export, selection control and layer or feature enumeration. The
 * two raster methods open a status window first, then run the tool with output overwriting on. The
 * window's DataGrid is bound to the shared _messages collection, which the geoprocessor event
 * handlers below append rows to. Most public methods catch and log exceptions, then report failure
 * as false or null instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.ConversionTools;

using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ThirdParty.Logger;
using static ThirdParty.Logger.Logger;
using ESRI.ArcGIS.ADF;
using System.Collections.ObjectModel;

namespace GIS.BusinessObjects
{    
    public static partial class GISFunctions
    {
        #region Define
        /// <summary>
        /// One row in the status DataGrid; with the grid's default column generation, Type, Event
        /// and Message each become a column.
        /// </summary>
        class EsriMessage
        {
            public string Type { get; set; }
            public string Event { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Shared status window, reused while it stays loaded and rebuilt once it has closed.
        /// </summary>
        private static Window _window = null;
        /// <summary>
        /// Every event handler appends here, but ShowGeoprocessingStatusDialog swaps in a new
        /// collection whenever it builds a window, so only messages added after that point reach
        /// the visible grid.
        /// </summary>
        private static ObservableCollection<EsriMessage> _messages = new ObservableCollection<EsriMessage>();
        
        public static string[] ExcludedFields = { "TYPE", "GEOMETRY", "GUID", "OBJECTID", "GEOMETRY_Length", "GEOMETRY_Area", "RoughnessSegmentTable", "GlyphTypeName" };
        /// <summary>
        /// Same entries as ExcludedFields, cut to at most ten characters to match the dBase
        /// field-name limit of shapefile attribute tables, e.g. "GEOMETRY_Length" becomes
        /// "GEOMETRY_L".
        /// </summary>
        public static string[] ExcludedFields_shapefile = { "TYPE", "GEOMETRY", "GUID", "OBJECTID", "GEOMETRY_L", "GEOMETRY_A", "RoughnessS", "GlyphTypeN" }; 
        private static string[] RAMP_COLORS = { "#709959", "#9AB570", "#C7D48A", "#F2EEA2", "#F2E599", "#F2D98F", "#F2CE85", "#E0B382", "#D19F82", "#D19F82", "#DBA9AB", "#EDCCD9", "#FFF2FF" };

        
        static Dictionary<esriGeometryType, Dictionary<ISymbol, int>> symbolGalleryId = new Dictionary<esriGeometryType, Dictionary<ISymbol, int>>();
        #endregion

        #region
        /// <summary>
        /// Returns true only when Execute returns without throwing; any exception, including one
        /// from opening the status window, is logged along with the processor's messages, and false
        /// is returned.
        /// </summary>
        public static bool PolygonToRaster(object sourceFeature, string valueField, string outputPath, string cellAssignmentType, string priorityField, string cellSize)
        {
            var processor = Processor;
            var process = new PolygonToRaster(sourceFeature, valueField, outputPath);
            var success = false;
            try
            {
                // The window is opened before the tool runs, so its grid is already bound when the
                // geoprocessor raises its events.
                ShowGeoprocessingStatusDialog();       
                process.cell_assignment = cellAssignmentType;
                process.cellsize = cellSize;
                process.priority_field = priorityField;
                
                // Lets the tool replace an existing raster at outputPath instead of failing on it.
                processor.OverwriteOutput = true;

                // The second argument is the cancel tracker; passing null runs the tool with no
                // cancel tracking.
                processor.Execute(process, null);
                success = true;

            }
            catch (Exception err)
            {
                Log.Debug(err);
                Log.Debug(GetMessages(processor));
            }
            return success;
        }


        /// <summary>
        /// Same flow as PolygonToRaster, except the source is an ILayer and the PointToRaster tool
        /// is used.
        /// </summary>
        public static bool PointToRaster(ILayer sourceFeature, string valueField, string outputPath, string cellAssignmentType, string priorityField, string cellSize)
        {
            var processor = Processor;
            var process = new PointToRaster(sourceFeature, valueField, outputPath);
            var success = false;
            try
            {
                ShowGeoprocessingStatusDialog();
                process.cell_assignment = cellAssignmentType;
                process.cellsize = cellSize;
                process.priority_field = priorityField;

                processor.OverwriteOutput = true;

                processor.Execute(process, null);               
                   
                success = true;

            }
            catch (Exception err)
            {
                Log.Debug(err);
                Log.Debug(GetMessages(processor));
            }

            return success;

        }
        /// <summary>
        /// Copies each polygon's boundary into a new polyline feature class at the output path,
        /// keeping the source's Z and M settings and spatial reference; returns false on any
        /// unhandled exception.
        /// </summary>
        public static bool ConvertPolygonLayerToPolylineLayer(string polygonFilePath, string polylineOutputFilePath)
        {
          
            var success = false;
            try
            {
                // A layer that is not a feature layer gives null here, so the next line throws and
                // the method returns false.
                var polygonFLayer = LoadEsriLayer(polygonFilePath) as IFeatureLayer;
                IFeatureClass polygoneFClass = polygonFLayer.FeatureClass;
                ISpatialReference spatialReference = (polygonFLayer as IGeoDataset).SpatialReference;
                IField shapeField = polygoneFClass.Fields.get_Field(polygoneFClass.Fields.FindField(polygoneFClass.ShapeFieldName));
                // The output path is split into folder and name; Z and M are enabled only when the
                // source shape field has them.
                IFeatureClass outFClass = CreateFeatureClass(System.IO.Path.GetDirectoryName(polylineOutputFilePath), 
                                            System.IO.Path.GetFileName(polylineOutputFilePath),
                                            esriGeometryType.esriGeometryPolyline,
                                            "",
                                            shapeField.GeometryDef.HasZ ? "ENABLED" : "DISABLED",
                                            shapeField.GeometryDef.HasM ? "ENABLED" : "DISABLED",
                                            spatialReference);

                // The features are read into a list before any writes begin.
                var features = GetFeatures(polygonFLayer).ToList();
                foreach (IFeature polygonFeature in features)
                {
                    IFeature polylineFeature;
                    // A first failure of CreateFeature or Store is retried once; a second failure
                    // reaches the outer catch and ends the whole conversion with false.
                    try
                    {
                        polylineFeature = outFClass.CreateFeature();
                    }
                    catch
                    {
                        polylineFeature = outFClass.CreateFeature();
                    }
                    // The boundary polyline is simplified before it is assigned and stored.
                    IPolyline polylineGeometry = CreatePolylineFromPolygon(polygonFeature.Shape as IPolygon);
                    ((ITopologicalOperator)polylineGeometry).Simplify();
                    polylineFeature.Shape = polylineGeometry;
                    try
                    {
                        polylineFeature.Store();
                    }
                    catch
                    {
                        polylineFeature.Store();
                    }

                }
                success = true;

            }
            catch (Exception err)
            {
                Log.Debug(err);
            }

            return success;
        }
        /// <summary>
        /// Opens the non-modal status window over the main window and disables the main window
        /// until the status window closes.
        /// </summary>
        public static void ShowGeoprocessingStatusDialog()
        {
            var gISProcessor = Processor;
            // Builds a new window when none exists or the previous one is not loaded, for example
            // after it was closed; a loaded window is kept, and its rows pile up across runs.
            if (_window == null || (_window != null && !_window.IsLoaded))
            {
                _window = new Window();
                var control = new System.Windows.Controls.DataGrid();
                _window.Owner = System.Windows.Application.Current.MainWindow;
                // Binds the grid to a fresh collection, which drops earlier messages for the new
                // window.
                control.ItemsSource = _messages = new ObservableCollection<EsriMessage>();

                _window.WindowStyle = WindowStyle.ToolWindow;
                _window.ShowInTaskbar = false;
                _window.ShowActivated = true;              
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _window.Title = "Geoprocessing";
                _window.Height = 300;
                _window.Width = 800;
                _window.Content = control;

                // Only the Closing handler re-enables the main window, so it stays disabled for as
                // long as the status window is open.
                System.Windows.Application.Current.MainWindow.IsEnabled = false;
                _window.Closing += (sender, args) =>
                {
                    System.Windows.Application.Current.MainWindow.IsEnabled = true;
                    System.Windows.Application.Current.MainWindow.Activate();
                };


                // Show rather than ShowDialog, so the caller keeps running while the tool
                // executes.
                _window.Show();
            }
        }

        /// <summary>
        /// Adds a row only for progress events of type Show and ignores every other progress type.
        /// </summary>
        private static void Geoprocessor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            IGeoProcessorResult2 result = (IGeoProcessorResult2)e.GPResult;
            if (e.ProgressChangedType == ProgressChangedType.Show)
            {
                _messages.Add(new EsriMessage() { Event = "Progress Changed", Message = e.Message, Type = "Information" });
            }
           
        }

        /// <summary>
        /// Each row pairs the tool name with its current status, e.g. the tool name followed by the
        /// status enum name.
        /// </summary>
        private static void Geoprocessor_ToolExecuting(object sender, ToolExecutingEventArgs e)
        {
            IGeoProcessorResult2 result = (IGeoProcessorResult2)e.GPResult;
            _messages.Add(new EsriMessage() { Event = "Tool Executing", Message = result.Process.Tool.Name + " " + result.Status.ToString(), Type = "Information" });

        }

        private static void Processor_ToolExecuted(object sender, ToolExecutedEventArgs e)
        {
            IGeoProcessorResult2 result = (IGeoProcessorResult2)e.GPResult;
            _messages.Add(new EsriMessage() { Event = "Tool Executed", Message = result.Process.Tool.Name + " " + result.Status.ToString(), Type = "Information" });
        }

        /// <summary>
        /// Adds one row for each message in the batch and labels it as Warning, Error or
        /// Information.
        /// </summary>
        private static void Geoprocessor_MessagesCreated(object sender, MessagesCreatedEventArgs e)
        {
            IGPMessages messages = e.GPMessages;            
            if (messages.Count > 0)
            {
                for (int j = 0; j < messages.Count; j++)
                {
                    IGPMessage aMessage = messages.GetMessage(j);
                    // Any message type not listed in the switch keeps this lowercase "information"
                    // label.
                    string type = "information";
                    switch (aMessage.Type)
                    {
                         case esriGPMessageType.esriGPMessageTypeWarning:
                        type = "Warning";
                            break;
                        case esriGPMessageType.esriGPMessageTypeInformative:
                            type = "Information";
                            break;
                        case esriGPMessageType.esriGPMessageTypeDefinition:
                            type = "Information";
                            break;
                        case esriGPMessageType.esriGPMessageTypeStart:
                            type = "Information";
                            break;
                        case esriGPMessageType.esriGPMessageTypeStop:
                            type = "Information";
                            break;
                        case esriGPMessageType.esriGPMessageTypeEmpty:
                            type = "Information";
                            break;
                        case esriGPMessageType.esriGPMessageTypeError:
                            type = "Error";
                            break;
                         case esriGPMessageType.esriGPMessageTypeGDBError:
                            type = "Error";
                            break;
                        case esriGPMessageType.esriGPMessageTypeAbort:
                            type = "Warning";
                            break;
                       
                    }
                    // Warning and Abort map to "Warning", Error and GDBError map to "Error", and
                    // every other listed type maps to "Information".
                    _messages.Add(new EsriMessage() { Event = "Messages Created", Message = aMessage.Description, Type = type });
                }
            }
        }
        #endregion

        #region Part
        /// <summary>
        /// Splits the integer into bytes after subtracting 0x02000000: for 0x02FF8040, old is
        /// 0x00FF8040, B = 0xFF = 255, left = 0x8040, G = 0x80 = 128, R = 0x40 = 64.
        /// </summary>
        public static void GetRGB(int rgb, out int R, out int G, out int B)
        {
            int old = rgb - 0X02000000;
            B = old / (0X00010000);
            int left = old % (0X00010000);
            G = left / (0X00000100);
            R = left % (0X00000100);
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty .tmp file in the temp folder to get a unique name;
        /// only the name without extension is returned, and the file is left where it is.
        /// </summary>
        public static string GetUniqueNameString()
        {
            return System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetTempFileName());       
        }

        /// <summary>
        /// Feature layers are resolved by their shape type, raster layers get the color-ramp class,
        /// and any other layer type or a caught exception gives null.
        /// </summary>
        public static ISymbologyStyleClass GetSymbologyClass(ILayer layer)
        {
            ISymbologyStyleClass styleClass = null;
            try
            {
                if (layer is IFeatureLayer)
                {
                    styleClass = GetSymbologyClass(((layer as IFeatureLayer).FeatureClass).ShapeType);
                }
                else if (layer is IRasterLayer)
                {
                    styleClass = SymbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassColorRamps);
                }
                
            }
            catch(Exception err)
            {
                Log.Debug(err);
            }
            return styleClass;
        }

        /// <summary>
        /// Only polygon, polyline and point map to fill, line and marker classes; any other
        /// geometry type, such as multipoint, returns null.
        /// </summary>
        public static ISymbologyStyleClass GetSymbologyClass(esriGeometryType esriGeometryType)
        {
            ISymbologyStyleClass styleClass = null;
            try
            {
                var symbologyControl = SymbologyControl;
                switch (esriGeometryType)
                {
                    case esriGeometryType.esriGeometryPolygon:
                        styleClass = symbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassFillSymbols);
                        break;
                    case esriGeometryType.esriGeometryPolyline:
                        styleClass = symbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassLineSymbols);
                        break;
                    case esriGeometryType.esriGeometryPoint:
                        styleClass = symbologyControl.GetStyleClass(esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                        break;

                }
            }
            catch(Exception err)
            {
                Log.Debug(err);
            }
            return styleClass;
        }        
        #endregion

        #region Conversion
        /// <summary>
        /// Returns false when activeView is null or the name does not end in lowercase ".jpg", so
        /// ".JPG" and ".jpeg" are rejected; a null path throws here and is also caught as false.
        /// </summary>
        public static bool CreateJPEGFromActiveView(IActiveView activeView, string pathFileName)
        {
            var success = false;
            try
            {
                if (activeView == null || !pathFileName.EndsWith(".jpg"))
                { return false; }
               
                IExport export = new ExportJPEGClass();
                export.ExportFileName = pathFileName;
                export.Resolution = 96;
                tagRECT exportRECT = activeView.ExportFrame;
                IEnvelope pixelBounds = new EnvelopeClass();
                // PutCoords takes xMin, yMin, xMax, yMax, so the export frame's left, top, right
                // and bottom become the pixel envelope.
                pixelBounds.PutCoords(exportRECT.left, exportRECT.top, exportRECT.right, exportRECT.bottom);
                export.PixelBounds = pixelBounds;
                // StartExporting gives the device context to draw into; Output must run before
                // FinishExporting, and Cleanup comes last.
                int hDC = export.StartExporting();
                activeView.Output(hDC, (short)export.Resolution, ref exportRECT, null, null);

                export.FinishExporting();
                export.Cleanup();
                success = true;
            }
            catch(Exception err)
            {
                Log.Debug(err);
            }
            return success;
        }

        #endregion

        #region
        #region
        /// <summary>
        /// Visits only the map's top-level layers, so layers inside group layers are not changed,
        /// and non-feature layers are skipped.
        /// </summary>
        public static void SetOnlySelectableLayer(IMap pMap, string strLayer)
        {
            ILayer pLayer = null;
            for (int i = 0; i < pMap.LayerCount; i++)
            {
                pLayer = pMap.Layer[i];
                // The name test is case-sensitive; every feature layer whose name matches exactly
                // becomes selectable, and each one that does not becomes unselectable.
                if (pLayer is IFeatureLayer && pLayer.Name != strLayer)
                {
                    ((IFeatureLayer)pLayer).Selectable = false;
                }
                else if (pLayer is IFeatureLayer)
                {
                    ((IFeatureLayer)pLayer).Selectable = true;
                }

            }

        }

        /// <summary>
        /// Returns null when activeView is null; otherwise returns whatever polygon the user
        /// sketches, drawn with a solid red fill.
        /// </summary>
        public static IPolygon CapturePolygon(IActiveView activeView)
        {
            IPolygon aPolygon = null;
            var rubberPolygon = new RubberPolygonClass();
            if (activeView != null)
            {
                IRgbColor pRGBColor = new RgbColorClass();
                pRGBColor.Red = 255;
                IColor pColor = pRGBColor;
                ISimpleFillSymbol simpleF = new SimpleFillSymbolClass();
                simpleF.Color = pColor;
                simpleF.Style = esriSimpleFillStyle.esriSFSSolid;
                ISymbol rubberBandSymbol = simpleF as ISymbol;
                activeView.ScreenDisplay.SetSymbol(rubberBandSymbol);
                // TrackNew waits for the user to finish the sketch on the screen display before it
                // returns.
                aPolygon = rubberPolygon.TrackNew(activeView.ScreenDisplay, rubberBandSymbol) as IPolygon;
            }
            return aPolygon;
        }
        #endregion
        #endregion

    
        /// <summary>
        /// Lazily yields the named field's value from every row; nothing runs until enumeration
        /// starts, and a field missing from the table yields nothing.
        /// </summary>
        public static IEnumerable<object> GetFieldValues(this ITable table, IField field)
        {
            var queryFilter = new QueryFilterClass();
            var cursor = table.Search(queryFilter, true);
            // The index is looked up by name in this table, so an IField taken from another table
            // with the same field name still works.
            int fieldId = table.FindField(field.Name);
            if (fieldId >= 0)
            {
                IRow row;
                while ((row = cursor.NextRow()) != null)
                {
                    yield return row.Value[fieldId];
                }
            }
        }
        /// <summary>
        /// Yields valid layers from every map in the document, in map order, as returned by
        /// GetLayerByName for each map.
        /// </summary>
        public static IEnumerable<ILayer> FindLayers(this IMapDocument mapDocument, string name)
        {
            for (var i = 0; i < mapDocument.MapCount; i++)
                foreach (ILayer layer in GetLayerByName(mapDocument.get_Map(i), name))
                    if (layer.Valid)
                        yield return layer;
        }
        /// <summary>
        /// Matches layer names without regard to case and skips layers whose Valid is false.
        /// </summary>
        public static IEnumerable<ILayer> FindLayers(this IMap map, string name)
        {
            foreach (ILayer layer in GetLayerCollection(map))
                if (string.Compare(layer.Name, name, true) == 0)
                    if (layer.Valid)
                        yield return layer;
        }
      
        /// <summary>
        /// Yields nothing for a null layer or a missing selection set; the ComReleaser frees the
        /// cursor when the loop finishes or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<IFeature> GetSelectedFeatures(this IFeatureLayer fl)
        {
            if (fl != null)
            {
                using (var cr = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    ICursor cursor = null;

                    if (((IFeatureSelection)fl).SelectionSet != null)
                    {
                        ((IFeatureSelection)fl).SelectionSet.Search(null, false, out cursor);
                        cr.ManageLifetime(cursor);
                        IFeature feature;
                        while ((feature = ((IFeatureCursor)cursor).NextFeature()) != null)
                        {
                            yield return feature;
                        }
                    }
                }            
            }
        }
    }
}
