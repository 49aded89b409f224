using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ThirdParty.Logger;
using VO3.BusinessObjects.Otthymo.Operation;
using VO3.BusinessObjects.Schema;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VO3.BusinessObjects;
using VALRENO.Common.Metadata;
using VALRENO.Common.Validators;
using ThirdParty.Controls;
using VO3.Properties;
using VALRENO;
using VALRENO.Common;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for DivertHydrographEditor.xaml
    /// </summary>
    public partial class DivertHydrographEditor : Window
    {
        private bool _closeFromButton;
        private DivertHyd _divert;
        private bool _isUpdating;

        #region Properties

        public DivertHyd Divert
        {
            get { return _divert; }
        }

        #endregion

        public DivertHydrographEditor(Glyph divert)
        {
            BindingErrorTraceListener.SetTrace();

            try
            {
                _divert = divert as DivertHyd;

                InitializeComponent();

                //Edit the current object i.e. work on a clone of the flow table
                //and set the clone as the datacontext for the FlowTable
                _divert.BeginEdit();
                // The clone makes grid edits touch only a copy; CancelEdit is expected to bring
                // back the table held before BeginEdit, so the clone must come after BeginEdit.
                _divert.FlowTable = (ObservableCollection<DivertFlow>) Functions.Clone(_divert.FlowTable);
                _dgFlowTable.DataContext = _divert.FlowTable;
                _dgFlowTable.MaxRows = 20;

                //Setup up the datagrid
                //Create the DataGrid Columns from the FlowTableValue properties
                DataGridTextColumn col;
                Binding binding;

                //Iterate through the property of the type
                foreach (PropertyInfo prop in typeof (DivertFlow).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    //Get the Display name and Description of the Property
                    string name = string.Empty;
                    string description = string.Empty;
                    GetNameDescription(prop, ref name, ref description);

                    //Create the binding for the property
                    binding = new Binding(prop.Name)
                    {
                        Mode = (prop.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay),
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    //Get the Range attribute for the property
                    var attribs = prop.GetCustomAttributes(typeof (NumberRangeAttribute), false);
                    if (attribs != null && attribs.Length > 0)
                    {
                        var range = (NumberRangeAttribute) attribs[0];
                        // Cells are checked against the property's NumberRange on every keystroke,
                        // because the binding updates on PropertyChanged.
                        binding.ValidationRules.Add(new NumericRangeValidator(range.Minimum,
                            range.Maximum, true));
                    }

                    //Create the datagridcolumn
                    col = new DataGridTextColumn
                    {
                        CanUserReorder = false,
                        CanUserResize = false,
                        MinWidth = 105,
                        Binding = binding,
                        Header = name,
                        HeaderStyle = GetDescriptionToolTipStyle(description),
                        EditingElementStyle = (Style) Resources["CellEditStyle"]
                    };

                    //Add column to the DataGrid
                    _dgFlowTable.Columns.Add(col);
                }

                // Box N shows child N, or nothing if there are fewer than N children; at most five
                // children are shown.
                _cbFlow1.SelectedItem = _divert.ChildGlyphs.Count < 1 ? null : _divert.ChildGlyphs[0];
                _cbFlow2.SelectedItem = _divert.ChildGlyphs.Count < 2 ? null : _divert.ChildGlyphs[1];
                _cbFlow3.SelectedItem = _divert.ChildGlyphs.Count < 3 ? null : _divert.ChildGlyphs[2];
                _cbFlow4.SelectedItem = _divert.ChildGlyphs.Count < 4 ? null : _divert.ChildGlyphs[3];
                _cbFlow5.SelectedItem = _divert.ChildGlyphs.Count < 5 ? null : _divert.ChildGlyphs[4];
            }
            catch (Exception err)
            {
                // Any failure during setup is only logged; the window still opens, possibly
                // part-built.
                Logger.Log.Debug(err);
            }
        }

        private void DivertHydrographEditor_Closing(object sender, CancelEventArgs e)
        {
            // Closing by the title bar, not a button, asks for confirmation; answering No keeps
            // the window open.
            if (!_closeFromButton)
            {
                MessageBoxResult res = MessageBox.Show(Properties.Resources.VO3_Q_CANCEL,
                    Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes);

                if (res == MessageBoxResult.Yes)
                {
                    DialogResult = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }

            // Runs both after OK and after a confirmed cancel. After OK, EndEdit has already been
            // called, so this CancelEdit follows the commit.
            if (!e.Cancel)
            {
                _dgFlowTable.CancelEdit();
                _divert.CancelEdit();
            }
        }

        // EVENT HANDLERS

        #region Button Events

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The divert's own error text for the FlowTable column is checked first; a non-empty
            // string blocks OK and is shown as it is.
            if (!string.IsNullOrEmpty(_divert["FlowTable"]))
            {
                MessageBox.Show(_divert["FlowTable"], Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Validate that the Values in the DataGrid are correct first
            if (!Validator.BindingRulesValid(_dgFlowTable))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXDATAGRIDERROR, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //Validate that the Values in the DataGrid are correct first
            if (!Validator.ControlValid(_dgFlowTable))
            {
                MessageBox.Show(Properties.Resources.BO_E_FIXDATAGRIDERROR, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            //If passed the validation, set the flow table on the divert
            _divert.EndEdit();
            
            _closeFromButton = true;
            DialogResult = true;
        }

        private void bnCancel_Click(object sender, RoutedEventArgs e)
        {
            _closeFromButton = true;
            DialogResult = false;
        }

        #endregion

        #region Special Controls Events and Methods

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            // Setting SelectedItem on the five boxes below raises this handler again; the flag
            // stops those nested calls from changing links, and the saved value is put back at the
            // end, not simply cleared.
            bool oldValue = _isUpdating;

            if (!_isUpdating)
            {
                _isUpdating = true;

                //Check which item is added or removed
                Glyph added = e.AddedItems.OfType<Glyph>().FirstOrDefault();
                Glyph removed = e.RemovedItems.OfType<Glyph>().FirstOrDefault();
                if (added != null && removed != null)
                {
                    //Swap outgoing link glyph position
                    if (!_divert.ChildGlyphs.Contains(added))
                    {
                        //Check if removed is in the ChildGlyphs collection, if not retrieve
                        //the temporary one
                        if (_divert.ChildGlyphs.Contains(removed))
                        {
                            // Keep the glyph this box held, so a later change on the same box can
                            // still find it after its link has been swapped out.
                            cb.Tag = removed;
                        }
                        else
                        {
                            removed = cb.Tag as Glyph;
                        }

                        // Read the index before DeleteLink, because the removed glyph is no longer
                        // in ChildGlyphs afterwards.
                        int index = _divert.ChildGlyphs.IndexOf(removed);

                        //Remove the link to the removed glyph
                        _divert.DeleteLink(removed);

                        // If the new link is refused, the old link is added back so the slot is
                        // not left empty; the Move below then puts whichever glyph was added last
                        // back at the saved index.
                        if (!_divert.AddLink(added, false))
                        {
                            _divert.AddLink(removed, false);
                        }
                        //Move new item from last position to the position of the removed link
                        _divert.ChildGlyphs.Move(_divert.ChildGlyphs.Count - 1, index);
                    }
                        //Already present in list
                    else
                    {
                        // Both glyphs are already linked, so the two positions are swapped in
                        // place: two Moves, re-reading the second index because the first Move
                        // shifts it. With order A,B,C, picking C in the box that showed A gives
                        // C,B,A.
                        int addedIndex = _divert.ChildGlyphs.IndexOf(added);
                        int removedIndex = _divert.ChildGlyphs.IndexOf(removed);
                        //Move second removed item to the position of the first added one 
                        _divert.ChildGlyphs.Move(addedIndex, removedIndex);

                        //Move first added one to the position of the second removed one
                        //We have to re-read the index though
                        removedIndex = _divert.ChildGlyphs.IndexOf(removed);
                        _divert.ChildGlyphs.Move(removedIndex, addedIndex);
                    }
                }
                    //Add an outgoing link to the divert if not already present
                else if (added != null)
                {
                    if (!_divert.ChildGlyphs.Contains(added))
                    {
                        _divert.AddLink(added, false);
                    }
                }
                    //Clear Link
                else if (removed != null)
                {
                    _divert.DeleteLink(removed);
                }

                // Resync every box with ChildGlyphs order, since a swap or removal can shift
                // glyphs into other slots; boxes past the last child are cleared.
                _cbFlow1.SelectedItem = _divert.ChildGlyphs.Count < 1 ? null : _divert.ChildGlyphs[0];
                _cbFlow2.SelectedItem = _divert.ChildGlyphs.Count < 2 ? null : _divert.ChildGlyphs[1];
                _cbFlow3.SelectedItem = _divert.ChildGlyphs.Count < 3 ? null : _divert.ChildGlyphs[2];
                _cbFlow4.SelectedItem = _divert.ChildGlyphs.Count < 4 ? null : _divert.ChildGlyphs[3];
                _cbFlow5.SelectedItem = _divert.ChildGlyphs.Count < 5 ? null : _divert.ChildGlyphs[4];
            }

            _isUpdating = oldValue;
        }

        public void GetNameDescription(PropertyInfo prop, ref string name, ref string description)
        {
            //Get Description
            var attribs = prop.GetCustomAttributes(typeof (DescriptionAttribute), false);
            description = (attribs.Length == 0) ? string.Empty : ((DescriptionAttribute) attribs[0]).Description;

            //Get Name
            attribs = prop.GetCustomAttributes(typeof (DisplayNameAttribute), false);
            name = (attribs.Length == 0) ? string.Empty : ((DisplayNameAttribute) attribs[0]).DisplayName;
            attribs = prop.GetCustomAttributes(typeof (PropertyUnitsAttribute), false);
            // Adds the unit in brackets, picked by the scenario's unit system, e.g. "Flow [cms]";
            // nothing is added when the attribute is absent.
            name += (attribs.Length == 0) ? string.Empty : " [" + (_divert.Scenario.IsImperial ? 
                ((PropertyUnitsAttribute) attribs[0]).Imperial : 
                ((PropertyUnitsAttribute) attribs[0]).Metric) + "]";
        }

        public Style GetDescriptionToolTipStyle(string description)
        {
            //Create the Header Style for the Datagrid
            var style = new Style(typeof (DataGridColumnHeader));
            var trigger = new Trigger();
            var setter = new Setter();
            // With no description the style is returned empty, so the header gets no tooltip.
            if (!string.IsNullOrEmpty(description))
            {
                trigger.Property = IsMouseOverProperty;
                trigger.Value = true;

                setter.Property = ToolTipProperty;
                setter.Value = description;

                trigger.Setters.Add(setter);
                style.Triggers.Add(trigger);
            }

            return style;
        }

        #endregion
    }
}
