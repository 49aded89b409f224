/*
 * Dialog for writing a formula for a list of glyphs; the formula is handed to
 * FieldCalculatorViewModel, which is also the window's DataContext. Field names go into the
 * formula box in square brackets at the caret, either by double-clicking a list entry or by
 * pressing the add button. On OK the view model validates the formula first and applies it only
 * when no error message comes back. A successful apply closes the dialog with a true result, and
 * Cancel closes it with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using VALRENO;

using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.COtthymo;

using VALRENO.Common;

using ThirdParty.Logger;


namespace VO3.Windows
{
    /// <summary>
    /// Interaction logic for FieldCalculator.xaml
    /// </summary>
    public partial class FieldCalculator : Window
    {
        FieldCalculatorViewModel _viewModel;


        #region Constructor

        public FieldCalculator(List<Glyph> glyphs, string defaultPropertyPath)
        {
            this._viewModel = new FieldCalculatorViewModel(glyphs, defaultPropertyPath);
            

            InitializeComponent();
            // Adds the glyph count to the title, so three glyphs give " - 3 command(s)".
            this.Title += string.Format(" - {0} command(s)", glyphs.Count());
            this.DataContext = this._viewModel;
        }

        #endregion

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string errorMessage = null;
                // ValidateFormula returns error text, and null or whitespace means the formula
                // passed. The assignment inside the condition keeps that text for the warning.
                if (!string.IsNullOrWhiteSpace(errorMessage = this._viewModel.ValidateFormula()))
                { System.Windows.MessageBox.Show(string.Format(Properties.Resources.FIELDCALCULATOR_E_SYNTAXERROR, errorMessage), this.Title, MessageBoxButton.OK, MessageBoxImage.Warning); }
                else
                {
                    // Only a true result from ApplyForumla sets DialogResult and closes the
                    // window. A false result leaves the window open and shows a warning.
                    if (this._viewModel.ApplyForumla())
                    { DialogResult = true; }
                    else
                    { System.Windows.MessageBox.Show(Properties.Resources.FIELDCALCULATOR_E_APPLYFORMULA, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning); }
                }
            }
            catch (Exception ex)
            { Logger.Log.Debug(ex); }
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        { DialogResult = false; }

        #region Event Methode

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           string selectedItem = (sender as ListBox).SelectedItem as String;
           if (selectedItem != null)
           {
               int caret = _tbFormula.CaretIndex;
               // With the caret at 4 and the item Area, [Area] is inserted at index 4. The caret
               // then moves past it by the name length plus two brackets, to 10.
               _tbFormula.Text = _tbFormula.Text.Insert(caret, string.Format("[{0}]", selectedItem));
               _tbFormula.CaretIndex = caret + selectedItem.Length + 2;
               _tbFormula.Focus();
           }
        }

        private void _bnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Does the same insertion as the double-click handler, but takes the selection from
            // the available list.
            string selectedItem = _lbAvailable.SelectedItem as String;
            if (selectedItem != null)
            {
                int caret = _tbFormula.CaretIndex;
                _tbFormula.Text = _tbFormula.Text.Insert(caret, string.Format("[{0}]", selectedItem));
                _tbFormula.CaretIndex = caret + selectedItem.Length + 2;
                _tbFormula.Focus();
            }
        }
        #endregion

    }
}
