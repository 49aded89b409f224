/*
 * Base class for engine parameter groups: a Glyph whose name, NHYD and comment properties pass
 * straight to the base. Browsable(false) hides them from the property grid, so the grid shows only
 * the subclass's own settings.
 */
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class EngineParameters : Glyph
  {
    [Browsable(false)]
    public override string NHYD
    {
      get { return base.NHYD; }
      set { base.NHYD = value; }
    }

    [Browsable(false)]
    public override string Name
    {
      get { return base.Name; }
      set { base.Name = value; }
    }

    [Browsable(false)]
    public override string Comments
    {
      get { return base.Comments; }
      set { base.Comments = value; }
    }

    [Browsable(false)]
    public override string Comments2
    {
      get { return base.Comments2; }
      set { base.Comments2 = value; }
    }

    [Browsable(false)]
    public override string Comments3
    {
      get { return base.Comments3; }
      set { base.Comments3 = value; }
    }
  }
}
