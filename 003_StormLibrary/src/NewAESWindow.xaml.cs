using System;
using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for NewAESWindow.xaml: the region and duration of the AES storms made
    /// from an IDF group.
    /// </summary>
    public partial class NewAESWindow : Window
    {
        public NewAESWindow()
        {
            // The defaults of a new AES storm.
            Region = DesignStormAESRegionType.SouthernOntario;
            Duration = DesignStormAESDurationType.Hour1;
            InitializeComponent();
            cmbRegion.ItemsSource = Enum.GetValues(typeof(DesignStormAESRegionType));
            cmbDuration.ItemsSource = Enum.GetValues(typeof(DesignStormAESDurationType));
            this.DataContext = this;
        }

        public DesignStormAESRegionType Region { get; set; }
        public DesignStormAESDurationType Duration { get; set; }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
