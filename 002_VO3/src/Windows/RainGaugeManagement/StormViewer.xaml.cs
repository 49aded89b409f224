/*
 * Window that shows one storm, both through data binding and in a property grid.
 */
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for StormViewer.xaml
    /// </summary>
    public partial class StormViewer : Window
    {
        public StormViewer(Storm storm)
        {
            InitializeComponent();
            this.DataContext = storm;
            _propertyGrid.SelectedObject = storm;

        }


    }
}
