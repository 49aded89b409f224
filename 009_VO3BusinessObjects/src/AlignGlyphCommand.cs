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
  /// Aligns glyph to other glyphs on the scenario
  /// </summary>
  [Serializable]
  public class AlignGlyphCommand : VALRENOCommand {

    public enum AlignType {
      Top,
      Middle,
      Bottom,
      Left,
      Center,
      Right,
    }

    public struct PointPosition {
      public double x, y;
    }

    #region fields
    private Scenario _scenario;
    private List<Glyph> _selectedGlyphs;
    private List<PointPosition> _selectedGlyphsOriginalPosition = new List<PointPosition>();
    private Rect _boundingBox = Rect.Empty;
    private AlignType _alignType;
    #endregion

    #region constructor
    public AlignGlyphCommand(Scenario scenario, AlignType alignType) {
      _name = "Align Command(s)";
      _scenario = scenario;
      _alignType = alignType;

      //glyphs that should be aligned
      _selectedGlyphs = _scenario.SelectedGlyphs.ToList<Glyph>();

      //bulid the boundingbox of all the glyphs to be aligned
      foreach (Glyph glyph in _selectedGlyphs) {
        // Rect.Empty united with each bound yields the smallest rectangle that covers every
        // selected glyph.
        _boundingBox.Union(glyph.Bound);
        _selectedGlyphsOriginalPosition.Add(new PointPosition() { x = glyph.Left, y = glyph.Top });
      }
      // Shrinks the box by 35 so Right and Bottom act as the last valid left or top edge; an empty
      // selection leaves Rect.Empty as it is.
      if (!_boundingBox.IsEmpty) {
        _boundingBox.Height -= 35;
        _boundingBox.Width -= 35;
      }
    }
    #endregion

    #region methods
    //align glyph according to the aligntype specified
    public override bool Execute() {
      // Only one axis changes; for example Center sets Left to the box midpoint, (0 + 200) / 2 =
      // 100.
      foreach (var glyph in _selectedGlyphs) {
        //process the type of alignment selected.
        switch (_alignType) {
          case AlignType.Left:
            glyph.Left = _boundingBox.Left;
            break;
          case AlignType.Center:
            glyph.Left = (_boundingBox.Left + _boundingBox.Right) / 2;
            break;
          case AlignType.Right:
            glyph.Left = _boundingBox.Right;
            break;
          case AlignType.Top:
            glyph.Top = _boundingBox.Top;
            break;
          case AlignType.Middle:
            glyph.Top = (_boundingBox.Top + _boundingBox.Bottom) / 2;
            break;
          case AlignType.Bottom:
            glyph.Top = _boundingBox.Bottom;
            break;
        }
      }
      //update the quad tree
      _scenario.VisualItemSource.ReIndexQuadTree();
      return true;
    }

    //go back to the original position
    public override void UnExecute() {
      // Positions were stored in the same order as _selectedGlyphs, so the index pairs them up.
      int i = 0;
      foreach (PointPosition position in _selectedGlyphsOriginalPosition) {
        _selectedGlyphs[i].Left = position.x;
        _selectedGlyphs[i++].Top = position.y;   
      }
      //update the quad tree
      _scenario.VisualItemSource.ReIndexQuadTree();
    }
    #endregion
  }
}
