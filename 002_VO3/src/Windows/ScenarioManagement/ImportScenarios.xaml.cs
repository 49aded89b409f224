/*
 * Lists every scenario found in another project file so the user can tick which ones to import.
 * The constructor opens that project before InitializeComponent, so ImportOptions is already
 * filled when the bindings read it. Every option starts included, and Import closes the window
 * with a true result so the caller can read the choices back from ImportOptions.
 */
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.Windows.ScenarioManagement
{
    /// <summary>
    /// Interaction logic for ImportScenarios.xaml
    /// </summary>
    public partial class ImportScenarios : Window
    {
        #region constructors ----------------------------------------------------------------------
        public IList<ImportOption> ImportOptions { get; private set; }
        public ImportScenarios(string filePath) 
        {
            try
            {
                SetImportOptions(filePath);
                InitializeComponent();
            }
            catch (System.Exception ex)
            {
                // Exceptions from opening the project or building the window are logged at debug
                // level and rethrown.
                Logger.Log.Debug(ex);
                throw;
            }
        }
        private void bnImport_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }
        #endregion

        #region methods ---------------------------------------------------------------------------
        // initialize method to set the ImportOptions collection to veiw all of the available scenarios in file
        public void SetImportOptions(string projectFilePath)
        {
            Project project = Project.Open(projectFilePath, false, false);
            // Existing options are cleared first, so calling this again with another file replaces
            // the list instead of adding to it.
            if (ImportOptions == null) ImportOptions = new List<ImportOption>();
            ImportOptions.Clear();
            foreach (var scenario in project.Scenarios)
            {
                ImportOptions.Add(new ImportOption(scenario));
            }
        }
        #endregion
    }

    /// <summary>
    /// Pairs a scenario with an Include flag that starts true. Name reads straight through to
    /// Scenario, so it needs a scenario to be set.
    /// </summary>
    public class ImportOption
    {
        public Scenario Scenario { get; set; }
        public string Name => Scenario.Name;
        public bool Include { get; set; }
        public ImportOption(Scenario scenario)
        {
            this.Scenario = scenario;
            this.Include = true;
        }
    }
}
