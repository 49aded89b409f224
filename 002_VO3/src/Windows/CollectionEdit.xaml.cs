/*
 * Edits one collection property of a VALRENOObject: a data grid lists the items and a property
 * grid shows the selected ones for editing. The constructors look the collection up by its full
 * property path, keep only the last dotted segment in _property, and number the items 1, 2, 3
 * through Order. Add, remove and XML import change List and then renumber it. Removal also remaps
 * subcatchment references to time patterns and unit hydrographs, which store item numbers, using
 * PreviousOrder to hold each item's number from before the change. Export writes the list to an
 * XML file, or writes the transects of irregular conduits to a CSV river profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.WpfPropertyGrid;
using VALRENO;
using VALRENO.Common;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydraulics;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.Properties;
using ThirdParty.Logger;
using ThirdParty.Controls;

namespace VO3.Windows
{
    /// <summary>
    ///     Interaction logic for CollectionEdit.xaml
    /// </summary>
    public partial class CollectionEdit : Window
    {
        /// <summary>
        /// Holds the last segment of the property path, e.g. "Scenario.TimePatterns" becomes
        /// "TimePatterns". It drives the file filters, IsExportVisible, the OK validation key and
        /// the branch choice in updateIndex.
        /// </summary>
        private string _property;
        /// <summary>
        /// Passed to Functions.AddCollectionData each time the Add button appends an item.
        /// </summary>
        public bool _emptyName = false;
        public bool IsAssignmentScreen { get; set; }

        /// <summary>
        /// True only for the Transects collection; the name is trimmed and compared ignoring case.
        /// </summary>
        public bool IsExportVisible
        {
            get { return string.Equals(_property.Trim(), SWMMProperties.Transects.ToString(), StringComparison.InvariantCultureIgnoreCase); }
        }

        public VALRENOObject VALRENOObject { get; set; }

        /// <summary>
        /// Null when the grid has no selection or when the current item is not a VALRENOObject.
        /// </summary>
        public VALRENOObject selectedObject
        {
            get { return _dgCollection.SelectedItem as VALRENOObject; }
        }

        /// <summary>
        /// Every add, remove, import and export acts on this list; it is read from the owner once,
        /// in the constructor.
        /// </summary>
        public IList List { get; set; }

        /// <summary>
        /// Forwards the enum name as the property path to the string overload.
        /// </summary>
        public CollectionEdit(VALRENOObject valrenoObject, SWMMProperties property, VALRENOObject selectedObject = null, bool isAssignment = false, 
            bool editName = false, bool emptyName = false)
            : this(valrenoObject, property.ToString()
            , selectedObject, isAssignment, editName, emptyName)
        {
        }

        /// <summary>
        /// The property must resolve to an IList, because ReindexItems enumerates List at the end
        /// of construction. InitializeComponent has to run before _dgCollection and _gdName are
        /// touched.
        /// </summary>
        public CollectionEdit(VALRENOObject valrenoObject, string property, VALRENOObject selectedObject = null, bool isAssignment = false,
            bool editName = false, bool emptyName = false)
        {
            _property = property;
            // Keeps only the text after the final dot: for "A.TimePatterns", lastIndex is 1 and
            // the substring starts at 2. The lookup below still uses the full path.
            if (_property.IndexOf('.') > -1)
            {
                int lastIndex = _property.LastIndexOf('.');
                _property = _property.Substring(lastIndex + 1, _property.Length - lastIndex - 1);
            }
            IsAssignmentScreen = isAssignment;
            List = valrenoObject.GetPropertyValue(property) as IList;
            VALRENOObject = valrenoObject;
            InitializeComponent();
            // A null selectedObject leaves the grid with no selection.
            _dgCollection.SelectedItem = selectedObject;
            // The name row's visibility also decides whether bnOK_Click validates anything.
            _gdName.Visibility = editName ? Visibility.Visible : Visibility.Collapsed;
            _emptyName = emptyName;

            ReindexItems();

        }

        /// <summary>
        /// Assigns Order 1, 2, 3 in list order to BaseDataObject items. Other items are skipped and
        /// do not use up a number, so for [A, x, B] where x is not a BaseDataObject, A gets 1 and B
        /// gets 2. PreviousOrder is left untouched, which updateIndex relies on.
        /// </summary>
        private void ReindexItems()
        {
            int index = 1;
            foreach (var item in List)
            {
                if (item is BaseDataObject)
                {
                    (item as BaseDataObject).Order = index++;
                }
            }
        }

        /// <summary>
        /// Hands every selected row to the property grid for multi-object editing. An empty
        /// selection leaves the grid showing the previous objects.
        /// </summary>
        private void _dgCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dgCollection.SelectedItem != null)
            {
                _propertyGrid.SelectedObjects = CreateArray(_dgCollection.SelectedItems);
            }
        }

        /// <summary>
        /// After the list grows and is renumbered, the last grid row is selected.
        /// </summary>
        private void bnAdd_Click(object sender, RoutedEventArgs e)
        {
            Functions.AddCollectionData(List, _emptyName);
            ReindexItems();
            _dgCollection.SelectedIndex = _dgCollection.Items.Count - 1;
        }

        private void bnRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens unless rows are selected and the user answers Yes; the question
                // defaults to No.
                if (_dgCollection.SelectedItems.Count > 0
                && MessageBox.Show(Properties.Resources.VO3_Q_DELETEITEM, Application.Current.MainWindow.Title,
                                   MessageBoxButton.YesNo, MessageBoxImage.Question,
                                   MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Detached while items are removed, so that selection changes raised
                    // mid-removal do not push removed objects into the property grid.
                    _dgCollection.SelectionChanged -= _dgCollection_SelectionChanged;
                    int index = 0;
                    if (_dgCollection.SelectedItem != null)
                    {
                        // Remembers the selected row position, so that a row near the same place
                        // can be selected after removal.
                        index = _dgCollection.SelectedIndex;
                    }
                    // CreateArray copies the selection first, so the removal does not enumerate
                    // SelectedItems while the collection changes.
                    Functions.RemoveCollectionData(List, CreateArray(_dgCollection.SelectedItems));
                    _propertyGrid.SelectedObject = null;
                    _dgCollection.SelectedIndex = Math.Min(index, List.Count);
                    // The order matters: ReindexItems gives the new Order values first, then
                    // updateIndex matches the references against the stale PreviousOrder values
                    // and maps them to the new ones.
                    ReindexItems();
                    updateIndex();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level; the user sees no message.
                Logger.Log.Debug(ex);
            }
            finally
            {
                _dgCollection.SelectionChanged += _dgCollection_SelectionChanged;
            }
        }

        /// <summary>
        /// Runs only for a ScenarioSWMM owner editing TimePatterns or UnitHydrographs. Pass one
        /// clears subcatchment references whose number matches no remaining item's PreviousOrder,
        /// meaning they pointed at a removed item. Pass two moves each reference from an item's
        /// PreviousOrder to its new Order, then records PreviousOrder = Order. Example: patterns
        /// numbered 1, 2, 3 with 2 removed are renumbered 1 and 2. A subcatchment pointing at 2 is
        /// set to null, and one pointing at 3 becomes 2.
        /// </summary>
        private void updateIndex()
        {
            var scenario = VALRENOObject as ScenarioSWMM;
            if (scenario == null) return;
            if (!_property.Equals("TimePatterns") && !_property.Equals("UnitHydrographs")) return;
            if (_property.Equals("TimePatterns"))
            {
                // All four pattern slots (monthly, daily, hourly, weekend) are checked
                // independently against the surviving patterns.
                var patterns = List as ObservableCollection<TimePattern>;
                foreach (var sub in scenario.Glyphs.OfType<Subcatchment>())
                {
                    if (sub.TimePatternIndexMonthly.HasValue && patterns.Count(item => item.PreviousOrder == sub.TimePatternIndexMonthly) == 0)
                    {
                        sub.TimePatternIndexMonthly = null;
                    }
                    if (sub.TimePatternIndexDaily.HasValue && patterns.Count(item => item.PreviousOrder == sub.TimePatternIndexDaily) == 0)
                    {
                        sub.TimePatternIndexDaily = null;
                    }
                    if (sub.TimePatternIndexHourly.HasValue && patterns.Count(item => item.PreviousOrder == sub.TimePatternIndexHourly) == 0)
                    {
                        sub.TimePatternIndexHourly = null;
                    }
                    if (sub.TimePatternIndexWeekend.HasValue && patterns.Count(item => item.PreviousOrder == sub.TimePatternIndexWeekend) == 0)
                    {
                        sub.TimePatternIndexWeekend = null;
                    }
                }

                // Items are processed in list order. A new Order is never larger than its
                // PreviousOrder, so a reference that was just remapped cannot match a later
                // pattern's still-larger PreviousOrder.
                foreach (var obj in List)
                {
                    var pattern = obj as TimePattern;
                    if (pattern == null) continue;
                    foreach (var sub in scenario.Glyphs.OfType<Subcatchment>())
                    {
                        if (sub.TimePatternIndexMonthly.HasValue)
                        {
                            if (sub.TimePatternIndexMonthly.Value == pattern.PreviousOrder)
                            {
                                sub.TimePatternIndexMonthly = pattern.Order;

                            }
                        }
                        if (sub.TimePatternIndexDaily.HasValue)
                        {
                            if (sub.TimePatternIndexDaily.Value == pattern.PreviousOrder)
                            {
                                sub.TimePatternIndexDaily = pattern.Order;

                            }
                        }
                        if (sub.TimePatternIndexHourly.HasValue)
                        {
                            if (sub.TimePatternIndexHourly.Value == pattern.PreviousOrder)
                            {
                                sub.TimePatternIndexHourly = pattern.Order;

                            }
                        }
                        if (sub.TimePatternIndexWeekend.HasValue)
                        {
                            if (sub.TimePatternIndexWeekend.Value == pattern.PreviousOrder)
                            {
                                sub.TimePatternIndexWeekend = pattern.Order;

                            }
                        }
                    }
                    // Syncing PreviousOrder here lets the next removal start from the current
                    // numbering.
                    pattern.PreviousOrder = pattern.Order;
                }
            }
            if (_property.Equals("UnitHydrographs"))
            {
                // The same two-pass remap as for patterns, applied to the single RDII unit
                // hydrograph reference of each subcatchment.
                var unitHydrographs = List as ObservableCollection<UnitHydrograph>;
                foreach (var sub in scenario.Glyphs.OfType<Subcatchment>())
                {
                    if (sub.RDIIUnitHydrographIndex.HasValue && unitHydrographs.Count(item => item.PreviousOrder == sub.RDIIUnitHydrographIndex) == 0)
                    {
                        sub.RDIIUnitHydrographIndex = null;
                    }
                }

                foreach (var obj in List)
                {
                    var unitHydrograph = obj as UnitHydrograph;
                    if (unitHydrograph == null) continue;
                    foreach (var sub in scenario.Glyphs.OfType<Subcatchment>())
                    {
                        if (sub.RDIIUnitHydrographIndex.HasValue)
                        {
                            if (sub.RDIIUnitHydrographIndex.Value == unitHydrograph.PreviousOrder)
                            {
                                sub.RDIIUnitHydrographIndex = unitHydrograph.Order;

                            }
                        }
                    }
                    unitHydrograph.PreviousOrder = unitHydrograph.Order;
                }
            }
        }

        /// <summary>
        /// When the name row is shown, the texts the object's indexer returns for "Name" and for
        /// the collection property are joined. Any non-empty result is shown as an error and the
        /// dialog stays open.
        /// </summary>
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            string errors = string.Empty;
            if (_gdName.Visibility == Visibility.Visible)
            {
                errors = VALRENOObject["Name"] + VALRENOObject[_property];
            }
            if (!string.IsNullOrEmpty(errors))
            {
                MessageBox.Show(errors, Title,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Setting DialogResult closes the dialog and reports success to the caller.
            DialogResult = true;
        }

        /// <summary>
        /// The filter uses the collection name as the extension, e.g. "Transects Files
        /// (*.Transects)|*.Transects". The list's runtime type and its element type are passed to
        /// SaveObject as known types. Cancelling the dialog returns an empty name, and nothing is
        /// written.
        /// </summary>
        private void bnExportToXML_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName;
                if (!string.IsNullOrEmpty(fileName = FileDialogs.SaveFileDialog(_property.ToString() + " Files (*." + _property + ")|*." + _property, "")))
                {
                    var data = List;
                    var type = Functions.GetElementType(data.GetType());
                    var knowntypes = new List<Type> { data.GetType(), type };
                    if (Functions.SaveObject<object>(fileName, data, knowntypes))
                    {
                        MessageBox.Show(Properties.Resources.VO3_EXPORTSUCCESSFUL, Title, MessageBoxButton.OK,
                                        MessageBoxImage.None);
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.VO3_E_EXPORT, Title, MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }

            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Ignores List and walks every conduit of the active scenario whose shape is IRREGULAR and
        /// has a transect. Under three header rows it writes one CSV row per transect point, with
        /// the upstream node ID, link suffix 1, station X, depth Z, a CW roughness of 0, Manning
        /// roughness and a new-panel flag.
        /// </summary>
        private void bnExportToInfoWorks_Click(object sender, RoutedEventArgs e)
        {

            StringBuilder sWrite = new StringBuilder();
            string line = string.Empty;
            try
            {
                string filePath;
                if (!string.IsNullOrEmpty(filePath = FileDialogs.OpenFolderDialog("")))
                {
                    sWrite.AppendLine("ObjectTable,us_node_id,link_suffix,X,Z,roughness_CW,roughness_Manning,new_panel");
                    sWrite.AppendLine("FieldDescription,US Node ID,Link Suffix,River X Coordinate,River Depth,River Roughness Colebrook-White,River Roughness Manning,New Panel");
                    // Units for X, Z and Manning roughness follow the scenario: ft, ft, in when
                    // imperial, otherwise m, m, mm.
                    sWrite.AppendLine("UserUnits,,," + (Scenario.ActiveScenario.IsImperial ? "ft,ft,in" : "m,m,mm") + ",,");
                    
                    foreach (var link in Scenario.ActiveScenario.Glyphs.OfType<Conduit>())
                    {
                        if (link.Shape.PipeShape != PipeShape.IRREGULAR) continue;
                        var transect = link.Shape.Transect;
                        if (transect == null) continue;
                        bool isFirstLine = true;
                        line = string.Empty;

                        // The upstream node is taken as the first parent glyph's name, or empty
                        // when there is none.
                        string upNodeId = link.ParentGlyphs.Count > 0 ? link.ParentGlyphs[0].Name : string.Empty;
                        double? oldStation = null;
                        // Z is measured up from the transect's lowest point. Elevations 102.5 and
                        // 100.0 give Z values of 2.5 and 0; an empty transect gives minDepth 0 and
                        // writes no rows.
                        double minDepth = transect.DataCollection.Count > 0 ?
                            transect.DataCollection.Min(item => item.Elevation) : 0d;
                        foreach (var entry in transect.DataCollection)
                        {
                            double? rough;

                            // Points left of Left take the left-bank roughness, points right of
                            // Right take the right-bank roughness, and points from Left to Right
                            // inclusive take the channel roughness.
                            if (entry.Station < transect.Left)
                            {
                                rough = transect.LeftBank;
                            }
                            else if (entry.Station > transect.Right)
                            {
                                rough = transect.RightBank;
                            }
                            else
                            {
                                rough = transect.Channel;
                            }
                            // oldStation actually holds the previous point's roughness: new_panel
                            // is 0 when the roughness equals the previous point's and 1 otherwise,
                            // so each conduit's first point is always 1.
                            line = "," + upNodeId + ",1," + Convert.ToString(entry.Station, CultureInfo.InvariantCulture) + ","
                                + Convert.ToString(Math.Round(entry.Elevation - minDepth, 3), CultureInfo.InvariantCulture) + ",0,"
                                + Convert.ToString(rough, CultureInfo.InvariantCulture)
                                + ","
                                + ((oldStation.HasValue && oldStation.Value == rough.Value) ? 0 : 1);
                            if (isFirstLine)
                            {
                                // Only each conduit's first row carries the "hw_river_profile"
                                // object-table tag; later rows leave that column empty.
                                line = "hw_river_profile" + line;
                                isFirstLine = false;
                            }
                            oldStation = rough;
                            sWrite.AppendLine(line);
                        }
                    }

                    // The file is written to the chosen folder as "<scenario
                    // name>_river_profile.csv".
                    if (FileWriter.WriteStringToFile(sWrite.ToString(), filePath + "\\" + Scenario.ActiveScenario.Name + "_river_profile.csv"))
                    {
                        MessageBox.Show(Properties.Resources.VO3_EXPORTSUCCESSFUL, Title, MessageBoxButton.OK,
                                        MessageBoxImage.None);
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.VO3_E_EXPORT, Title, MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Reads a file with the same filter used for export. A result that is not an IList shows
        /// an import error and adds nothing.
        /// </summary>
        private void bnImportXML_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileName;
                if (!string.IsNullOrEmpty(fileName = FileDialogs.OpenFileDialog(_property.ToString() + " Files (*." + _property + ")|*." + _property, "")))
                {
                    var data = List;
                    var type = Functions.GetElementType(data.GetType());
                    var knowntypes = new List<Type> { data.GetType(), type };
                    IList objs = Functions.OpenObject<object>(fileName, knowntypes) as IList;
                    if (objs == null)
                    {
                        MessageBox.Show(Properties.Resources.VO3_E_IMPORT, Title, MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return;
                    }
                    var _dataType = data.GetType();
                    Functions.GetElementTypeByPropertyName(_dataType);
                    // Add is found on the runtime collection type by reflection, so typed
                    // collections receive items of their own element type.
                    MethodInfo methodAdd = _dataType.GetMethod("Add");
                    // Marks where the imported items start, so that only they get PreviousOrder
                    // set below.
                    int firstImported = data.Count;
                    foreach (var obj in objs)
                    {
                        // Each item is cloned before it is added. An item that is not a
                        // VALRENOObject throws, which is logged, and items added before it stay in
                        // the list.
                        methodAdd.Invoke(data, new object[] { (obj as VALRENOObject).Clone() });
                    }
                    ReindexItems();
                    // New patterns and unit hydrographs get PreviousOrder equal to their new
                    // Order, so a later updateIndex treats them as already mapped. No subcatchment
                    // refers to them yet.
                    for (int i = firstImported; i < data.Count; i++)
                    {
                        var pattern = data[i] as TimePattern;
                        if (pattern != null) pattern.PreviousOrder = pattern.Order;
                        var unitHydrograph = data[i] as UnitHydrograph;
                        if (unitHydrograph != null) unitHydrograph.PreviousOrder = unitHydrograph.Order;
                    }
                }

            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
            }
        }




        /// <summary>
        /// The result has one slot per entry. Entries that are not VALRENOObject become null
        /// slots.
        /// </summary>
        public static VALRENOObject[] CreateArray(IList iList)
        {
            // The array length equals iList.Count; an empty list gives an empty array.
            VALRENOObject[] array = new VALRENOObject[iList.Count];
            for (int i = 0; i < iList.Count; i++)
            {
                array[i] = iList[i] as VALRENOObject;
            }
            return array;
        }
    }
}
