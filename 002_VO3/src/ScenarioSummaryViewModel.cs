/*
 * Builds a scenario summary pane with one tab per command type of the current scenario. Each tab
 * holds a data grid whose rows are that type's glyphs and whose columns are generated by
 * reflection over the type's public properties. The constructor and the CurrentScenario change
 * handler both rebuild the type-to-view dictionary first and only then the tabs, because the grids
 * take their rows from that dictionary. Grid selection is copied into each glyph's IsSelected
 * flag. Double-clicking zooms the diagram to a glyph, Delete removes the selected glyphs through
 * the scenario's undo/redo history, and switching tabs clears the diagram selection. Exceptions in
 * the constructor, handlers and column builder are logged at debug level and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VALRENO;
using VALRENO.Common;
using VALRENO.Common.Metadata;
using VALRENO.Common.Validators;
using ThirdParty.Controls;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.BusinessObjects.Otthymo.Route;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.Converters;
using VO3.Properties;

namespace VO3
{
    public class ScenarioSummaryViewModel : PaneViewModel
    {
        #region Public Properties

        /// <summary>
        /// Maps each command type to a ListCollectionView over that type's glyph list in
        /// GlyphSummary. A refresh clears and refills the same dictionary instance, so the
        /// reference stays the same while the views are replaced.
        /// </summary>
        public Dictionary<Type, ICollectionView> GlyphTypeDictionary
        {
            get; 
            private set;
        }

        public TabControl SummaryTabControl { get; set; }

        public readonly Type RouteChannelType = typeof(RouteChannel);
        public readonly Type NodeType = typeof(Node);

        #endregion

        #region Constructor

        /// <summary>
        /// The tab control and its handler are set up before any tabs are added.
        /// RefreshGlyphTypeDictionary must run before PopulateTabControl, which indexes the
        /// dictionary by type and would throw KeyNotFoundException for a missing entry. If anything
        /// earlier throws, the catch logs it and the subscription to scenario changes is never
        /// made.
        /// </summary>
        public ScenarioSummaryViewModel()
        {
            try
            {
                Title = Resources.SCENARIOSUMMARYVIEWMODEL_TITLE;
                IconSource = new Uri("/VO;component/Images/DiagramDesigner/16x16/scenarioSummary.png", UriKind.RelativeOrAbsolute);
                
                SummaryTabControl = new TabControl();
                SummaryTabControl.SelectionChanged += tcTabControl_SelectionChanged;

                RefreshGlyphTypeDictionary();
                PopulateTabControl();
                VO3MainViewModel.Singleton.PropertyChanged += VO3MainViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        /// <summary>
        /// Only a CurrentScenario change rebuilds the pane, and it does so in the same order as the
        /// constructor: views first, then tabs.
        /// </summary>
        private void VO3MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentScenario")
            {
                RefreshGlyphTypeDictionary();
                PopulateTabControl();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Clears the selection a grid gets when it first loads, so no row starts selected.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            ((DataGrid)sender).SelectedIndex = -1;
        }
        private void DataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DirectlyOver is the element under the pointer, for example a cell's text block,
                // whose DataContext is the row's item.
                var hitControl = e.MouseDevice.DirectlyOver;
                if (hitControl != null && hitControl is FrameworkElement)
                {
                    Glyph glyph = (hitControl as FrameworkElement).DataContext as Glyph;
                    if (glyph != null && VO3MainViewModel.Singleton.ActiveScenarioMainViewModel != null)
                    {
                        VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.SelectGlyphAndZoomIn(glyph);
                    }
                    // The event is marked handled whenever a FrameworkElement was hit, even if no
                    // glyph was found. This keeps the double-click from continuing as the grid's
                    // own double-click handling.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void DataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes raised before the grid has loaded, such as those caused by
                // assigning ItemsSource, are not copied to the glyphs.
                if (((VALRENODataGrid)sender).IsLoaded)
                {
                    if (e.RemovedItems.Count > 0)
                    {
                        // OfType skips any selected item that is not a Glyph.
                        foreach (Glyph glyph in e.RemovedItems.OfType<Glyph>())
                        {
                            glyph.IsSelected = false;
                        }
                    }
                    if (e.AddedItems.Count > 0)
                    {
                        foreach (Glyph glyph in e.AddedItems.OfType<Glyph>())
                        {
                            glyph.IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void DataGrid_PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            try
            {
                var dataGrid = (DataGrid)sender;
                var scenario = VO3MainViewModel.Singleton.CurrentScenario;
                var selectedItems = dataGrid.SelectedItems.OfType<Glyph>().ToList();

                // Acts only for the Delete key when a scenario exists and at least one glyph row
                // is selected. The selected glyphs are passed as the second list of an
                // InsertRemoveGlyphsCommand with null as the first, so the change is recorded in
                // the scenario's undo/redo history.
                if (Key.Delete == e.Key && scenario != null && selectedItems.Count > 0)
                {
                    scenario.UndoRedo.InsertUndoRedo(new InsertRemoveGlyphsCommand(scenario, null, selectedItems), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
        private void tcTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a bubbling routed event, so selections in the data grids
                // inside the tabs also reach this handler. The TabControl source check keeps only
                // real tab switches. RemovedItems.Count > 0 skips the first selection, when no tab
                // was selected before.
                if (e.Source is TabControl && e.RemovedItems.Count > 0 && VO3MainViewModel.Singleton.ScenarioExists)
                {
                    VO3MainViewModel.Singleton.CurrentScenario.VisualItemSource.ClearSelection();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// With no scenario, the dictionary ends up empty. GlyphSummary is looked up by the type's
        /// short Name, not the Type itself. Add throws ArgumentException if GetCommandTypes yields
        /// the same type twice.
        /// </summary>
        public void RefreshGlyphTypeDictionary()
        {
			if (GlyphTypeDictionary == null)
			{
                GlyphTypeDictionary = new Dictionary<Type, ICollectionView>();
			}
			else
			{
                GlyphTypeDictionary.Clear();
			}
            if (VO3MainViewModel.Singleton.ScenarioExists)
            {
                foreach (Type type in VO3MainViewModel.Singleton.CurrentScenario.GetCommandTypes())
                {
                    GlyphTypeDictionary.Add(type, new ListCollectionView(VO3MainViewModel.Singleton.CurrentScenario.GlyphSummary[type.Name]));
                }
            }    
        }
        /// <summary>
        /// IsSubclassOf is strict and excludes the type itself. For example,
        /// IsRouteChannel(typeof(RouteChannel)) returns false, while PopulateTabControl tests exact
        /// types with Equals.
        /// </summary>
        public bool IsHydrograph(Type type)
        {
            return type.IsSubclassOf(typeof(HydroGraph));
        }
        public bool IsRoute(Type type)
        {
            return type.IsSubclassOf(typeof(Route));
        }
        public bool IsRouteChannel(Type type)
        {
            return type.IsSubclassOf(typeof(RouteChannel));
        }
        public bool IsNode(Type type)
        {
            return type.IsSubclassOf(typeof(Node));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds every tab from scratch, one per command type. The two converter instances are
        /// shared by all tabs.
        /// </summary>
        private void PopulateTabControl()
        {
            var scenarioSummaryTabItemHeaderConverter = new ScenarioSummaryTabItemHeaderConverter();
            var scenarioSummaryTabItemVisibilityConverter = new ScenarioSummaryTabItemVisibilityConverter();

            SummaryTabControl.Items.Clear();
            
            if (VO3MainViewModel.Singleton.ScenarioExists)
            {
                foreach (Type type in VO3MainViewModel.Singleton.CurrentScenario.GetCommandTypes())
                {
                    var tabItem = new TabItem();
                    var grid = new VALRENODataGrid();
                    grid.ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;

                    tabItem.Name = "_ti" + type.Name;
                    grid.Name = "_dg" + type.Name;
                    tabItem.Header = type.Name;
                    // Uses the view built by RefreshGlyphTypeDictionary for this type, so
                    // filtering and sorting in the grid act on that view.
                    grid.ItemsSource = GlyphTypeDictionary[type];
                    grid.ContextMenu = new ContextMenu();
                    grid.ContextMenu.Items.Add(new MenuItem { Header = "Copy", Command = ApplicationCommands.Copy, CommandTarget = grid });
                    grid.ContextMenu.Items.Add(new MenuItem { Header = "Paste", Command = ApplicationCommands.Paste, CommandTarget = grid });

                    // The command parameter is bound to the property path of the current cell's
                    // column, so the field calculator receives the name of the property the user
                    // is on.
                    var fc = new MenuItem { Header = "Calculate Field...", Command = VO3MainViewModel.Singleton.FieldCalculatorCommand };
                    var binding = new Binding("CurrentCell.Column.Binding.Path.Path");
                    binding.Source = grid;
                    BindingOperations.SetBinding(fc, MenuItem.CommandParameterProperty, binding);
                    grid.ContextMenu.Items.Add(fc);
                    grid.ContextMenu.Items.Add(new Separator());
                    // The type is passed so the export commands know which glyph table to write;
                    // the all-commands export takes no parameter.
                    grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Data Table (Selected)", Command = VO3MainViewModel.Singleton.ExportSelectedGlyphsCommand, CommandParameter = type });
                    grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Data Table (All)", Command = VO3MainViewModel.Singleton.ExportAllGlyphsCommand, CommandParameter = type });
                    grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Data Table (All Commands)", Command = VO3MainViewModel.Singleton.ExportAvailableCommand });

                    // Exact type match, so subclasses of RouteChannel do not get these items.
                    // Judging by the headers, parameter 1 means the selected rows and 0 means all
                    // rows.
                    if (type.Equals(typeof(RouteChannel)))
                    {
                        grid.ContextMenu.Items.Add(new Separator());
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Cross Section (Selected)", Command = VO3MainViewModel.Singleton.ExportChannelCrossSectionCommand, CommandParameter = 1 });
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Cross Section (All)", Command = VO3MainViewModel.Singleton.ExportChannelCrossSectionCommand, CommandParameter = 0 });
                        grid.ContextMenu.Items.Add(new Separator());
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Roughness (Selected)", Command = VO3MainViewModel.Singleton.ExportChannelRoughnessCommand, CommandParameter = 1 });
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Roughness (All)", Command = VO3MainViewModel.Singleton.ExportChannelRoughnessCommand, CommandParameter = 0 });
                    }

                    if (type.Equals(typeof(RouteReservoir)))
                    {
                        grid.ContextMenu.Items.Add(new Separator());
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Rating Curve (Selected)", Command = VO3MainViewModel.Singleton.ExportSelectedRatingCurvesCommand });
                        grid.ContextMenu.Items.Add(new MenuItem { Header = "Export Rating Curve (All)", Command = VO3MainViewModel.Singleton.ExportAllRatingCurvesCommand });
                    }

                    // Columns come only from AddDataGridColumns, so automatic generation is turned
                    // off.
                    grid.AutoGenerateColumns = false;
                    grid.SelectionChanged += DataGrid_OnSelectionChanged;
                    grid.PreviewMouseDoubleClick += DataGrid_PreviewMouseDoubleClick;
                    grid.PreviewKeyDown += DataGrid_PreviewKeyDownHandler;

                    // Header and tab visibility are bound to the view's Count, so they update as
                    // glyphs of this type are added or removed. The converters, given the type
                    // name, do the conversion.
                    PresentationFunctions.SetBinding(tabItem, HeaderedContentControl.HeaderProperty, grid.ItemsSource, "Count", scenarioSummaryTabItemHeaderConverter, type.Name, UpdateSourceTrigger.Default);
                    PresentationFunctions.SetBinding(tabItem, UIElement.VisibilityProperty, grid.ItemsSource, "Count", scenarioSummaryTabItemVisibilityConverter, type.Name, UpdateSourceTrigger.Default);
                    // The grid's visibility follows its tab's visibility.
                    PresentationFunctions.SetBinding(grid, UIElement.VisibilityProperty, tabItem, "Visibility", null, null, UpdateSourceTrigger.Default);
                    AddDataGridColumns(grid, type);
                    tabItem.Content = grid;
                    SummaryTabControl.Items.Add(tabItem);
                    // Loaded is hooked after the grid is placed in a tab, and DataGrid_Loaded
                    // clears the initial selection.
                    grid.Loaded += DataGrid_Loaded;
                }
            }
        }
        /// <summary>
        /// Properties are sorted by PropertyOrderAttribute.Order, and those without the attribute
        /// get int.MaxValue so they come last. For example, properties with Order 2, no attribute
        /// and Order 1 appear as 1, 2, then the unattributed one. OrderBy is stable, so
        /// unattributed properties keep their reflection order.
        /// </summary>
        private void AddDataGridColumns(DataGrid dataGrid, Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).OrderBy(p => (p.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute) == null ? int.MaxValue : (p.GetCustomAttributes(typeof(PropertyOrderAttribute), false).FirstOrDefault() as PropertyOrderAttribute).Order))
            {
                // "Item" is the default name of an indexer property, which cannot be bound as a
                // column.
                if (p.Name != "Item")
                {
                    object[] atts = p.GetCustomAttributes(typeof(BrowsableAttribute), false);
                    // A property with no BrowsableAttribute is shown, and Browsable(false) hides
                    // it.
                    if (atts.Length == 0 || ((BrowsableAttribute)atts[0]).Browsable)
                    {
                        dataGrid.Columns.Add(CreateDataGridColumn(p));
                    }
                }
            }
        }
        /// <summary>
        /// Picks the column kind from the property type: bool gets a check box, an enum gets a
        /// combo box listing every enum value, and anything else gets a text column. The
        /// ReadOnlyAttribute, unit-aware header and minimum width are then applied. If an exception
        /// is thrown, the column built so far, or null, is returned.
        /// </summary>
        private DataGridColumn CreateDataGridColumn(PropertyInfo propertyInfo)
        {
            DataGridColumn newColumn = null;
            var colHeaderConvert = new ColumnHeaderWithUnitsConverter();

            try
            {
                if (propertyInfo.PropertyType == typeof(bool))
                {
                    newColumn = new DataGridCheckBoxColumn();
                    ((DataGridCheckBoxColumn)newColumn).Binding = new Binding(propertyInfo.Name);
                }
                else if (propertyInfo.PropertyType.IsEnum)
                {
                    newColumn = new DataGridComboBoxColumn();
                    ((DataGridComboBoxColumn)newColumn).ItemsSource = Enum.GetValues(propertyInfo.PropertyType);
                    ((DataGridComboBoxColumn)newColumn).SelectedItemBinding = new Binding(propertyInfo.Name);
                }
                else
                {
                    // GetInterface("ICollection") matches by simple name. It finds the non-generic
                    // System.Collections.ICollection, but not ICollection<T>, whose name carries
                    // an arity suffix. Matching properties show their Count and cannot be edited.
                    newColumn = new DataGridTextColumn();

                    // Collections
                    if (propertyInfo.PropertyType.GetInterface("ICollection") != null)
                    {
                        ((DataGridTextColumn)newColumn).Binding = new Binding(propertyInfo.Name + ".Count");
                        newColumn.IsReadOnly = true;
                    }
                    // Primitive types and complex strings with custom ToString()
                    else
                    {
                        Binding binding = new Binding(propertyInfo.Name);
                        // Edits are written to the glyph when the cell loses focus, not on each
                        // keystroke.
                        binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;

                        if (propertyInfo.PropertyType == typeof(int?) || propertyInfo.PropertyType == typeof(double?))
                        {
                            binding.Converter = new VO3.Converters.NullableValueConverter();
                        }

                        // When NumberRangeAttribute is present, its Minimum and Maximum become a
                        // validation rule, so out-of-range input is rejected by the binding.
                        var minMaxAtts = propertyInfo.GetCustomAttributes(typeof(NumberRangeAttribute), false);
                        if (minMaxAtts != null && minMaxAtts.Length > 0)
                        {
                            NumberRangeAttribute minMaxAtt = (NumberRangeAttribute)minMaxAtts[0];
                            binding.ValidationRules.Add(new NumericRangeValidator(minMaxAtt.Minimum, minMaxAtt.Maximum, true));
                        }

                        ((DataGridTextColumn)newColumn).Binding = binding;
                        // Only primitives, string, decimal, float and int? are editable by type.
                        // For example, double is editable, but double?, DateTime and object-typed
                        // properties are read-only here unless a ReadOnlyAttribute says otherwise.
                        newColumn.IsReadOnly = !(propertyInfo.PropertyType.IsPrimitive || propertyInfo.PropertyType == typeof(String) || propertyInfo.PropertyType == typeof(Decimal) || propertyInfo.PropertyType == typeof(float) || propertyInfo.PropertyType == typeof(int?));
                        
                        // BaseType equality matches only direct subclasses of VALRENOObject. Such
                        // columns sort by ToStringProperty.
                        if (newColumn.IsReadOnly && propertyInfo.PropertyType.BaseType == typeof(VALRENOObject))
                        {
                            newColumn.SortMemberPath = propertyInfo.Name + ".ToStringProperty";
                        }
                        newColumn.CanUserSort = true;
                    }
                    // The grey text reflects the type-based decision made above. A later
                    // ReadOnlyAttribute can change IsReadOnly without changing the colour; a
                    // double marked ReadOnly(true), for instance, is locked but not greyed.
                    if (newColumn.IsReadOnly)
                    {
                        ((DataGridTextColumn)newColumn).Foreground = Brushes.DarkGray;
                    }
                }
                // ReadOnlyAttribute overrides the type-based choice either way. ReadOnly(false)
                // makes a normally read-only column editable.
                if (newColumn != null)
                {
                    object[] attributes = propertyInfo.GetCustomAttributes(typeof(ReadOnlyAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        ReadOnlyAttribute readonlyAttribute = (ReadOnlyAttribute)attributes[0];
                        newColumn.IsReadOnly = readonlyAttribute.IsReadOnly;
                    }
                }

                // The header is bound to the current scenario's Unit, with the PropertyInfo as
                // converter parameter, so the header text is rebuilt when Unit changes.
                PresentationFunctions.SetBinding(newColumn, DataGridColumn.HeaderProperty, VO3MainViewModel.Singleton.CurrentScenario, "Unit", colHeaderConvert, propertyInfo, UpdateSourceTrigger.Default);
                newColumn.MinWidth = 50;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }

            return newColumn;
        }

        #endregion

        #region Private Delegates

        private delegate void dgrMouseDoubleClickDelegate(Object obj, MouseButtonEventArgs e);

        #endregion
    }
}
