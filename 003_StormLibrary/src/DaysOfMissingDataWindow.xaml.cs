using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for DaysOfMissingDataWindow.xaml: lists the days whose gaps were filled
    /// when a monitored series was read.
    /// </summary>
    public partial class DaysOfMissingDataWindow : Window
    {
        public DaysOfMissingDataWindow(DataWithTimeStampCollection data)
        {
            InitializeComponent();
            this.DataContext = data;
        }
    }
}
