using System.Windows;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for ContinuousStormViewer.xaml
    /// </summary>
    public partial class ContinuousStormViewer : Window
    {
        /// <summary>
        /// The record is both the binding context and the object shown in the property grid.
        /// </summary>
        public ContinuousStormViewer(Storm storm)
        {
            InitializeComponent();
            this.DataContext = storm;
            _propertyGrid.SelectedObject = storm;
        }
    }
}
