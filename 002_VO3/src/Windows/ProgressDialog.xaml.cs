using System.ComponentModel;
using System.Windows;

namespace VO3
{
    /// <summary>
    /// Modal window that runs a job on a BackgroundWorker and shows the progress it reports (the
    /// percentage and, as user state, the step it is at). It closes when the job ends.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        private BackgroundWorker _worker;

        /// <summary>
        /// Whether the Cancel button is offered; cancelling asks the job to stop through
        /// CancellationPending.
        /// </summary>
        public bool IsCancellingEnabled { get; set; }

        public ProgressDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the job with the given argument and shows this window until it has finished.
        /// Returns the job's result, or null when it was cancelled or failed.
        /// </summary>
        public object RunWorkerThread(object argument, DoWorkEventHandler workHandler)
        {
            object result = null;
            _bnCancel.Visibility = IsCancellingEnabled ? Visibility.Visible : Visibility.Collapsed;

            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = IsCancellingEnabled };
            _worker.DoWork += workHandler;
            _worker.ProgressChanged += (s, e) =>
            {
                _progressBar.Value = e.ProgressPercentage;
                if (e.UserState != null)
                {
                    _txtStatus.Text = e.UserState.ToString();
                }
            };
            _worker.RunWorkerCompleted += (s, e) =>
            {
                if (!e.Cancelled && e.Error == null)
                {
                    result = e.Result;
                }
                Close();
            };
            Loaded += (s, e) => _worker.RunWorkerAsync(argument);
            ShowDialog();
            return result;
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_worker != null && _worker.IsBusy)
            {
                _bnCancel.IsEnabled = false;
                _worker.CancelAsync();
            }
        }
    }
}
