using System.Windows;
using System.Windows.Controls;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DesignStormIDFControl.xaml
    /// </summary>
    public partial class DesignStormIDFControl : UserControl
    {
        public DesignStormIDFControl()
        {
            // Only loads its XAML.
            InitializeComponent();
        }
    }
}
