using System.Windows;
using System.Windows.Controls;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DesignStormControl.xaml
    /// </summary>
    public partial class DesignStormControl : UserControl
    {
        public DesignStormControl()
        {
            // Only loads its XAML.
            InitializeComponent();
        }
    }
}
