namespace ThirdParty.Controls
{
    #region Using Directives

    using System.IO;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Shows the open, save and folder dialogs and hands back the chosen path: null when the
    /// dialog is cancelled (an empty list for several files).
    /// </summary>
    public static class FileDialogs
    {
        public static string OpenFileDialog(string filter, string title)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter, Title = title };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string[] OpenMultiFileDialog(string filter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = filter, Multiselect = true };
            return dialog.ShowDialog() == true ? dialog.FileNames : new string[0];
        }

        /// <summary>
        /// fileName is the name proposed in the dialog; a folder opens the dialog in that folder.
        /// </summary>
        public static string SaveFileDialog(string filter, string fileName = "")
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = filter };
            if (!string.IsNullOrEmpty(fileName) && Directory.Exists(fileName))
            {
                dialog.InitialDirectory = fileName;
            }
            else
            {
                dialog.FileName = fileName;
            }
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string OpenFolderDialog(string selectedPath)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = selectedPath })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }
    }
}
