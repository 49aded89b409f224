/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects;
using ZedGraph;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for IDFCurveGraphControl.xaml
    /// </summary>
    public partial class IDFCurveGraphControl : UserControl
    {
        public IDFCurveGraphControl()
        {
            InitializeComponent();
        }
    }
}
