/*
 * Labels the sinusoidal seasonal parameter as a snow melt temperature in °C. The base stores the
 * bounds and the minimum month, swapping the bounds if reversed.
 */
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public class SnowMeltTemperature : SinusoidalParameter
  {
    public SnowMeltTemperature(double min, double max, int minMonth)
      : base(min, max, minMonth)
    {
    }

    public override string Name
    {
      get { return "Snow Melt Temperature"; }
    }

    public override string Unit
    {
      get { return "°C"; }
    }
  }
}
