namespace VO3.Windows
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using VALRENO;


    /// <summary>
    /// Interaction logic for History.xaml
    /// </summary>
    public partial class History : Window
    {
        HistoryViewModel _historyViewModel;

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="History"/> class.
        /// </summary>
        public History()
        {
            // The DataContext is assigned before InitializeComponent so the list bindings resolve
            // on load.
            DataContext = _historyViewModel = new HistoryViewModel();

            InitializeComponent();
            // Subscribing to the main view model keeps the history lists following whichever
            // scenario is current.
            VO3MainViewModel.Singleton.PropertyChanged += VO3MainViewModel_PropertyChanged;
            // This assumes a current scenario exists when the window opens.
            this._historyViewModel.ActiveUndoRedo = VO3MainViewModel.Singleton.CurrentScenario.UndoRedo;
        }

        private void VO3MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentScenario")
            {
                // When no scenario exists the lists are unbound by setting null.
                this._historyViewModel.ActiveUndoRedo = VO3MainViewModel.Singleton.ScenarioExists ? VO3MainViewModel.Singleton.CurrentScenario.UndoRedo : null;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Undoes to the selected command, keeping the scroll position.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void UndoListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {                        
            // Undoing rebuilds both lists, which resets the scroll position, so the offset is
            // saved and restored around the call.
            double offset = this._scrollViewer.ContentVerticalOffset;
            _historyViewModel.UndoToSelectedCommand();
            
            _scrollViewer.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// Redoes to the selected command, keeping the scroll position.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void RedoListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {          
            // The offset is saved so the view stays in place after the redo reshapes the lists.
            double offset = this._scrollViewer.ContentVerticalOffset;
            _historyViewModel.RedoToSelectedCommand();
            _scrollViewer.ScrollToVerticalOffset(offset);
        }
        #endregion
    }
}
