/*
 * Window that shows a groundwater record by binding directly to it as DataContext, with no logic
 * of its own.
 */
namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for GroundwaterViewer.xaml
    /// </summary>
    public partial class GroundwaterViewer : System.Windows.Window
    {

        public GroundwaterViewer(BusinessObjects.Data.Groundwater gw)
        {
            InitializeComponent();
            this.DataContext = gw;
        }
    }
}
