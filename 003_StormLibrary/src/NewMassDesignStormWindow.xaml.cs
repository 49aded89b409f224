using System.IO;
using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewMassDesignStormWindow.xaml: fills in the given mass curve storm
    /// from a mass curve file, its total precipitation and time step.
    /// </summary>
    public partial class NewMassDesignStormWindow : Window
    {
        private DesignStormMass _storm;

        public NewMassDesignStormWindow(DesignStormMass storm)
        {
            InitializeComponent();
            _storm = storm;
            this.DataContext = _storm;
        }

        private void bBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();
            d.DefaultExt = "mst";
            d.Filter = "MASS curve file (*.mst) | *.mst";
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK && File.Exists(d.FileName))
            {
                _storm.MassCurveFilePath = d.FileName;
                _storm.calculateTimeSeries(true);
                _storm.setNameAsFileName();
            }
        }

        /// <summary>
        /// Closes only once a mass curve has been read.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (_storm.MassCurveSeries.Count == 0) return;
            DialogResult = true;
        }
    }
}
