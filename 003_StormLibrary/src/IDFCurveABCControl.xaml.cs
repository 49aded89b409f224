/*
 * Code-behind for an IDF curve control. When the DataContext becomes an IDFCurveAB, the
 * _graphgroup header is retitled to name the i=A*t^B equation.
 */
using System.Windows;
using System.Windows.Controls;
using StormLibrary.BusinessObjects;
using VO3.BusinessObjects;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for IDFCurveABCControl.xaml
    /// </summary>
    public partial class IDFCurveABCControl : UserControl
    {
        public IDFCurveABCControl()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext type leaves the header as it was, including a previously set
            // title.
            if (this.DataContext is IDFCurveAB)
            {
                _graphgroup.Header = "IDF Curve Calculated using Eqation i=A*t^B";
            }
        }
    }
}
