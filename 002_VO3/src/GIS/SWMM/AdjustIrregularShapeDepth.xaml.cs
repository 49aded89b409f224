using System.Linq;
using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Lists the conduits of the active scenario that have an irregular (transect) cross section
    /// and lets their maximum depth be changed in place.
    /// </summary>
    public partial class AdjustIrregularShapeDepth : Window
    {
        public AdjustIrregularShapeDepth()
        {
            InitializeComponent();
            _dgConduits.ItemsSource = Scenario.ActiveScenario.Glyphs.OfType<Conduit>()
                .Where(conduit => conduit.PipeShape == PipeShape.IRREGULAR).ToList();
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            _dgConduits.CommitEdit();
            DialogResult = true;
        }
    }
}
