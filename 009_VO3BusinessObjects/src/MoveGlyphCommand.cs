/*
 * Shifts the selected glyphs by a fixed offset as an undoable command, with UnExecute applying the
 * negated offset.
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
using VO3.BusinessObjects;

namespace VO3.BusinessObjects {
  /// <summary>
  /// Moves glyph around scenario
  /// </summary>
  [Serializable]
  public class MoveGlyphCommand : VALRENOCommand {
    #region fields
    private double _deltaX;
    private double _deltaY;
    private Scenario _scenario;
    private List<Glyph> _selectedGlyphs;
    private bool _refreshView;
    #endregion

    #region constructor
    public MoveGlyphCommand(Scenario scenario, double deltaX, double deltaY, bool refreshView) {
      _name = "Move Command(s)";
      _scenario = scenario;
      // The selection is copied here, so later selection changes do not alter which glyphs are
      // moved or moved back.
      _selectedGlyphs = _scenario.SelectedGlyphs.ToList<Glyph>();
      _deltaX = deltaX;
      _deltaY = deltaY;
      _refreshView = refreshView;
    }
    #endregion

    #region methods
    //moves selected glyphs
    public override bool Execute() {
      _scenario.GlyphMove(_selectedGlyphs, _deltaX, _deltaY);

      // With refreshView false the glyphs move but neither the quad tree nor the view is updated
      // here; when true, only the moved glyphs are reindexed rather than the whole tree.
      if (_refreshView == true) {
        _scenario.VisualItemSource.UpdateQuadTree(_selectedGlyphs);
        _scenario.VisualItemSource.RefreshView();
      }

      return true;

    }

    //undoes the move
    public override void UnExecute() {
      // A move of (10, -5) is undone by (-10, 5), returning each glyph to its earlier place.
      _scenario.GlyphMove(_selectedGlyphs, -_deltaX, -_deltaY);

      if (_refreshView == true) {
        _scenario.VisualItemSource.UpdateQuadTree(_selectedGlyphs);
        _scenario.VisualItemSource.RefreshView();
      }
    }

    #endregion

  }
}
