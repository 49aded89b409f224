using System.Windows.Controls;
using System.Windows;

namespace VO3.Windows.Qualhymo
{
    /// <summary>
    /// Interaction logic for SimulationEngineEditor.xaml
    /// </summary>
    public partial class SimulationEngineEditor : Window
    {
        /// <summary>
        /// The mini-viewModel for this window.
        /// </summary>
        SimulationEngineEditorViewModel _viewModel;

        /// <summary>
        /// Creates a new <see cref="SimulationEngineEditor"/>.
        /// </summary>
        public SimulationEngineEditor()
        {
            // The view model exists before InitializeComponent so bindings resolve against it as
            // soon as the XAML loads.
            this._viewModel = new SimulationEngineEditorViewModel();
            this.DataContext = this._viewModel;

            this.InitializeComponent();
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Edits go to a cloned Start and only reach the scenario here; closing any other way
            // discards them.
            this._viewModel.SaveChanges();            
            this.Close();
        }
    }
}
