namespace VO3.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ThirdParty.Logger;
    using VO3.BusinessObjects;
    using VO3.Windows.COtthymo;

    /// <summary>
    /// Interaction logic for the BatchRunContinuous.xaml.
    /// </summary>
    public partial class BatchRunContinuous
    {
        /// <summary>
        ///  ViewModel.
        /// </summary>
        private BatchRunContinuousViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchRunContinuous"/> class.
        /// </summary>
       

        public BatchRunContinuous()
        {
            // The view model is created before InitializeComponent, so the grid's RunGroups
            // binding resolves at load.
            this.DataContext = _viewModel = new BatchRunContinuousViewModel();
            InitializeComponent();

            // This requires an active scenario view model, otherwise construction throws.
            this.Title = "Batch Run - " + VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.Name;
        }

        /// <summary>
        /// Executed when Run button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">a <see cref="RoutedEventArgs"/> that contains the arguments.</param>
        private void bnRun_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The error text is the view model's indexer result for the whole object, so it
                // includes the no-selection check.
                string error = _viewModel.Error;
                if (!string.IsNullOrWhiteSpace(error))
                {
                    MessageBox.Show(string.Format(Properties.Resources.VO3_E_FIXERRORS, error), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    var pb = new ProgressDialog { Owner = VO3Main.MainForm, IsCancellingEnabled = true };
                    // The simulation runs through the progress dialog before the graph refresh and
                    // save. An exception anywhere is logged, shown to the user and leaves the window open.
                    pb.RunWorkerThread(10, VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.RunSimulation);
                    VO3MainViewModel.Singleton.ObservedViewModel.RefreshGraph();
                    // Runs are saved here, because Window_Closed rejects every pending change once
                    // the window closes.
                    Project.ActiveProject.DBContext.SaveChanges();
                    DialogResult = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Executed when Close button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">a <see cref="RoutedEventArgs"/> that contains the arguments.</param>
        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close persists the grid edits before DialogResult closes the window, since the
                // Closed handler then discards anything unsaved.
                Project.ActiveProject.DBContext.SaveChanges();
                DialogResult = false;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // This runs on every close, including the title-bar button, so edits not saved by
                // Run or Close are rolled back.
                VO3.BusinessObjects.Project.ActiveProject.DBContext.RejectChanges();
                VO3.BusinessObjects.Scenario.ActiveScenario.ScenarioRuns.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
    }
}
