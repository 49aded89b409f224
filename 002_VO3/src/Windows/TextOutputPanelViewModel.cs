/*
 * Holds a titled text and two commands over it. One command writes the whole text to a .txt file
 * chosen in a save dialog. The other copies the viewer's current selection to the clipboard, or
 * the whole text when the selection is empty. Both commands are created on first access and send
 * any exception to the debug log instead of raising it.
 */
using VALRENO.Common;
using System;
using System.Windows.Input;
using ThirdParty.Logger;

namespace VO3.Windows
{
    /// <summary>
    /// Pane that shows a text output and lets the user save or copy it.
    /// </summary>
    public class TextOutputPanelViewModel : PaneViewModel
    {
        #region TextSelection
        private RelayCommand _saveTextCommand;
        private RelayCommand _copyClipboardCommand;

        public String Text
        {
            get;
            // Only the constructor sets the text, so the pane's content is fixed once the pane is
            // created.
            private set;
        }

        public TextOutputPanelViewModel(String title, String text)
            : base()
        {
            this.Title = title;
            this.Text = text;
        }

        /// <summary>
        /// Save Command which writes the text to a file chosen by the user.
        /// </summary>
        public ICommand SaveTextCommand
        {
            get
            {
                if (_saveTextCommand == null)
                {
                    // The command parameter is ignored, because saving always writes the full
                    // text.
                    _saveTextCommand = new RelayCommand(param => this.SaveTextExecute());
                }
                return _saveTextCommand;
            }
        }

        private void SaveTextExecute()
        {
            string filename = null;
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            try
            {
                saveFileDialog.Filter = "Text Files (*.txt)|*.txt";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // If the user presses OK but the file name is empty, nothing is written and no
                    // message is shown.
                    if (!String.IsNullOrEmpty(filename = saveFileDialog.FileName))
                    {
                        System.IO.StreamWriter sw = System.IO.File.CreateText(filename);
                        // WriteLine appends a line break after the text, so the file ends with one
                        // more newline than Text.
                        sw.WriteLine(this.Text);
                        sw.Close();
                        System.Windows.MessageBox.Show(VO3.Properties.Resources.VO3_MESSAGE_S_SAVE,
                            System.Windows.Application.Current.MainWindow.Title,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Information,
                            System.Windows.MessageBoxResult.OK);
                    }

                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        /// <summary>
        /// Copy to Clipboard Command which copies the selected text, or the whole text when nothing is selected.
        /// </summary>
        public ICommand CopyClipboardCommand
        {
            get
            {
                if (_copyClipboardCommand == null)
                {
                    // The command parameter identifies the source: either the TextSelection itself
                    // or the context-menu item that invoked the copy.
                    _copyClipboardCommand = new RelayCommand(this.CopyClipboardExecute);
                }

                return _copyClipboardCommand;
            }
        }

        private void CopyClipboardExecute(Object sender)
        {
            System.Windows.Documents.TextSelection selection = null;
            try
            {
                if (sender is System.Windows.Documents.TextSelection)
                {
                    selection = sender as System.Windows.Documents.TextSelection;
                }
                else if (sender is System.Windows.Controls.MenuItem)
                {
                    // Assumes the menu item sits directly in a ContextMenu whose PlacementTarget
                    // is a FlowDocumentScrollViewer. In any other arrangement a cast yields null,
                    // and the resulting exception is caught and logged.
                    selection = (((sender as System.Windows.Controls.MenuItem).Parent as System.Windows.Controls.ContextMenu).PlacementTarget as System.Windows.Controls.FlowDocumentScrollViewer).Selection;
                }
                // A parameter of any other type leaves selection null, so nothing is copied.
                if (selection != null)
                {
                    System.Windows.Documents.TextRange tr = new System.Windows.Documents.TextRange(selection.Start, selection.End);
                    // Example: an empty selection gives an empty tr.Text, so the whole Text is
                    // copied instead.
                    System.Windows.Clipboard.SetText(string.IsNullOrEmpty(tr.Text) ? this.Text : tr.Text);
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }
        #endregion
    }
}
