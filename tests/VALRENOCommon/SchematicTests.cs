/*
 * Tests that a Connector between two schematic objects is drawn from their facing edges and
 * updates when one end moves. Box is a fixed 20 by 20 IVisualObject that raises PropertyChanged
 * for Left and Top, and that is how the link learns of a move.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VALRENO.Common;
using Xunit;

namespace VO3.Tests.VALRENOCommon
{
    /// <summary>
    /// A 20 by 20 box on the schematic, as a glyph is.
    /// </summary>
    public class Box : IVisualObject, INotifyPropertyChanged
    {
        private double _left;

        private double _top;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Left
        {
            get { return _left; }
            set { _left = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Left")); }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Top")); }
        }

        public Rect Bound
        {
            get { return new Rect(Left, Top, 20, 20); }
        }

        public bool IsVisible
        {
            get { return true; }
        }

        public bool IsSelected { get; set; }

        public bool Flash { get; set; }
    }

    public class SchematicTests
    {
        [Fact]
        public void LinkIsDrawnEdgeToEdgeAndFollowsAMovedGlyph()
        {
            Box parent = new Box();
            Box child = new Box { Left = 100 };
            Connector link = new Connector(parent, child);
            List<string> changed = new List<string>();
            link.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Before the move the link runs from the middle of the parent's right edge, (20, 10),
            // to the middle of the child's left edge, (100, 10).
            Assert.Equal(new Point(20, 10), link.Start);
            Assert.Equal(new Point(100, 10), link.End);

            child.Top = 100;
            child.Left = -100;

            // The arrow is placed from the link's own corner, now (-100, 0).
            Assert.Equal(-100, link.Left);
            Assert.Contains("End", changed);
            Assert.Contains("Left", changed);
            // After the move the ends are the parent's lower-left corner (0, 20) and the child's
            // upper-right corner (-80, 100), each given relative to the link's corner (-100, 0).
            Assert.Equal(new Point(100, 20), link.Start);
            Assert.Equal(new Point(20, 100), link.End);
        }
    }
}
