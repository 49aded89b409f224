/*
 * Window that checks its view model for validation errors, applies the field-to-value mappings and
 * reports how many values were assigned. It can also clear, export and import those mappings as
 * files. Import and export use the same *.mapcn file filter and the same known-types list for the
 * serializer. Both catch any exception, log it and show its message instead of throwing.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ThirdParty.Logger;
using VO3.BusinessObjects;

namespace VO3.GIS
{
	/// <summary>
	/// Interaction logic for CalculateAreaWeighted.xaml
	/// </summary>
	public partial class CalculateAreaWeighted : Window
	{
		private CalculateAreaWeightedViewModel _viewModel;

		public CalculateAreaWeighted()
		{
			this.DataContext = this._viewModel = new CalculateAreaWeightedViewModel();
			InitializeComponent();
		}
		
		private void bnUpdate_Click(object sender, RoutedEventArgs e)
		{
			// A non-empty Error blocks the update and is appended to the fix-errors message.
			string error = this._viewModel.Error;
			if (!string.IsNullOrEmpty(error))
			{
				MessageBox.Show(VO3.Properties.Resources.BO_E_FIXERRORS + error, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			int result = this._viewModel.UpdateValues();
			// A count of zero shows the error message, and any other count is formatted into the
			// info message.
			if (result == 0)
			{
				MessageBox.Show(VO3.Properties.Resources.CALCULATECN_E_ASSIGNVALUES, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
			}
			else
			{
				MessageBox.Show(string.Format(VO3.Properties.Resources.CALCULATECN_I_ASSIGNVALUES, result), this.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
			}
		}

		private void bnClear_Click(object sender, RoutedEventArgs e)
		{
			foreach (var attribute in this._viewModel.Mapping)
			{
				attribute.Value = null;
			}
		}

		private void bnExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
				List<Mapping> serializable = new List<Mapping>();
				// Gives the filter "Mapping Files (*.mapcn)|*.mapcn".
				dlg.Filter = string.Format("Mapping Files (*.map{0})|*.map{0}", "cn");
				dlg.ShowDialog();
				// The dialog result is ignored. A cancelled new dialog leaves FileName empty, so
				// nothing is written.
				if (!string.IsNullOrWhiteSpace(dlg.FileName))
				{
					foreach (Mapping mapping in this._viewModel.Mapping)
					{
						serializable.Add(mapping);
					}
					VALRENO.Functions.SaveObject<ObservableCollection<Mapping>>(dlg.FileName, serializable, new List<Type> { typeof(Mapping), typeof(List<Mapping>) });
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		private void bnImport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
				dlg.Filter = string.Format("Mapping Files (*.map{0})|*.map{0}", "cn");
				dlg.ShowDialog();
				if (!string.IsNullOrWhiteSpace(dlg.FileName))
				{
					List<Mapping> mappings = VALRENO.Functions.OpenObject<List<Mapping>>(dlg.FileName, new List<Type> { typeof(Mapping), typeof(List<Mapping>) });
					// Current mappings keyed by Field. A duplicate Field makes Add throw, which
					// falls into the catch below and is shown to the user.
					Dictionary<string, Mapping> serializable = new Dictionary<string, Mapping>();
					foreach (Mapping mapping in this._viewModel.Mapping)
					{
						serializable.Add(mapping.Field, mapping);
					}

					foreach (Mapping mapping in mappings)
					{
						// Only non-blank imported values for fields that already exist are copied.
						// Unknown fields are skipped, and blank ones leave the current value
						// untouched.
						if (mapping != null && !string.IsNullOrWhiteSpace(mapping.Value) && serializable.ContainsKey(mapping.Field))
						{
							serializable[mapping.Field].Value = mapping.Value;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Log.Debug(ex);
				MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
	}
}
