using System;
using System.Globalization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThirdParty.Logger;

namespace VO3.Windows.Printing
{
    /// <summary>
    /// Utility methods used for printing.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Formats a string using the specified font family and size
        /// </summary>
        /// <param name="text">Text to be formatted</param>
        /// <param name="family">Font face to use</param>
        /// <param name="size">Font sizze to use</param>
        /// <returns></returns>
        public static FormattedText FormatText(string text, string family = null, double size=Double.NaN)
        {
            //Null Check
            family = string.IsNullOrEmpty(family) ? defaultFamily : family;
            // NaN marks "not given", since a default parameter value must be a constant.
            size = double.IsNaN(size) ? defaultSize : size;

            //Create a FormattedText based on desired lines 
            return new FormattedText(
                text, //The output text
                CultureInfo.CurrentCulture,  //Format culture 
                FlowDirection.LeftToRight, //Writing direction 
                new Typeface(family),   //The type face and font size
                size,
                Brushes.Black //font color 
                );
        }

        /// <summary>
        /// Renders a visual to a RenderTargetBitmap for printing
        /// </summary>
        /// <param name="targetVisual">Visual to be rendered</param>
        /// <returns>Output Bitmap</returns>
        public static RenderTargetBitmap RenderVisualToBitmap(Visual targetVisual)
        {
            RenderTargetBitmap bitmap = null;
            try
            {
                //determine the width and Height of the TreeView area to be captured
                Rect bounds = VisualTreeHelper.GetDescendantBounds(targetVisual);

                //construct the object that is used to initiate the rendering process
                DrawingVisual drawingVisual = new DrawingVisual();

                //Determine the resolution to be used (based on the window's DPI settings)
                var hdw = new WindowInteropHelper(Window.GetWindow(targetVisual));
                // Reading DPI from the window's device keeps the bitmap sharp on high-DPI screens;
                // a visual with no window fails here and is logged.
                using (var graph = System.Drawing.Graphics.FromHwnd(hdw.Handle))
                {
                    // Bounds are truncated to whole pixels; zero width or height makes the
                    // constructor throw, so null is returned.
                    bitmap = new RenderTargetBitmap((int)(bounds.Width * graph.DpiX / 96.0), (int)(bounds.Height * graph.DpiY / 96.0), graph.DpiX, graph.DpiY, PixelFormats.Pbgra32);
                }
                

                //Render the TreeView area to be printed
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    VisualBrush visualBrush = new VisualBrush(targetVisual);
                    // Drawing through a VisualBrush at the origin drops any offset the visual has
                    // inside its parent.
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), bounds.Size));
                }
                bitmap.Render(drawingVisual);
                
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            // Null means rendering failed and the error was logged.
            return bitmap;
        }
       
        private static string defaultFamily = "Lucida Console";
        private static double defaultSize = 12;
    }
}
