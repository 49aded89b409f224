/*
 * Converts the selected glyphs to another glyph type of the same family and rewires the network
 * around them as one undoable step. Depending on the target type, the constructor collects the
 * selected Nodes, Links, HydroGraphs or Routes and pairs each with its converted copy. The first
 * Execute turns those pairs into a single delete of the originals, one insert per copy, and link
 * commands that reattach parents and children; later Executes replay the same commands. UnExecute
 * undoes them, restores the originals and moves the selection back to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdParty.Logger;
using VALRENO;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;

namespace VO3.BusinessObjects
{
    public class GISSwmmConvertToCommand : VALRENOCommand
    {
        Scenario _scenario;
        /// <summary>
        /// Pairs of (selected original, converted copy); Item1 is matched by reference in
        /// ConvertedOf and Execute.
        /// </summary>
        List<Tuple<Glyph, Glyph>> _featureNewGlyphs;
        DeleteGlyphCommand _deleteGlyphCommand;
        List<InsertRemoveGlyphsCommand> _insertGlyphCommands;
        List<LinkGlyphCommand> _linkGlyphCommands;

        public GISSwmmConvertToCommand(Scenario scenario, Type type)
        {
            List<Glyph> srcGlyphs = new List<Glyph>();
            try
            {
                _scenario = scenario;
                _featureNewGlyphs = new List<Tuple<Glyph, Glyph>>();
                // Node and Link match only on the target type's direct base type, while HydroGraph
                // and Route accept any deeper subclass. A type outside these families collects
                // nothing, so there is nothing to convert.
                if (type.BaseType == typeof(Node))
                {
                    srcGlyphs.AddRange(scenario.SelectedGlyphs.OfType<Node>());
                }
                else if (type.BaseType == typeof(Link))
                {
                    srcGlyphs.AddRange(scenario.SelectedGlyphs.OfType<Link>());
                }
                else if (type.IsSubclassOf(typeof(HydroGraph)))
                {
                    srcGlyphs.AddRange(scenario.SelectedGlyphs.OfType<HydroGraph>());
                }
                else if (type.IsSubclassOf(typeof(Route)))
                {
                    srcGlyphs.AddRange(scenario.SelectedGlyphs.OfType<Route>());
                }

                foreach (Glyph srcGlyph in srcGlyphs)
                {
                    // Glyphs already of the target type are skipped, so in a mixed selection only
                    // the others are converted.
                    if (srcGlyph.ThisType != type)
                    {
                        _featureNewGlyphs.Add(new Tuple<Glyph, Glyph>(srcGlyph, srcGlyph.ConvertTo(type)));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            _scenario = scenario;
        }

        /// <summary>
        /// Returns the converted copy when the glyph is part of the conversion, else the glyph
        /// itself, so a link to a converted child points at the child's copy.
        /// </summary>
        private Glyph ConvertedOf(Glyph glyph)
        {
            Tuple<Glyph, Glyph> pair = _featureNewGlyphs.FirstOrDefault(item => item.Item1 == glyph);
            return pair != null ? pair.Item2 : glyph;
        }

        public override bool Execute()
        {
            bool result = false;
            try
            {
                // Commands are built only on the first Execute, so running Execute again after
                // UnExecute reuses the same delete, insert and link commands and the same
                // converted glyph objects.
                if (_deleteGlyphCommand == null)
                {
                    List<Glyph> delGlyphs = new List<Glyph>();
                    _insertGlyphCommands = new List<InsertRemoveGlyphsCommand>();
                    _linkGlyphCommands = new List<LinkGlyphCommand>();
                    foreach (Tuple<Glyph, Glyph> srcGlyph in _featureNewGlyphs)
                    {
                        delGlyphs.Add(srcGlyph.Item1);
                        _insertGlyphCommands.Add(new InsertRemoveGlyphsCommand(_scenario, srcGlyph.Item2));
                        foreach (Glyph parentGlyph in srcGlyph.Item1.ParentGlyphs)
                        {
                            // A parent that is converted too adds this link from its own child loop.
                            if (_featureNewGlyphs.Any(item => item.Item1 == parentGlyph))
                            {
                                continue;
                            }
                            _linkGlyphCommands.Add(new LinkGlyphCommand(_scenario, parentGlyph, srcGlyph.Item2));
                        }
                        foreach (Glyph childGlyph in srcGlyph.Item1.ChildGlyphs)
                        {
                            // Child links are always added here, to the child's copy when that
                            // child is converted; this is why converted parents are skipped above.
                            // For example, converting A and its child B adds only A'→B', once,
                            // from A's loop.
                            _linkGlyphCommands.Add(new LinkGlyphCommand(_scenario, srcGlyph.Item2, ConvertedOf(childGlyph)));
                        }
                    }
                    _deleteGlyphCommand = new DeleteGlyphCommand(_scenario, delGlyphs, null);
                }

                // Order is delete the originals, insert the copies, then link. UnExecute undoes
                // the inserts and links before restoring the originals.
                _deleteGlyphCommand.Execute();
                foreach (InsertRemoveGlyphsCommand insertRemoveGlyphsCommand in _insertGlyphCommands)
                {
                    insertRemoveGlyphsCommand.Execute();
                }
                foreach (LinkGlyphCommand linkGlyphCommand in _linkGlyphCommands)
                {
                    linkGlyphCommand.Execute();
                }

                // The spatial index is rebuilt after the glyphs were swapped, and the selection
                // then moves to the new copies.
                _scenario.VisualItemSource.ReIndexQuadTree();
                _scenario.ClearSelectedGlyphs();
                foreach (Glyph glyph in _featureNewGlyphs.Select(Item => Item.Item2))
                {
                    glyph.IsSelected = true;
                }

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
            try
            {
                foreach (InsertRemoveGlyphsCommand insertRemoveGlyphsCommand in _insertGlyphCommands)
                {
                    insertRemoveGlyphsCommand.UnExecute();
                }
                foreach (LinkGlyphCommand linkGlyphCommand in _linkGlyphCommands)
                {
                    linkGlyphCommand.UnExecute();
                }

                _deleteGlyphCommand.UnExecute();

                _scenario.VisualItemSource.ReIndexQuadTree();
                _scenario.ClearSelectedGlyphs();
                // Undo selects the originals again, mirroring what Execute does with the copies.
                foreach (Glyph glyph in _featureNewGlyphs.Select(Item => Item.Item1))
                {
                    glyph.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}
