/*
 * Splits a subcatchment glyph's map polygon along a cut polyline and turns the split into an
 * undoable swap of the original glyph for one glyph per piece. The constructor does all the
 * geometry work in advance: it reads the glyph's feature, cuts a copy of its shape, clones the
 * glyph for each piece and wraps the insert-new/remove-old swap in one InsertRemoveGlyphsCommand.
 * Execute and UnExecute only delegate to that command, so the scenario does not change until
 * Execute runs.
 */
using System;
using System.Collections.Generic;
using VALRENO;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ThirdParty.Logger;

namespace VO3.BusinessObjects
{
    public class GISCutSubcatchmentCommand : VALRENOCommand
    {
        InsertRemoveGlyphsCommand _insertRemoveGlyphsCommand;

        private IEnumerable<IPolygon> cutPolygon(IPolygon polygon, IPolyline cutter)
        {
            if (polygon != null || cutter != null)
            {
                ITopologicalOperator4 topologicalOperator = polygon as ITopologicalOperator4;
                // Cut2 returns the pieces as a geometry collection, and each piece is yielded
                // lazily as the caller enumerates.
                IGeometryCollection resultGeometryCollection = topologicalOperator.Cut2(cutter);
                for (int i = 0; i < resultGeometryCollection.GeometryCount; i++)
                {
                    yield return resultGeometryCollection.get_Geometry(i) as IPolygon;
                }
            }

            yield break;
        }

        public GISCutSubcatchmentCommand(Scenario scenario, Glyph glyph, IGeometry cutGeometry)
        {
            _name = "Cut Subcatchment";

            List<Glyph> newGlyphs = new List<Glyph>();
            try
            {
                IFeature originalFeature = scenario.GISMap.GetFeature(glyph);
                if (originalFeature != null && cutGeometry != null)
                {
                    // ShapeCopy is cut rather than the feature's own shape, so the stored geometry
                    // stays as it is until the command executes.
                    IPolygon originalPolygon = originalFeature.ShapeCopy as IPolygon;
                    IPolyline cutter = cutGeometry as IPolyline;

                    foreach (IPolygon cutedPoygon in this.cutPolygon(originalPolygon, cutter))
                    {
                        // Clone carries over the original's properties, but each piece gets a new
                        // Id and the next hydrograph number. Its name is rebuilt from the type
                        // name and that number, e.g. "TypeName - 12" for number 12.
                        Glyph newGlyph = glyph.Clone() as Glyph;
						newGlyph.Id = System.Guid.NewGuid();
						newGlyph.NHYD = scenario.NextHydrographNumber();
						newGlyph.Name = newGlyph.GetType().Name + " - " + newGlyph.NHYD;
						newGlyph.Geometry = cutedPoygon;
                        newGlyphs.Add(newGlyph);
                    }

                    if (newGlyphs.Count > 0)
                    {
                        _insertRemoveGlyphsCommand = new InsertRemoveGlyphsCommand(scenario, newGlyphs, new Glyph[] { glyph });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed and no inner command is built, so Execute
                // then returns false.
                Logger.Log.Debug(ex);
            }
        }

        public override bool Execute()
        {
            if (_insertRemoveGlyphsCommand == null)
            {
                return false;
            }

            return _insertRemoveGlyphsCommand.Execute();
        }

        public override void UnExecute()
        {
            _insertRemoveGlyphsCommand.UnExecute();
        }
    }
}
