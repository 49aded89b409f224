/*
 * Base view model for dockable panes, exposing title, content id, icon, visibility, active and
 * selected state for binding. Each notifying setter raises PropertyChanged only when the value
 * actually changes. IconSource is a plain auto-property and raises no notification, so it must be
 * set before binding, as the results view model does in its constructor.
 */
using System;

namespace VO3
{
    /// <summary>
    /// base view model for the panes
    /// </summary>
    public class PaneViewModel : VALRENO.Common.ViewModelBase
    {
        private string _title;

        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _contentId;

        public string ContentId
        {
            get { return _contentId; }
            set
            {
                if (_contentId != value)
                {
                    _contentId = value;
                    OnPropertyChanged("ContentId");
                }
            }
        }

        public Uri IconSource { get; set; }

        /// <summary>
        /// Panes start visible. Setting this to false is how a pane such as the results viewer
        /// hides itself on close.
        /// </summary>
        private bool _isVisible = true;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Empty hook that derived panes can override to react when the pane is closing.
        /// </summary>
        public virtual void PaneClosing()
        { }
    }
}
