using System.Windows;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewSCSWindow.xaml: the time step and duration of the SCS Type II
    /// storms made from an IDF group.
    /// </summary>
    public partial class NewSCSWindow : Window
    {
        public NewSCSWindow()
        {
            // The defaults of a new SCS storm.
            TimeStepMinute = 15;
            TotalDurationHour = 12;
            InitializeComponent();
            this.DataContext = this;
        }

        public int TimeStepMinute { get; set; }
        public int TotalDurationHour { get; set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
