/*
 * Opens a property grid over one or more objects inside an edit transaction. The constructor
 * begins editing on each object, OK commits all of them only when the first object reports no
 * error, and closing the window cancels editing on each. Setting DialogResult closes the window,
 * so the Closing handler also runs after a successful OK, following EndEdit.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;

using VALRENO;
using ThirdParty.Logger;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for WPGEditor.xaml
    /// </summary>
    public partial class WPGEditor : Window
    {
        private VALRENOObject[] _currentObjects;
        public WPGEditor(VALRENOObject[] valrenoObjects)
        {
            InitializeComponent();
            _currentObjects = valrenoObjects;
            foreach (VALRENOObject o in _currentObjects)
            {
                o.BeginEdit();
            }
            _pgProperties.SelectedObjects = _currentObjects;

        }

        /// <summary>
        /// Wraps a single object in an array so both constructors share the same path.
        /// </summary>
        public WPGEditor(VALRENOObject valrenoObjects)
            : this(new VALRENOObject[] { valrenoObjects })
        {
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string errors;
                // Only the first object's Error is checked; a non-empty message keeps the dialog
                // open with the edits still pending.
                if (!String.IsNullOrEmpty(errors = _currentObjects.First().Error))
                {
                    MessageBox.Show(errors, Title, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK);
                    return;
                }

                foreach (VALRENOObject o in _currentObjects)
                {
                    o.EndEdit();
                }
                this.DialogResult = true;
            }
            catch (Exception exc)
            {
                Logger.Log.Debug(exc);
            }
        }

        private void WPGEditor_Closing(object sender, CancelEventArgs e)
        {
            GC.Collect();
            foreach (VALRENOObject o in _currentObjects)
            {
                o.CancelEdit();
            }
        }
    }
}
