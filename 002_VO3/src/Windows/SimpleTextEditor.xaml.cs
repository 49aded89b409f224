/*
 * Edits one string property of an object through a text box bound directly to it, so typed text
 * reaches the object at once. The original value is saved at construction and written back
 * whenever the window closes; OK first replaces the saved value with the accepted text, so any
 * other way of closing restores the old value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VALRENO;
using VO3.BusinessObjects;

namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for SimpleTextEditor.xaml
    /// </summary>
    public partial class SimpleTextEditor : Window
    {
        #region //Fields#############################################################################################################
        private VALRENOObject               _valrenoObject;         // VALRENOObject who is edited
        private string                  _propertyName;      // What property is edited
        private string                  _originalValue;     // Backup of original value
        #endregion

        #region //Constructors#########################################################################################################
        public SimpleTextEditor(VALRENOObject valrenoObject, string propertyName)
        {
            InitializeComponent();

            _valrenoObject = valrenoObject;
            _propertyName = propertyName;
            // If the property does not hold a string, the backup is null and null is written back
            // on close.
            _originalValue = valrenoObject.GetPropertyValue(propertyName) as string;

            BindingOperations.SetBinding(_tbEditor, TextBox.TextProperty,
                new Binding(propertyName) { Source = valrenoObject, ValidatesOnDataErrors = true, NotifyOnValidationError = true, ValidatesOnExceptions = true });
        }
        #endregion

        #region //Event Handlers#########################################################################################################
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The object's indexer yields the validation error text for the named property; null
            // or empty means the value is accepted.
            string errors = this._valrenoObject[this._propertyName];
            if (string.IsNullOrEmpty(errors))
            {
                this._originalValue = this._tbEditor.Text;
                this.DialogResult = true;
            }
            else MessageBox.Show(errors, Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, including the title bar button, which is why OK updates the
            // backup before setting the dialog result.
            this._valrenoObject.SetPropertyValue(this._propertyName, this._originalValue);
        }
        #endregion
    }
}
