/*
 * Removes glyphs and their links as one undoable step. The constructor gathers every link to
 * remove, Execute deletes the glyphs and then the links, and UnExecute adds the glyphs back before
 * relinking, so each link has both ends in the scenario again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VALRENO;
using VALRENO.Common;
using VO3.MetaDrawHelper;
using System.Net.Mail;
using GIS.BusinessObjects;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.BusinessObjects {
  /// <summary>
  /// Deletes glyph from the document
  /// </summary>
  [Serializable]
  public class DeleteGlyphCommand : VALRENOCommand {
    #region fields
    private Scenario _scenario;
    private List<KeyValuePair<Glyph, Glyph>> _connections;
    private List<Glyph> _selectedGlyphs = new List<Glyph>();

    #endregion

    #region constructor
    public DeleteGlyphCommand(Scenario scenario, IEnumerable<Glyph> selectedGlyph, IEnumerable<KeyValuePair<Glyph, Glyph>> connectors) {
      _name = "Delete Command(s)";
      _scenario = scenario;
      _selectedGlyphs = selectedGlyph.ToList();
      // A null connectors argument gives an empty list, and each selected glyph's own links are
      // added to it below as (source, sink) pairs.
      _connections = connectors != null ? new List<KeyValuePair<Glyph, Glyph>>(connectors) : new List<KeyValuePair<Glyph, Glyph>>();
      // Duplicate glyphs are dropped so each is deleted and restored once; a link between two
      // selected glyphs is still recorded twice, once from each end.
      _selectedGlyphs = _selectedGlyphs.Distinct().ToList();
      foreach (var glyph in _selectedGlyphs) {
        foreach (var otherGlyph in glyph.ChildGlyphs) {
          _connections.Add(new KeyValuePair<Glyph, Glyph>(glyph, otherGlyph));

        }
        foreach (var otherGlyph in glyph.ParentGlyphs) {
          _connections.Add(new KeyValuePair<Glyph, Glyph>(otherGlyph, glyph));
        }
      }
    }
    #endregion
    #region methods
    // removes glyph from scenario
    public override bool Execute() {

      foreach (var glyph in _selectedGlyphs)
        glyph.IsSelected = false;
      _scenario.GlyphDelete(_selectedGlyphs);
      foreach (var connector in _connections) {
        // A link from an LID to a Junction is deleted only when that same LID also appears as the
        // sink of another recorded link.
        if ((connector.Key is Otthymo.LID.LID) && (connector.Value is Otthymo.Operation.Junction)) {
          if (_connections.Any(k => k.Value == connector.Key))
            connector.Key.DeleteLink(connector.Value);
        } else {
          connector.Key.DeleteLink(connector.Value);
        }
      }
      return true;
    }

    // adds glyph to scenario
    public override void UnExecute() {
      _scenario.GlyphAdd(_selectedGlyphs);
      //reconnect connectors
      foreach (var connector in _connections) {
        connector.Key.AddLink(connector.Value, true);
      }
    }
    #endregion
  }
}
