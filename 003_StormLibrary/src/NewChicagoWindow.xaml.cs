using System.Windows;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewChicagoWindow.xaml: the time step, duration and peak ratio of the
    /// Chicago storms made from an IDF group.
    /// </summary>
    public partial class NewChicagoWindow : Window
    {
        public NewChicagoWindow()
        {
            // The defaults of a new Chicago storm.
            TimeStepMinute = 10;
            TotalDurationHour = 4;
            PeakRatio = 0.333;
            InitializeComponent();
            this.DataContext = this;
        }

        public int TimeStepMinute { get; set; }
        public int TotalDurationHour { get; set; }
        public double PeakRatio { get; set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
