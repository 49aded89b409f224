/*
 * Dialog that asks its view model to clone a scenario and hands the result to the caller through
 * ClonedScenario.
 */
namespace VO3.Windows.ScenarioManagement
{
    using System.Windows;

    using VO3.BusinessObjects;

    /// <summary>
    /// Interaction logic for DuplicateScenario.xaml
    /// </summary>
    public partial class DuplicateScenario : Window
    {
        private DuplicateScenarioViewModel _viewModel;

        public Scenario ClonedScenario { get; set; }

        public DuplicateScenario(Scenario scenario)
        {
            DataContext = this._viewModel = new DuplicateScenarioViewModel(scenario);

            InitializeComponent();
        }
        
        private void bnDuplicate_Click(object sender, RoutedEventArgs e)
        { 
            this.ClonedScenario = this._viewModel.Clone();
            if (this.ClonedScenario != null)
            {
                // Setting DialogResult closes a window shown with ShowDialog; the caller then
                // reads ClonedScenario.
                this.DialogResult = true;
            }
            else
            {
                // A null clone means the copy failed or was not saved. The dialog stays open so
                // the user can try again.
                MessageBox.Show(
                VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_E_DUPLICATESCENARIO,
                VO3.Properties.Resources.PROJECTMANAGERVIEWMODEL_DUPLICATESCENARIO,
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK);
            }
        }
    }
}
