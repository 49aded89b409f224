/*
 * Holds the two initial-abstraction settings for the engine: a pervious infiltration ratio,
 * default 0, and an indirectly connected runoff ratio, default 1. Each setter records the change
 * and raises a notification. GenerateParameters rebuilds the inherited Parameters list from these
 * two values under the keys PERINFR and ZIMP.
 */
using System.Linq;
using VALRENO;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class InitialAbstractionParameters : EngineParameters
  {
    [DataMember]
    private decimal _perviousInfiltrationRatio;
    [DisplayName("IA Pervious Infiltration Ratio (0 - 1)")]
    [Description("Infiltration from the intital abstraction in pervious area could be simulated by giving this ratio. " +
      "The default value is 0, i.e. no infiltration occurs.")]
    public decimal PerviousInfiltrationRatio
    {
      get
      {
        return _perviousInfiltrationRatio;
      }
      set
      {
        // Nothing here limits the value to the 0 to 1 range given in the display name.
        SetModified(this, "PerviousInfiltrationRatio", _perviousInfiltrationRatio, value);
        _perviousInfiltrationRatio = value;
        OnPropertyChanged("PerviousInfiltrationRatio");
      }
    }

    [DataMember]
    private decimal _indrectlyConnectedRunoffRatio = 1.0M;
    [DisplayName("Indrectly Connected Runoff Contribution Ratio (0 - 1)")]
    [Description("Part of the excess rainfall generated in the indirectly-connected impervious area may be lost when tranfered " +
      "to the pervious area. The loss could be simulated using the given ratio. The default value is 1, where the loss is 0.")]
    public decimal IndrectlyConnectedRunoffRatio
    {
      get
      {
        return _indrectlyConnectedRunoffRatio;
      }
      set
      {
        SetModified(this, "IndrectlyConnectedRunoffRatio", _indrectlyConnectedRunoffRatio, value);
        _indrectlyConnectedRunoffRatio = value;
        OnPropertyChanged("IndrectlyConnectedRunoffRatio");
      }
    }

    public override float[] GenerateParameters()
    {
      // Both Parameters and Builder are cleared so that repeated calls start empty. The result is
      // exactly what the two ProcessProperty calls add, in this order.
      Parameters.Clear();
      Builder.Clear();
      ProcessProperty("PERINFR", PerviousInfiltrationRatio);
      ProcessProperty("ZIMP", IndrectlyConnectedRunoffRatio);

      return Parameters.ToArray();
    }
  }
}
