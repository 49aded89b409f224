/*
 * Hosts the options dialog over an OptionsViewModel, which edits the shared Settings object in a
 * BeginEdit/EndEdit session opened in the constructor. OK saves only when the view model reports
 * no validation error. Every close, including the one after saving, calls CancelEdit.
 */
namespace VO3.Windows
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;

    using VO3.BusinessObjects;

    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : Window
    {
        private OptionsViewModel _viewModel;

        /// <summary>
        /// Gets the collection of project types that are allowed to be used.
        /// </summary>
        public ObservableCollection<ProjectType> AvailableProjectTypes
        {
            get
            {
                // Built anew on each read from the current permissions. One permission adds two
                // project types, so the list holds between zero and four entries.
                ObservableCollection<ProjectType> availableProjectTypes = new ObservableCollection<ProjectType>();
                if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsOtthymo))
                {
                    availableProjectTypes.Add(ProjectType.Otthymo);
                    availableProjectTypes.Add(ProjectType.OtthymoQ2O);
                }

                if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsQualhymo))
                {
                    availableProjectTypes.Add(ProjectType.Qualhymo);
                }

                if (VHPermission.Singleton.HasPermission(VHPermission.ObjectsSWMM))
                {
                    availableProjectTypes.Add(ProjectType.SWMM);
                }

                return availableProjectTypes;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        public Options(Project currentProject)
        {
            this._viewModel = new OptionsViewModel(Settings.Singleton, currentProject);
            this._viewModel.BeginEdit();
            DataContext = this._viewModel;
            // The combo box is filled after InitializeComponent, which creates the named element
            // it refers to.
            InitializeComponent();     
            this._cbProjectTypes.ItemsSource = this.AvailableProjectTypes;   
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            string error = this._viewModel.Error;
            // Any non-empty Error text blocks saving: the message is shown and the dialog stays
            // open for correction.
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, "Error", MessageBoxButton.OK);
                return;
            }
            else
            {
                this._viewModel.EndEditAndSave();
                this.Close();
            }
        }

        private void Option_Closing(object sender, CancelEventArgs e)
        {
            this._viewModel.CancelEdit();
        }        
    }
}
