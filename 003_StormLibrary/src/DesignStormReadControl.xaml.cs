/*
 * Lets the user choose a .stm file for a DesignStormRead context. The file is applied only when
 * DesignStormRead.HasData accepts it; otherwise a message box is shown. getFile is a general file
 * dialog helper that getDesignStormFile calls in open mode.
 */
using System;
using VALRENO;
using StormLibrary.BusinessObjects;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
namespace StormLibrary {
	public partial class DesignStormReadControl : System.Windows.Controls.UserControl {
		public DesignStormReadControl() {
			InitializeComponent();
		}
		private void bBrowse_Click(object sender, RoutedEventArgs e) {
			var design = DataContext as DesignStormRead;
			if (design == null) {
				return;
			}
			var file = getDesignStormFile();
			// Nothing happens on a cancelled dialog or when the same path is chosen again. The
			// path is assigned before the series is recalculated and the name is taken from the
			// file.
			if (!string.IsNullOrEmpty(file) && !design.FilePath.Equals(file)) {
				if (DesignStormRead.HasData(file)) {
					design.FilePath = file;
                    design.calculateTimeSeries();
					design.setNameAsFileName();
				} else {
					System.Windows.MessageBox.Show("No design storm data is found in given file.",
						StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}
		/// <summary>
		/// Open mode returns a name only if that file exists, save mode returns whatever name was
		/// chosen, and every other outcome returns an empty string.
		/// </summary>
		private string getFile(string ext, string filter, bool isSave, string default_name = "") {
			FileDialog dialog = new OpenFileDialog();
			if (isSave) {
				dialog = new SaveFileDialog();
			}
			dialog.DefaultExt = ext;
			dialog.Filter = filter;
			if (isSave && !string.IsNullOrEmpty(default_name)) {
				dialog.FileName = default_name;
			}
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				if (!isSave && File.Exists(dialog.FileName)) {
					return dialog.FileName;
				} else if (isSave) {
					return dialog.FileName;
				}
			}
			return string.Empty;
		}
		private string getDesignStormFile() {
			return getFile("stm", "Design storm file (*.stm) | *.stm", false, "");
		}
	}
}
