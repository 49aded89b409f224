/*
 * A WPF dialog that creates a new formula or edits an existing one. The user picks target glyph
 * types, a target property and sub-property, and moves variables between an available and a
 * required list, either with four commands or by drag and drop. The constructor fills the dialog
 * from a given formula by turning stored type names back into types. The OK handler checks the
 * name and duplicates, then either asks the active scenario to create the formula or writes the
 * choices back into the given one. A left-button press records the drag state (_dragSource,
 * _click, _data); MouseDrag, HasCursorLeftDragThreshold and UpdateListBox read it later, so the
 * press must come first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VALRENO.Common;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Calculation;
using Binding = System.Windows.Data.Binding;
using StackPanel = System.Windows.Controls.StackPanel;
using VO3.Properties;

namespace VO3.GIS.Calculation
{
    /// <summary>
    /// Interaction logic for Drag-and-Drop 
    /// </summary>
    public partial class FormulaEdit : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// List box that last got a left-button press; MouseDrag starts the drag from it, and
        /// UpdateListBox compares it with the drop target to tell a move between lists from a
        /// reorder.
        /// </summary>
        EnhancedListBox _dragSource = null;
        /// <summary>
        /// List box whose selection is current; when a press lands in the other list, this one's
        /// selection is cleared, so selected items are only ever moved from one list.
        /// </summary>
        private EnhancedListBox _changedListbox;
        /// <summary>
        /// Press point relative to _dragSource; the drag threshold rectangle is anchored here.
        /// </summary>
        Point _click;
        /// <summary>
        /// Variable under the press point, or null when the press hit no item; MouseDrag starts no
        /// drag while it is null.
        /// </summary>
        private object _data;

        private ObservableCollection<Type> _glyphs;
        public event PropertyChangedEventHandler PropertyChanged;
        
        public string FormulaName { get; set; }
        public string OriginalName { get; set; }
        public ObservableCollection<Type> TargetGlyphType { get; set; }
        public PropertyInfo TargetProperty { get; set; }
        public PropertyInfo TargetSubProperty { get; set; }
        public ObservableCollection<Variable> AvailableVariables { get; set; }
        public ObservableCollection<Variable> RequiredVariables { get; set; }
        public Formula Formula { get; set; }
        public ObservableCollection<Type> Glyphs
        {
            get
            {
                // A new collection is built from the scenario's command types on every read, so
                // changes made to a returned collection are not kept.
                _glyphs = new ObservableCollection<Type>(Scenario.ActiveScenario.GetCommandTypes());
                return _glyphs;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormulaEdit"/> class.
        /// </summary>
        public FormulaEdit(Formula formula = null)
        {
            // The three collections are created before the try, so they are not null even when the
            // rest of construction throws and is only logged.
            RequiredVariables = new ObservableCollection<Variable>();
            // A copy of the scenario's variables, so moving items out of it leaves
            // Scenario.ActiveScenario.Variables unchanged.
            AvailableVariables = new ObservableCollection<Variable>(Scenario.ActiveScenario.Variables);
            TargetGlyphType = new ObservableCollection<Type>();
            try
            {
                InitializeComponent();
                // The window is its own binding source, so its properties and commands can be
                // bound by name.
                DataContext = this;
                if (formula != null)
                {
                    OriginalName = formula.Name;
                    FormulaName = formula.Name;
                    Formula = formula;
                    // Duplicates are dropped on the passed formula itself, so the stored formula
                    // changes even if the dialog is cancelled; for example, names A, A, B become
                    // A, B.
                    formula.TargetGlyphType = new ObservableCollection<string>(formula.TargetGlyphType.Distinct());
                    formula.TargetGlyphType.ToList().ForEach(item =>
                    {
                        // Type.GetType returns null for a name that no longer resolves; such a
                        // name is skipped so the rest of the dialog is still filled.
                        var glyphType = Type.GetType(item);
                        if (glyphType != null)
                        {
                            TargetGlyphType.Add(glyphType);
                        }
                    });
                    // The property is looked up on the first target type only; with an empty
                    // TargetGlyphType, TargetProperty stays null and OK later reports the form
                    // incomplete.
                    if (TargetGlyphType.Count > 0)
                    {
                        // GetProperty returns null for a name the type lacks;
                        // ValidateAllRequiredInformation then blocks OK.
                        TargetProperty = TargetGlyphType[0].GetProperty(formula.TargetProperty);
                    }
                    if (formula.TargetSubProperty != null && TargetProperty != null)
                    {
                        TargetSubProperty = TargetProperty.PropertyType.GetProperty(formula.TargetSubProperty);
                    }
                    // Each variable of the formula is moved to the required list; Remove matches
                    // by Equals, so a variable with no equal entry in AvailableVariables is only
                    // added.
                    foreach (var variable in formula.Variables)
                    {
                        RequiredVariables.Add(variable);
                        AvailableVariables.Remove(variable);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading the window or resolving types is logged at debug
                // level, and the dialog opens partly filled.
                Logger.Log.Debug(ex);
            }
        }

        #region AddAllVariableCommand
        /// <summary>
        /// Each command is created once on first read and reused afterwards.
        /// </summary>
        RelayCommand _addAllVariableCommand;
        public ICommand AddAllVariableCommand
        {
            get
            {
                if (_addAllVariableCommand == null)
                {
                    _addAllVariableCommand = new RelayCommand(param => AddAllVariableExecute(), param => AddAllVariableCanExecute());
                }

                return _addAllVariableCommand;
            }
        }

        private bool AddAllVariableCanExecute()
        {
            return AvailableVariables.Count > 0;
        }

        private void AddAllVariableExecute()
        {
            try
            {
                // ToArray takes a snapshot first, because the removals may change the list being
                // walked; variables are appended to RequiredVariables in list order.
                foreach (var variable in _lbAvailable.Items.OfType<Variable>().ToArray())
                {
                    AvailableVariables.Remove(variable);
                    RequiredVariables.Add(variable);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region AddVariableCommand
        RelayCommand _addVariableCommand;
        public ICommand AddVariableCommand
        {
            get
            {
                if (_addVariableCommand == null)
                {
                    _addVariableCommand = new RelayCommand(param => AddVariableExecute(), param => AddVariableCanExecute());
                }

                return _addVariableCommand;
            }
        }

        private bool AddVariableCanExecute()
        {
            // Enabled whenever anything is available, even with no selection, in which case
            // Execute moves nothing.
            return AvailableVariables.Count > 0;
        }

        private void AddVariableExecute()
        {
            try
            {
                // The selection is copied first because removing an item also drops it from
                // SelectedItems.
                foreach (var variable in _lbAvailable.SelectedItems.OfType<Variable>().ToArray())
                {
                    AvailableVariables.Remove(variable);
                    RequiredVariables.Add(variable);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region RemoveVariableCommand
        RelayCommand _removeVariableCommand;
        public ICommand RemoveVariableCommand
        {
            get
            {
                if (_removeVariableCommand == null)
                {
                    _removeVariableCommand = new RelayCommand(param => RemoveVariableExecute(), param => RemoveVariableCanExecute());
                }

                return _removeVariableCommand;
            }
        }

        private bool RemoveVariableCanExecute()
        {
            return RequiredVariables.Count > 0;
        }

        private void RemoveVariableExecute()
        {
            try
            {
                // Removed variables are appended to the end of AvailableVariables, not returned to
                // their earlier position.
                foreach (var variable in _lbRequired.SelectedItems.OfType<Variable>().ToArray())
                {
                    RequiredVariables.Remove(variable);
                    AvailableVariables.Add(variable);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        #region RemoveAllVariableCommand
        RelayCommand _removeAllVariableCommand;
        public ICommand RemoveAllVariableCommand
        {
            get
            {
                if (_removeAllVariableCommand == null)
                {
                    _removeAllVariableCommand = new RelayCommand(param => RemoveAllVariableExecute(), param => RemoveAllVariableCanExecute());
                }

                return _removeAllVariableCommand;
            }
        }

        private bool RemoveAllVariableCanExecute()
        {
            return RequiredVariables.Count > 0;
        }

        private void RemoveAllVariableExecute()
        {
            try
            {
                // Snapshot of all required items, moved back in their list order.
                foreach (var variable in _lbRequired.Items.OfType<Variable>().ToArray())
                {
                    RequiredVariables.Remove(variable);
                    AvailableVariables.Add(variable);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        #endregion

        private void lbGlyph_Loaded(object sender, RoutedEventArgs e)
        {
            // Each stored type is selected again; the SelectionChanged this raises finds the type
            // already in TargetGlyphType and has nothing removed, so no duplicate is added.
            TargetGlyphType.ToList().ForEach(item =>
            {
                _lbGlyph.SelectedItems.Add(item);
            });
        }

        private void lbGlyph_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first entry of AddedItems, or else of RemovedItems, is applied to
            // TargetGlyphType per event.
            if (e.AddedItems.Count > 0 && !TargetGlyphType.Contains((Type)e.AddedItems[0]))
            {
                TargetGlyphType.Add((Type)e.AddedItems[0]);
            }
            else if (e.RemovedItems.Count > 0)
            {
                TargetGlyphType.Remove((Type)e.RemovedItems[0]);
            }
            // Notifies bindings of TargetGlyphType even though the collection instance is the
            // same.
            OnPropertyChanged("TargetGlyphType");
        }

        /// <summary>
        /// Handles the ListBox_PreviewMouseLeftButtonDown event that is for retrieving appropriate values used to initiate a drag-drop event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler expects an EnhancedListBox as sender; the cast throws for any other
            // control.
            _dragSource = (EnhancedListBox)sender;
            if (_changedListbox == null)
            {
                _changedListbox = _dragSource;
            }
            // A press in the other list clears the previous list's selection, so UpdateListBox,
            // which moves _dragSource's selected items, never mixes items from both lists.
            if (_dragSource != _changedListbox)
            {
                _changedListbox.SelectedItems.Clear();
                _changedListbox = _dragSource;
            }
            // Translating a point from an element to itself leaves it as is, so this is the press
            // position relative to _dragSource.
            _click = _dragSource.TranslatePoint(e.GetPosition(_dragSource), _dragSource);
            _data = PresentationFunctions.GetDataFromListBox(_dragSource, e.GetPosition(_dragSource));
        }

        /// <summary>
        /// Handles the Drop event that moves/removes drag-drop data from a source to this target list box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void lbRequired_Drop(object sender, DragEventArgs e)
        {
            // The first data format is read; MouseDrag passes a Variable, so its drag yields one,
            // and any other payload gives null and is ignored.
            Variable oItem = e.Data.GetData(e.Data.GetFormats()[0]) as Variable;
            if (oItem != null)
            {
                // Even when the drag started in the required list, _dragSource equals the target,
                // so UpdateListBox reorders instead of moving.
                UpdateListBox(_lbAvailable, _lbRequired, oItem, e);
            }
        }

        /// <summary>
        /// Handles the Drop event that moves/removes drag-drop data from a source to this target list box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void lbAvailable_Drop(object sender, DragEventArgs e)
        {
            Variable oItem = e.Data.GetData(e.Data.GetFormats()[0]) as Variable;
            if (oItem != null)
            {
                UpdateListBox(_lbRequired, _lbAvailable, oItem, e);
            }
        }

        /// <summary>
        /// Handles the MouseMove event that initiates a drag-and-drop event from a user click-hold-and-drag.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void MouseDrag(object sender, MouseEventArgs e)
        {
            try
            {
                if (_dragSource != null)
                {
                    Point p = _dragSource.TranslatePoint(e.GetPosition(_dragSource), _dragSource);
                    // A drag starts only when an item was under the press, the left button is
                    // still held and the cursor has left the threshold area.
                    if (_data != null && e.LeftButton == MouseButtonState.Pressed && HasCursorLeftDragThreshold(p))
                    {
                        Variable item = (Variable)_data;
                        // DoDragDrop returns only when the drop is finished, so the drop handlers
                        // and UpdateListBox run before this call returns.
                        DragDrop.DoDragDrop(_dragSource, item, DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here, including those from HasCursorLeftDragThreshold, are only logged,
                // so a failed drag just does not start.
                Logger.Log.Debug(ex);
            }
        }

        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // Types are stored by assembly-qualified name so that Type.GetType in the constructor
            // can turn them back into types.
            ObservableCollection<string> targetGlyph = new ObservableCollection<string>();
            foreach (var type in TargetGlyphType)
            {
                targetGlyph.Add(type.AssemblyQualifiedName);
            }
            if (!string.IsNullOrWhiteSpace(FormulaName))
            {
                // New formula: there is no original name. A name that already exists falls to the
                // else branch, where Formula is null, so the duplicate warning is shown.
                if (string.IsNullOrWhiteSpace(OriginalName) && !Scenario.ActiveScenario.DuplicatesFormulaExists(FormulaName))
                {
                    if (ValidateAllRequiredInformation())
                    {
                        // A new formula gets the expression "output = 0"; TargetProperty is not
                        // null here because validation passed.
                        Formula = Scenario.ActiveScenario.CreateFormula(FormulaName, "output = 0", RequiredVariables, targetGlyph, TargetProperty.Name, TargetSubProperty == null ? null : TargetSubProperty.Name);
                        // Setting DialogResult closes a window shown with ShowDialog; on failed
                        // validation the dialog stays open.
                        DialogResult = true;
                    }
                }
                else
                {
                    // An edit is allowed when the name is unique or unchanged; keeping name A
                    // passes even if DuplicatesFormulaExists("A") reports it.
                    if (Formula != null && (!Scenario.ActiveScenario.DuplicatesFormulaExists(FormulaName) || FormulaName.Equals(OriginalName)))
                    {
                        if (ValidateAllRequiredInformation())
                        {
                            Formula.Name = FormulaName;
                            // The dialog's own RequiredVariables collection is assigned, so the
                            // formula and the dialog share that instance afterwards.
                            Formula.Variables = RequiredVariables;
                            Formula.TargetGlyphType = targetGlyph;
                            Formula.TargetProperty = TargetProperty.Name;
                            Formula.TargetSubProperty = TargetSubProperty == null ? null : TargetSubProperty.Name;
                            DialogResult = true;
                        }
                    }
                    else 
                    {
                        MessageBox.Show(VO3.Properties.Resources.VO3_FORMULA_W_DUPLICATES, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                
            }
            else 
            {
                MessageBox.Show(VO3.Properties.Resources.VO3_FORMULA_W_EMPTY, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
       
        /// <summary>
        /// determine whether the drag-drop is more than a single click, as well as handles moving data between the updated source and targets.
        /// </summary>
        /// <param name="source">The m_source list box.</param>
        /// <param name="target">The target list box.</param>
        /// <param name="item">The drag-drop data.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void UpdateListBox(EnhancedListBox source, EnhancedListBox target, Variable item, DragEventArgs e)
        {
            // Drop handling: the drop target is compared with _dragSource to decide between moving
            // items to the other list and reordering one list.
            Variable currentItem;
            int newIndex;
            bool itemAdded = false;
            // Both list boxes must have an ObservableCollection<Variable> as ItemsSource; these
            // casts run before the try.
            ObservableCollection<Variable> targetItems = (ObservableCollection<Variable>)target.ItemsSource;
            ObservableCollection<Variable> beginningItems = (ObservableCollection<Variable>)source.ItemsSource;
            try
            {
                if (target != _dragSource)
                {
                    // Each pass takes the dragged item while it is still in the source, and
                    // otherwise the first selected item. Removing an item from the source also
                    // drops it from the selection, so the loop ends once the selection is empty.
                    // Example: dragged A with B and C selected moves A, then B, then C.
                    do
                    {
                        currentItem = _dragSource.Items.Contains(item) ? item : (Variable)_dragSource.SelectedItems[0];
                        targetItems.Add(currentItem);
                        beginningItems.Remove(currentItem);
                    } while (_dragSource.SelectedItems.Count != 0);
                }
                else
                {
                    do
                    {
                        // The index of the item under the drop point is found again on each pass,
                        // because earlier moves shift positions; it is -1 when the drop hits no
                        // item.
                        newIndex = targetItems.IndexOf((Variable)PresentationFunctions.GetDataFromListBox(_dragSource, e.GetPosition(_dragSource)));
                        // The dragged item goes first when it is not selected; once it has been
                        // moved, itemAdded makes later passes take from the selection. Example: in
                        // A, B, C, D with only A selected, dropping A on C finds index 2, and
                        // Move(0, 2) gives B, C, A, D.
                        currentItem = _dragSource.SelectedItems.Contains(item) || itemAdded ? (Variable)_dragSource.SelectedItems[0] : item;
                        if(currentItem == item)
                        {
                            itemAdded = true;
                        }
                        if (newIndex != -1)
                        {
                            targetItems.Move(targetItems.IndexOf(currentItem), newIndex);
                        }
                        else
                        {
                            // With no item under the drop point, the item goes to the last
                            // position.
                            targetItems.Move(targetItems.IndexOf(currentItem), targetItems.Count - 1);
                        }
                        // Deselecting the moved item lets the loop move to the next selected item
                        // and end once none are left.
                        _dragSource.SelectedItems.Remove(currentItem);
                    } while (_dragSource.SelectedItems.Count != 0);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Determines whether the drag-and-drop of an EnhancedListBoxItem has moved beyond the defined click threshold.
        /// </summary>
        /// <param name="p">The current mouse position.</param>
        /// <returns>true if greater than threshold; false otherwise.</returns>
        private bool HasCursorLeftDragThreshold(Point p)
        {
            // The item container under the press point anchors the threshold; the cast expects
            // MyListBoxItem containers, and failures surface in MouseDrag's try.
            MyListBoxItem itemContainer = (MyListBoxItem)_dragSource.ItemContainerGenerator.ContainerFromItem(PresentationFunctions.GetDataFromListBox(_dragSource, _click));
            Rect bounds = VisualTreeHelper.GetDescendantBounds(itemContainer);
            Point inflate = _dragSource.TranslatePoint(p, itemContainer);
            double inflateHorizontal = Math.Abs(inflate.Y);
            double inflateVertical = Math.Abs(inflate.X);
            Size s = new Size(bounds.Height, bounds.Width);
            // The rectangle starts at the press point and takes its size from the container's
            // bounds. It is shifted left and up by the cursor's absolute offset inside the
            // container, and the drag counts once the cursor lies outside it.
            Rect dragBounds = new Rect(_click, s);
            dragBounds.Offset(-inflateVertical, -inflateHorizontal);
            return !dragBounds.Contains(p);
        }

        /// <summary>
        /// Validate all required information
        /// </summary>
        /// <returns>
        ///   <c>true</c> if valid otherwise <c>false</c>.
        /// </returns>
        private bool ValidateAllRequiredInformation()
        {
            bool isValid = true;
            // Requires a target property and, whenever the sub-property list has entries, a chosen
            // sub-property; otherwise the error box is shown and false is returned.
            if (TargetGlyphType == null || TargetProperty == null || (_lbSubProperty.Items.Count > 0 && TargetSubProperty == null))
            {
                isValid = false;
                MessageBox.Show(VO3.Properties.Resources.VO3_FORMULA_W_INCOMPLETE, VO3.Properties.Resources.VO3_TITLE_WARNING, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return isValid;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        public void OnPropertyChanged(string name)
        {
            // The handler is checked for null, so raising the event with no subscribers does
            // nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


    }


}
