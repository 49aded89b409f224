/*
 * Adds one glyph to a scenario as an undoable command: Execute adds it and UnExecute deletes the
 * same instance.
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
using System.Windows.Threading;
using System.Security;
using ThirdParty.Logger;

namespace VO3.BusinessObjects {
  /// <summary>
  /// Inserts glyph into document
  /// </summary>
  [Serializable]
  public class InsertGlyphCommand : VALRENOCommand {
    #region fields
    private Glyph _glyph;
    private Scenario _scenario;
    #endregion

    #region constructor
    public InsertGlyphCommand(Scenario scenario, Glyph glyph) {
      _name = "Add Command";
      _scenario = scenario;
      _glyph = glyph;
    }
    #endregion

    // inserts new glyph
    public override bool Execute() {
      // The command succeeds exactly when the scenario's add reports success.
      return _scenario.GlyphAdd(_glyph);
    }

    // removes glyph
    public override void UnExecute() {
      // Deletes the very glyph instance that Execute added, so a redo adds that same instance
      // again rather than a new one.
      _scenario.GlyphDelete(_glyph);
    }
  }
}
