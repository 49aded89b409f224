/*
 * Wraps the project's rain group list in a collection view that is sorted by NaturalComparer. The
 * dialog uses this view as its DataContext.
 */
using System.ComponentModel;
using System.Windows.Data;
using VO3.BusinessObjects;
using VALRENO.Common;

namespace StormLibrary.BusinessObjects
{
	public class RainGroupWindowViewModel : ViewModelBase
	{
        private ListCollectionView _rainGroupView;

        public RainGroupWindowViewModel(Project project)
        {
            _rainGroupView = new ListCollectionView(project.RainGroups);
            _rainGroupView.CustomSort = new NaturalComparer();
        }

        public ICollectionView RainGroupsView => _rainGroupView;
	}
}
