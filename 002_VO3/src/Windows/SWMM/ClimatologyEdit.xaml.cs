using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VALRENO;
using Microsoft.Win32;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.SWMM;
using VO3.Windows.PropertyEditor;

namespace VO3.Windows.SWMM
{
	/// <summary>
	/// Interaction logic for ClimatologyEdit.xaml
	/// </summary>
	public partial class ClimatologyEdit
	{
		#region constructors ----------------------------------------------------------------------
		public Climatology Climatology { get; set; }
		public ClimatologyEdit(Climatology climatology)
		{
			this.Climatology = climatology;
			// BeginEdit pairs with EndEdit on OK and with the CancelEdit call in Window_Closing.
			this.Climatology.BeginEdit();
			// knownTypes must list the collection's runtime type and its entry type for the round
			// trip to succeed.
			var knownTypes = new[] { Climatology.PerviousnessCollection.GetType(), typeof(PerviousnessEntry) };
			// The serialize and deserialize round trip puts the deserialized instance in place for
			// the grid to bind to; if the result is not an
			// ObservableCollection<PerviousnessEntry>, the cast gives null.
			this.Climatology.PerviousnessCollection = Functions.CompressedDeserialize<object>(Functions.CompressedSerialize<object>(Climatology.PerviousnessCollection, knownTypes), knownTypes) as ObservableCollection<PerviousnessEntry>;
			DataContext = climatology;
			InitializeComponent();
		}
		private void bnOK_Click(object sender, RoutedEventArgs e)
		{
			string error = this.Climatology.Error;
			if (String.IsNullOrEmpty(error))
			{
				// EndEdit has to run before DialogResult is set, because setting it closes the
				// window and Closing then calls CancelEdit.
				this.Climatology.EndEdit();
				this.DialogResult = true;
			}
			else MessageBox.Show(error, "Error", MessageBoxButton.OK);
		}
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// This runs on every close, including after OK.
			this.Climatology.CancelEdit();
		}
		private void EditButton_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			var targ = new VALRENOObject[] { this.Climatology };
			Window win = null;
			// The cases match the x:Name values in the XAML, so renaming a button there silently
			// disables its action.
			switch (button.Name)
			{
				case "_bnTemperatureTimeSeries":
					// The file is picked only when TemperatureUseExternal is set; otherwise the
					// button does nothing.
					if (this.Climatology.TemperatureUseExternal)
					{
						// Configure parameters for the open file dialog box: 
						var dlg = new OpenFileDialog();
						dlg.Filter = "Time Series Files (*.DAT)|*.DAT";

						// Show open file dialog box
						bool? result = dlg.ShowDialog();

						// Process open File Dialog box results
						if (result == true) this.Climatology.TemperatureExternalFile = dlg.FileName;
					}
					break;
				case "_bnTemperatureClimateFile":
					// Configure parameters for the open file dialog box: 
					var ofDlg = new OpenFileDialog();
					ofDlg.Filter = "Data Files (*.DAT)|*.DAT";

					// Show open file dialog box
					var bResult = ofDlg.ShowDialog();

					// Process open File Dialog box results
					if (bResult == true) this.Climatology.ExternalClimateFilePath = ofDlg.FileName;
					break;
				case "_bnEvaporationTimeSeries":
					if (this.Climatology.EvaporationUseExternal)
					{
						// Configure parameters for the open file dialog box: 
						var dlg = new OpenFileDialog();
						dlg.Filter = "Time Series Files (*.DAT)|*.DAT";

						// Show open file dialog box
						bool? result = dlg.ShowDialog();

						// Process open File Dialog box results
						if (result == true) this.Climatology.EvaporationExternalFile = dlg.FileName;
					}
					break;
				case "_bnEvaporationMonthly":
					// A File evaporation source (pan data) edits PanCoefficients, and any other source edits
					// MonthlyEvaporation. The strings must match Climatology property names.
					if (this.Climatology.EvaporationRateSource == EvaporationRateSource.File) win = new CollectionEditor(targ, "PanCoefficients", new CollectionEditorAttribute(this.Climatology.MonthlyEvaporationHeader));
					else win = new CollectionEditor(targ, "MonthlyEvaporation", new CollectionEditorAttribute(this.Climatology.MonthlyEvaporationHeader));
					break;
				case "_bnWindMonthly":
					win = new CollectionEditor(targ, "MonthlyWindSpeed", new CollectionEditorAttribute("Monthly Wind Speed"));
					break;
			}
			// Only the collection editor cases set win; the file cases have already finished.
			if (win != null)
			{
				win.Owner = this;
				win.ShowDialog();
			}
		}
		private void bnNoDepletionImpervious_Click(object sender, RoutedEventArgs e)
		{
			this.Climatology.NoDepletionImpervious();
		}
		private void bnNoDepletionPervious_Click(object sender, RoutedEventArgs e)
		{
			this.Climatology.NoDepletionPervious();
		}
		private void bnNaturalAreaImpervious_Click(object sender, RoutedEventArgs e)
		{
			this.Climatology.NaturalAreaImpervious();
		}
		private void bnNaturalAreaPervious_Click(object sender, RoutedEventArgs e)
		{
			this.Climatology.NaturalAreaPervious();
		}
        #endregion

	}
}
