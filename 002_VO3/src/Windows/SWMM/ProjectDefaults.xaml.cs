using VALRENO;
using VALRENO.Common;
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// Interaction logic for ProjectDefaults.xaml
    /// </summary>
    public partial class ProjectDefaults : Window
    {
        #region Members

        private ProjectDefaultsViewModel _viewModel;

        #endregion

        #region Properties

        public ProjectDefaultsViewModel ViewModel { get { return _viewModel; } } 
        
        #endregion

        #region Constructors

        public ProjectDefaults(Scenario scenario)
        {
            _viewModel = new ProjectDefaultsViewModel(scenario);
            InitializeComponent();
#if SWMM
            _pgIdLabels.SelectedObject= _viewModel.DefaultValues.DefaultIDPrefix;
            _pgSubcatchments.SelectedObject = _viewModel.DefaultValues.DefaultSubcatchmentValues;
            _pgNodesLinks.SelectedObject = _viewModel.DefaultValues.DefaultNodesLinksValues;
#endif
        }

        #endregion

        #region Events

        private void Import_Click(object sender, RoutedEventArgs e)
        {
#if SWMM
            _viewModel.ImportExecute();
            _pgIdLabels.SelectedObject = _viewModel.DefaultValues.DefaultIDPrefix;
            _pgSubcatchments.SelectedObject = _viewModel.DefaultValues.DefaultSubcatchmentValues;
            _pgNodesLinks.SelectedObject = _viewModel.DefaultValues.DefaultNodesLinksValues;
#endif
        }

        #endregion
    }
}
