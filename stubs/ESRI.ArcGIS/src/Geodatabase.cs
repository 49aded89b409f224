// Stand-in for ESRI.ArcGIS.Geodatabase (ArcObjects data access): tables, fields, features, cursors and workspaces
// keep what is set on them; no data source is opened or queried (workspace factories open none).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger,
        esriFieldTypeInteger,
        esriFieldTypeSingle,
        esriFieldTypeDouble,
        esriFieldTypeString,
        esriFieldTypeOID,
        esriFieldTypeGeometry,
        esriFieldTypeBlob,
        esriFieldTypeRaster,
    }
    public enum esriSpatialRelEnum
    {
        esriSpatialRelIntersects,
        esriSpatialRelOverlaps,
        esriSpatialRelWithin,
        esriSpatialRelContains,
    }
    public enum esriFeatureType
    {
        esriFTSimple = 1
    }
    public enum esriDatasetType
    {
        esriDTAny = 1,
        esriDTFeatureClass = 5,
    }
    public enum esriSchemaLock
    {
        esriSharedSchemaLock = 1,
        esriExclusiveSchemaLock = 2
    }
    public enum esriGPMessageType
    {
        esriGPMessageTypeEmpty = 0,
        esriGPMessageTypeInformative = 4,
        esriGPMessageTypeDefinition = 5,
        esriGPMessageTypeStart = 6,
        esriGPMessageTypeStop = 7,
        esriGPMessageTypeWarning = 8,
        esriGPMessageTypeError = 9,
        esriGPMessageTypeAbort = 10,
        esriGPMessageTypeGDBError = 11
    }
    public enum rstPixelType
    {
        PT_U1,
        PT_U2,
        PT_U4,
        PT_UCHAR,
        PT_CHAR,
        PT_USHORT,
        PT_SHORT,
        PT_ULONG,
        PT_LONG,
        PT_FLOAT,
        PT_DOUBLE,
    }

    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
        bool HasZ { get; }
        bool HasM { get; }
    }
    public interface IGeometryDefEdit
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
    }
    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit, IClone
    {
        public esriGeometryType GeometryType_2 { get { return GeometryType; } set { GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { get { return SpatialReference; } set { SpatialReference = value; } }
        public bool HasZ_2 { get { return HasZ; } set { HasZ = value; } }
        public bool HasM_2 { get { return HasM; } set { HasM = value; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public bool HasZ { get; set; }
        public bool HasM { get; set; }
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        IGeometryDef GeometryDef { get; }
        int Length { get; }
        bool Editable { get; }
    }
    public interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        int Length_2 { set; }
    }
    public interface IFieldEdit2 : IFieldEdit
    {
        bool Required { get; set; }
    }
    public class FieldClass : IField, IFieldEdit, IFieldEdit2, IClone
    {
        public string Name_2 { get { return Name; } set { Name = value; } }
        public string AliasName_2 { get { return AliasName; } set { AliasName = value; } }
        public esriFieldType Type_2 { get { return Type; } set { Type = value; } }
        public IGeometryDef GeometryDef_2 { get { return GeometryDef; } set { GeometryDef = value; } }
        public int Length_2 { get { return Length; } set { Length = value; } }
        public IClone Clone() { return (IClone)MemberwiseClone(); }
        public string Name { get; set; }
        public string AliasName { get; set; }
        public esriFieldType Type { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public int Length { get; set; }
        public bool Editable { get; set; }
        public bool Required { get; set; }
    }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int Index);
        Indexed<int, IField> Field { get; }
        int FindField(string Name);
        int FindFieldByAliasName(string Name);
    }
    public interface IFieldsEdit : IFields
    {
        int FieldCount_2 { set; }
        void set_Field_2(int Index, IField value);
        Indexed<int, IField> Field_2 { get; }
        void AddField(IField Field);
        void DeleteField(IField Field);
    }
    public class FieldsClass : IFields, IFieldsEdit, IClone
    {
        private readonly List<IField> _fields = new List<IField>();
        public int FieldCount { get { return _fields.Count; } }
        public int FieldCount_2 { set { while (_fields.Count < value) _fields.Add(null); if (_fields.Count > value) _fields.RemoveRange(value, _fields.Count - value); } }
        public IField get_Field(int Index) { return _fields[Index]; }
        public void set_Field_2(int Index, IField value) { _fields[Index] = value; }
        public Indexed<int, IField> Field { get { return new Indexed<int, IField>(get_Field, null); } }
        public Indexed<int, IField> Field_2 { get { return new Indexed<int, IField>(get_Field, set_Field_2); } }
        public void AddField(IField Field) { _fields.Add(Field); }
        public void DeleteField(IField Field) { _fields.Remove(Field); }
        public int FindField(string Name) { return _fields.FindIndex(f => f != null && string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase)); }
        public int FindFieldByAliasName(string Name) { return _fields.FindIndex(f => f != null && string.Equals(f.AliasName, Name, StringComparison.OrdinalIgnoreCase)); }
        public IClone Clone() { var c = new FieldsClass(); c._fields.AddRange(_fields); return c; }
    }

    public interface IFieldError
    {
    }
    public interface IEnumFieldError
    {
        IFieldError Next();
        void Reset();
    }
    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { get; set; }
        IWorkspace InputWorkspace { get; set; }
        void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields);
    }
    public class FieldCheckerClass : IFieldChecker
    {
        /// <summary>
        /// Validation in this stub reports no errors (Error is null) and returns the same Fields
        /// object it was given. ArcObjects instead checks the names against the validate workspace
        /// and can return a corrected field set.
        /// </summary>
        public void Validate(IFields Fields, out IEnumFieldError Error, out IFields FixedFields) { Error = null; FixedFields = Fields; }
        public IWorkspace ValidateWorkspace { get; set; }
        public IWorkspace InputWorkspace { get; set; }
    }

    public interface IWorkspace
    {
        string PathName { get; }
        IEnumDataset get_Datasets(esriDatasetType DatasetType);
        Indexed<esriDatasetType, IEnumDataset> Datasets { get; }
        bool Exists();
    }
    public interface IFeatureWorkspace
    {
        IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword);
    }
    public interface IWorkspaceFactory
    {
        IWorkspaceName Create(string parentDirectory, string Name, IPropertySet ConnectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspace Open(IPropertySet ConnectionProperties, int hWnd);
    }
    public interface IDatasetName
    {
        string Name { get; set; }
        IWorkspaceName WorkspaceName { get; set; }
    }
    public interface IWorkspaceName
    {
        string PathName { get; set; }
    }
    public interface IFeatureClassName
    {
    }
    public interface IFeatureDatasetName
    {
    }
    public class FeatureClassNameClass : IFeatureClassName, IDatasetName, IName
    {
        public string Name { get; set; }
        public IWorkspaceName WorkspaceName { get; set; }
        /// <summary>
        /// Open returns null in this stub, whereas ArcObjects opens the named feature class.
        /// </summary>
        public object Open() { return default(object); }
    }
    public class WorkspaceNameClass : IWorkspaceName, IName
    {
        public string PathName { get; set; }
        /// <summary>
        /// Open returns null in this stub, whereas ArcObjects opens the named workspace.
        /// </summary>
        public object Open() { return default(object); }
    }
    public interface IDataset
    {
        string Name { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        esriDatasetType Type { get; }
        bool CanDelete();
        void Delete();
        IDataset Copy(string copyName, IWorkspace copyWorkspace);
    }
    public interface IEnumDataset
    {
        IDataset Next();
        void Reset();
    }
    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }
    public interface IGeoDatasetSchemaEdit
    {
        bool CanAlterSpatialReference { get; }
        void AlterSpatialReference(ISpatialReference spatialReference);
    }
    public interface ISchemaLock
    {
        void ChangeSchemaLock(esriSchemaLock schemaLock);
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
    }
    public interface IQueryFilterDefinition
    {
        string PostfixClause { get; set; }
    }
    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }
    public interface QueryFilter : IQueryFilter
    {
    }
    public interface SpatialFilter : ISpatialFilter
    {
    }
    public class QueryFilterClass : QueryFilter, IQueryFilter, IQueryFilterDefinition
    {
        public string WhereClause { get; set; }
        public string SubFields { get; set; }
        public string PostfixClause { get; set; }
    }
    public class SpatialFilterClass : SpatialFilter, ISpatialFilter, IQueryFilter, IQueryFilterDefinition
    {
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }
        public string WhereClause { get; set; }
        public string SubFields { get; set; }
        public string PostfixClause { get; set; }
    }

    public interface IClass
    {
        IFields Fields { get; }
        int FindField(string Name);
        string OIDFieldName { get; }
        UID CLSID { get; }
        void DeleteField(IField Field);
        void AddField(IField Field);
    }
    public interface IObjectClass : IClass
    {
        string AliasName { get; }
        int ObjectClassID { get; }
    }
    public interface ITable : IClass
    {
        ICursor Search(IQueryFilter QueryFilter, bool Recycling);
        IRow CreateRow();
        int RowCount(IQueryFilter QueryFilter);
        ICursor Insert(bool useBuffering);
    }
    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        string ShapeFieldName { get; }
        esriFeatureType FeatureType { get; }
        IFeatureCursor Search(IQueryFilter filter, bool Recycling);
        IFeature GetFeature(int ID);
        IFeature CreateFeature();
        IFeatureBuffer CreateFeatureBuffer();
        IFeatureCursor Insert(bool useBuffering);
        IFeatureCursor Update(IQueryFilter filter, bool Recycling);
    }
    public interface IFeatureDataset
    {
        IFeatureClass CreateFeatureClass(string Name, IFields Fields, UID CLSID, UID EXTCLSID, esriFeatureType FeatureType, string ShapeFieldName, string ConfigKeyword);
    }
    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int Index);
        void set_Value(int Index, object value);
        Indexed<int, object> Value { get; }
    }
    public interface IRow : IRowBuffer
    {
        int OID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }
    public interface IObject : IRow
    {
        IObjectClass Class { get; }
    }
    public interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }
    public interface IFeature : IObject
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
        IEnvelope Extent { get; }
    }
    public interface IFeatureEdit
    {
        void DeleteSet(ISet features);
        ISet Split(IGeometry geometry);
    }
    public interface ICursor
    {
        IRow NextRow();
        void Flush();
    }
    public interface IFeatureCursor
    {
        IFeature NextFeature();
        void Flush();
        object InsertFeature(IFeatureBuffer buffer);
        void UpdateFeature(IFeature Object);
    }

    public interface ISelectionSet
    {
        int Count { get; }
        void Search(IQueryFilter QueryFilter, bool Recycling, out ICursor Cursor);
        IEnumIDs IDs { get; }
        void Add(int OID);
        void RemoveList(int Count, ref int OIDList);
    }
    public interface IEnumFeature
    {
        IFeature Next();
        void Reset();
    }
    public interface ITableWrite2
    {
        void Truncate();
    }
    public interface IEnumIDs
    {
        int Next();
        void Reset();
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }
    public interface IFeatureClassDescription
    {
        string ShapeFieldName { get; }
    }
    public class FeatureClassDescriptionClass : IFeatureClassDescription, IObjectClassDescription
    {
        public FeatureClassDescriptionClass()
        {
            ShapeFieldName = "Shape";
            var fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", AliasName = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = ShapeFieldName, AliasName = ShapeFieldName, Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass() });
            RequiredFields = fields;
            InstanceCLSID = new UIDClass { Value = "esriGeoDatabase.Feature" };
        }
        public string ShapeFieldName { get; set; }
        public IFields RequiredFields { get; set; }
        public UID InstanceCLSID { get; set; }
        public UID ClassExtensionCLSID { get; set; }
    }

    public interface IInvalidObjectInfo
    {
    }
    public interface IEnumInvalidObject
    {
        IInvalidObjectInfo Next();
        void Reset();
    }
    public interface IFeatureDataConverter
    {
        IEnumInvalidObject ConvertFeatureClass(IFeatureClassName InputDatasetName, IQueryFilter InputQueryFilter, IFeatureDatasetName outputFDatasetName, IFeatureClassName outputFClassName, IGeometryDef OutputGeometryDef, IFields OutputFields, string configKey, int FlushInterval, int parentHWnd);
    }
    public class FeatureDataConverterClass : IFeatureDataConverter
    {
        /// <summary>
        /// No features are copied and null comes back, whereas ArcObjects converts the feature
        /// class and returns an enumeration of the objects that failed to load.
        /// </summary>
        public IEnumInvalidObject ConvertFeatureClass(IFeatureClassName InputDatasetName, IQueryFilter InputQueryFilter, IFeatureDatasetName outputFDatasetName, IFeatureClassName outputFClassName, IGeometryDef OutputGeometryDef, IFields OutputFields, string configKey, int FlushInterval, int parentHWnd) { return default(IEnumInvalidObject); }
    }

    public interface IGPMessage
    {
        esriGPMessageType Type { get; }
        string Description { get; }
        int ErrorCode { get; }
    }
    public interface IGPMessages
    {
        int Count { get; }
        IGPMessage GetMessage(int Index);
    }

    public interface ITin : IGeoDataset
    {
    }

    public interface IRasterStatistics
    {
        bool IsValid { get; }
        double Maximum { get; }
        double Minimum { get; }
        double Mean { get; }
        void Recalculate();
    }
    public interface IRasterBand
    {
        IRasterStatistics Statistics { get; }
        void ComputeStatsAndHist();
    }
    public interface IRasterBandCollection
    {
        int Count { get; }
        IRasterBand Item(int Index);
    }
    public interface IRaster
    {
    }
    public interface IRasterProps
    {
        IEnvelope Extent { get; set; }
        ISpatialReference SpatialReference { get; set; }
        object NoDataValue { get; set; }
        bool IsInteger { get; }
        rstPixelType PixelType { get; set; }
        int Height { get; set; }
        int Width { get; set; }
        IPnt MeanCellSize();
    }
    public interface IRasterDataset
    {
        IRaster CreateDefaultRaster();
    }
}
