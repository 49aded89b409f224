/*
 * Spaces selected glyphs evenly along one axis as an undoable command. The constructor sorts the
 * selection by Left or Top, builds a bounding box and saves each glyph's Left and Top in that same
 * order. Execute places the glyphs at equal steps from the box's start, and UnExecute restores the
 * saved positions by index.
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
  /// Distributes the glyphs evenly either horizontally or vertically
  /// </summary>
  [Serializable]
  public class DistributeGlyphCommand : VALRENOCommand {

    public enum DistributeType {
      Horizontal, Vertical
    }
    public struct PointPosition {
      public double x, y;
    }
    #region fields
    private Scenario _scenario;
    private List<Glyph> _selectedGlyphs;
    private List<PointPosition> _selectedGlyphsOriginalPosition = new List<PointPosition>();
    private Rect _boundingBox = Rect.Empty;
    private DistributeType _distributeType;
    #endregion

    #region constructor
    public DistributeGlyphCommand(Scenario scenario, DistributeType distrbuteType) {
      _name = "Distribute Command(s)";
      _scenario = scenario;
      _distributeType = distrbuteType;
      // Sorting keeps the glyphs in their current order along the axis, so the first one stays at
      // the near edge and the last lands on the far edge.
      _selectedGlyphs = (_distributeType == DistributeType.Horizontal) ? _scenario.SelectedGlyphs.OrderBy(glyph => glyph.Left).ToList<Glyph>() :
        _scenario.SelectedGlyphs.OrderBy(glyph => glyph.Top).ToList<Glyph>();

      //get the boundingbox of all the glyphs to be distributed
      foreach (Glyph glyph in _selectedGlyphs) {
        _boundingBox.Union(glyph.Bound);
        _selectedGlyphsOriginalPosition.Add(new PointPosition() { x = glyph.Left, y = glyph.Top });
      }
      if (!_boundingBox.IsEmpty) {
        // Removing 35 makes Right and Bottom the position of the last glyph's left or top edge
        // rather than its far edge.
        _boundingBox.Height -= 35;
        _boundingBox.Width -= 35;
      }
    }
    #endregion

    #region methods
    // distributes the glyph
    public override bool Execute() {
      //find distance between glyphs
      var offset = 0.0;
      // The gap is the shrunken extent over the number of intervals: three glyphs 35 wide at Left
      // 0, 50 and 200 give a box 235 wide, 200 after shrinking, so spacing is 100 and the glyphs
      // land at 0, 100 and 200.
      var spacing = (_distributeType == DistributeType.Horizontal) ? _boundingBox.Width / (_selectedGlyphs.Count - 1) : _boundingBox.Height / (_selectedGlyphs.Count - 1);

      //do distribution
      foreach (var glyph in _selectedGlyphs) {
        switch (_distributeType) {
          case DistributeType.Horizontal:
            glyph.Left = _boundingBox.Left + offset;
            break;
          case DistributeType.Vertical:
            glyph.Top = _boundingBox.Top + offset;
            break;
        }
        offset += spacing;
      }
      //update the quad tree
      _scenario.VisualItemSource.ReIndexQuadTree();
      return true;
    }

    //undo
    public override void UnExecute() {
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
