using System.ComponentModel;
using System.Windows;

namespace VALRENO.Common
{
    /// <summary>
    /// A link drawn on the graph canvas from a parent object to a child object. It spans the bounds of
    /// both ends and is shown while both ends are.
    /// </summary>
    public class Connector : IVisualObject, INotifyPropertyChanged
    {
        #region Private Members

        private bool _isSelected;

        private bool _flash;

        #endregion

        public Connector(IVisualObject parentGlyph, IVisualObject childGlyph)
        {
            ParentGlyph = parentGlyph;
            ChildGlyph = childGlyph;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public IVisualObject ParentGlyph { get; private set; }

        public IVisualObject ChildGlyph { get; private set; }

        public Rect Bound
        {
            get { return Rect.Union(ParentGlyph.Bound, ChildGlyph.Bound); }
        }

        public double Left
        {
            get { return Bound.Left; }
        }

        public double Top
        {
            get { return Bound.Top; }
        }

        public bool IsVisible
        {
            get { return ParentGlyph.IsVisible && ChildGlyph.IsVisible; }
        }

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool Flash
        {
            get { return _flash; }
            set
            {
                _flash = value;
                OnPropertyChanged("Flash");
            }
        }

        #endregion

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
