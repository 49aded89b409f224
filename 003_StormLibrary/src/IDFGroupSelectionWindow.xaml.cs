using System.Windows;
using StormLibrary.BusinessObjects;

namespace StormLibrary
{
    /// <summary>
    /// Interaction logic for IDFGroupSelectionWindow.xaml: picks one of the IDF groups of a group
    /// or rain gauge.
    /// </summary>
    public partial class IDFGroupSelectionWindow : Window
    {
        public IDFGroupSelectionWindow(IDFGroupCollection collection)
        {
            InitializeComponent();
            this.DataContext = collection;
        }

        public IDFGroup SelectedIDFGroup
        {
            get { return lbIDFGroups.SelectedItem as IDFGroup; }
        }

        /// <summary>
        /// Closes only once a group is selected.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedIDFGroup == null) return;
            DialogResult = true;
        }
    }
}
