using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewIDFGroupWindow.xaml: the name of a new IDF group and how its
    /// curves are given.
    /// </summary>
    public partial class NewIDFGroupWindow : Window
    {
        /// <summary>
        /// With a rain gauge given, the new group is named after it.
        /// </summary>
        public NewIDFGroupWindow(RainGauge rainGauge)
        {
            if (rainGauge != null)
            {
                GivenName = rainGauge.Name;
            }
            InitializeComponent();
            this.DataContext = this;
        }

        public string GivenName { get; set; }

        /// <summary>
        /// The curve scheme as IDFGroup.UsingABC reads it: 1 for A, B, C; 2 for A, B; 0 for
        /// duration-intensity pairs.
        /// </summary>
        public int UsingABC
        {
            get
            {
                if (rdbABC.IsChecked == true) return 1;
                if (rdbAB.IsChecked == true) return 2;
                return 0;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
