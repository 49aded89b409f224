using System.Windows;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for EvaporationViewer.xaml
    /// </summary>
    public partial class EvaporationViewer : Window
    {
        /// <summary>
        /// The record is both the binding context and the object shown in the property grid.
        /// </summary>
        public EvaporationViewer(Evaporation evaporation)
        {
            InitializeComponent();
            this.DataContext = evaporation;
            _propertyGrid.SelectedObject = evaporation;
        }
    }
}
