using StormLibrary.BusinessObjects;
using System.Windows;
using System.Windows.Controls;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for WaterQualityControl.xaml
    /// </summary>
    public partial class WaterQualityControl : UserControl
    {
        /// <summary>
        /// Code-behind for a WPF user control whose constructor only loads its XAML layout through
        /// InitializeComponent.
        /// </summary>
        public WaterQualityControl()
        {
            InitializeComponent();
        }
    }
}
