/*
 * A window that hosts a CatchmentPerviousCalculationViewModel and passes the Calculate and
 * remove-layer button clicks to it. Calculate runs only when the output path names an existing
 * directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VALRENO.Common;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ThirdParty.Logger;
using VO3.BusinessObjects.GIS;

namespace VO3.GIS.SWMM
{
	/// <summary>
	/// Interaction logic for CatchmentPerviousCalculation.xaml
	/// </summary>
	public partial class CatchmentPerviousCalculation : Window
	{
		#region Constructor/Destructor
		public CatchmentPerviousCalculation()
		{
			ViewModel = new CatchmentPerviousCalculationViewModel();
			InitializeComponent();
		}
		#endregion

		#region Properties
		public CatchmentPerviousCalculationViewModel ViewModel { get; set; }
		#endregion

		#region Events/Handlers
		private void bnCalculate_Click(object sender, RoutedEventArgs e)
		{
			// The output path must be non-empty and an existing directory; otherwise an error is
			// shown and nothing runs.
			if (!String.IsNullOrEmpty(ViewModel.OutputFilePath) && new System.IO.DirectoryInfo(ViewModel.OutputFilePath).Exists)
			{
				((UIElement)Content).IsEnabled = false;
				// CalculateExecute runs inside the click handler, and disabling the content blocks
				// further input until it returns.
				ViewModel.CalculateExecute();
				((UIElement)Content).IsEnabled = true;
			}
			else
			{
				System.Windows.MessageBox.Show(Properties.Resources.CATCHMENTPERVIOUSCALCULATION_E_OUTPUTFOLDER, Title, MessageBoxButton.OK,
								MessageBoxImage.Error, MessageBoxResult.OK);

			}
		}

		private void RemoveLayer_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Errors from removing a layer are logged only, so the window stays usable.
				ViewModel.RemoveLayer();
			}
			catch (Exception exception)
			{
				Logger.Log.Debug(exception);
			}
		}
		#endregion
	}
}
