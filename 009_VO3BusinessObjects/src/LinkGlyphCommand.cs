/*
 * Connects a source glyph to a sink glyph as an undoable command: Execute adds the link and
 * UnExecute deletes it.
 */
using System;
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
  /// Allows glyphs to be connected
  /// </summary>
  [Serializable]
  public class LinkGlyphCommand : VALRENOCommand {
    #region fields
    private Scenario _scenario;
    private Glyph _sourceGlyph;
    private Glyph _sinkGlyph;
    #endregion
    #region constructor
    public LinkGlyphCommand (Scenario scenario, Glyph sourceGlyph, Glyph sinkGlyph) {
      _name = "Link Commands";
      _scenario = scenario;
      _sourceGlyph = sourceGlyph;
      _sinkGlyph = sinkGlyph;
    }
    #endregion

    #region methods
    //links an input and output
    public override bool Execute () {
      // Success is whatever the source glyph's AddLink returns; false is passed as its second
      // argument, while the delete command restores links with true.
      return _sourceGlyph.AddLink(_sinkGlyph, false);
    }

    //removes link between one another
    public override void UnExecute () {
      // Removes only the source-to-sink link this command made.
      _sourceGlyph.DeleteLink(_sinkGlyph);
    }
    #endregion
  }
}
