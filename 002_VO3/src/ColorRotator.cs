using System.Drawing;

namespace VALRENO.Common
{
    /// <summary>
    /// Hands out plot colours in a fixed order, so that curves drawn one after another differ.
    /// After the last colour the order starts again from the first.
    /// </summary>
    public static class ColorRotator
    {
        private static readonly Color[] _colors =
        {
            Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown,
            Color.Magenta, Color.DarkCyan, Color.Olive, Color.Navy, Color.Maroon, Color.Teal
        };

        private static int _colorIndex;

        /// <summary>
        /// Starts the order again, so the next colour is the first one.
        /// </summary>
        public static void ResetColorIndex()
        {
            _colorIndex = 0;
        }

        public static Color GetNextColor()
        {
            Color color = _colors[_colorIndex % _colors.Length];
            _colorIndex = (_colorIndex + 1) % _colors.Length;
            return color;
        }
    }
}
