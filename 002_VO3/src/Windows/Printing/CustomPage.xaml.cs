using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VO3.Windows.Printing
{
    /// <summary>
    /// Interaction logic for CustomPage.xaml
    /// </summary>
    public partial class CustomPage : UserControl
    {
        /// <summary>
        /// Array of strings to print 
        /// </summary>
        readonly string[] _textArray;
        /// <summary>
        /// Paper size 
        /// </summary>
        readonly Size _pageSize;

        public CustomPage(string[] textArray, Size pageSize, double margin)
        {
            InitializeComponent();
            _textArray = textArray;
            _pageSize = pageSize;
            Margin = new Thickness(margin);
        }

        /// <summary>
        /// Draws the array of strings
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Margin is applied by layout, so drawing starts at this control's own origin.
            Point origin = new Point(0, 0);   //top left of page 
            foreach (string text in _textArray)
            {
                var formattedText = Utilities.FormatText(text);
                drawingContext.DrawText(formattedText, origin);
                // Lines are stacked by their measured height, so a page holds as many rows as the
                // paginator assigned and no wrapping is done; overlong lines run past the right
                // edge.
                origin.Y += formattedText.Height;
            }
        }
    }
}
