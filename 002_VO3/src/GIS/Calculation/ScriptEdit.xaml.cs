using System.Windows;
using System.Windows.Controls;
using VO3.BusinessObjects.GIS.Calculation;

namespace VO3.Custom_Controls.GIS.Calculation
{
    /// <summary>
    /// Edits the Python script of a formula. The text goes to the formula only on OK; Cancel
    /// leaves the script as it was.
    /// </summary>
    public partial class ScriptEdit : Window
    {
        public ScriptEdit(Formula formula)
        {
            InitializeComponent();
            DataContext = formula;
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            _txtScript.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            DialogResult = true;
        }
    }
}
