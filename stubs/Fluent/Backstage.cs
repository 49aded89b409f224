// Stands in for Fluent Ribbon's backstage (the application menu) and its gallery: a content
// control holding a tab control of BackstageTabItems; a Gallery is a ListBox.
using System.Windows.Controls;

namespace Fluent
{
    public class Backstage : ContentControl
    {
    }

    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }
    }

    public class BackstageTabItem : TabItem
    {
    }

    public class Gallery : ListBox
    {
    }
}
