using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Logger;
using VO3.MetaDrawHelper;
using System.Net.Mail;
using GIS.BusinessObjects;
using VO3.BusinessObjects;

namespace VO3.BusinessObjects {
  /// <summary> undo (or redo) the inserting and removing of glyphs
  /// <para>glyphsToAdd and glyphsToRemove must be in the same order that they are removed / inserted in the scenario</para>
  /// </summary>
  public class InsertRemoveGlyphsCommand : VALRENOCommand{

    #region contructors
    /// <summary>Undo or redo the additon and removal of glyphs
    /// add and remove glyphs from scenario, and update the visualtemsource
    /// </summary>
    ///  
    /// <param name="scenario">scenario to add and remove the glyphs</param>
    /// <param name="glyphsToAdd">glyph(s) to add to the scenario</param>
    /// <param name="glyphsToRemove">glyph(s) to remove from the scenario</param>
    public InsertRemoveGlyphsCommand(Scenario scenario, Glyph glyphsToAdd) : this(scenario, new List<Glyph>(){glyphsToAdd}) { }
    /// <summary>
    /// Reuses DeleteGlyphCommand: running a delete removes glyphs and undoing it adds them back.
    /// Empty or null lists leave that half as a no-op.
    /// </summary>
    public InsertRemoveGlyphsCommand(Scenario scenario, IEnumerable<Glyph> glyphsToAdd, IEnumerable<Glyph> glyphsToRemove = null) {
      _addGlyphDeleteCommand = glyphsToAdd == null || glyphsToAdd.Count() == 0 ? null : new DeleteGlyphCommand(scenario, glyphsToAdd, null);
      _removeGlyphDeleteCommand = glyphsToRemove == null || glyphsToRemove.Count() == 0 ? null : new DeleteGlyphCommand(scenario, glyphsToRemove, null);
      _scenario = scenario;

    }
    #endregion

    #region fields
    // reference to the scenario used for undo and redo
    private Scenario _scenario;
    // reference to the glyphs to remove and add from the scenario
    private DeleteGlyphCommand _addGlyphDeleteCommand;
    private DeleteGlyphCommand _removeGlyphDeleteCommand;
    #endregion

    #region methods
    // removes the glyphs to remove and adds the glyphs to add
    public override bool Execute() {
      var result = false;
      try {
        // Removal runs before insertion, and undo reverses this order, so the scenario ends in the
        // same state either way.
        if (_removeGlyphDeleteCommand != null)
          _removeGlyphDeleteCommand.Execute();
        if (_addGlyphDeleteCommand != null)
          _addGlyphDeleteCommand.UnExecute();
        _scenario.VisualItemSource.ReIndexQuadTree();
        result = true;
      } catch (Exception ex) {
        Logger.Log.Debug(ex);
      }
      return result;
    }

    // removes the added glyphs and restores the removed glyphs
    public override void UnExecute() {
      // Unlike Execute, exceptions here are not caught.
      if (_addGlyphDeleteCommand != null)
          _addGlyphDeleteCommand.Execute();
        if (_removeGlyphDeleteCommand != null)
          _removeGlyphDeleteCommand.UnExecute();
        _scenario.VisualItemSource.ReIndexQuadTree();    
    }
    #endregion
  }
}
