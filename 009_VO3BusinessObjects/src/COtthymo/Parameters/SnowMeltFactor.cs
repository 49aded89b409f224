/*
 * Labels the sinusoidal seasonal parameter as a snow melt factor in mm/(day.°C). The base stores
 * the bounds and the minimum month, swapping the bounds if reversed.
 */
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class SnowMeltFactor : SinusoidalParameter
  {
    public SnowMeltFactor(double min, double max, int minMonth)
      : base(min, max, minMonth)
    {
    }

    public override string Name
    {
      get { return "Snow Melt Factor"; }
    }

    public override string Unit
    {
      get { return "mm/(day.°C)"; }
    }
  }
}
