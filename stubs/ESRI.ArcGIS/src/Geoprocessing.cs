// Stand-in for ESRI.ArcGIS.Geoprocessing, ESRI.ArcGIS.Geoprocessor, ESRI.ArcGIS.GeoAnalyst, ESRI.ArcGIS.SpatialAnalyst,
// ESRI.ArcGIS.DataSourcesFile/GDB/Raster and ESRI.ArcGIS.Output (ArcObjects geoprocessing, raster analysis, workspace
// factories and export): settings are kept; no tool runs, no workspace or raster is opened, and the results are empty.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoAnalyst;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPTool
    {
        string Name { get; }
        string DisplayName { get; }
    }
    public interface IGPProcess
    {
        IGPTool Tool { get; }
    }
    public interface IGeoProcessorResult
    {
        esriJobStatus Status { get; }
        int MessageCount { get; }
        string GetMessage(int Index);
    }
    public interface IGeoProcessorResult2 : IGeoProcessorResult
    {
        IGPProcess Process { get; }
    }
    public interface IGPUtilities
    {
        IFeatureClass OpenFeatureClassFromString(string catalogPath);
        IRasterDataset OpenRasterDatasetFromString(string catalogPath);
        IDataset OpenDatasetFromLocation(string catalogPath);
    }
    public interface IGPUtilities2 : IGPUtilities
    {
    }
    public interface GPUtilities : IGPUtilities2
    {
    }
    public class GPUtilitiesClass : GPUtilities, IGPUtilities2, IGPUtilities
    {
        /// <summary>
        /// Returns null for any path, where ArcObjects opens the named feature class and fails on a
        /// bad path; the other two open methods here also return null.
        /// </summary>
        public IFeatureClass OpenFeatureClassFromString(string catalogPath) { return default(IFeatureClass); }
        public IRasterDataset OpenRasterDatasetFromString(string catalogPath) { return default(IRasterDataset); }
        public IDataset OpenDatasetFromLocation(string catalogPath) { return default(IDataset); }
    }
    public interface IGpValueTableObject
    {
        int RowCount { get; }
        void SetColumns(int numColumns);
        void AddRow(ref object Value);
        void SetValue(int row, int column, ref object Value);
        void SetValue(int row, int column, object Value);
        object GetValue(int row, int column);
    }
    public class GpValueTableObjectClass : IGpValueTableObject
    {
        private readonly List<object[]> _rows = new List<object[]>();
        private int _columns = 1;
        public int RowCount { get { return _rows.Count; } }
        public void SetColumns(int numColumns) { _columns = numColumns; }
        public void AddRow(ref object Value) { var row = new object[_columns]; row[0] = Value; _rows.Add(row); }
        public void SetValue(int row, int column, ref object Value) { _rows[row][column] = Value; }
        public void SetValue(int row, int column, object Value) { _rows[row][column] = Value; }
        public object GetValue(int row, int column) { return _rows[row][column]; }
    }
}

namespace ESRI.ArcGIS.Geoprocessor
{
    /// <summary>A geoprocessing tool: the Execute of Geoprocessor takes one.</summary>
    public interface IGPProcess
    {
        string ToolName { get; }
        string Alias { get; }
    }

    /// <summary>Base of the tool classes: each keeps the parameters set on it.</summary>
    public abstract class GPTool : IGPProcess
    {
        protected GPTool(string toolName) { ToolName = toolName; }
        public string ToolName { get; private set; }
        public string Alias { get; set; }
    }

    public enum ProgressChangedType
    {
        Show,
        Hide,
        Message,
        Percentage
    }
    public class ProgressChangedEventArgs : EventArgs
    {
        public object GPResult { get; set; }
        public ProgressChangedType ProgressChangedType { get; set; }
        public string Message { get; set; }
        public int ProgressPercentage { get; set; }
    }
    public class MessagesCreatedEventArgs : EventArgs
    {
        public IGPMessages GPMessages { get; set; }
    }
    public class ToolExecutingEventArgs : EventArgs
    {
        public object GPResult { get; set; }
    }
    public class ToolExecutedEventArgs : EventArgs
    {
        public object GPResult { get; set; }
    }

    /// <summary>The geoprocessor: keeps its environment settings; it runs no tool, gives no result and writes no message.</summary>
    public class Geoprocessor
    {
        private readonly Dictionary<string, object> _environment = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _messages = new List<string>();

        /// <summary>
        /// None of these four events is ever raised here, unlike the ArcObjects geoprocessor, which
        /// raises them while a tool runs.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<MessagesCreatedEventArgs> MessagesCreated;
        public event EventHandler<ToolExecutingEventArgs> ToolExecuting;
        public event EventHandler<ToolExecutedEventArgs> ToolExecuted;

        public bool OverwriteOutput { get; set; }
        public int MessageCount { get { return _messages.Count; } }

        public string GetMessage(int index) { return _messages[index]; }
        /// <summary>
        /// The severity argument is ignored and the message list is always empty, so this gives an
        /// empty string; ArcObjects filters the returned messages by severity.
        /// </summary>
        public string GetMessages(ref object severity) { return string.Join(Environment.NewLine, _messages); }
        public void SetEnvironmentValue(string environmentName, object value) { _environment[environmentName] = value; }
        public object GetEnvironmentValue(string environmentName) { object v; return _environment.TryGetValue(environmentName, out v) ? v : null; }
        public void ResetEnvironments() { _environment.Clear(); }
        /// <summary>
        /// Both overloads return null without running the tool, where ArcObjects runs it and
        /// returns a result object.
        /// </summary>
        public object Execute(IGPProcess process, ITrackCancel trackCancel) { return null; }
        public object Execute(string name, IVariantArray parameters, ITrackCancel trackCancel) { return null; }
    }
}

namespace ESRI.ArcGIS.GeoAnalyst
{
    public enum esriGeoAnalysisSplineEnum
    {
        esriGeoAnalysisSplineRegularized = 1,
        esriGeoAnalysisSplineTension = 2
    }
    public enum esriRasterEnvSettingEnum
    {
        esriRasterEnvValue = 3,
    }
    public interface IRasterAnalysisEnvironment
    {
        IWorkspace OutWorkspace { get; set; }
        ISpatialReference OutSpatialReference { get; set; }
        void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider);
        void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null);
        void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData);
        void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null);
        void SetAsNewDefaultEnvironment();
    }
    public class RasterAnalysisClass : IRasterAnalysisEnvironment
    {
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        /// <summary>
        /// These setters have empty bodies, so cell size and extent are not kept; the same holds
        /// for every raster operation class below, unlike ArcObjects, which applies them to the
        /// outputs of later operations.
        /// </summary>
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IRasterMakerOp
    {
        IGeoDataset MakeConstant(double constantValue, bool makeInteger);
    }
    public class RasterMakerOpClass : IRasterMakerOp, IRasterAnalysisEnvironment
    {
        /// <summary>
        /// Returns null, where ArcObjects builds a constant raster.
        /// </summary>
        public IGeoDataset MakeConstant(double constantValue, bool makeInteger) { return default(IGeoDataset); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IConversionOp
    {
        IRasterDataset ToRasterDataset(IGeoDataset geoDataset, string rasterFormat, IWorkspace outWorkspace, string outName);
    }
    public class RasterConversionOp : IConversionOp, IRasterAnalysisEnvironment
    {
        public IRasterDataset ToRasterDataset(IGeoDataset geoDataset, string rasterFormat, IWorkspace outWorkspace, string outName) { return default(IRasterDataset); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IFeatureClassDescriptor
    {
        void Create(IFeatureClass featureClass, IQueryFilter queryFilter, string fieldName);
    }
    public class FeatureClassDescriptor : IFeatureClassDescriptor, IGeoDataset
    {
        public void Create(IFeatureClass featureClass, IQueryFilter queryFilter, string fieldName) { }
        public ISpatialReference SpatialReference { get; set; }
        public IEnvelope Extent { get; set; }
    }
}

namespace ESRI.ArcGIS.SpatialAnalyst
{
    public interface IMathOp
    {
        IGeoDataset Int(IGeoDataset geoDataset);
        IGeoDataset Minus(IGeoDataset geoDataset1, IGeoDataset geoDataset2);
        IGeoDataset Plus(IGeoDataset geoDataset1, IGeoDataset geoDataset2);
        IGeoDataset Times(IGeoDataset geoDataset1, IGeoDataset geoDataset2);
        IGeoDataset GreaterThan(IGeoDataset geoDataset1, IGeoDataset geoDataset2);
        IGeoDataset IsNull(IGeoDataset geoDataset);
    }
    public class RasterMathOpsClass : IMathOp, ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment
    {
        /// <summary>
        /// Every raster operation in this namespace returns null instead of a computed raster or
        /// table, so callers get no data back.
        /// </summary>
        public IGeoDataset Int(IGeoDataset geoDataset) { return default(IGeoDataset); }
        public IGeoDataset Minus(IGeoDataset geoDataset1, IGeoDataset geoDataset2) { return default(IGeoDataset); }
        public IGeoDataset Plus(IGeoDataset geoDataset1, IGeoDataset geoDataset2) { return default(IGeoDataset); }
        public IGeoDataset Times(IGeoDataset geoDataset1, IGeoDataset geoDataset2) { return default(IGeoDataset); }
        public IGeoDataset GreaterThan(IGeoDataset geoDataset1, IGeoDataset geoDataset2) { return default(IGeoDataset); }
        public IGeoDataset IsNull(IGeoDataset geoDataset) { return default(IGeoDataset); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IConditionalOp
    {
        IGeoDataset Con(IGeoDataset conditionalRaster, IGeoDataset trueRaster, ref object falseRaster);
        IGeoDataset SetNull(IGeoDataset conditionalRaster, IGeoDataset falseRaster);
    }
    public class RasterConditionalOpClass : IConditionalOp, ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment
    {
        public IGeoDataset Con(IGeoDataset conditionalRaster, IGeoDataset trueRaster, ref object falseRaster) { return default(IGeoDataset); }
        public IGeoDataset SetNull(IGeoDataset conditionalRaster, IGeoDataset falseRaster) { return default(IGeoDataset); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IHydrologyOp
    {
        IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit);
        IGeoDataset StreamLink(IGeoDataset streamRaster, IGeoDataset directionRaster);
        IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge);
        IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster);
    }
    public class RasterHydrologyOpClass : IHydrologyOp, ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment
    {
        public IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit) { return default(IGeoDataset); }
        public IGeoDataset StreamLink(IGeoDataset streamRaster, IGeoDataset directionRaster) { return default(IGeoDataset); }
        public IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge) { return default(IGeoDataset); }
        public IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster) { return default(IGeoDataset); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
    public interface IZonalOp
    {
        ITable ZonalStatisticsAsTable(IGeoDataset zoneData, IGeoDataset valueRaster, bool ignoreNoData);
    }
    public class RasterZonalOpClass : IZonalOp, ESRI.ArcGIS.GeoAnalyst.IRasterAnalysisEnvironment
    {
        public ITable ZonalStatisticsAsTable(IGeoDataset zoneData, IGeoDataset valueRaster, bool ignoreNoData) { return default(ITable); }
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, object cellSizeProvider = null) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetExtent(esriRasterEnvSettingEnum envType, object extentProvider = null, object snapRasterData = null) { }
        public void SetAsNewDefaultEnvironment() { }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRaster2
    {
        IRasterDataset RasterDataset { get; }
        int ToPixelColumn(double MapX);
        int ToPixelRow(double MapY);
        object GetPixelValue(int iBand, int iColumn, int iRow);
    }
    public interface IRasterAnalysisProps
    {
        IRasterDataset RasterDataset { get; }
    }
    public class RasterWorkspaceFactoryClass : IWorkspaceFactory
    {
        /// <summary>
        /// All three methods return null in each workspace factory below, where ArcObjects creates
        /// or opens the workspace and fails on a bad path.
        /// </summary>
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspaceName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return default(IWorkspace); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspace); }
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class InMemoryWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspaceName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return default(IWorkspace); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspace); }
    }
    public class FileGDBWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspaceName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return default(IWorkspace); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspace); }
    }
    public class AccessWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspaceName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return default(IWorkspace); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspace); }
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspaceName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return default(IWorkspace); }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd) { return default(IWorkspace); }
    }
}

namespace ESRI.ArcGIS.Output
{
    public interface IExport
    {
        string ExportFileName { get; set; }
        double Resolution { get; set; }
        IEnvelope PixelBounds { get; set; }
        int StartExporting();
        void FinishExporting();
        void Cleanup();
    }
    public class ExportJPEGClass : IExport
    {
        public string ExportFileName { get; set; }
        public double Resolution { get; set; }
        public IEnvelope PixelBounds { get; set; }
        /// <summary>
        /// Returns 0 and writes no file, where ArcObjects starts the export and returns a device
        /// context handle for drawing.
        /// </summary>
        public int StartExporting() { return default(int); }
        public void FinishExporting() { }
        public void Cleanup() { }
    }
}
