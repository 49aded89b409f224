/*
 * Window that edits a copy of the current project's continuous engine parameters through its view
 * model and writes them back to the project only when OK is pressed.
 */
namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// Interaction logic for SimulationEngineEditor.xaml
    /// </summary>
    public partial class SimulationEngineEditor : System.Windows.Window
    {
        SimulationEngineEditorViewModel _viewModel;
        public SimulationEngineEditor()
        {
            // The view model is set as DataContext before InitializeComponent, so XAML bindings
            // find it from the start.
            _viewModel = new SimulationEngineEditorViewModel();
            this.DataContext = _viewModel;
            InitializeComponent();
        }

        private void _btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel.SaveChanges();
            this.Close();
        }
    }
}
