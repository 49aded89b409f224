using System.Windows;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for TemperatureViewer.xaml
    /// </summary>
    public partial class TemperatureViewer : Window
    {
        /// <summary>
        /// The record is both the binding context and the object shown in the property grid.
        /// </summary>
        public TemperatureViewer(Temperature temperature)
        {
            InitializeComponent();
            this.DataContext = temperature;
            _propertyGrid.SelectedObject = temperature;
        }
    }
}
