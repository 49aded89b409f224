/*
 * Static helpers that build, load, delete and query ArcObjects feature data. The create methods
 * write shape, TYPE and GUID, then fill attributes from index 3 onward, matching the layout the
 * first CreateFields overload produces: TYPE at 0, the shape field at 1, GUID at 2 and extra
 * fields after. Attribute values come from a VALRENOObject, looked up by each field's alias.
 * Loading goes through LoadDataset, which LoadEsriLayer wraps to pick a layer type. The query
 * methods project the caller's point into the searched class's spatial reference in place. They
 * then run either a feature-index nearest lookup, which GetFeatureIndex can prebuild for reuse, or
 * a buffered intersect search.
 */
#region

using VALRENO;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using ThirdParty.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Controls;
using GIS.BusinessObjects.Properties;

#endregion

namespace GIS.BusinessObjects
{
    /// <summary>
    ///     Contains global ESRI function that aren't tied to a specific class.
    /// </summary>
    public static partial class GISFunctions
    {
        #region Static Methods

        #region Layers

        public static IFeature CreateFeatureFromGeometry(Guid id, IGeometry geometry, IFeatureClass featureClass, IMap map,
            VALRENOObject valrenoObject = null, string type = "")
        {
            // Stays null when the geometry is null; the outer catch also resets it to null, so a
            // caller never gets a half-built feature back.
            IFeature feature = null;

            // Number of trailing fields the attribute loop leaves untouched, chosen below by
            // geometry kind; it stays 0 for any other geometry type, so every field from index 3
            // to the end is filled.
            int attributeFieldCount = 0;

            try
            {
                // Get the Index of the 'TYPE' and 'GUID' fields
                var typeFieldIndex = featureClass.FindField("TYPE");
                // FindField returns -1 when the class has no field of that name.
                var guidFieldIndex = featureClass.FindField("GUID");

                // check if the geometry is null
                if (geometry != null)
                {
                    // project the geometry onto the correct spatial reference
                    geometry.Project(((IGeoDataset) featureClass).SpatialReference);

                    // The Project call above changes the caller's geometry object itself, as does
                    // clearing ZAware below, so the caller sees both changes. If the first
                    // CreateFeature throws, it is called once more; a second failure falls to the
                    // outer catch and the method returns null.
                    try
                    {
                        // create the feature
                        feature = featureClass.CreateFeature();
                    }
                    catch
                    {
                        feature = featureClass.CreateFeature();
                    }

                    // Remove any Z aware
                    ((IZAware) geometry).ZAware = false;

                    // Update Shape field
                    feature.Shape = geometry;

                    // Update type and guid fields
                    feature.Value[typeFieldIndex] = (string.IsNullOrEmpty(type) ? "" : type);
                    // The Guid is written in its default hyphenated 36-character string form.
                    feature.Value[guidFieldIndex] = id.ToString();

                    // Update the other fields dependant on the type of the geometry
                    if (geometry is IPoint)
                    {
                        // Worked example: a point class with 8 fields runs the loop for indexes 3
                        // to 6 (i < 8 - 1 = 7) and leaves the last field alone; a polygon class
                        // with 8 fields stops after index 4 (i < 8 - 3 = 5).
                        attributeFieldCount = 1;
                    }
                    else if (geometry is IPolyline)
                    {
                        attributeFieldCount = 2;
                    }
                    else if (geometry is IPolygon)
                    {
                        attributeFieldCount = 3;
                    }

                    // Starting at 3 skips TYPE, the shape field and GUID in the order CreateFields
                    // lays them out. FieldCount is read again on every pass.
                    for (int i = 3; i < featureClass.Fields.FieldCount - attributeFieldCount; i++)
                    {
                        // Each field has its own try, so a failing lookup or write on one field is
                        // logged at debug level and the remaining fields are still written.
                        try
                        {
                            // as we are using the field alias here we need to ensure our clases alias's match our shapefiles
                            // we are using these instead of the field code because thier is a chance they get truncated.
                            object value = valrenoObject.GetPropertyValue(featureClass.Fields.Field[i].AliasName);
                            if (value is bool)
                            {
                                // Booleans become 1 or 0 and then, through ToString below, the
                                // strings "1" or "0".
                                value = (bool) value ? 1 : 0;
                            }

                            // Only set the value if it's not null
                            if (value != null)
                            {
                                // need to set this as a string via ToString else if the shape files have shrunk the properties
                                // will be truncated and might break the validation.
                                feature.Value[i] = value.ToString();
                            }
                            else
                            {
                                // A null property value stores null in the field.
                                feature.Value[i] = value;
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.Log.Debug(ex);
                        }
                    }

                    // Store writes the new row; like CreateFeature it gets one retry, and a second
                    // failure sends control to the outer catch so the caller receives null.
                    try
                    {
                        feature.Store();
                    }
                    catch
                    {
                        feature.Store();
                    }
                }
            }
            catch (Exception ex)
            {
                feature = null;
                var comException = ex as COMException;
                // Only the one COM error code tested here shows an error dialog built from
                // resource strings; every other failure, COM or not, is only logged.
                if (comException != null && comException.ErrorCode == -2147220936)
                {
                    MessageBox.Show(Resources.GISFUNCTIONS_E_COORDINATEOUTOFBOUND, Resources.GISFUNCTIONS_TITLE_ADDFEATURE, MessageBoxButton.OK,
                        MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else
                {
                    Logger.Log.Debug(ex);
                }
            }

            return feature;
        }

        public static IFeatureBuffer CreateFeatureBufferFromGeometry(Guid id, IGeometry geometry, IFeatureClass featureClass,
            IMap map, VALRENOObject valrenoObject = null, string type = "")
        {
            // Works like CreateFeatureFromGeometry, but it fills an IFeatureBuffer and never
            // stores it. The values reach the class only when the caller inserts the buffer, for
            // example through an insert cursor.
            IFeatureBuffer feature = null;

            int attributeFieldCount = 0;

            try
            {
                // Get the Index of the 'TYPE' and 'GUID' fields
                var typeFieldIndex = featureClass.FindField("TYPE");
                var guidFieldIndex = featureClass.FindField("GUID");

                // check if the geometry is null
                if (geometry != null)
                {
                    // project the geometry onto the correct spatial reference
                    geometry.Project(((IGeoDataset) featureClass).SpatialReference);

                    // create the feature
                    feature = featureClass.CreateFeatureBuffer();

                    // Remove any Z aware
                    ((IZAware) geometry).ZAware = false;

                    // Update Shape field
                    feature.Shape = geometry;

                    // Update type and guid fields
                    feature.Value[typeFieldIndex] = (string.IsNullOrEmpty(type) ? "" : type);
                    feature.Value[guidFieldIndex] = id.ToString();

                    // Update the other fields dependant on the type of the geometry
                    if (geometry is IPoint)
                    {
                        attributeFieldCount = 1;
                    }
                    else if (geometry is IPolyline)
                    {
                        attributeFieldCount = 2;
                    }
                    else if (geometry is IPolygon)
                    {
                        attributeFieldCount = 3;
                    }

                    // Same field walk as the feature version: indexes 0 to 2 are skipped, and the
                    // last 1, 2 or 3 fields are left alone for points, polylines or polygons.
                    for (int i = 3; i < featureClass.Fields.FieldCount - attributeFieldCount; i++)
                    {
                        try
                        {
                            // as we are using the field alias here we need to ensure our clases alias's match our shapefiles
                            // we are using these instead of the field code because thier is a chance they get truncated.
                            object value = valrenoObject.GetPropertyValue(featureClass.Fields.Field[i].AliasName);

                            if (value is bool)
                            {
                                value = (bool) value ? 1 : 0;
                            }

                            // Only set the value if it's not null
                            if (value != null)
                            {
                                // need to set this as a string via ToString else if the shape files have shrunk the properties
                                // will be truncated and might break the validation.
                                feature.Value[i] = value.ToString();
                            }
                            else
                            {
                                feature.Value[i] = value;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Log.Debug(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A partly filled buffer is dropped on failure and the caller receives null.
                feature = null;
                var comException = ex as COMException;
                if (comException != null && comException.ErrorCode == -2147220936)
                {
                    MessageBox.Show(Resources.GISFUNCTIONS_E_COORDINATEOUTOFBOUND, Resources.GISFUNCTIONS_TITLE_ADDFEATURE, MessageBoxButton.OK,
                        MessageBoxImage.Error, MessageBoxResult.OK);
                }
                else
                {
                    Logger.Log.Debug(ex);
                }
            }

            return feature;
        }

        public static IFeatureClass CloneFeatureClass(IFeatureClass templateFeatureClass, IWorkspace workspace)
        {
            // Remains null when all five create attempts below fail.
            IFeatureClass clone = null;
            IFields createFields;

            IFieldChecker fieldChecker = new FieldCheckerClass();
            fieldChecker.ValidateWorkspace = workspace;
            IEnumFieldError enumFieldError;

            IFields fields = new FieldsClass();
            IFieldsEdit fieldsEdit = (IFieldsEdit) fields;
            // The new collection has the same count as the template, so each field keeps its
            // index.
            fieldsEdit.FieldCount_2 = templateFeatureClass.Fields.FieldCount;

            for (int j = 0; j < templateFeatureClass.Fields.FieldCount; j++)
            {
                // The template's OID field is replaced by a fresh one named ObjectID at the same
                // index; every other field, the shape field included, is a clone of the
                // template's.
                if (templateFeatureClass.Fields.Field[j].Type == esriFieldType.esriFieldTypeOID)
                {
                    IField f = new FieldClass();
                    IFieldEdit fe = f as IFieldEdit;
                    fe.Name_2 = "ObjectID";
                    fe.Type_2 = esriFieldType.esriFieldTypeOID;

                    fieldsEdit.Field_2[j] = f;
                }
                else
                {
                    IField f = ((IClone) templateFeatureClass.Fields.Field[j]).Clone() as IField;
                    fieldsEdit.Field_2[j] = f;
                }
            }

            // The checker adapts the field set to what the target workspace accepts and returns
            // the adapted copy in createFields, which is the set the create call below uses.
            fieldChecker.Validate(fields, out enumFieldError, out createFields);

            // The new class is created with the template's CLSID.
            IUID oID = templateFeatureClass.CLSID;
            IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;

            // Up to five attempts, each with a new random name: C followed by the 32 hex digits of
            // a Guid with its hyphens removed. The first success breaks out; each failure is
            // dropped without logging.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // The shape field name passed is Geometry, and no extension CLSID or
                    // configuration keyword is given.
                    clone = featureWorkspace.CreateFeatureClass("C" + Guid.NewGuid().ToString().Replace("-", ""),
                        createFields, (oID as UID), null, esriFeatureType.esriFTSimple, "Geometry", "");
                }
                catch (Exception)
                {
                    continue;
                }

                break;
            }

            return clone;
        }

        public static IEnumerable<string> GetUniqueLayerFieldValues(IFeatureLayer layer, string fields)
        {
            // The SortedSet keeps the values distinct and returns them ordered by the default
            // string comparer.
            var values = new SortedSet<string>();
            // The parameter holds one field name; a name that is not found gives -1 and an empty
            // result.
            int index = layer.FeatureClass.FindField(fields);

            // First we have to make sure we actually have one
            if (index > -1)
            {
                foreach (IFeature feature in GetFeatures(layer.FeatureClass, "", true))
                {
                    // Null field values are collected as the empty string, so values B, null, A, B
                    // come back as "", A, B.
                    string value = (feature.Value[index] ?? string.Empty).ToString();
                    // Check we don't already have one
                    if (!values.Contains(value))
                    {
                        values.Add(value);
                    }
                }
            }

            return values;
        }

        public static IFields CreateFields(
            ShapeTypes shapeType,
            List<Tuple<string, string, esriFieldType>> additionalFields,
            ISpatialReference spatialReference)
        {
            int index = 0;

            var fields = new FieldsClass();
            var fieldsEdit = (IFieldsEdit) fields;
            if (additionalFields == null)
            {
                additionalFields = new List<Tuple<string, string, esriFieldType>>();
            }
            // Three fixed fields plus one per extra tuple, so two tuples give five fields at
            // indexes 0 to 4. A null list is treated as empty and leaves only the three fixed
            // fields.
            fieldsEdit.FieldCount_2 = 3 + additionalFields.Count();
            // The fixed order TYPE, GEOMETRY, GUID is what the create methods rely on when their
            // attribute loops start at index 3.
            fieldsEdit.Field_2[index++] = CreateField("TYPE", "", esriFieldType.esriFieldTypeString);
            fieldsEdit.Field_2[index++] = CreateShapeField("GEOMETRY", shapeType, spatialReference);
            fieldsEdit.Field_2[index++] = CreateField("GUID", "", esriFieldType.esriFieldTypeString);
            foreach (Tuple<string, string, esriFieldType> additionalField in additionalFields)
            {
                // Each tuple is read as name, alias and type, and the fields are added in list
                // order.
                fieldsEdit.Field_2[index++] = CreateField(additionalField.Item1, additionalField.Item2,
                    additionalField.Item3);
            }

            return fields;
        }

        public static IFields CreateFields(
            List<Tuple<string, string, esriFieldType>> additionalFields,
            ISpatialReference spatialReference)
        {
            int index = 0;

            var fields = new FieldsClass();
            var fieldsEdit = (IFieldsEdit)fields;
            if (additionalFields == null)
            {
                additionalFields = new List<Tuple<string, string, esriFieldType>>();
            }
            // Only the extra fields are built, with no TYPE, GUID or shape field; a null or empty
            // list gives zero fields.
            fieldsEdit.FieldCount_2 = additionalFields.Count();
            foreach (Tuple<string, string, esriFieldType> additionalField in additionalFields)
            {
                fieldsEdit.Field_2[index++] = CreateField(additionalField.Item1, additionalField.Item2,
                    additionalField.Item3);
            }

            return fields;
        }

        public static IField CreateField(string name, string alias, esriFieldType type)
        {
            var fieldClass = new FieldClass();
            var fieldsEdit = (IFieldEdit) fieldClass;
            // A qualified name keeps only the part after its last dot, so db.parcels.AREA becomes
            // AREA. A dot at index 0 does not count as a qualifier, so .AREA stays as it is.
            fieldsEdit.Name_2 = name.IndexOf('.') > 0 ? name.Substring(name.LastIndexOf('.') + 1) : name;
            // An empty alias falls back to the original, unstripped name, so db.parcels.AREA gets
            // that full text as its alias while its name is AREA.
            fieldsEdit.AliasName_2 = string.IsNullOrEmpty(alias) ? name : alias;
            fieldsEdit.Type_2 = type;
            return fieldClass;
        }

        /// <summary>
        /// Builds the geometry field of a feature class: points, polylines or polygons in the given spatial reference.
        /// </summary>
        public static IField CreateShapeField(string name, ShapeTypes shapeType, ISpatialReference spatialReference)
        {
            var geometryDef = new GeometryDefClass();
            var geometryDefEdit = (IGeometryDefEdit) geometryDef;
            // Any shape type other than Points or Polylines gives a polygon geometry definition.
            geometryDefEdit.GeometryType_2 = shapeType == ShapeTypes.Points
                ? esriGeometryType.esriGeometryPoint
                : shapeType == ShapeTypes.Polylines ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
            geometryDefEdit.SpatialReference_2 = spatialReference;

            // The empty alias makes CreateField use the name as the alias.
            var fieldClass = CreateField(name, "", esriFieldType.esriFieldTypeGeometry);
            ((IFieldEdit) fieldClass).GeometryDef_2 = geometryDef;
            return fieldClass;
        }

        public static ISpatialReference MakeSpatialReference(esriSRProjCSType coordinateSystem)
        {
            // The enum value is converted to its integer factory code to build the projected
            // system. The cast to ISpatialReferenceResolution exposes the resolution settings used
            // next.
            var spatialReferenceRes =
                new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(
                    Convert.ToInt32(coordinateSystem)) as ISpatialReferenceResolution;

            // ConstructFromHorizon sets the XY domain and resolution from the system's horizon,
            // and the default XY tolerance is applied after it.
            spatialReferenceRes.ConstructFromHorizon();
            ((ISpatialReferenceTolerance) spatialReferenceRes).SetDefaultXYTolerance();

            return spatialReferenceRes as ISpatialReference;
        }

        public static IDataset LoadDataset(string filepath)
        {
            IGPUtilities2 utils = new GPUtilitiesClass();

            IDataset result = null;

            // Try loading the first time - this covers shape files, geodatabase feature classes
            try
            {
                // A failure is swallowed so that the second attempt can still run.
                result = utils.OpenDatasetFromLocation(filepath);
            }
            catch (Exception)
            {
            }

            // If it failed the try again with the directory as it might be fgdb.
            if (result == null)
            {
                try
                {
                    // Retries with the folder that holds the path, so for data/roads the folder
                    // data is opened. If both attempts fail, null is returned.
                    result = utils.OpenDatasetFromLocation(new FileInfo(filepath).Directory.FullName);
                }
                catch (Exception)
                {
                }
            }


            return result;
        }

        public static ILayer LoadEsriLayer(string filepath)
        {
            ILayer layer = null;

            try
            {
                // The first interface that matches decides the layer type, checked in the order
                // feature class, raster, TIN, layer. Any other dataset, or none at all, leaves the
                // result null.
                IDataset dataset = LoadDataset(filepath);

                if (dataset is IFeatureClass)
                {
                    var fLayer = new FeatureLayerClass();
                    fLayer.FeatureClass = dataset as IFeatureClass;
                    // Each layer is named after its dataset.
                    fLayer.Name = dataset.Name;
                    layer = fLayer;
                }
                else if (dataset is IRasterDataset)
                {
                    var rLayer = new RasterLayerClass();
                    rLayer.CreateFromDataset(dataset as IRasterDataset);
                    rLayer.Name = dataset.Name;
                    layer = rLayer;
                }
                else if (dataset is ITin)
                {
                    var tLayer = new TinLayerClass();
                    tLayer.Dataset = dataset as ITin;
                    tLayer.Name = dataset.Name;
                    layer = tLayer;
                }
                else if (dataset is ILayer)
                {
                    layer = dataset as ILayer;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned.
                Logger.Log.Debug(ex.ToString());
            }

            return layer;
        }

        public static void DeleteDataset(string filepath)
        {
            IGPUtilities2 utils = new GPUtilitiesClass();
            IDataset tempds = null;
            try
            {
                // Unlike LoadDataset, there is no parent-folder retry here. A path that fails to
                // open, a dataset that reports it cannot be deleted, or a Delete that throws all
                // end quietly with nothing logged.
                tempds = utils.OpenDatasetFromLocation(filepath);
                if (tempds != null)
                {
                    if (tempds.CanDelete())
                    {
                        tempds.Delete();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get a point object from Rain Gauge lon/lat.
        /// </summary>
        public static IPoint FromLongitudeLatitude(double longitude, double latitude, ILayer rainGaugeLayer)
        {
            // Values beyond ±180 longitude or ±90 latitude give null, while the limits themselves
            // pass: (180, -90) is accepted and (180.5, 0) returns null.
            if (( Math.Abs(longitude) > 180 ) || ( Math.Abs(latitude) > 90 ))
            {
                return null;
            }
            // Pass in the long and lat, and set to WGS84
            IPoint point = new PointClass();
            point.PutCoords(longitude, latitude);
            const int WGS84Code = 4326;
            // The point is tagged with the geographic system for code 4326 before any projection,
            // so Project knows which system it starts from.
            point.SpatialReference = SpatialReferenceFactory.CreateGeographicCoordinateSystem(WGS84Code);

            // Project to the Rain Gauge feature class
            var rainFeatureLayer = rainGaugeLayer as IFeatureLayer;
            // If the layer is not a feature layer, its class is not a geodataset, or its
            // coordinate system is unknown, the point is returned unprojected in WGS84.
            if (rainFeatureLayer != null)
            {
                var geodataset = rainFeatureLayer.FeatureClass as IGeoDataset;
                if ((geodataset != null) && !( geodataset.SpatialReference is IUnknownCoordinateSystem ))
                {
                    point.Project(geodataset.SpatialReference);
                }
            }
            return point;
        }

        public static IPoint TransformPoint(IActiveView activeView, int x, int y)
        {
            if (activeView == null)
            {
                return null;
            }
            // x and y are device coordinates on the view's screen display; the result is in map
            // coordinates. A null view returns null.
            return activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
        }

        public static IFeature GetNearestFeature(IFeatureLayer featureLayer, IPoint point, string whereClause = "")
        {
            IFeatureCursor features;
            IFeature feature = null;
            // -1 means no hit; NearestFeature overwrites it when it finds one.
            int fID = -1;
            double distance;

            try
            {
                // ComReleaser releases the search cursor when the using block ends, after the
                // index has been built from it.
                using (var comReleaser = new ComReleaser())
                {
                    // Setup the query filter and perform the search
                    var q = new QueryFilterClass
                    {
                        WhereClause = whereClause
                    };
                    // Only rows that match the where clause enter the index; an empty clause
                    // matches every row.
                    features = featureLayer.FeatureClass.Search(q, false);
                    comReleaser.ManageLifetime(features);

                    // Setup the feature index
                    var featureIndex = new FeatureIndexClass();
                    featureIndex.FeatureClass = featureLayer.FeatureClass;
                    featureIndex.FeatureCursor = features;
                    // The index is built over the whole extent of the class.
                    featureIndex.Index(null, ((IGeoDataset) featureLayer.FeatureClass).Extent);

                    // Project the point to that of the feature class and find the closest one
                    point.Project(((IGeoDataset) featureLayer.FeatureClass).SpatialReference);
                    // Project changes the caller's point in place. The distance output is not
                    // used; only the object ID is used to fetch the feature.
                    featureIndex.NearestFeature(point, out fID, out distance);

                    // Get the feature
                    if (fID > -1)
                    {
                        feature = featureLayer.FeatureClass.GetFeature(fID);
                    }

                    // Don't forget to flush the cursor
                    features.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null layer or point, is logged and gives null.
                Logger.Log.Debug(ex);
            }

            return feature;
        }

        public static IFeature GetNearestFeature(IFeatureLayer featureLayer, IPoint point, IFeatureIndex featureIndex)
        {
            IFeature feature = null;
            int fID = -1;
            double distance;

            // Uses an index prepared by GetFeatureIndex, so repeated lookups do not rebuild one.
            // The index must come from this layer's class, because the returned ID is looked up
            // there.
            try
            {
                // Project the point to that of the feature class and find the closest one
                point.Project(((IGeoDataset)featureLayer.FeatureClass).SpatialReference);
                ((IIndexQuery) featureIndex).NearestFeature(point, out fID, out distance);

                // Get the feature
                if (fID > -1)
                {
                    feature = featureLayer.FeatureClass.GetFeature(fID);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return feature;
        }

        public static IFeatureIndex GetFeatureIndex(IFeatureLayer featureLayer)
        {
            IFeatureIndex featureIndex = null;

            try
            {
                IFeatureCursor features;
                using (var comReleaser = new ComReleaser())
                {
                    // Setup the query filter and perform the search
                    var q = new QueryFilterClass();
                    // An empty QueryFilter puts every feature of the class into the index.
                    features = featureLayer.FeatureClass.Search(q, false);
                    comReleaser.ManageLifetime(features);

                    // Setup the feature index
                    featureIndex = new FeatureIndexClass();
                    featureIndex.FeatureClass = featureLayer.FeatureClass;
                    featureIndex.FeatureCursor = features;
                    featureIndex.Index(null, ((IGeoDataset)featureLayer.FeatureClass).Extent);
                    features.Flush();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return featureIndex;
        }

        public static IFeature GetNearestFeatureCloseToPoint(IPoint point, FeatureLayerClass layer, IMap map,
            double tolerance = 0.002, string whereClause = "")
        {
            var sFilter = new SpatialFilterClass();
            IFeatureCursor features;
            IFeature feature = null;
            try
            {
                // Project the point onto
                if (point.SpatialReference == null)
                {
                    // A point with no spatial reference is assumed to be in the map's system; this
                    // assigns rather than projects, and changes the caller's point.
                    point.SpatialReference = map.SpatialReference;
                }
                // The point is projected into the layer's system before buffering, so the
                // tolerance is in that system's units: 0.002 means 0.002 degrees for a geographic
                // layer or 0.002 metres for a metre-based one.
                point.Project(layer.SpatialReference);
                // The buffer polygon around the point is the search shape, and any feature that
                // intersects it qualifies.
                sFilter.Geometry = ((ITopologicalOperator) point).Buffer(tolerance);
                sFilter.GeometryField = layer.FeatureClass.ShapeFieldName;
                sFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // An empty clause leaves the filter's where clause unset.
                if (!string.IsNullOrEmpty(whereClause))
                {
                    sFilter.WhereClause = whereClause;
                }

                using (var comReleaser = new ComReleaser())
                {
                    // Do the search
                    features = layer.FeatureClass.Search(sFilter, true);
                    comReleaser.ManageLifetime(features);

                    // Next, take the first feature that met the criteria
                    feature = features.NextFeature();
                    // Only the first feature the cursor yields is taken. No distances are
                    // compared, so among several hits the result follows cursor order.
                    features.Flush();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return feature;
        }

        public static IFeature GetNearestFeatureCloseToPoint(IPoint point, List<ILayer> layers, IMap map,
            double tolerance = 0.002, string whereClause = "")
        {
            IFeature feature = null;
            // Layers are tried in list order, and only FeatureLayerClass instances are searched;
            // the first layer with a hit wins. An empty list gives null. The same point object is
            // passed each time, so after the first layer it has already been projected.
            foreach (ILayer layer in layers)
            {
                if (layer is FeatureLayerClass)
                {
                    feature = GetNearestFeatureCloseToPoint(point, layer as FeatureLayerClass, map, tolerance,
                        whereClause);
                    if (feature != null)
                    {
                        break;
                    }
                }
            }
            return feature;
        }

        public static List<IFeature> GetAllFeatureCloseToPoint(IPoint point, List<ILayer> layers, IMap map,
            double tolerance = 0.002, string whereClause = "")
        {
            var features = new List<IFeature>();
            // Results from every FeatureLayerClass in the list are joined in layer order, so a
            // class shown by two layers contributes its features twice.
            foreach (ILayer layer in layers)
            {
                if (layer is FeatureLayerClass)
                {
                    features.AddRange(GetAllFeatureCloseToPoint(point, layer as FeatureLayerClass, map, tolerance,
                        whereClause));
                }
            }
            return features;
        }

        public static List<IFeature> GetAllFeatureCloseToPoint(IPoint point, FeatureLayerClass layer, IMap map,
            double tolerance = 0.002, string whereClause = "")
        {
            var sFilter = new SpatialFilterClass();
            IFeatureCursor features;
            var featureList = new List<IFeature>();
            try
            {
                // Project the point onto
                if (point.SpatialReference == null)
                {
                    point.SpatialReference = map.SpatialReference;
                }
                point.Project(layer.SpatialReference);
                sFilter.Geometry = ((ITopologicalOperator) point).Buffer(tolerance);
                sFilter.GeometryField = layer.FeatureClass.ShapeFieldName;
                sFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                // Unlike the single-feature search, the where clause is set here even when it is
                // empty.
                sFilter.WhereClause = whereClause;

                using (var comReleaser = new ComReleaser())
                {
                    // Do the search
                    features = layer.FeatureClass.Search(sFilter, false);
                    // The cursor is non-recycling, so each NextFeature call gives a separate
                    // object that stays valid in the list.
                    comReleaser.ManageLifetime(features);

                    // Next, iterate through the features that met the criteria and add them to the List
                    IFeature feature;
                    while ((feature = features.NextFeature()) != null)
                    {
                        featureList.Add(feature);
                    }
                    features.Flush();
                }
            }
            catch (Exception ex)
            {
                // On failure, any features gathered before the error are still returned.
                Logger.Log.Debug(ex);
            }

            return featureList;
        }

        /// <summary>
        ///     Searches a layer for features that are related to a
        ///     provided geometry via a specified spatial relationship.
        /// </summary>
        /// <param name="featureLayer">The layer being searched.</param>
        /// <param name="geometry">The geometry that we're comparing against</param>
        /// <param name="spatialRelationship">A spatial relationship expressed as a constant in the esriSpatialRelEnum</param>
        /// <returns>The features that match the criteria provided</returns>
        public static IEnumerable<IFeature> GetFeatureBySpatialRelationShip(
            IFeatureLayer featureLayer, IGeometry geometry,
            esriSpatialRelEnum spatialRelationship)
        {
            // all were done via spatial query
            var sfilter = new SpatialFilterClass();
            // The method is an iterator, so this code runs only when enumeration starts; an error
            // from a null layer surfaces then, not at the call.
            sfilter.Geometry = geometry;
            sfilter.GeometryField = featureLayer.FeatureClass.ShapeFieldName;
            sfilter.SpatialRel = spatialRelationship;

            IFeatureCursor featureCursor = null;
            // The using block spans the whole loop, so the cursor is released when enumeration
            // completes or when the caller disposes the enumerator early, for example by breaking
            // out of a foreach.
            using (var comReleaser = new ComReleaser())
            {
                try
                {
                    // Do the search
                    featureCursor = featureLayer.FeatureClass.Search(sfilter, false);
                    comReleaser.ManageLifetime(featureCursor);
                }
                catch (COMException comex)
                {
                    // Only COM errors from the search are caught: they are logged and the sequence
                    // is empty, while other exceptions reach the caller.
                    Logger.Log.Debug(comex);
                }

                if (featureCursor != null)
                {
                    // Next, iterate through the features that met the criteria and yield them
                    IFeature feature;
                    // The search used a non-recycling cursor, so each yielded feature stays a
                    // separate object after the next one is fetched.
                    while((feature = featureCursor.NextFeature())!=null)
                    {
                        yield return feature;
                    }

                    // Flush runs only when the loop reaches its end.
                    featureCursor.Flush();
                }
            }
        }

        /// <summary>
        ///     Gets all of the features in a feature layer that are completely contained within the provided geometry.
        /// </summary>
        /// <param name="layer">The feature layer being searched</param>
        /// <param name="geometry">The geometry that does the containing</param>
        /// <returns>The features within the geometry</returns>
        public static IEnumerable<IFeature> GetFeatureWithinGeometry(IFeatureLayer layer, IGeometry geometry)
        {
            return GetFeatureBySpatialRelationShip(layer, geometry, esriSpatialRelEnum.esriSpatialRelWithin);
        }

        public static IPoint GetPointSnappedToLayer(IPoint originalPoint, List<ILayer> layers, IMap map,
            double tolerance = 0.002)
        {
            IPoint p = null;
            foreach (ILayer layer in layers)
            {
                    // Each layer is cast to FeatureLayerClass, which gives null for any other
                    // layer type, and is passed to the single-layer overload with the same point
                    // and tolerance. The first non-null point ends the loop, and an empty list
                    // gives null.
                    p = GetPointSnappedToLayer(originalPoint, layer as FeatureLayerClass, map, tolerance);

                    if(p!=null)
                    {
                       break;
                    }
            }
            return p;           
        }

        #endregion
        #endregion
    }
}
