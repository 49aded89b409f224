/*
 * Draws a line from (X1, Y1) to (X2, Y2) with a two-stroke head at (X2, Y2). Each coordinate is a
 * dependency property that affects render and measure, so any change redraws the shape.
 * DefiningGeometry builds a new frozen geometry from the current values each time it is read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VALRENO.Common
{
    /// <summary>
    /// A line from (X1, Y1) to (X2, Y2) with an arrow head at its end.
    /// </summary>
    public class Arrow : Shape
    {
        #region Dependency Properties

        /// <summary>
        /// Each coordinate defaults to 0.0 through RegisterCoordinate.
        /// </summary>
        public static readonly DependencyProperty X1Property = RegisterCoordinate("X1");

        public static readonly DependencyProperty Y1Property = RegisterCoordinate("Y1");

        public static readonly DependencyProperty X2Property = RegisterCoordinate("X2");

        public static readonly DependencyProperty Y2Property = RegisterCoordinate("Y2");

        #endregion

        public Arrow()
        {
            Stroke = Brushes.Black;
            StrokeThickness = 1;
        }

        #region Public Properties

        public double X1
        {
            get { return (double)GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        public double Y1
        {
            get { return (double)GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        #endregion

        protected override Geometry DefiningGeometry
        {
            get
            {
                Point start = new Point(X1, Y1);
                Point end = new Point(X2, Y2);
                StreamGeometry geometry = new StreamGeometry();

                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(start, false, false);
                    context.LineTo(end, true, false);

                    // back points from the end toward the start; when the two points coincide it
                    // has zero length, normalizing would give NaN, and so no head is drawn.
                    Vector back = start - end;
                    if (back.Length > 0)
                    {
                        // The head is two 10 unit strokes at 30 degrees either side of the line.
                        back.Normalize();
                        back *= 10;
                        Matrix rotation = Matrix.Identity;
                        rotation.Rotate(30);
                        // For start (0, 0) and end (100, 0), back becomes (-10, 0), which rotates
                        // to (-8.66, -5), so the head starts at (91.34, -5).
                        context.BeginFigure(end + rotation.Transform(back), false, false);
                        context.LineTo(end, true, false);
                        // The matrix is already at +30, so this leaves a net -30, which gives the
                        // other stroke's tip, (91.34, 5), in that example.
                        rotation.Rotate(-60);
                        context.LineTo(end + rotation.Transform(back), true, false);
                    }
                }

                geometry.Freeze();
                return geometry;
            }
        }

        private static DependencyProperty RegisterCoordinate(string name)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        }
    }
}
