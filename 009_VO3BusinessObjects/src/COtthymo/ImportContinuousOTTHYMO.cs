/*
 * Converts a scenario from an Otthymo project into a new scenario for a continuous Otthymo
 * project, copying its name and description and then its glyph network. Conversion starts at the
 * glyphs with no child glyphs and walks upstream through ParentGlyphs depth-first. Because of
 * this, each parent is converted and added before the glyph below it. Links are then rebuilt by
 * finding each converted parent through its hydrograph number. The visited list is a field of the
 * instance, so it carries state between calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.COtthymo.Utility;
using VO3.BusinessObjects.Common;

namespace VO3.BusinessObjects.COtthymo
{
    public class ImportContinuousOTTHYMO
    {
        public ScenarioContinuousOtthymo ImportFromOTTHYMO(Scenario scenario_vo, Project project)
        {
            // Clearing the list first stops glyphs visited in an earlier import from being skipped
            // in this one.
            _processedGlyph.Clear();
            // Returns null unless both arguments are present, the source scenario's project is
            // Otthymo and the target project is ContinuousOtthymo.
            if (scenario_vo == null || scenario_vo.Project.Type != ProjectType.Otthymo || project == null || project.Type != ProjectType.ContinuousOtthymo)
                return null;

            //------------------------------
            // SET GENERAL INFORMATION
            //------------------------------
            ScenarioContinuousOtthymo scenario_otthymo = new ScenarioContinuousOtthymo(project);
            scenario_otthymo.Name = scenario_vo.Name;
            scenario_otthymo.Description = scenario_vo.Description;

            // Glyphs without children are the downstream ends of the network, and recursing from
            // them reaches every glyph connected above them.
            var glyph_cons = from glyph in scenario_vo.Glyphs
                             where glyph.ChildGlyphs.Count == 0
                             select glyph;

            foreach (var glyph in glyph_cons)
            {
                ImportFromOTTHYMO(scenario_otthymo, glyph);
            }
            return scenario_otthymo;

        }

        /// <summary>
        /// Records the glyphs visited in the current import, so a glyph reached from several
        /// downstream ends is converted and added only once.
        /// </summary>
        private List<Glyph> _processedGlyph = new List<Glyph>();

        private void ImportFromOTTHYMO(ScenarioContinuousOtthymo scenario, Glyph glyph_vo)
        {
            // The glyph is marked before its parents are visited, so a loop back through
            // ParentGlyphs stops here instead of recursing without end.
            _processedGlyph.Add(glyph_vo);

            //------------------------
            // get the upstreams
            //------------------------
            foreach (Glyph glyph in glyph_vo.ParentGlyphs)
            {
                if (!_processedGlyph.Contains(glyph))
                    ImportFromOTTHYMO(scenario, glyph);
            }


            //------------------------
            // convert it and link its upstreams
            //------------------------
            Glyph glyph_convert = glyph_vo.ToContinuousOTTHYMO();
            // A glyph that cannot be converted is not added to the scenario, and later lookups by
            // its NHYD find nothing, so no link is made from it.
            if (glyph_convert == null)
                return;

            foreach (Glyph glyph_parent in glyph_vo.ParentGlyphs)
            {
                // The lookup succeeds only because the recursion above has already added every
                // convertible parent to the target scenario.
                Glyph glyph_parent_convert = scenario.GetGlyphByHydroGraphNumber(glyph_parent.NHYD);
                if (glyph_parent_convert != null)
                    glyph_parent_convert.AddLink(glyph_convert, false, null);
            }
            // The glyph is added after its incoming links are set, and its NHYD becomes findable
            // for the glyphs downstream of it.
            scenario.GlyphAdd(glyph_convert, Unit.Metric, false);
        }
    }
}
