/*
 * Turns bound objects into lists for selection controls. AssignLayerConverter keeps the imported
 * layers of a GenericMap whose kind is named in the converter parameter. AssignLayerFieldConverter
 * lists the usable field names of an imported feature layer, or only its numeric ones. Both work
 * one way: each logs any exception, returns the list built so far, and throws from ConvertBack.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;

namespace VO3.GIS.Converters
{
    /// <summary>
    /// This converter convert a GenericMap to a list of GenericLayers
    /// </summary>
    public class AssignLayerConverter : IValueConverter
    {
        /// <summary>
        /// Kinds are matched as case-sensitive substrings of parameter.ToString(), so one parameter
        /// can name several. For example, "Tin,Point" keeps TIN layers and point feature layers and
        /// drops rasters, polylines and polygons. A value that is not a GenericMap gives an empty
        /// list.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<GenericLayer> layers = new List<GenericLayer>();
            try
            {
                if (value is GenericMap)
                {
                    // Only ImportedLayer entries are looked at; OfType skips every other layer
                    // type in the map.
                    foreach (ImportedLayer layer in (value as GenericMap).Layers.OfType<ImportedLayer>())
                    {
                        // TIN and raster layers are tested first and continue past the
                        // feature-layer test, which they would otherwise fail by not being a
                        // FeatureLayer.
                        if (parameter.ToString().Contains("Tin") && layer.ArcLayer is TinLayer) { layers.Add(layer); continue; }
                        if (parameter.ToString().Contains("Raster") && layer.ArcLayer is RasterLayer) { layers.Add(layer); continue; }

                        FeatureLayer featureLayer = layer.ArcLayer as FeatureLayer;
                        // A layer is dropped when it is not a FeatureLayer or when its shape type
                        // is not one the parameter names; shape types other than polyline, point
                        // and polygon never match.
                        if (featureLayer == null || 
                            !((parameter.ToString().Contains("Polyline") && featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline) ||
                              (parameter.ToString().Contains("Point") && featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPoint) ||
                              (parameter.ToString().Contains("Polygon") && featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon)))
                        {
                            continue;
                        }
                        layers.Add(layer);
                    }
                }
            }
            catch (Exception ex)
            {
                // A null parameter throws on the first layer, so the result is empty; a later
                // exception returns the layers added up to that point.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return layers;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }

    /// <summary>
    /// This converter convert a layer to a list of layer field names
    /// </summary>
    public class AssignLayerFieldConverter : IValueConverter
    {
        /// <summary>
        /// Example: fields OBJECTID (OID), Shape (geometry), NAME (string) and DEPTH (double) give
        /// OBJECTID, NAME, DEPTH by default, and OBJECTID, DEPTH when the parameter is "number" in
        /// any letter case.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> fieldsName = new List<string>();

            try
            {
                if (value != null)
                {
                    ESRI.ArcGIS.Carto.IFeatureLayer layer;
                    // Anything other than an ImportedLayer whose ArcLayer implements IFeatureLayer
                    // gives an empty list.
                    if (value is ImportedLayer && (layer = (value as ImportedLayer).ArcLayer as IFeatureLayer) != null)
                    {
                        for (int i = 0; i < layer.FeatureClass.Fields.FieldCount; i++)
                        {
                            ESRI.ArcGIS.Geodatabase.IField f = layer.FeatureClass.Fields.get_Field(i);
                            if (f.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeBlob && f.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeRaster && f.Type != ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeGeometry)
                            {

                                // A null parameter counts as empty, so every field that passes the
                                // blob, raster and geometry filter is listed.
                                if ((parameter??string.Empty).ToString().ToLower() == "number")
                                {
                                    // Numeric here means single, small integer, double, integer
                                    // and object ID fields.
                                    if (f.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSingle || f.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSmallInteger || f.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble || f.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger || f.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeOID)
                                    
                                    {
                                        fieldsName.Add(f.Name);
                                    }
                                }
                                else
                                {
                                    fieldsName.Add(f.Name);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return fieldsName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
