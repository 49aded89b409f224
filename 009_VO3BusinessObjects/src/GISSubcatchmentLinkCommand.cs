/*
 * Changes which glyph another glyph is linked to, as one undoable step built from LinkGlyphCommand
 * instances. With the four-argument constructor it also undoes the existing link to the old glyph
 * before linking the new one. UnExecute runs the same pair in reverse order and restores the old
 * link last.
 */
using System;
using VALRENO;
using ThirdParty.Logger;

namespace VO3.BusinessObjects
{
    public class GISSubcatchmentLinkCommand : VALRENOCommand
    {
        Scenario _scenario;
        LinkGlyphCommand _linkGlyph;
        LinkGlyphCommand _unlinkGlyph;

        public GISSubcatchmentLinkCommand(Scenario scenario, Glyph originalGlyph, Glyph newLinkGlyph)
        {
            _scenario = scenario;
            _linkGlyph = new LinkGlyphCommand(scenario, originalGlyph, newLinkGlyph);
        }

        public GISSubcatchmentLinkCommand(Scenario scenario, Glyph originalGlyph, Glyph newLinkGlyph, Glyph oldLinkGlyph)
        {
            _scenario = scenario;
            _linkGlyph = new LinkGlyphCommand(scenario, originalGlyph, newLinkGlyph);
            _unlinkGlyph = new LinkGlyphCommand(scenario, originalGlyph, oldLinkGlyph);
        }

        public override bool Execute()
        {
            bool result = false;
            try
            {
                // The old link is undone before the new one is made; with no old glyph, only the
                // new link is added.
                if (_unlinkGlyph != null)
                {
                    _unlinkGlyph.UnExecute();
                }
                // A failure in either step is logged and Execute returns false.
                _linkGlyph.Execute();

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return result;
        }

        public override void UnExecute()
        {
            _linkGlyph.UnExecute();
            if (_unlinkGlyph != null)
            {
                _unlinkGlyph.Execute();
            }
        }
    }
}
