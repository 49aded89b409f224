/*
 * Reuses the area-weighted setup to give each selected catchment a land-use breakdown, not a
 * single averaged value. The same temporary intersect is built, and each mapped field value
 * becomes a land-use name. Names missing from the first water-quality set are added to every set
 * with TSS 90 and TP 0.23; if no set exists, a new one is created holding all the names. After
 * saving, each selected HydroGraph gets a fresh LandUseGroup list. The list is filled with the
 * intersected area of each land use and its share of the catchment Area.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using GIS.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Schema;

namespace VO3.GIS
{
    public class CalculateLandUseViewModel : CalculateAreaWeightedViewModel
    {

        #region Properties
        #endregion
        #region Constructors
        public CalculateLandUseViewModel()
            : base()
        {

        }
        #endregion
        #region Methods
        public int UpdateLandUse()
        {

            // Starting at -1 means a failed intersect also returns -1, which the window shows as
            // an error.
            int added = -1;
            try
            {
                string projectsLocation = VALRENO.Functions.GetTempFolder();
                Guid id = Guid.NewGuid();
                string intersectFolder = projectsLocation + id.ToString();

                //get the landuse feature layer with cn values
                IFeatureLayer landUseLayer = Layer.ArcLayer as IFeatureLayer;
                // Same +1 shift as in the base class: the land-use name is read from the intersect
                // output one position past its index in the land-use layer.
                int landUseNameField = landUseLayer.FeatureClass.Fields.FindField(Field) + 1;

                #region Create a temp folder to do the Intersect

                if (Directory.Exists(intersectFolder) == false)
                    Directory.CreateDirectory(intersectFolder);

                //Create catchment layer with glyphs
                ESRI.ArcGIS.Geometry.ISpatialReference sp = SelectedGlyphs.FirstOrDefault().Geometry.SpatialReference;
                GISFunctions.CreateFeatureClass(intersectFolder, "catchments", ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED",
                    sp);

                IFeatureLayer catchmentLayer =
                    GISFunctions.LoadEsriLayer(intersectFolder + "\\catchments.shp") as IFeatureLayer;
                catchmentLayer.FeatureClass.AddField(GISFunctions.CreateField("GlyphId", "GlyphId", esriFieldType.esriFieldTypeString));
                int glyphIdField = catchmentLayer.FeatureClass.Fields.FindField("GlyphId");

                using (ComReleaser comReleaser = new ComReleaser())
                {
                    IFeatureCursor insertCursor = catchmentLayer.FeatureClass.Insert(true);
                    comReleaser.ManageLifetime(insertCursor);

                    foreach (Glyph item in SelectedGlyphs)
                    {
                        IFeatureBuffer feature = catchmentLayer.FeatureClass.CreateFeatureBuffer();
                        ESRI.ArcGIS.Geometry.IGeometry geom = (ESRI.ArcGIS.Geometry.IGeometry)((ESRI.ArcGIS.esriSystem.IClone)item.Geometry).Clone();
                        geom.Project(sp);

                        ((ESRI.ArcGIS.Geometry.IPolygon)geom).SimplifyPreserveFromTo();
                        feature.Shape = geom;
                        // set_Value is the method form of the Value indexer used in the base
                        // class.
                        feature.set_Value(glyphIdField, item.Id.ToString());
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


                    // Only the mapping row names are used here; the decimal is always 1 and is
                    // never read.
                    var landUses = new Dictionary<string, decimal>();
                    foreach (Mapping item in Mapping)
                        landUses.Add(item.Field, 1);
                    // No mapping rows, for example when no field is chosen, stops before any
                    // water-quality data is changed.
                    if (landUses.Count() == 0)
                        return -1;

                    var waterQualityLandUses = new ObservableCollection<WaterQualityLandUse>();
                    if (Project.ActiveProject.WaterQualitys.Count > 0)
                    {
                        // Uses the first set's stored land uses, or GetLandUseData when that list
                        // is empty, to decide which names are new.
                        var res = Project.ActiveProject.WaterQualitys[0].WaterQualityLandUse.Count() > 0 ? Project.ActiveProject.WaterQualitys[0].WaterQualityLandUse : Project.ActiveProject.WaterQualitys[0].GetLandUseData();
                        foreach (KeyValuePair<string, decimal> item in landUses)
                        {
                            // Matching ignores case, as the area match below does, so "Road" is
                            // added beside an existing "Roads".
                            if (res.Any(lu => lu.Name.ToLower() == item.Key.ToLower()) == false)
                                waterQualityLandUses.Add(new WaterQualityLandUse()
                                {
                                    Name = item.Key,
                                    TSS = 90,
                                    TP = 0.23,
                                    WaterQualityId = Project.ActiveProject.WaterQualitys[0].Id,
                                    WaterQuality = Project.ActiveProject.WaterQualitys[0]
                                });
                        }
                        // Each new name is added to every water-quality set, as a separate object
                        // tied to that set's Id.
                        if (waterQualityLandUses.Count > 0)
                        {
                            foreach (WaterQuality wq in Project.ActiveProject.WaterQualitys)
                            {
                                foreach (var item in waterQualityLandUses)
                                {
                                    wq.WaterQualityLandUse.Add(new WaterQualityLandUse()
                                    {
                                        Name = item.Name,
                                        TSS = item.TSS,
                                        TP = item.TP,
                                        WaterQualityId = wq.Id,
                                        WaterQuality = wq
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no water-quality set at all, a new one is created and holds every
                        // mapped name.
                        WaterQuality wqd = new WaterQuality("GIS Water Quality", "Created through GIS LandUse");
                        Project.ActiveProject.WaterQualitys.Add(wqd);

                        foreach (KeyValuePair<string, decimal> item in landUses)
                        {
                            waterQualityLandUses.Add(
                               new VO3.BusinessObjects.Data.WaterQualityLandUse()
                               {
                                   Name = item.Key,
                                   TSS = 90,
                                   TP = 0.23,
                                   WaterQualityId = wqd.Id,
                                   WaterQuality = wqd
                               });
                        }

                        wqd.WaterQualityLandUse = waterQualityLandUses;
                    }
                    // added now holds the value returned by SaveChanges; the land-use loop below
                    // adds to it.
                    added = Project.ActiveProject.DBContext.SaveChanges();
                    var i = new ObservableCollection<LandUseGroup>();
                    // The group list is built from the first water-quality set, and each selected
                    // catchment receives its own copy of it.
                    foreach (var item in Project.ActiveProject.WaterQualitys.FirstOrDefault().WaterQualityLandUse)
                        i.Add(new LandUseGroup()
                        {
                            LandCover = item.Name,
                            Area = 0,
                            Percentage = 0
                        });

                    foreach (Glyph item in SelectedGlyphs)
                    {
                        // Any earlier breakdown on the catchment is replaced, so a rerun starts
                        // every area at 0.
                        if (item is HydroGraph && Project.ActiveProject.WaterQualitys.Count > 0)
                        {
                            (item as HydroGraph).LandUseGroup = new ObservableCollection<LandUseGroup>(i.Select(g => new LandUseGroup() { LandCover = g.LandCover, Area = 0, Percentage = 0 }));
                           
                            // Remembers the previous piece's land-use name, so that consecutive
                            // pieces of the same land use are counted once at 478.
                            string landUseC = "";
                            foreach (IFeature feature in combined.FeatureClass.GetFeatures(String.Format("GlyphId = '{0}'", item.Id), false))
                            {
                                string landUse = (feature.Value[landUseNameField] ?? "").ToString();
                                double area = Math.Abs((feature.Shape as ESRI.ArcGIS.Geometry.IArea).Area);

                                // Names are matched ignoring case; a piece whose land use is not
                                // in the group list is ignored.
                                var lu = (item as HydroGraph).LandUseGroup.Where(x => x.LandCover.ToLower() == landUse.ToLower()).FirstOrDefault();
                                if (lu != null)
                                {
                                    if (landUseC == landUse)
                                    {
                                        lu.Area += Math.Round((decimal)area / 10000, 4);
                                    }
                                    else
                                    {
                                        lu.Area += Math.Round((decimal)area / 10000, 4);
                                    }
                                    // The area is divided by 10000, square metres to hectares when
                                    // the map unit is metres, and the share is recomputed after
                                    // each piece. Example: pieces of 12000 and 8000 give Area 1.2
                                    // and then 2.0; in a catchment of Area 8 that is 25 percent.
                                    lu.Percentage = Math.Round((double) (100 * lu.Area / (item as HydroGraph).Area),
                                        Settings.Singleton.Precision);
                                    // Counts a piece only when its land use differs from the
                                    // previous piece's, so the same land use met again later,
                                    // after another one, is counted again.
                                    if (lu.Area != 0 && landUseC != landUse)
                                        added++;
                                }
                                landUseC = landUse;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                // Any exception yields -1, even if SaveChanges already committed changes earlier.
                added = -1;
            }
            return added;
        }
        #endregion
    }
}
