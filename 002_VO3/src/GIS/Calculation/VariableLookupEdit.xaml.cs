using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Calculation.VariableType;

namespace VO3.Custom_Controls.GIS.Calculation
{
    /// <summary>
    /// Edits a lookup variable in place: its name and its table of values (the "Field" key column
    /// and one column per lookup). OK closes with true, Cancel with false.
    /// </summary>
    public partial class VariableLookupEdit : Window
    {
        public VariableLookupEdit(LookupVariable variable, Scenario scenario)
        {
            InitializeComponent();
            DataContext = variable;
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // A row still being edited is written to the table before the dialog closes.
            _dgValues.CommitEdit();
            DialogResult = true;
        }
    }
}
