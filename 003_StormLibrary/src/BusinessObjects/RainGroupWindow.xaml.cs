/*
 * Dialog for choosing where a set of storms goes: an existing rain group, a new named group, or a
 * new automatic group. The constructor decides which radio options are enabled and checked, based
 * on the project's groups and storm types. Once OK sets DialogResult to true, the caller reads the
 * choice through the read-only properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Interaction logic for RainGroupWindow.xaml
    /// </summary>
    public partial class RainGroupWindow : Window
    {
        public RainGroupWindow(Project project, List<IStorm> storms)
        {
            InitializeComponent();
            // With no rain groups, the existing-group option is disabled and no view model is
            // assigned. Otherwise the first group is preselected.
            if (project.RainGroups.Count == 0)
            {
                rdbExistingRainGroup.IsEnabled = false;
                cmbExistingRainGroup.IsEnabled = false;
            }
            else
            {
                DataContext = new RainGroupWindowViewModel(project);
                cmbExistingRainGroup.SelectedItem = project.RainGroups[0];
            }


            if (storms != null)
            {
                // Appends the storm count to the title; for example, 3 storms gives " 3
                // hyetographs".
                Title += $" {storms.Count} hyetographs";
            }
            // if it is an event (Otthymo) project, disable this automatic option whenever there is a user defined storm
            if (project.Type == ProjectType.Otthymo && storms != null && storms.OfType<DesignStorm>().Count() != storms.Count())
            {
                rdbNewRainGroupAutomatic.IsEnabled = false;
                // Moves the selection off the disabled automatic option: to the existing group
                // when the project has one, otherwise to a new group.
                rdbExistingRainGroup.IsChecked = project.RainGroups.Count > 0;
                rdbNewRainGroup.IsChecked = project.RainGroups.Count == 0;
            }
        }

        public RainGroup RainGroup => cmbExistingRainGroup.SelectedItem as RainGroup;
        public string NewRainGroupName => txtNewGroupName.Text;
        public bool IsCreateNewRainGroup => rdbNewRainGroup.IsChecked == true;
        public bool IsCreateNewRainGroupAutomatic => rdbNewRainGroupAutomatic.IsChecked == true;

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Only a new named group is checked for a name; the automatic and existing choices
            // close without validation.
            if (IsCreateNewRainGroup && string.IsNullOrEmpty(NewRainGroupName))
            {
               System.Windows.Forms.MessageBox.Show("Please give a name to the new rain group.", "Add to Model", 
                   System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
