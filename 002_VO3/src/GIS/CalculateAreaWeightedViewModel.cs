/*
 * Computes, for each selected polygon glyph, an area-weighted average of numbers the user assigns
 * to the distinct values of one field in a chosen map layer, and writes the result into a chosen
 * property of the glyph. Setting Layer clears Field, and setting Field rebuilds Mapping with one
 * row per unique value of that field. UpdateValues writes the glyphs into a temporary shapefile
 * tagged with their Ids and intersects it with the layer. It then averages the numbers over each
 * glyph's intersected pieces, weighted by piece area. The indexer reports which of Layer, Field
 * and Parameter still need a value.
 */
using VALRENO;
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GIS.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.Properties;
using VO3.Windows.PropertyEditor;
using Catchment = VO3.BusinessObjects.Otthymo.HydroGraph.HydroGraph;

namespace VO3.GIS
{
    public class CalculateAreaWeightedViewModel : ViewModelBase
    {
        #region Variables

        private GenericLayer _layer;
        private string _field;
        private ObservableCollection<Mapping> _mapping;

        #endregion

        #region Properties

        /// <summary>
        /// Filled once in the constructor: one entry for each contained property path of each
        /// distinct selected glyph type, with Raingauge skipped; UpdateValues writes to the Path of
        /// Parameter.
        /// </summary>
        public List<BatchAssignValuesViewModel.TypePath> TypePaths { get; set; }

        public GenericLayer Layer
        {
            get { return _layer; }
            set
            {
                // The equality guard keeps re-selecting the same layer from wiping the chosen
                // field and the typed mapping values.
                if (_layer == value) return;
                _layer = value;
                OnPropertyChanged("Layer");
                // Resetting Field to empty runs the Field setter, which clears Mapping, so rows
                // from the old layer never stay beside a new layer.
                Field = String.Empty;
            }
        }
        public string Field
        {
            get { return _field; }
            set
            {
                // Re-setting the same field returns here, so values already typed into Mapping
                // survive.
                if (_field == value) return;
                _field = value;
                OnPropertyChanged("Field");
                UpdateMapping();
            }
        }
        public ObservableCollection<Mapping> Mapping
        {
            // Created lazily once and then only cleared and refilled, so bindings keep seeing the
            // same collection instance.
            get { return _mapping ?? (_mapping = new ObservableCollection<Mapping>()); }
        }
        public BatchAssignValuesViewModel.TypePath Parameter { get; set; }
        public Scenario Scenario
        {
            // Read on every access, so it follows whichever scenario is active at that moment.
            get { return Scenario.ActiveScenario; }
        }
        public List<Glyph> SelectedGlyphs { get; set; }
        #endregion

        #region Constructors
        public CalculateAreaWeightedViewModel()
        {
            // A snapshot taken at construction: only glyphs whose geometry is a polygon, and later
            // selection changes are not seen.
            SelectedGlyphs =
                Scenario.ActiveScenario.SelectedGlyphs.Where(item => item.Geometry is IPolygon)
                    .OfType<Glyph>()
                    .ToList();

            TypePaths = new List<BatchAssignValuesViewModel.TypePath>();
            // Distinct types keep two glyphs of the same type from adding the same paths twice.
            foreach (var item in SelectedGlyphs.Select(item => item.GetType()).Distinct())
                if (item != typeof (Raingauge))
                    foreach (var propertyInfo in item.GetBrowsableProperties())
                        foreach (var path in propertyInfo.GetContainedPropertyPath(true))
                            TypePaths.Add(new BatchAssignValuesViewModel.TypePath { Type = item, Path = path });
        }

        /// <summary>
        /// Clears first so that a missing layer or field leaves Mapping empty; each unique field
        /// value becomes a row whose Value is left for the user, and a failure is only logged,
        /// possibly leaving a partly filled list.
        /// </summary>
        void UpdateMapping()
        {
            try
            {
                Mapping.Clear();

                if (Layer == null || String.IsNullOrEmpty(Field))
                    return;
                IFeatureLayer layer = Layer.ArcLayer as IFeatureLayer;

                List<string> values = GISFunctions.GetUniqueLayerFieldValues(layer, Field).ToList();

                foreach (string v in values)
                    Mapping.Add(new Mapping() { Field = v });
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns how many glyphs accepted a new value; any exception is logged and the count
        /// reached so far is returned, which is 0 if the failure comes before the glyph loop.
        /// </summary>
        public int UpdateValues()
        {
            int added = 0;

            try
            {
                string projectDirectory = Functions.GetTempFolder();
                // A fresh GUID-named folder per run keeps this run's shapefiles apart from earlier
                // ones.
                string intersectFolder = projectDirectory + Guid.NewGuid();

                //get the landuse feature layer with cn values
                IFeatureLayer landUseLayer = Layer.ArcLayer as IFeatureLayer;
                // The +1 is the position the field is read from in the intersect output at 188;
                // for example, a field at index 3 is read at index 4.
                int landUseCNValue = landUseLayer.FeatureClass.Fields.FindField(Field) + 1;

                #region Create a temp folder to do the Intersect

                if (Directory.Exists(intersectFolder) == false)
                    Directory.CreateDirectory(intersectFolder);

                //Create catchment layer with glyphs
                ISpatialReference sp = SelectedGlyphs.FirstOrDefault().Geometry.SpatialReference;
                GISFunctions.CreateFeatureClass(intersectFolder, "catchments", esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED",
                    sp);

                IFeatureLayer catchmentLayer =
                    GISFunctions.LoadEsriLayer(intersectFolder + "\\catchments.shp") as IFeatureLayer;
                // The GlyphId text field carries each glyph's Id into the intersect output, which
                // is how pieces are grouped back per glyph at 186.
                catchmentLayer.FeatureClass.AddField(GISFunctions.CreateField("GlyphId", "GlyphId", esriFieldType.esriFieldTypeString));
                int glyphIdField = catchmentLayer.FeatureClass.Fields.FindField("GlyphId");

                // The releaser frees the insert cursor's COM object when the block ends, after the
                // flush.
                using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                {
                    // A buffered insert cursor holds the features until Flush at 160 writes them.
                    IFeatureCursor insertCursor = catchmentLayer.FeatureClass.Insert(true);
                    comReleaser.ManageLifetime(insertCursor);

                    foreach (Glyph item in SelectedGlyphs)
                    {
                        IFeatureBuffer feature = catchmentLayer.FeatureClass.CreateFeatureBuffer();
                        // The geometry is cloned so that projecting and simplifying do not change
                        // the glyph's own shape.
                        IGeometry geom = (IGeometry)((IClone)item.Geometry).Clone();
                        geom.Project(sp);

                        ((IPolygon)geom).SimplifyPreserveFromTo();
                        feature.Shape = geom;
                        feature.Value[glyphIdField] = item.Id.ToString();
                        insertCursor.InsertFeature(feature);
                    }

                    insertCursor.Flush();
                }

                bool success =
                    GISFunctions.Intersect(landUseLayer as IGeoDataset,
                        catchmentLayer as IGeoDataset,
                        intersectFolder + "\\combined.shp");

                #endregion

                if (success)
                {
                    //Load the combined feature
                    IFeatureLayer combined = GISFunctions.LoadEsriLayer(intersectFolder + "\\combined.shp") as IFeatureLayer;
                    glyphIdField = glyphIdField + landUseLayer.FeatureClass.Fields.FieldCount;

                    decimal val;
                    // Rows with no Value or a Value that is not a decimal are left out, so land
                    // covers of those classes count toward neither the weighted sum nor the total
                    // area.
                    var m = new Dictionary<string, decimal>();
                    foreach (Mapping item in Mapping)
                        if (item.Value != null && decimal.TryParse(item.Value, out val))
                            m.Add(item.Field, val);

                    foreach (Glyph c in SelectedGlyphs)
                    {
                        double totalArea = 0;
                        double areaWeigthed = 0;
                        // Selects the intersected pieces belonging to this glyph by matching its
                        // Id as text.
                        foreach (IFeature f in combined.FeatureClass.GetFeatures(String.Format("GlyphId = '{0}'" ,c.Id), false))
                        {
                            // A null field value becomes the empty string and matches only a
                            // mapping row keyed by "".
                            string fieldValue = (f.Value[landUseCNValue] ?? "").ToString();
                            if (m.ContainsKey(fieldValue))
                            {
                                decimal cnVal = m[fieldValue];
                                double intersectArea = Math.Abs((f.Shape as IArea).Area);
                                totalArea += intersectArea;
                                areaWeigthed += Convert.ToDouble(cnVal) * intersectArea;
                            }
                        }

                        // Example: pieces of 2 and 3 area units with values 80 and 60 give (160 +
                        // 180) / 5 = 68, rounded to 4 places; a glyph with no matched pieces has
                        // totalArea 0 and is skipped.
                        if (totalArea != 0 && Parameter != null && c.SetPropertyValue(Parameter.Path, Math.Round(areaWeigthed / totalArea, 4)))
                            added++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return added;
        }
        #endregion

        /// <summary>
        /// An empty or null column name collects all three messages; each message ends with a
        /// newline, and an empty result means no error.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string errorMsg = string.Empty;

                if (string.IsNullOrEmpty(columnName) || columnName == "Layer")
                {
                    if (Layer == null)
                        errorMsg += Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Field")
                {
                    if (string.IsNullOrWhiteSpace(Field))
                        errorMsg += Resources.LAYERFIELDSELECTION_E_SELECTFIELD + Environment.NewLine;
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Parameter")
                {
                    if (Parameter == null)
                        errorMsg += Resources.CALCULATEAREAWEIGHTED_E_PARAMETER + Environment.NewLine;
                }

                return errorMsg;
            }
        }
    }
}
