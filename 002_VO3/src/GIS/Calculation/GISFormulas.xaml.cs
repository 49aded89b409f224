/*
 * Presents the active scenario's formulas in a window and lets the user create, edit, delete,
 * import and export them, edit a formula's script and open a help window. Each action is a routed
 * command handled here, except script editing, which goes through the relay command exposed as
 * EditScriptCommand. As the list box selection changes, EndEdit is called on the formula selected
 * before and BeginEdit on the new one. Closing the window calls EndEdit on the current selection
 * and closes the help window. Imported formulas go into the scenario together with their
 * variables, and each variable is bound to the scenario's GIS map.
 */
using VALRENO.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.GIS.Calculation;
using ThirdParty.Logger;
using ThirdParty.Controls;
using System.ComponentModel;
using VO3.Properties;
using VO3.Custom_Controls.GIS.Calculation;

namespace VO3.GIS.Calculation
{
    /// <summary>
    /// Interaction logic for GISFormulas.xaml
    /// </summary>
    public partial class GISFormulas : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The command handlers below are named after these commands, CommandName_CanExecute and
        /// CommandName_Executed, so the markup can bind each pair by that convention.
        /// </summary>
        public static readonly RoutedUICommand CreateFormulaCommand = new RoutedUICommand("Create Formula", "CreateFormula", typeof(GISFormulas));
        public static readonly RoutedUICommand EditFormulaCommand = new RoutedUICommand("Edit Formula", "EditFormula", typeof(GISFormulas));
        public static readonly RoutedUICommand DeleteFormulaCommand = new RoutedUICommand("Delete Formula", "DeleteFormula", typeof(GISFormulas));
        public static readonly RoutedUICommand ImportFormulaCommand = new RoutedUICommand("Import Formula", "ImportFormula", typeof(GISFormulas));
        public static readonly RoutedUICommand ExportFormulaCommand = new RoutedUICommand("Export Formula", "ExportFormula", typeof(GISFormulas));
        public static readonly RoutedUICommand HelpCommand = new RoutedUICommand("Help Command", "HelpCommand", typeof(GISFormulas));
        
        private Formula _selectedFormula;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so bindings to
        /// SelectedFormula always re-read it.
        /// </summary>
        public Formula SelectedFormula
        {
            get { return _selectedFormula; }
            set
            {
                _selectedFormula = value;
                OnPropertyChanged("SelectedFormula");
            }
        }
        /// <summary>
        /// Holds the formula that lbFormulas_SelectionChanged last called BeginEdit on, so that
        /// EndEdit can be called on it when the selection moves.
        /// </summary>
        private Formula _previousFormula;
        private RelayCommand _editScriptCommand;
        /// <summary>
        /// Taken from the active scenario at construction and used as the source that Delete
        /// removes from.
        /// </summary>
        public ObservableCollection<Formula> Formulas { get; set; }
        public Scenario CurrentScenario { get; set; }
        /// <summary>
        /// Holds the help window opened last, so Window_Closing can close it together with this
        /// window.
        /// </summary>
        private Window HelpWindow { get; set; }

        /// <summary>
        /// Formulas and CurrentScenario are set before InitializeComponent so they already exist
        /// when the markup loads, and DataContext = this then lets its bindings resolve against
        /// this window's properties.
        /// </summary>
        public GISFormulas()
        {
            CurrentScenario = Scenario.ActiveScenario;
            Formulas = CurrentScenario.Formulas;
            InitializeComponent();
            this.DataContext = this;           
        }

        /// <summary>
        /// Created on first access and cached, so every binding shares one command, and its
        /// CanExecute follows _selectedFormula.
        /// </summary>
        public System.Windows.Input.ICommand EditScriptCommand
        {
            get
            {
                if (_editScriptCommand == null)
                {
                    _editScriptCommand = new RelayCommand(param => EditScriptExecute(), param => EditScriptCanExecute());
                }
                return _editScriptCommand;
            }
        }

        private bool EditScriptCanExecute()
        {
            return _selectedFormula != null;
        }

        /// <summary>
        /// Opens a dialog box allowing the user to alter the script of the current formula.
        /// </summary>
        private void EditScriptExecute()
        {
            try
            {
                ScriptEdit editScript = new ScriptEdit(SelectedFormula);
                editScript.Owner = this;
                // ShowDialog returns a nullable bool, and only an accepted dialog (true) counts as
                // a change.
                if (editScript.ShowDialog().Value)
                {
                    // The script was changed on the same object, so raising the notification makes
                    // bindings to SelectedFormula re-read its values.
                    OnPropertyChanged("SelectedFormula");
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void CreateFormulaCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens a dialog box allowing the user to create a new formula.
        /// </summary>
        private void CreateFormulaCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null formula opens the editor for a new formula rather than for an existing one.
            FormulaEdit createFormula = new FormulaEdit(null);
            createFormula.Owner = this;
            if (createFormula.ShowDialog().Value)
            {
                // The formula the dialog built becomes the current selection only when the user
                // accepts.
                SelectedFormula = createFormula.Formula;
            }
        }

        private void EditFormulaCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing needs an item selected in the list box.
            e.CanExecute = _lbFormulas.SelectedItem != null;
        }

        /// <summary>
        /// Opens a dialog box allowing the user to edit the selected formula.
        /// </summary>
        private void EditFormulaCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var editFormula = new FormulaEdit((Formula)_lbFormulas.SelectedItem);
            editFormula.Owner = this;
            editFormula.ShowDialog();

            // Setting the selection to null and back to the same item raises SelectionChanged
            // again, so lbFormulas_SelectionChanged re-runs EndEdit/BeginEdit and anything bound
            // to the selection re-reads the edited formula.
            var item = _lbFormulas.SelectedItem;
            _lbFormulas.SelectedItem = null;
            _lbFormulas.SelectedItem = item;
        }

        private void DeleteFormulaCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _lbFormulas.SelectedItem != null;
        }

        /// <summary>
        /// Deletes the selected Formula after asking the user if they are sure they would like to continue.
        /// </summary>
        private void DeleteFormulaCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The default button is No, so pressing Enter on the warning keeps the formula.
                if (MessageBox.Show(Properties.Resources.GISFORMULA_W_DELETEFORMULA, Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Removes SelectedFormula from the collection, which is checked only
                    // indirectly through the list box selection in CanExecute.
                    Formulas.Remove(SelectedFormula);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        private void ImportFormulaCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Imports a formula from a formula file.
        /// </summary>
        private void ImportFormulaCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var fileName = FileDialogs.OpenFileDialog(Properties.Resources.VO3_FORMULA_FILE, "");
            // An empty or whitespace name means the dialog was cancelled, and nothing happens.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // A null result from Import means the file gave no formula, and nothing is added.
                var formula = Formula.Import(fileName);
                if (formula != null)
                {
                    AddFormula(formula);
                }
            }
        }

        private void ExportFormulaCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Also checks the list box field itself, for when CanExecute is queried before it has
            // been assigned.
            e.CanExecute = _lbFormulas != null && _lbFormulas.SelectedItem != null;

        }

        /// <summary>
        /// Exports the selected formula to a formula file.
        /// </summary>
        private void ExportFormulaCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancelling the save dialog yields an empty name, and then no export is attempted and
            // no message is shown.
            var fileName = FileDialogs.SaveFileDialog(Properties.Resources.VO3_FORMULA_FILE, "");
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var formula = (Formula)_lbFormulas.SelectedItem;
                var success = formula.Export(fileName);
                if (success)
                {
                    MessageBox.Show("Export Successful");
                }
                else
                {
                    MessageBox.Show("Export Failed");
                }
            }
        }

        private void HelpCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens a help window that provides information on how to create a formula.
        /// </summary>
        private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new help window is built each time the command runs, and HelpWindow is pointed at
            // the newest one.
            HelpWindow = new Window();
            var helpContent = new TextBlock();
            HelpWindow.Height = 400;
            HelpWindow.Width = 300;
            HelpWindow.Topmost = true;
            // Owned by this window's owner rather than by this dialog, and Topmost keeps it in
            // front.
            HelpWindow.Owner = this.Owner;
            HelpWindow.WindowStyle = WindowStyle.ToolWindow;
            HelpWindow.Title = "Help";

            helpContent.Text = Properties.Resources.VO3_FORMULA_HELP;
            helpContent.TextWrapping = TextWrapping.Wrap;
            HelpWindow.Content = helpContent;

            // Show rather than ShowDialog, so the help stays open while the user keeps working in
            // the formula window.
            HelpWindow.Show();
        }

        /// <summary>
        /// Ends editing of the previously selected formula and begins editing the newly selected one.
        /// </summary>
        private void lbFormulas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Ends editing on the formula left behind before a new edit starts.
                if (_previousFormula != null)
                {
                    _previousFormula.EndEdit();
                }

                // When the selection is cleared, _previousFormula keeps the last formula, so
                // EndEdit is called on it again at the next change.
                if (SelectedFormula != null)
                {
                    _previousFormula = SelectedFormula;
                    SelectedFormula.BeginEdit();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Closes the HelpWindow if it is open and cleans up the formula.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Ends editing on the selection still open when the window closes, since no
            // SelectionChanged follows to end it.
            if (SelectedFormula != null) 
            {
                SelectedFormula.EndEdit();
            }
            if (HelpWindow != null)
            {
                HelpWindow.Close();
            }
        }

        /// <summary>
        /// Adds the formula to the scenario and registers each of its variables with the scenario
        /// after pointing its Map at the scenario's GIS map; a formula with no variables adds only
        /// itself.
        /// </summary>
        private void AddFormula(Formula formula)
        {
            CurrentScenario.Formulas.Add(formula);
            foreach (Variable variable in formula.Variables)
            {
                variable.Map = CurrentScenario.GISMap;
                CurrentScenario.Variables.Add(variable);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
