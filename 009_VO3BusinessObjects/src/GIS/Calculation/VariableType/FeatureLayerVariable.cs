/*
 * Stores a feature layer, by Guid, and the name of an attribute field. For a glyph, it collects
 * that field's value from each feature that meets the glyph's polygon, together with overlap
 * weights. Only the Guid and the field name are serialized; the layer itself is looked up through
 * Map on each read of Layer. The glyph indexer wraps the query, logs any exception and returns
 * null in that case.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.GIS.Calculation.VariableType
{
    [DataContract]
    public class FeatureLayerVariable : Variable
    {
        [DataMember]
        private System.Guid _layer;
        [DataMember]
        private string _field;

        public System.Guid LayerGuid
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
            }
        }

        /// <summary>
        /// Resolved from Map by LayerGuid on each access, and null without a map; assigning null
        /// stores Guid.Empty.
        /// </summary>
        public GenericLayer Layer
        {
            get
            {
                if (Map != null)
                    return Map.GetLayer(LayerGuid);
                else
                    return null;
            }
            set
            {
                if (value != null)
                    LayerGuid = value.Id;
                else
                {
                    LayerGuid = Guid.Empty;
                }
            }
        }

        public string Field
        {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
            }
        }

        /// <summary>
        /// Null when the query throws, for example when Layer is null because Map is unset.
        /// </summary>
        public DataWrapper this[Glyph glyph]
        {
            get
            {
                DataWrapper dt = null;
                try
                {
                    dt = GetWeightedData(glyph);
                }
                catch (Exception err)
                {
                    Logger.Log.Debug(err);
                }
                return dt;
            }
        }

        public FeatureLayerVariable(string name, GenericMap map, System.Collections.ObjectModel.ObservableCollection<Formula> formulas = null) : base(name, map, formulas) { }


        /// <summary>
        /// Scans every feature of the layer with an empty query filter, and ComReleaser releases
        /// the cursor when the using block ends. Only a polygon glyph produces pairs; any other
        /// glyph geometry gives an empty result.
        /// </summary>
        private DataWrapper GetWeightedData(Glyph glyph)
        {
            ESRI.ArcGIS.Geodatabase.IQueryFilter  query = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
            ESRI.ArcGIS.Geodatabase.IFeature qFeat;
            ESRI.ArcGIS.Geodatabase.IFeatureCursor cursor;
            decimal areaWt = 0, lengthWt = 0;
            DataWrapper result = new DataWrapper();

            using( ESRI.ArcGIS.ADF.ComReleaser oComReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                cursor = ((ESRI.ArcGIS.Carto.IFeatureLayer)this.Layer.ArcLayer).Search(query, false);
                oComReleaser.ManageLifetime(cursor);
                // The first feature is read before the loop and used for its spatial reference, so
                // a layer with no features yields an empty result.
                qFeat = cursor.NextFeature();
                if (qFeat != null && glyph.Geometry is ESRI.ArcGIS.Geometry.IPolygon)
                {
                    // The glyph geometry is cloned before Project, so the glyph's own shape keeps
                    // its spatial reference.
                    ESRI.ArcGIS.Geometry.IPolygon pGlyph = (glyph.Geometry as ESRI.ArcGIS.esriSystem.IClone).Clone() as ESRI.ArcGIS.Geometry.IPolygon;
                    pGlyph.Project(qFeat.Shape.SpatialReference);
                    ESRI.ArcGIS.Geometry.ITopologicalOperator pTopoOperator = pGlyph as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                    ESRI.ArcGIS.Geometry.IRelationalOperator pgRel = pGlyph as ESRI.ArcGIS.Geometry.IRelationalOperator;
                    ESRI.ArcGIS.Geodatabase.IFeature pNextFeature;
                    do
                    {
                        ESRI.ArcGIS.Geometry.IGeometry pGeo = qFeat.Shape;
                        // Features that only touch the glyph still pass this test and are added,
                        // with an intersection area of zero for touching polygons.
                        if (pgRel.Overlaps(pGeo) || pgRel.Within(pGeo) || pgRel.Contains(pGeo) || pgRel.Touches(pGeo))
                        {
                            if (pGeo is ESRI.ArcGIS.Geometry.IPolygon)
                            {
                                // For polygons, areaWt is the share of the glyph covered by the
                                // feature and lengthWt is the share of the feature inside the
                                // glyph. For example, glyph area 100, feature area 40 and overlap
                                // 20 give areaWt 0.2 and lengthWt 0.5. Polylines get their full
                                // length as both weights, not the length inside the glyph; other
                                // shapes get 0.
                                decimal ia = Convert.ToDecimal((pTopoOperator.Intersect(pGeo as ESRI.ArcGIS.Geometry.IPolygon, ESRI.ArcGIS.Geometry.esriGeometryDimension.esriGeometry2Dimension) as ESRI.ArcGIS.Geometry.IArea).Area);
                                areaWt = ia / Convert.ToDecimal((pGlyph as ESRI.ArcGIS.Geometry.IArea).Area);
                                lengthWt = ia / Convert.ToDecimal((pGeo as ESRI.ArcGIS.Geometry.IArea).Area);
                            }
                            else if (pGeo is ESRI.ArcGIS.Geometry.IPolyline)
                            {
                                areaWt = lengthWt = Convert.ToDecimal((pGeo as ESRI.ArcGIS.Geometry.IPolyline).Length);
                            }
                            else
                            {
                                areaWt = lengthWt = 0;
                            }

                            // Each pair holds the raw value of Field in the feature and the
                            // absolute values of both weights.
                            result.Data.Add(new DataWeightPairs(qFeat.Value[qFeat.Fields.FindField(Field)], Math.Abs(areaWt), Math.Abs(lengthWt)));
                        }
                        pNextFeature = cursor.NextFeature();
                        qFeat = pNextFeature;
                    } while (pNextFeature != null);
                }
                cursor.Flush();
            }

            return result;
        }


    }
}
