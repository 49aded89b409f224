using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace VALRENO.Common
{
    /// <summary>
    /// A link drawn on the graph canvas from a parent object to a child object. It spans the bounds of
    /// both ends and is shown while both ends are; it is drawn as an arrow from the parent's edge to the
    /// child's, and follows either end when it moves.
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

            foreach (INotifyPropertyChanged end in new object[] { parentGlyph, childGlyph }.OfType<INotifyPropertyChanged>())
            {
                end.PropertyChanged += OnEndChanged;
            }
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

        /// <summary>
        /// Where the arrow starts, from Left and Top: the edge of the parent on the line between the
        /// two centres.
        /// </summary>
        public Point Start
        {
            get { return EdgePoint(ParentGlyph.Bound, ChildGlyph.Bound) - (Vector)Bound.TopLeft; }
        }

        /// <summary>
        /// Where the arrow ends, from Left and Top: the edge of the child on the line between the two
        /// centres.
        /// </summary>
        public Point End
        {
            get { return EdgePoint(ChildGlyph.Bound, ParentGlyph.Bound) - (Vector)Bound.TopLeft; }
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

        private void OnEndChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Left" || e.PropertyName == "Top")
            {
                OnPropertyChanged("Left");
                OnPropertyChanged("Top");
                OnPropertyChanged("Start");
                OnPropertyChanged("End");
            }
        }

        /// <summary>
        /// The point where the line from the centre of from to the centre of to leaves from; the
        /// centre of from when the other centre lies inside it.
        /// </summary>
        private static Point EdgePoint(Rect from, Rect to)
        {
            Point centre = new Point(from.X + from.Width / 2, from.Y + from.Height / 2);
            Vector toward = new Point(to.X + to.Width / 2, to.Y + to.Height / 2) - centre;
            double scale = Math.Min(Math.Abs(from.Width / 2 / toward.X), Math.Abs(from.Height / 2 / toward.Y));

            return scale < 1 ? centre + toward * scale : centre;
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
