// Stands in for Fluent Ribbon's RibbonWindow: the window that hosts a ribbon; a plain Window.
using System.Windows;

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }
}
