/*
 * Extension methods that turn ArcObjects cursor queries into lazily evaluated C# sequences. Each
 * cursor-based method builds a filter, opens a cursor inside a ComReleaser scope and yields rows
 * one at a time. No query runs until the caller enumerates, and the cursor is released when
 * enumeration finishes or the enumerator is disposed. Filtering is done either by the geodatabase,
 * through a where clause or spatial filter, or in memory by testing each shape against a geometry.
 * A companion method maps features to copies of their shapes.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace GIS.BusinessObjects
{
    public static partial class GISFunctions
    {
        #region Enumerators

        /// <summary>
        /// With recyleCursor true the cursor may hand back the same feature object on every step,
        /// so use each yielded feature before moving on rather than storing it in a list.
        /// </summary>
        public static IEnumerable<ESRI.ArcGIS.Geodatabase.IFeature> Search(this ESRI.ArcGIS.Geodatabase.IFeatureClass layer, string whereClause, bool recyleCursor)
        {
            using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor featureCursor = layer.Search(new ESRI.ArcGIS.Geodatabase.QueryFilterClass()
                {
                    WhereClause = whereClause
                },
                recyleCursor);

                // Registering the cursor here means it is released when the using block ends,
                // which in an iterator happens on normal completion, on an early break, or when
                // the caller disposes the enumerator.
                comReleaser.ManageLifetime(featureCursor);

                ESRI.ArcGIS.Geodatabase.IFeature row;

                // NextFeature returns null once the cursor is exhausted, which ends the loop; a
                // caller that stops enumerating early never reaches the Flush below.
                while ((row = featureCursor.NextFeature()) != null)
                {
                    yield return row;
                }

                // Properly flush the cursor at the end of the loop.
                featureCursor.Flush();
            }
        }

        /// <summary>
        /// Same pattern as the feature class overload, but over plain table rows through ICursor
        /// and NextRow.
        /// </summary>
        public static IEnumerable<ESRI.ArcGIS.Geodatabase.IRow> Search(this ESRI.ArcGIS.Geodatabase.ITable layer, string whereClause, bool recyleCursor)
        {
            using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                ESRI.ArcGIS.Geodatabase.ICursor cursor = layer.Search(new ESRI.ArcGIS.Geodatabase.QueryFilterClass()
                {
                    WhereClause = whereClause
                },
                recyleCursor);

                comReleaser.ManageLifetime(cursor);

                ESRI.ArcGIS.Geodatabase.IRow row;
                while ((row = cursor.NextRow()) != null)
                {
                    yield return row;
                }

                // Properly flush the cursor at the end of the loop.
                cursor.Flush();
            }
        }

        public static IEnumerable<IGeometry> Search(this IEnumerable<ESRI.ArcGIS.Geodatabase.IFeature> features)
        {
            foreach (ESRI.ArcGIS.Geodatabase.IFeature feature in features)
            {
                // ShapeCopy gives each geometry its own copy, so results stay valid even when the
                // features come from a recycling cursor.
                yield return feature.ShapeCopy;
            }
        }

        public static IEnumerable<ESRI.ArcGIS.Geodatabase.IFeature> Search(this ESRI.ArcGIS.Carto.IFeatureLayer featureLayer,
            IGeometry geometry, ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum spatialRelationship)
        {
            using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                // Projects the caller's geometry in place into the layer's spatial reference, so
                // the passed object itself is changed by this call; the layer is cast to
                // IGeoDataset to read that reference.
                geometry.Project((featureLayer as ESRI.ArcGIS.Geodatabase.IGeoDataset).SpatialReference);

                // The filter tests the requested spatial relationship against the field named
                // Shape.
                ESRI.ArcGIS.Geodatabase.SpatialFilter spatialFilter = new ESRI.ArcGIS.Geodatabase.SpatialFilterClass()
                {
                    Geometry = geometry,
                    GeometryField = "Shape",
                    SpatialRel = spatialRelationship
                };

                // A non-recycling cursor is used, so each yielded feature is a separate object
                // that can be kept after the next step.
                ESRI.ArcGIS.Geodatabase.IFeatureCursor featureCursor = featureLayer.FeatureClass.Search(spatialFilter, false);

                comReleaser.ManageLifetime(featureCursor);

                ESRI.ArcGIS.Geodatabase.IFeature row;
                while ((row = featureCursor.NextFeature()) != null)
                {
                    yield return row;
                }
            }
        }

        public static IEnumerable<ESRI.ArcGIS.Geodatabase.IFeature> Search(this ESRI.ArcGIS.Carto.IFeatureLayer layer,
            IGeometry geometry)
        {
            using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
            {
                // An empty QueryFilter selects every feature in the class; the spatial test
                // happens client-side below, so cost grows with the size of the whole class.
                ESRI.ArcGIS.Geodatabase.IFeatureCursor featureCursor
                 = layer.FeatureClass.Search(new QueryFilterClass(), false);

                comReleaser.ManageLifetime(featureCursor);

                ESRI.ArcGIS.Geodatabase.IFeature row;
                while ((row = featureCursor.NextFeature()) != null)
                {
                    // Within is evaluated per feature without projecting either geometry first;
                    // features not inside the given geometry are skipped.
                    if (!((ESRI.ArcGIS.Geometry.IRelationalOperator)row.Shape).Within(geometry))
                        continue;
                    yield return row;
                }

                featureCursor.Flush();
            }
        }
        #endregion Enumerators
    }
}
