using System.Windows;

namespace VALRENO.Common
{
    /// <summary>
    /// An object drawn on the graph canvas: its place, its bounds, and whether it is shown and selected.
    /// </summary>
    public interface IVisualObject
    {
        double Left { get; }

        double Top { get; }

        Rect Bound { get; }

        bool IsVisible { get; }

        bool IsSelected { get; set; }

        bool Flash { get; set; }
    }
}
