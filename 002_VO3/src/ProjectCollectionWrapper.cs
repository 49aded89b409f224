/*
 * Holds one headed, expandable group for display: a collection view plus header and icon text. It
 * raises property-change notifications when the view is replaced or the expanded state changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using VALRENO.Common;

namespace VO3
{
    public class ProjectCollectionWrapper : ViewModelBase
    {
        public string Header { get; set; }

        private bool _isExpanded;

        private ICollectionView _collection { get; set; }

        public ICollectionView Collection
        {
            get { return _collection; }
            set
            {
                _collection = value;
                OnPropertyChanged("Collection");
            }
        }

        [Browsable(false)]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Notifies only on a real change, so setting the same value twice raises no event.
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public string IconSource { get; set; }

    }
}
