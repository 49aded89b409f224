/*
 * Runs a dialog that builds a walled DEM from a static BuildWalls parameter object, which every
 * opening of the window shares. The constructor creates that object once, proposes an unused
 * output folder under the project directory, and opens an edit session before the XAML loads.
 * bnOk_Click validates through the object's Error text, runs CreateBuildWalls, and calls EndEdit
 * only when that succeeds. OnClosing blocks closing while the content is disabled and otherwise
 * calls CancelEdit.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VO3.BusinessObjects.GIS;
using ThirdParty.Logger;
using ThirdParty.Controls;
using VO3.BusinessObjects.GIS.Parameter;
using VO3.BusinessObjects;

namespace VO3.GIS.DEMReconditioning
{
	/// <summary>
	/// Interaction logic for BuildWalls.xaml
	/// </summary>
	public partial class BuildWalls : Window
	{
		#region Window requirements
		/// <summary>
		/// Static, so edited values carry over to the next opening of the window; the constructor
		/// creates it only when it is still null.
		/// </summary>
		public static VO3.BusinessObjects.GIS.Parameter.BuildWalls BuildWallParameters { get; set; }
		public GenericMap Map
		{
			get { return VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.Scenario.GISMap; }
		}
		#endregion

		public BuildWalls()
		{
			if (BuildWallParameters == null)
			{
				BuildWallParameters = new VO3.BusinessObjects.GIS.Parameter.BuildWalls();
			}
			if (!String.IsNullOrWhiteSpace(Map.Scenario.Project.DirectoryPath))
			{
				// Tries WalledDem1, WalledDem2 and so on under the project directory until a name
				// has no existing directory. For example, if WalledDem1 and WalledDem2 exist, the
				// path ends in WalledDem3.
				int suffix = 1;
				do
				{
					BuildWallParameters.OutputFilePath = Map.Scenario.Project.DirectoryPath + "\\WalledDem" + suffix++;
				} while (new DirectoryInfo(BuildWallParameters.OutputFilePath).Exists);
			}
			// The edit session opens before InitializeComponent loads the controls; bnOk_Click
			// ends it and OnClosing cancels it.
			BuildWallParameters.BeginEdit();
			InitializeComponent();
		}
		private void bnOutputFilePath_Click(object sender, RoutedEventArgs e)
		{
			// A null result from the folder dialog keeps the current path.
			BuildWallParameters.OutputFilePath = FileDialogs.OpenFolderDialog(BuildWallParameters.OutputFilePath) ?? BuildWallParameters.OutputFilePath;
		}
		private void bnOk_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Block window's controls
				((UIElement)this.Content).IsEnabled = false;

				// Validating the input/output parameters
				var message = BuildWallParameters.Error;

				// Any error text stops the run here; the finally block still re-enables the
				// controls.
				if (!String.IsNullOrWhiteSpace(message))
				{
					MessageBox.Show(String.Format(VO3.Properties.Resources.VO3_E_FIXERRORS, message), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				if (!BuildWallParameters.CreateBuildWalls())
				{
					MessageBox.Show(VO3.Properties.Resources.BUILDWALLS_E_BUILDWALLS, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}
				// Unblock window's controls
				((UIElement)this.Content).IsEnabled = true;
				// Accepting changes to the parameters
				BuildWallParameters.EndEdit();

				MessageBox.Show(VO3.Properties.Resources.BUILDWALLS_SUCCESS, this.Title, MessageBoxButton.OK, MessageBoxImage.Information);

				DialogResult = true;
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
				MessageBox.Show(VO3.Properties.Resources.BUILDWALLS_E_BUILDWALLS, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				// Unblock window's controls
				((UIElement)this.Content).IsEnabled = true;
			}
		}
		/// <summary>
		/// While a run has the content disabled, the close is cancelled. Otherwise CancelEdit runs,
		/// and after a successful OK that comes after EndEdit has already been called.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (!((UIElement)this.Content).IsEnabled)
			{
				base.OnClosing(e);
				e.Cancel = true;

				return;
			}

			// Canceling changes to the input/output parameters
			BuildWallParameters.CancelEdit();
		}
	}
}
