/*
 * A modal prompt that records whether an import should append to, overwrite or abandon an existing
 * layer, exposing the choice through SelectedType after it closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Interaction logic for ImportLayerExistsWarning.xaml
    /// </summary>
    public partial class ImportLayerExistsWarning : Window
    {
        #region Properties

        public enum ButtonType { Append, Overwrite, Cancel }
        private ButtonType _selectedType;
        public ButtonType SelectedType { get { return _selectedType; } }

        #endregion

        #region Constructors

        public ImportLayerExistsWarning()
        {
            VALRENO.Common.BindingErrorTraceListener.SetTrace();
            // Starts as Cancel, so closing the window without either handler below running reads
            // as a cancel.
            _selectedType = ButtonType.Cancel;
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void bnAppend_Click(object sender, RoutedEventArgs e)
        {
            _selectedType = ButtonType.Append;
            this.DialogResult = true;
        }

        private void bnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            _selectedType = ButtonType.Overwrite;
            this.DialogResult = true;
        }

        #endregion
    }
}
