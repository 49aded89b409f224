using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using VALRENO.Common;
using VALRENO;
using ThirdParty.Logger;
using VO3.MetaDrawHelper;
using System.Net.Mail;
using GIS.BusinessObjects;
using VO3.BusinessObjects;
using System.Security;



namespace VO3.BusinessObjects {
  /// <summary> paste glyphs and related connectors to the current scenario
  /// </summary>
  [Serializable]
  public class PasteGlyphCommand : VALRENOCommand{

    #region fields
    // reference to the scenario where the glyph(s) will paste
    private Scenario _scenario;
    // collection of cloned glyphs to paste
    private Dictionary<Glyph, List<Glyph>> _glyphConnectionCollection;
    // storage for cloned glyphs
    private Dictionary<Glyph, Glyph> _clonedGlyphCollection;
    // the point where the glyphs will be paste
    private Point _point;
    private int _offset;
    #endregion

    #region constructor
    /// <summary>information enough to paste glyphs and connectors to the current scenario
    /// 
    /// <para>glyphConnectionCollection and point parameters must come directly from the call to 
    /// Scenario.GlyphCopy as the dictionary key values for the.  glyphConnectionCollection
    ///  and Scenario.GlyphPaste are depended of the same references.
    /// </para>
    /// </summary>
    ///   
    /// <param name="scenario">scenario to paste glyphs with connectors</param>
    /// <param name="glyphConnectionCollection">parameter comes from Scenario.GlyphCopy</param>
    /// <param name="point">parameter comes from Scenario.GlyphCopy</param>
    public PasteGlyphCommand(Scenario scenario, Dictionary<Glyph, List<Glyph>> glyphConnectionCollection, Point point) {
      _name = "Paste Command(s)";
      _scenario = scenario;
      _glyphConnectionCollection = glyphConnectionCollection;
      _point = point;
    }
    #endregion

    #region methods
    // to paste glyph(s) and connector(s), it requires clone and then paste
    public override bool Execute() {
      // cloning the glyphs only once
      if (_clonedGlyphCollection == null)
        _clonedGlyphCollection = _scenario.GlyphPasteCreateClonedCollection(_glyphConnectionCollection, _point);
      // After pasting, only the pasted glyphs are left selected.
      _scenario.ClearSelectedGlyphs();
      _scenario.GlyphPaste(_glyphConnectionCollection, _clonedGlyphCollection);  // the clones are paste
      foreach (var glyph in _clonedGlyphCollection.Values)
        glyph.IsSelected = true;
      return true;

    }

    public override void UnExecute() {
      // Only the clones are removed; the copied originals remain untouched.
      _scenario.GlyphDelete(_clonedGlyphCollection.Values);
    }
    #endregion
  }
}
