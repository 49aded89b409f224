/*
 * Replaces a glyph's map geometry as an undoable command. The constructor records the geometry the
 * glyph has at that moment, so UnExecute restores that value rather than whatever the geometry was
 * just before Execute. Both directions remove the glyph from the GIS map, swap the geometry, add
 * the glyph back and refresh its connectors.
 */
using VALRENO;
using ESRI.ArcGIS.Geometry;

namespace VO3.BusinessObjects
{
    public class SetGlyphGeometryCommand : VALRENOCommand
    {
        Glyph _glyph;
        IGeometry _oldGeometry;
        IGeometry _newGeometry;

        public SetGlyphGeometryCommand(Glyph glyph, IGeometry geometry)
        {
            _name = "Set Geometry Command";
            _glyph = glyph;
            _oldGeometry = _glyph.Geometry;
            _newGeometry = geometry;
        }

        public override bool Execute()
        {
            _glyph.Scenario.GISMap.RemoveGlyph(_glyph);
            _glyph.Geometry = _newGeometry;
            _glyph.Scenario.GISMap.AddGlyph(_glyph, true);
            // Connectors to each parent and child are redrawn against the new shape before the
            // final refresh.
            foreach (Glyph parentGlyph in _glyph.ParentGlyphs)
            {
                _glyph.Scenario.GISMap.AddConnector(parentGlyph, _glyph, false, null);
            }

            foreach (Glyph childGlyph in _glyph.ChildGlyphs)
            {
                _glyph.Scenario.GISMap.AddConnector(_glyph, childGlyph, false, null);
            }
            _glyph.Scenario.GISMap.UpdateCommandAndConnector(_glyph);
            return true;
        }

        public override void UnExecute()
        {
            _glyph.Scenario.GISMap.RemoveGlyph(_glyph);
            _glyph.Geometry = _oldGeometry;
            _glyph.Scenario.GISMap.AddGlyph(_glyph, true);
            _glyph.Scenario.GISMap.UpdateCommandAndConnector(_glyph);
        }
    }
}
