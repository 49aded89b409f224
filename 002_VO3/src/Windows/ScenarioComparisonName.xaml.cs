namespace VO3.Windows
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ScenarioComparisonName.xaml
    /// </summary>
    public partial class ScenarioComparisonName : Window
    {
        public string SCName;
        public ScenarioComparisonName()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Return the Scenario Compariosn Name
        /// </summary>
        /// <returns></returns>
        public string GetScenarioComparisonName()
        {
            // Null unless OK was accepted with non-blank text.
            return SCName;
        }
        /// <summary>
        /// Checks for the validity of the Scenario Comparison Name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Leading and trailing whitespace is trimmed, and whitespace-only input is rejected.
            // Cancel bypasses this handler, leaving SCName null.
            if (_tbName.Text.Trim() != string.Empty)
            {
                SCName = _tbName.Text.Trim();
                // Setting DialogResult closes a dialog shown with ShowDialog, and ShowDialog then
                // returns true.
                this.DialogResult = true;
            }
            else
                MessageBox.Show(" Please enter Scenario Comparison Name before saving", Properties.Resources.SCENARIOCREATE_E_SAVE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
