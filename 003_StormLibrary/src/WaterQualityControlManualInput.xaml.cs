/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout and adds
 * no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for WaterQualityControlManualInput.xaml
    /// </summary>
    public partial class WaterQualityControlManualInput : UserControl
    {
        public WaterQualityControlManualInput()
        {
            InitializeComponent();
        }
    }
}
