// Stands in for Fluent Ribbon's Ribbon: a tab control of RibbonTabItems; the Menu (the backstage)
// is shown as the first tab, and the contextual groups are kept for the tabs to name.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    public class Ribbon : TabControl
    {
        private TabItem _menuTab;

        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            "Menu", typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null, MenuChanged));

        public Ribbon()
        {
            ContextualGroups = new ObservableCollection<RibbonContextualTabGroup>();
        }

        /// <summary>The application menu, shown on the first tab.</summary>
        public UIElement Menu
        {
            get { return (UIElement)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public ObservableCollection<RibbonContextualTabGroup> ContextualGroups { get; set; }

        private static void MenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ribbon = (Ribbon)d;
            if (ribbon._menuTab == null)
            {
                ribbon._menuTab = new TabItem { Header = "File" };
                ribbon.Items.Insert(0, ribbon._menuTab);
            }
            ribbon._menuTab.Content = e.NewValue;
        }
    }

    /// <summary>A group of contextual tabs (header and visibility).</summary>
    public class RibbonContextualTabGroup : Control
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(string), typeof(RibbonContextualTabGroup));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
