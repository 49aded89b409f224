/*
 * Shows the land-use entries of one water quality record in a window. The constructor builds the
 * view model, which wraps the record's WaterQualityLandUse collection in a ListCollectionView, and
 * sets it as DataContext before InitializeComponent so the XAML bindings find it as soon as they
 * are created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VO3.BusinessObjects.Data;
using VALRENO.Common;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for LandCoverEMCViewer.xaml
    /// </summary>
    public partial class LandCoverEMCViewer : Window
    {
        private LandCoverEMCViewerViewModel _viewModel;

        public LandCoverEMCViewer(WaterQuality _waterQuality)
        {
            this.DataContext = _viewModel = new LandCoverEMCViewerViewModel(_waterQuality);

            this.InitializeComponent();
        }
    }

    /// <summary>
    /// LandCover EMC ViewModel
    /// LandCover EMC画面ViewModel
    /// </summary>
    public class LandCoverEMCViewerViewModel : ViewModelBase
    {
        //LandCover Group
        private ListCollectionView _landcoverGroup;

        public ListCollectionView LandCoverGroup
        {
            get { return _landcoverGroup; }
            set
            {
                // A change is raised only for a different instance, so reassigning the same view
                // notifies nothing.
                if (_landcoverGroup == value) return;
                _landcoverGroup = value;
                OnPropertyChanged("LandCoverGroup");
            }
        }

        public LandCoverEMCViewerViewModel(WaterQuality _waterquality)
        {
            //生成
            LandCoverGroup = new ListCollectionView(_waterquality.WaterQualityLandUse);
        }
    }
}
