// Stand-in for the ArcGIS geoprocessing tool classes (ESRI.ArcGIS.AnalysisTools, Analyst3DTools, ConversionTools,
// DataManagementTools, SpatialAnalystTools): each keeps the parameters set on it; Geoprocessor.Execute runs none.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.AnalysisTools
{
    public class Clip : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Clip() : base("Clip") { }
        public Clip(object in_features, object clip_features, object out_feature_class) : this() { this.in_features = in_features; this.clip_features = clip_features; this.out_feature_class = out_feature_class; }
        public object in_features { get; set; }
        public object clip_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
    }
    /// <summary>
    /// The ArcGIS Intersect tool class also has join_attributes and output_type, which this stub
    /// lacks, so code cannot set them here.
    /// </summary>
    public class Intersect : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Intersect() : base("Intersect") { }
        public Intersect(object in_features, object out_feature_class) : this() { this.in_features = in_features; this.out_feature_class = out_feature_class; }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object cluster_tolerance { get; set; }
    }
}

namespace ESRI.ArcGIS.Analyst3DTools
{
    /// <summary>
    /// The ArcGIS CreateTin tool class also has constrained_delaunay, which this stub lacks.
    /// </summary>
    public class CreateTin : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public CreateTin() : base("CreateTin") { }
        public CreateTin(object out_tin) : this() { this.out_tin = out_tin; }
        public object out_tin { get; set; }
        public object spatial_reference { get; set; }
        public object in_features { get; set; }
    }
    /// <summary>
    /// The ArcGIS TinRaster tool class also has z_factor, which this stub lacks.
    /// </summary>
    public class TinRaster : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public TinRaster() : base("TinRaster") { }
        public TinRaster(object in_tin, object out_raster) : this() { this.in_tin = in_tin; this.out_raster = out_raster; }
        public object in_tin { get; set; }
        public object out_raster { get; set; }
        public object data_type { get; set; }
        public object method { get; set; }
        public object sample_distance { get; set; }
    }
    public class Int : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Int() : base("Int") { }
        public Int(object in_raster_or_constant, object out_raster) : this() { this.in_raster_or_constant = in_raster_or_constant; this.out_raster = out_raster; }
        public object in_raster_or_constant { get; set; }
        public object out_raster { get; set; }
    }
    /// <summary>
    /// The ArcGIS InterpolateShape tool class also has z_factor, vertices_only and
    /// pyramid_level_resolution, which this stub lacks.
    /// </summary>
    public class InterpolateShape : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public InterpolateShape() : base("InterpolateShape") { }
        public InterpolateShape(object in_surface, object in_feature_class, object out_feature_class) : this() { this.in_surface = in_surface; this.in_feature_class = in_feature_class; this.out_feature_class = out_feature_class; }
        public object in_surface { get; set; }
        public object in_feature_class { get; set; }
        public object out_feature_class { get; set; }
        public object sample_distance { get; set; }
        public object method { get; set; }
    }
    public class SplineWithBarriers : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public SplineWithBarriers() : base("SplineWithBarriers") { }
        public object Input_point_features { get; set; }
        public object Z_value_field { get; set; }
        public object Input_barrier_features { get; set; }
        public object Output_cell_size { get; set; }
        public object Smoothing_Factor { get; set; }
        public object Output_raster { get; set; }
    }
}

namespace ESRI.ArcGIS.ConversionTools
{
    public class RasterToPolygon : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public RasterToPolygon() : base("RasterToPolygon") { }
        public RasterToPolygon(object in_raster, object out_polygon_features) : this() { this.in_raster = in_raster; this.out_polygon_features = out_polygon_features; }
        public object in_raster { get; set; }
        public object out_polygon_features { get; set; }
        public object simplify { get; set; }
        public object raster_field { get; set; }
    }
    public class RasterToPoint : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public RasterToPoint() : base("RasterToPoint") { }
        public RasterToPoint(object in_raster, object out_point_features) : this() { this.in_raster = in_raster; this.out_point_features = out_point_features; }
        public object in_raster { get; set; }
        public object out_point_features { get; set; }
        public object raster_field { get; set; }
    }
    public class PolygonToRaster : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public PolygonToRaster() : base("PolygonToRaster") { }
        public PolygonToRaster(object in_features, object value_field, object out_rasterdataset) : this() { this.in_features = in_features; this.value_field = value_field; this.out_rasterdataset = out_rasterdataset; }
        public object in_features { get; set; }
        public object value_field { get; set; }
        public object out_rasterdataset { get; set; }
        public object cell_assignment { get; set; }
        public object priority_field { get; set; }
        public object cellsize { get; set; }
    }
    public class PointToRaster : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public PointToRaster() : base("PointToRaster") { }
        public PointToRaster(object in_features, object value_field, object out_rasterdataset) : this() { this.in_features = in_features; this.value_field = value_field; this.out_rasterdataset = out_rasterdataset; }
        public object in_features { get; set; }
        public object value_field { get; set; }
        public object out_rasterdataset { get; set; }
        public object cell_assignment { get; set; }
        public object priority_field { get; set; }
        public object cellsize { get; set; }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    /// <summary>
    /// The ArcGIS CreateFeatureclass tool class also has config_keyword and the three spatial grid
    /// sizes, which this stub lacks.
    /// </summary>
    public class CreateFeatureclass : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public CreateFeatureclass() : base("CreateFeatureclass") { }
        public CreateFeatureclass(object out_path, object out_name) : this() { this.out_path = out_path; this.out_name = out_name; }
        public object out_path { get; set; }
        public object out_name { get; set; }
        public object geometry_type { get; set; }
        public object template { get; set; }
        public object has_m { get; set; }
        public object has_z { get; set; }
        public object spatial_reference { get; set; }
    }
    public class CopyRaster : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public CopyRaster() : base("CopyRaster") { }
        public CopyRaster(object in_raster, object out_rasterdataset) : this() { this.in_raster = in_raster; this.out_rasterdataset = out_rasterdataset; }
        public object in_raster { get; set; }
        public object out_rasterdataset { get; set; }
        public object config_keyword { get; set; }
        public object background_value { get; set; }
        public object nodata_value { get; set; }
        public object onebit_to_eightbit { get; set; }
        public object colormap_to_RGB { get; set; }
        public object pixel_type { get; set; }
        public object scale_pixel_value { get; set; }
        public object RGB_to_Colormap { get; set; }
    }
    /// <summary>
    /// The ArcGIS MosaicToNewRaster tool class also has coordinate_system_for_the_raster, which
    /// this stub lacks.
    /// </summary>
    public class MosaicToNewRaster : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public MosaicToNewRaster() : base("MosaicToNewRaster") { }
        public MosaicToNewRaster(object input_rasters, object output_location, object raster_dataset_name_with_extension) : this() { this.input_rasters = input_rasters; this.output_location = output_location; this.raster_dataset_name_with_extension = raster_dataset_name_with_extension; }
        public object input_rasters { get; set; }
        public object output_location { get; set; }
        public object raster_dataset_name_with_extension { get; set; }
        public object pixel_type { get; set; }
        public object cellsize { get; set; }
        public object number_of_bands { get; set; }
        public object mosaic_method { get; set; }
        public object mosaic_colormap_mode { get; set; }
    }
    /// <summary>
    /// The ArcGIS Dissolve tool class also has dissolve_field, statistics_fields and unsplit_lines,
    /// which this stub lacks, so no dissolve field can be set here.
    /// </summary>
    public class Dissolve : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Dissolve() : base("Dissolve") { }
        public Dissolve(object in_features, object out_feature_class) : this() { this.in_features = in_features; this.out_feature_class = out_feature_class; }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object multi_part { get; set; }
    }
    public class Clip : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Clip() : base("Clip") { }
        public Clip(object in_raster, object rectangle, object out_raster) : this() { this.in_raster = in_raster; this.rectangle = rectangle; this.out_raster = out_raster; }
        public object in_raster { get; set; }
        public object rectangle { get; set; }
        public object out_raster { get; set; }
        public object in_template_dataset { get; set; }
        public object nodata_value { get; set; }
        public object clipping_geometry { get; set; }
    }
    /// <summary>
    /// The ArcGIS AddSpatialIndex tool class also has spatial_grid_1 to spatial_grid_3, which this
    /// stub lacks.
    /// </summary>
    public class AddSpatialIndex : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public AddSpatialIndex() : base("AddSpatialIndex") { }
        public AddSpatialIndex(object in_features) : this() { this.in_features = in_features; }
        public object in_features { get; set; }
    }
    /// <summary>
    /// The ArcGIS RepairGeometry tool class also has delete_null, which this stub lacks.
    /// </summary>
    public class RepairGeometry : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public RepairGeometry() : base("RepairGeometry") { }
        public RepairGeometry(object in_features) : this() { this.in_features = in_features; }
        public object in_features { get; set; }
    }
}

namespace ESRI.ArcGIS.SpatialAnalystTools
{
    /// <summary>
    /// The ArcGIS Fill tool class also has z_limit, which this stub lacks.
    /// </summary>
    public class Fill : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Fill() : base("Fill") { }
        public Fill(object in_surface_raster, object out_surface_raster) : this() { this.in_surface_raster = in_surface_raster; this.out_surface_raster = out_surface_raster; }
        public object in_surface_raster { get; set; }
        public object out_surface_raster { get; set; }
    }
    /// <summary>
    /// The ArcGIS FlowDirection tool class also has out_drop_raster, which this stub lacks.
    /// </summary>
    public class FlowDirection : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public FlowDirection() : base("FlowDirection") { }
        public FlowDirection(object in_surface_raster, object out_flow_direction_raster) : this() { this.in_surface_raster = in_surface_raster; this.out_flow_direction_raster = out_flow_direction_raster; }
        public object in_surface_raster { get; set; }
        public object out_flow_direction_raster { get; set; }
        public object force_flow { get; set; }
    }
    /// <summary>
    /// The ArcGIS FlowAccumulation tool class also has in_weight_raster, which this stub lacks.
    /// </summary>
    public class FlowAccumulation : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public FlowAccumulation() : base("FlowAccumulation") { }
        public FlowAccumulation(object in_flow_direction_raster, object out_accumulation_raster) : this() { this.in_flow_direction_raster = in_flow_direction_raster; this.out_accumulation_raster = out_accumulation_raster; }
        public object in_flow_direction_raster { get; set; }
        public object out_accumulation_raster { get; set; }
        public object data_type { get; set; }
    }
    public class Watershed : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Watershed() : base("Watershed") { }
        public Watershed(object in_flow_direction_raster, object in_pour_point_data, object out_raster) : this() { this.in_flow_direction_raster = in_flow_direction_raster; this.in_pour_point_data = in_pour_point_data; this.out_raster = out_raster; }
        public object in_flow_direction_raster { get; set; }
        public object in_pour_point_data { get; set; }
        public object out_raster { get; set; }
        public object pour_point_field { get; set; }
    }
    public class Con : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Con() : base("Con") { }
        public Con(object in_conditional_raster, object in_true_raster_or_constant, object out_raster) : this() { this.in_conditional_raster = in_conditional_raster; this.in_true_raster_or_constant = in_true_raster_or_constant; this.out_raster = out_raster; }
        public object in_conditional_raster { get; set; }
        public object in_true_raster_or_constant { get; set; }
        public object out_raster { get; set; }
        public object in_false_raster_or_constant { get; set; }
        public object where_clause { get; set; }
    }
    public class SetNull : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public SetNull() : base("SetNull") { }
        public SetNull(object in_conditional_raster, object in_false_raster_or_constant, object out_raster) : this() { this.in_conditional_raster = in_conditional_raster; this.in_false_raster_or_constant = in_false_raster_or_constant; this.out_raster = out_raster; }
        public object in_conditional_raster { get; set; }
        public object in_false_raster_or_constant { get; set; }
        public object out_raster { get; set; }
        public object where_clause { get; set; }
    }
    public class IsNull : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public IsNull() : base("IsNull") { }
        public IsNull(object in_raster, object out_raster) : this() { this.in_raster = in_raster; this.out_raster = out_raster; }
        public object in_raster { get; set; }
        public object out_raster { get; set; }
    }
    public class Int : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Int() : base("Int") { }
        public Int(object in_raster_or_constant, object out_raster) : this() { this.in_raster_or_constant = in_raster_or_constant; this.out_raster = out_raster; }
        public object in_raster_or_constant { get; set; }
        public object out_raster { get; set; }
    }
    public class Plus : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Plus() : base("Plus") { }
        public Plus(object in_raster_or_constant1, object in_raster_or_constant2, object out_raster) : this() { this.in_raster_or_constant1 = in_raster_or_constant1; this.in_raster_or_constant2 = in_raster_or_constant2; this.out_raster = out_raster; }
        public object in_raster_or_constant1 { get; set; }
        public object in_raster_or_constant2 { get; set; }
        public object out_raster { get; set; }
    }
    public class Minus : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Minus() : base("Minus") { }
        public Minus(object in_raster_or_constant1, object in_raster_or_constant2, object out_raster) : this() { this.in_raster_or_constant1 = in_raster_or_constant1; this.in_raster_or_constant2 = in_raster_or_constant2; this.out_raster = out_raster; }
        public object in_raster_or_constant1 { get; set; }
        public object in_raster_or_constant2 { get; set; }
        public object out_raster { get; set; }
    }
    public class Times : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Times() : base("Times") { }
        public Times(object in_raster_or_constant1, object in_raster_or_constant2, object out_raster) : this() { this.in_raster_or_constant1 = in_raster_or_constant1; this.in_raster_or_constant2 = in_raster_or_constant2; this.out_raster = out_raster; }
        public object in_raster_or_constant1 { get; set; }
        public object in_raster_or_constant2 { get; set; }
        public object out_raster { get; set; }
    }
    public class RasterCalculator : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public RasterCalculator() : base("RasterCalculator") { }
        public RasterCalculator(object expression, object output_raster) : this() { this.expression = expression; this.output_raster = output_raster; }
        public object expression { get; set; }
        public object output_raster { get; set; }
    }
    public class NaturalNeighbor : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public NaturalNeighbor() : base("NaturalNeighbor") { }
        public NaturalNeighbor(object in_point_features, object z_field, object out_raster) : this() { this.in_point_features = in_point_features; this.z_field = z_field; this.out_raster = out_raster; }
        public object in_point_features { get; set; }
        public object z_field { get; set; }
        public object out_raster { get; set; }
        public object cell_size { get; set; }
    }
    /// <summary>
    /// The ArcGIS Kriging tool class also has search_radius and out_variance_prediction_raster,
    /// which this stub lacks.
    /// </summary>
    public class Kriging : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Kriging() : base("Kriging") { }
        public Kriging(object in_point_features, object z_field, object out_surface_raster) : this() { this.in_point_features = in_point_features; this.z_field = z_field; this.out_surface_raster = out_surface_raster; }
        public object in_point_features { get; set; }
        public object z_field { get; set; }
        public object out_surface_raster { get; set; }
        public object semiVariogram_props { get; set; }
        public object cell_size { get; set; }
    }
    /// <summary>
    /// The ArcGIS Idw tool class also has search_radius and in_barrier_polyline_features, which
    /// this stub lacks.
    /// </summary>
    public class Idw : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Idw() : base("Idw") { }
        public Idw(object in_point_features, object z_field, object out_raster) : this() { this.in_point_features = in_point_features; this.z_field = z_field; this.out_raster = out_raster; }
        public object in_point_features { get; set; }
        public object z_field { get; set; }
        public object out_raster { get; set; }
        public object cell_size { get; set; }
        public object power { get; set; }
    }
    public class Spline : global::ESRI.ArcGIS.Geoprocessor.GPTool
    {
        public Spline() : base("Spline") { }
        public Spline(object in_point_features, object z_field, object out_raster) : this() { this.in_point_features = in_point_features; this.z_field = z_field; this.out_raster = out_raster; }
        public object in_point_features { get; set; }
        public object z_field { get; set; }
        public object out_raster { get; set; }
        public object cell_size { get; set; }
        public object spline_type { get; set; }
        public object weight { get; set; }
        public object number_points { get; set; }
    }
}
