/*
 * Dialog that checks a run group for errors and, when there are none, saves pending database
 * changes and runs the group through the SWMM wrapper on a background task. IsBusy is raised for
 * the run and lowered in a continuation on the UI thread. That continuation then either reports a
 * failure or closes the dialog with a true result. Closing the window by any route rejects unsaved
 * database changes and disposes the view model.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.Properties;
using VO3.Wrapper;
using ThirdParty.Logger;
using System.Collections.Generic;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Interaction logic for SWMRunEditor.xaml
    /// </summary>
    public partial class SWMRunEditor : Window
    {
        #region Members

        private SWMRunEditorViewModel _viewModel;
        #endregion

        #region Constructors

        public SWMRunEditor(RunGroup runGroup)
        {
            // The same view model serves as the DataContext for bindings and as the field the
            // handlers read.
            this.DataContext = _viewModel = new SWMRunEditorViewModel(runGroup);

            InitializeComponent();
        }


        #endregion

        #region Events

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // An empty or null error string lets the run go ahead.
                string errMsg = _viewModel.RunGroup.Error;

                // No errors, run the simulation and close the dialog.
                if (String.IsNullOrEmpty(errMsg))
                {
                    // Saving first means the edits survive the RejectChanges call in
                    // Window_Closing.
                    Project.ActiveProject.DBContext.SaveChanges();

                    VO3.Wrapper.SWMM wrapper = new Wrapper.SWMM();

                    var dispatcher = Dispatcher;

                    _viewModel.IsBusy = true;
                    // Captured here, on the UI thread, and passed to the wrapper's Run call.
                    var mainContext = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();

                    Task.Factory.StartNew(() =>
                        {
                            // Run takes a list, so the single run group is wrapped in a one-item
                            // list.
                            List<BusinessObjects.Data.RunGroup> lrunGroup = new List<BusinessObjects.Data.RunGroup>();
                            lrunGroup.Add(_viewModel.RunGroup);
                            wrapper.Run(lrunGroup, mainContext);

                        }).ContinueWith((value) =>
                            {
                                // This continuation is scheduled on the UI thread and runs whether
                                // or not the task faulted, so it can reset IsBusy, show a message
                                // and set DialogResult.
                                _viewModel.IsBusy = false;
                                if (value.IsFaulted)
                                {
                                    Logger.Log.Debug(value.Exception);
                                    // The base exception's message is shown rather than that of
                                    // the AggregateException wrapping it.
                                    MessageBox.Show(value.Exception.GetBaseException().Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                                DialogResult = true;
                            }, TaskScheduler.FromCurrentSynchronizationContext());

                    return;
                    }
                    else
                    {
                    // The errors are appended after the resource prefix, and the dialog stays open
                    // so they can be corrected.
                    MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + errMsg, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
            }
            catch (Exception ex) { Logger.Log.Debug(ex); }

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel
            DialogResult = false;
        }
        private void GetStormDatesButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RunGroup.SetStartEndDateFromStorm();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including after a successful run, so only changes saved before
            // this point survive.
            Project.ActiveProject.DBContext.RejectChanges();
            _viewModel.Dispose();
        }
        #endregion
    }
}
