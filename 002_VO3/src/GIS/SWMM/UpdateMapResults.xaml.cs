using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;
using VO3.GIS.SWMM;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for UpdateMapResults.xaml
    /// </summary>
    public partial class UpdateMapResults : Window
    {
        #region Properties

        private static UpdateMapResultsViewModel _viewModel;

        #endregion
        #region Constructors

        public UpdateMapResults(Scenario scenario, IRun run = null)
        {
            InitializeComponent();
            // The view model is static, so it is shared by every instance of this dialog and keeps
            // its state between openings.
            _viewModel = _viewModel ?? new UpdateMapResultsViewModel();
            // Takes the scenario passed in. It is null when that scenario is not a SWMM scenario.
            _viewModel.Scenario = scenario as ScenarioSWMM;
            _viewModel.SelectedRun = run;
            DataContext = _viewModel;
        }

        #endregion

        #region Event Handlers

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open when the update reports failure.
            if(_viewModel.UpdateMapResults())
                DialogResult = true;
        }

        #endregion
    }
}
