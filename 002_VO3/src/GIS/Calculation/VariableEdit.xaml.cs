using System.Windows;
using VO3.BusinessObjects.GIS.Calculation;

namespace VO3.Custom_Controls.GIS.Calculation
{
    /// <summary>
    /// Edits a feature-layer variable in place: its name, the layer it reads and the field of
    /// that layer. OK closes with true, Cancel with false.
    /// </summary>
    public partial class VariableEdit : Window
    {
        public VariableEdit(Variable variable)
        {
            InitializeComponent();
            DataContext = variable;
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
