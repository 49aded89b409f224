/*
 * Builds a scenario comparison from the dialog and adds it to the active project. The button
 * handler copies the name box text, the selected glyph's name and the selected variable. It then
 * stores one scenario-name/run-name pair for each selected run wrapper, in selection order. On
 * success it shows a message and closes. An exception is shown in an error box and the window
 * stays open, and a failure before the add leaves the project unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VO3.BusinessObjects;
using VO3.Properties;

namespace VO3.Windows.COtthymo
{
    /// <summary>
    /// Interaction logic for NewScenarioComparison.xaml
    /// </summary>
    public partial class NewScenarioComparison : Window
    {        
        private ScenarioComparisonViewModel _viewModel;

        /// <summary>
        /// Default constructor that creates a new view model for the _viewModel object.
        /// </summary>
        public NewScenarioComparison()
        {
            InitializeComponent();            
            _viewModel = new ScenarioComparisonViewModel(null);
            // Bindings in the window resolve against this view model, which also supplies the
            // selections read on save.
            DataContext = _viewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {             
                List<ScenarioRunWrapper> compareList = this._viewModel.SelectedScenarioRuns;

                ScenarioComparisons comparison = new ScenarioComparisons();

                comparison.Name = ScenarioComparisonName.Text;
                // If no glyph is selected this throws, and the catch below reports it.
                comparison.Command = _viewModel.SelectedGlyph.Name;
                comparison.SelectVariable = _viewModel.SelectVariable;
                comparison.ScenarioRun = new List<ScenarioRun>();

                foreach (ScenarioRunWrapper wrapper in compareList)
                {
                    ScenarioRun scenarioRun = new ScenarioRun();

                    // Runs are stored by name, not by reference.
                    scenarioRun.ScenarioName = wrapper.Scenario.Name.ToString();
                    scenarioRun.RunName = wrapper.Run.Name.ToString();

                    comparison.ScenarioRun.Add(scenarioRun);

                }

                // Nothing is written to the project before this line, so earlier failures add no
                // partial comparison.
                Project.ActiveProject.ScenarioComparisons.Add(comparison); 
                
                MessageBox.Show("Scenario comparsion is saved to project. It could be found in the Project Manager",
                    Properties.Resources.VO3_MESSAGE_S_SAVE, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);

                // Close this window since we've completed our task of getting Scenario information.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, VO3.Properties.Resources.SCENARIOCOMPARISON_SAVEERROR, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
    }
}
