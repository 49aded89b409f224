/*
 * A dialog that creates a new scenario for the current project and binds to itself, so the XAML
 * can reach Scenario and ScenarioTypes. On OK, any property errors are shown first; otherwise the
 * result of ValidateName decides whether the dialog closes or a name error is shown.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Text;
using System.Windows;
using VO3.BusinessObjects;

namespace VO3.Windows.ScenarioManagement
{
	public partial class ScenarioCreate
	{
		#region constructors ----------------------------------------------------------------------
		public Scenario Scenario { get; set; }
		public IList ScenarioTypes => Enum.GetValues(typeof(ScenarioType));
		public ScenarioCreate()
		{
			this.Scenario = Scenario.CreateScenario(VO3MainViewModel.Singleton.CurrentProject);
			DataContext = this;
			InitializeComponent();
		}
		public string GetScenarioErrors()
		{
			StringBuilder sb = new StringBuilder();
			if (Scenario != null)
			{
				// Gathers the Name and Description error strings one per line. The Trim in
				// bnOK_Click turns two empty strings into "no errors".
				sb.AppendLine(Scenario["Name"]);
				sb.AppendLine(Scenario["Description"]);
			}
			return sb.ToString();
		}
		private void bnOK_Click(object sender, RoutedEventArgs e)
		{
			string errorProcessing = GetScenarioErrors().Trim();
			if (!String.IsNullOrEmpty(errorProcessing))
			{
				MessageBox.Show(errorProcessing, VO3.Properties.Resources.SCENARIOCREATE_CREATE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				return;
			}
			// The dialog is accepted only when ValidateName returns false; a true result shows the
			// name error message instead.
			if (!Scenario.ValidateName())
			{
				this.DialogResult = true;
				return;
			}
			MessageBox.Show(VO3.Properties.Resources.SCENARIOCREATE_E_NAME, VO3.Properties.Resources.SCENARIOCREATE_CREATE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
		}
		#endregion
	}
}
