namespace System
{
    /// <summary>
    /// Rounding to a whole number, callable as area.Round(mode).
    /// </summary>
    public static class MathExtensions
    {
        public static decimal Round(this decimal value, MidpointRounding mode)
        {
            return Math.Round(value, mode);
        }

        public static double Round(this double value, MidpointRounding mode)
        {
            return Math.Round(value, mode);
        }
    }
}
