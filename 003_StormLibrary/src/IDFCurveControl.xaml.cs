/*
 * Holds only its XAML layout; the constructor just loads the components.
 */
using System.Windows.Controls;
namespace StormLibrary {
    public partial class IDFCurveControl : UserControl {
        public IDFCurveControl() {
            InitializeComponent();
        }
    }
}
