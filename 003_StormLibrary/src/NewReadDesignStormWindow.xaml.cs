using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewReadDesignStormWindow.xaml: reads a design storm from a storm
    /// file (DesignStormReadControl browses and reads it).
    /// </summary>
    public partial class NewReadDesignStormWindow : Window
    {
        private DesignStormRead _readStorm;

        public NewReadDesignStormWindow()
        {
            InitializeComponent();
            _readStorm = new DesignStormRead();
            this.DataContext = _readStorm;
        }

        /// <summary>
        /// The storm the dialog read; read it after ShowDialog returns true.
        /// </summary>
        public DesignStormRead ReadStorm
        {
            get { return _readStorm; }
        }

        /// <summary>
        /// Closes only once a file has given a time series.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (_readStorm.DesignStormTimeSeries.Count == 0) return;
            DialogResult = true;
        }
    }
}
