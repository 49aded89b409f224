/*
 * Groups a named set of glyphs behind a check flag and answers whether the whole group is of one
 * kind, so callers can treat a selection as a unit. Each classifying property counts the glyphs
 * that pass a test and compares that count with the list size. An empty list therefore passes
 * every such test except IsSampeType. IsCatchmentOperation hands each Junction or AddHyd to
 * validateOperation, which inspects that glyph's parent glyphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.LID;

namespace VO3.Windows.COtthymo
{
    public class GlyphWrapper
    {
        private bool _isChecked;
        public GlyphWrapper()
        {
            Glyphs = new List<Glyph>();
        }

        public List<Glyph> Glyphs { get; set; }
        public string Name { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Assigning the value already held raises no event, and the event is raised with
                // null arguments.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (CheckedChanged != null)
                    {
                        CheckedChanged(this, null);
                    }
                }
            }
        }

        public bool IsSampeType
        {
            get
            {
                // First() throws on an empty list, so this property needs at least one glyph;
                // every glyph's GlyphType is then compared with the first one's.
                Glyph firstGlyph = Glyphs.First();
                return Glyphs.Count(g => g.GlyphType.Equals(firstGlyph.GlyphType)) == Glyphs.Count;
            }
        }

        public event EventHandler CheckedChanged;

        public bool IsAllCatchments
        {
            get { return Glyphs.Count(g => g is NasHyd || g is StandHyd) == Glyphs.Count; }
        }

        public bool IsAllLID
        {
            get
            {
                return Glyphs.Count(g => g is SoakawayPit || g is Chamber || g is Pavement || g is Bioretention || g is EnhancedSwale || g is GreenRoof || g is RainGarden) == Glyphs.Count;
            }
        }

        public bool IsLIDOperation
        {
            get
            {
                // Only the first parent is tested, so a junction whose first parent is an LID
                // element passes even when later parents are not; a junction with no parents
                // fails.
                return Glyphs.Count(g => g is Junction && g.ParentGlyphs.Count() > 0 && 
                    ((g.ParentGlyphs[0] is SoakawayPit) || (g.ParentGlyphs[0] is Chamber) || (g.ParentGlyphs[0] is Pavement) || (g.ParentGlyphs[0] is Bioretention) ||
                     (g.ParentGlyphs[0] is EnhancedSwale) || (g.ParentGlyphs[0] is GreenRoof) || (g.ParentGlyphs[0] is RainGarden))) == Glyphs.Count;
            }
        }

        public bool validateOperation(Glyph glyph)
        {
            bool result = false;
            // Parents are sorted by NHYD and duplicates removed, so for a Junction glyphs[0] is
            // the parent with the lowest NHYD; the Junction branch indexes glyphs[0], so callers
            // must make sure at least one parent exists.
            List<Glyph> glyphs = new List<Glyph>(glyph.ParentGlyphs.OrderBy(item => item.NHYD).Distinct());
            if (glyph is Junction)
            {
                result = glyphs[0] is NasHyd || glyphs[0] is StandHyd ? true : false;
            }
            else if (glyph is AddHyd)
            {
                // An AddHyd passes if any parent is a catchment, for example parents Junction and
                // StandHyd give true; any glyph that is neither Junction nor AddHyd gets false.
                result = glyphs.Any(g => g is NasHyd || g is StandHyd);
            }
            return result;
        }

        public bool IsCatchmentOperation
        {
            get
            {
                return Glyphs.Count(g =>
                    {
                        if (g is Junction || g is AddHyd)
                        {
                            // This guard keeps validateOperation from indexing an empty parent
                            // list for junctions.
                            if (g.ParentGlyphs.Count() > 0)
                            {
                                return validateOperation(g);
                            }
                        }
                        return false;
                    }
                   ) == Glyphs.Count;
            }
        }

        public bool IsAllWetland
        {
            get { return Glyphs.OfType<RouteWetland>().Count() == Glyphs.Count; }
        }
    }
}
