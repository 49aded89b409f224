/*
 * Labels the sinusoidal seasonal parameter as the snow pack maximum relative dry density in
 * vol/vol. The base stores the bounds and the minimum month, swapping the bounds if reversed.
 */
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class SnowPackMaxRelativeDryDensity : SinusoidalParameter
  {
    public SnowPackMaxRelativeDryDensity(double min, double max, int minMonth)
      : base(min, max, minMonth)
    {
    }

    public override string Name
    {
      get { return "Snow Pack Max. Rel. Dry Density"; }
    }

    public override string Unit
    {
      get { return "vol/vol"; }
    }
  }
}
