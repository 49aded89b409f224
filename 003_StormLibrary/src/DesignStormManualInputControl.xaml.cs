/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout through
 * InitializeComponent and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DesignStormManualInputControl.xaml
    /// </summary>
    public partial class DesignStormManualInputControl : UserControl
    {
        public DesignStormManualInputControl()
        {
            InitializeComponent();
        }
    }
}
