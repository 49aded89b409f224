/*
 * Runs a dialog that fills sinks in a chosen raster layer, acting as its own binding source
 * through INotifyPropertyChanged and IDataErrorInfo. bnOk_Click validates through Error and calls
 * GISFunctions.CreateFilledRaster to write a FilledDem folder under the output path. It then adds
 * that folder to the active map with the input layer's spatial reference. A false result shows a
 * resource message, while a thrown exception is logged and its own message shown.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Layer;
using ThirdParty.Logger;
using System.ComponentModel;

namespace VO3.GIS.DEMReconditioning
{
	/// <summary>
	/// Interaction logic for FillSinks.xaml
	/// </summary>
	public partial class FillSinks : Window, IDataErrorInfo, INotifyPropertyChanged
	{
		#region Window requirements

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Only OutputFilePath raises change notification, from the browse handler; setting
		/// SelectedLayer raises none.
		/// </summary>
		public ImportedLayer SelectedLayer { get; set; }
		public string OutputFilePath { get; set; }
		public GenericMap Map
		{
			get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; }
		}
		#endregion

		public FillSinks()
		{
			OutputFilePath = VO3MainViewModel.Singleton.CurrentProject.DirectoryPath;
			InitializeComponent();
		}

		private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
		{
			// The dialog's return value is stored as it is, so a null or empty path then fails the
			// Error check.
			OutputFilePath = FileDialogs.OpenFolderDialog(OutputFilePath);
			OnPropertyChanged("OutputFilePath");
		}
		private void bnOk_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var message = Error;
				if (!String.IsNullOrEmpty(message))
				{
					MessageBox.Show(message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// A layer that is not an IRasterLayer becomes null through the as-cast before it
				// is passed in.
				if (!global::GIS.BusinessObjects.GISFunctions.CreateFilledRaster(SelectedLayer.ArcLayer as ESRI.ArcGIS.Carto.IRasterLayer, OutputFilePath + "\\FilledDem"))
				{
					MessageBox.Show(VO3.Properties.Resources.FILLSINKS_E_FILLSINKS, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				this.Map.AddImportedLayer(OutputFilePath + "\\FilledDem", (SelectedLayer.ArcLayer as ESRI.ArcGIS.Geodatabase.IGeoDataset).SpatialReference);
				this.DialogResult = true;
			}
			catch (Exception ex)
			{
				// Failures are logged and shown to the user; the dialog stays open.
				Logger.Log.Debug(ex);
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		public void OnPropertyChanged(string name)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		#region Implementation of IDataErrorInfo

		public string Error
		{
			get { return this[string.Empty]; }
		}

		/// <summary>
		/// With an empty column name both properties are checked, and the messages are joined by
		/// newlines. The trailing newline is trimmed, so no errors gives an empty string.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				var result = new StringBuilder();

				if (String.IsNullOrEmpty(columnName) || columnName == "SelectedLayer")
				{
					if (this.SelectedLayer == null) result.AppendLine(VO3.Properties.Resources.MICRODRAINAGE_E_REQUIREDEMLAYER);
				}
				if (String.IsNullOrEmpty(columnName) || columnName == "OutputFilePath")
				{
					if (String.IsNullOrEmpty(OutputFilePath)) result.AppendLine(VO3.Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED);
				}

				return result.ToString().TrimEnd("\r\n".ToCharArray());
			}
		}

		#endregion
	}
}
