/*
 * Code-behind for a WPF user control; the constructor only loads its XAML layout, with no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for IDFCurveDesignStormControl.xaml
    /// </summary>
    public partial class IDFCurveDesignStormControl : UserControl
    {
        public IDFCurveDesignStormControl()
        {
            InitializeComponent();
        }
    }
}
