/*
 * Provides a window for editing the curve collections of a SWMM scenario, with one tab per
 * collection, each holding a ListView whose items feed a property grid. The Add and Remove buttons
 * act on whichever tab is showing. The XML export and import buttons use that tab's Name both as
 * the file extension and as the name of the Scenario property to read or fill through reflection.
 * A separate export writes rating curves as three InfoWorks-style CSV tables. Switching tabs
 * refreshes the property grid and raises a change notice for IsExportVisible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using VALRENO;
using System.Reflection;
using System.Windows;
using ThirdParty.Controls;
using VO3.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Curves;
using System.Data;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM.Hydraulics.Links;
using VALRENO.Common;
using System.Text;

namespace VO3.Windows.SWMM
{
    public partial class CurvesEdit : Window, INotifyPropertyChanged
    {
        public ScenarioSWMM Scenario { get; set; }

        /// <summary>
        /// Has no state of its own: it mirrors IsRatingCurveSelected and is re-announced to
        /// bindings only when the tab selection changes.
        /// </summary>
        public bool IsExportVisible { get { return IsRatingCurveSelected ==true; } }

        /// <summary>
        /// A plain auto-property that raises no change notice itself; the InfoWorks export writes
        /// nothing unless it is true.
        /// </summary>
        public bool IsRatingCurveSelected { get; set; }

        public CurvesEdit(ScenarioSWMM scenario)
        {
            // Assigned before InitializeComponent, so the scenario is already in place while the
            // XAML content is being built.
            Scenario = scenario;           

            InitializeComponent();
		}

		#region class methods
        private void bnAdd_Click(object sender, RoutedEventArgs e)
        {
            ListView selectedlistview = _tabControl.SelectedContent as ListView;

            // Adds to the ItemsSource of the visible tab's list rather than to the view, then
            // selects and scrolls to the last row of the list.
            Functions.AddCollectionData(selectedlistview.ItemsSource as IList, false);
            selectedlistview.SelectedIndex = selectedlistview.Items.Count - 1;
            selectedlistview.ScrollIntoView(selectedlistview.SelectedItem);
        }

        private void bnRemove_Click(object sender, RoutedEventArgs e)
        {
            ListView selectedlistview = _tabControl.SelectedContent as ListView;

            // With nothing selected the click does nothing.
            if (selectedlistview.SelectedItem != null)
            {
                IList list = selectedlistview.ItemsSource as IList;

                //create a real array for quick access
                object[] real = CollectionEdit.CreateArray(selectedlistview.SelectedItems); ;

                // The snapshot keeps the set of items to delete fixed while the list, and with it
                // the view's selection, changes during removal.
                Functions.RemoveCollectionData(list, real);
            }         
        }

        private void bnExportToXML_Click(object sender, RoutedEventArgs e)
        {           
            try
            {
                string file;
                // The tab's Name doubles as the file extension and the Scenario property name; for
                // example, a tab named RatingCurves gives the filter "*.RatingCurves" and reads
                // Scenario.RatingCurves.
                string name = (_tabControl.SelectedItem as TabItem).Name;

                if (!string.IsNullOrEmpty(file = FileDialogs.SaveFileDialog(name.ToString() + " Files (*." + name + ")|*." + name, "")))
                {
                    object scenarioObj = Scenario.GetPropertyValue(name.ToString());
                    Type collectionType = Functions.GetElementType(scenarioObj.GetType());
                    // The collection's own type and its element type are passed to the save
                    // routine alongside the object being written.
                    Type[] additionalTypes = new Type[] { scenarioObj.GetType(), collectionType };

                    if (Functions.SaveObject<object>(file, scenarioObj, additionalTypes))
                    {
                        MessageBox.Show(Properties.Resources.VO3_EXPORTSUCCESSFUL, Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.VO3_E_EXPORT, Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level; the user sees no message in that case.
                Logger.Log.Debug(ex);
            }           
        }

        private void bnExportToInfoWorks_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder _headDischargeCSV = new StringBuilder();
            StringBuilder _dischargeArrayCSV = new StringBuilder();
            StringBuilder _headArrayCSV = new StringBuilder();

            string folderName;
            // Reset for each curve further down, so every curve opens its array rows with a fresh
            // table-name row.
            bool IsFirstHeadDischarge = true; ;
            
            try
            {
                // Yes exports every rating curve in the scenario; No exports only the rows
                // selected in the visible tab.
                var exportAll = MessageBox.Show(Properties.Resources.VO3_EXPORTALLORSELECTED, Title,
                   MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.Yes) == MessageBoxResult.Yes;

                // Cancelling the folder dialog ends the export without writing anything.
                if (!string.IsNullOrEmpty(folderName = FileDialogs.OpenFolderDialog("")))              
                {
                    if (IsRatingCurveSelected)
                    {
                        // Each of the three tables starts with the same three header rows:
                        // ObjectTable, FieldDescription and UserUnits.
                        _headDischargeCSV.AppendLine("ObjectTable,head_discharge_id,head_discharge_description,notes");
                        _headDischargeCSV.AppendLine("FieldDescription,Head Discharge ID,Description,Notes");
                        _headDischargeCSV.AppendLine("UserUnits");

                        _headArrayCSV.AppendLine("ObjectTable,head_discharge_id,head_array");
                        _headArrayCSV.AppendLine("FieldDescription,Head Discharge ID,Head Array");
                        // Head units follow the scenario's unit system, while discharge units come
                        // from Scenario.Unit.
                        _headArrayCSV.AppendLine("UserUnits,," + (Scenario.IsImperial ? "ft" : "m"));

                        _dischargeArrayCSV.AppendLine("ObjectTable,head_discharge_id,discharge_array");
                        _dischargeArrayCSV.AppendLine("FieldDescription,Head Discharge ID,Discharge Array");
                        _dischargeArrayCSV.AppendLine("UserUnits,," + Scenario.Unit.ToString());

                        var source = exportAll ? Scenario.RatingCurves as IList : (_tabControl.SelectedContent as ListView).SelectedItems;

                        foreach (RatingCurve ratingCurve in source)
                        {
                            string ID;
                            // The ID written to the CSV is the name of the first parent glyph of
                            // the first Outlet whose rating curve has this curve's Id; a curve
                            // used by no outlet, or by an outlet with no parents, gets an empty
                            // ID.
                            var glyph = Scenario.Glyphs.OfType<Outlet>().Where(item => item.RatingCurve != null && item.RatingCurve.Id == ratingCurve.Id).FirstOrDefault();
                            if (glyph != null && glyph.ParentGlyphs.Count > 0)
                            {
                                ID = glyph.ParentGlyphs[0].Name;
                            }
                            else
                            {
                                ID = string.Empty;
                            }

                            _headDischargeCSV.AppendLine("hw_head_discharge," + ID + "," + ratingCurve.Description + ",");

                            IsFirstHeadDischarge = true;
                            foreach (RatingCurveEntry item in ratingCurve.Collection)
                            {
                                // Only the first entry of a curve carries the table name; later
                                // entries leave that column empty. For example, entries (0, 0) and
                                // (1, 2.5) under ID N1 give head rows
                                // "hw_head_discharge_head_array,N1,0" and ",N1,1".
                                if (IsFirstHeadDischarge)
                                {
                                    _headArrayCSV.AppendLine("hw_head_discharge_head_array," + ID + "," + item.Head);
                                    _dischargeArrayCSV.AppendLine("hw_head_discharge_discharge_array," + ID + "," + item.Outflow);
                                    IsFirstHeadDischarge = false;
                                }
                                else
                                {
                                    _headArrayCSV.AppendLine("," + ID + "," + item.Head);
                                    _dischargeArrayCSV.AppendLine("," + ID + "," + item.Outflow);
                                }
                            }
                        }

                        //write the data to a csv file in the folder.
                        if (FileWriter.WriteStringToFile(_headDischargeCSV.ToString(), folderName + "\\" + Scenario.Name + "_head_discharge.csv") &&
                            FileWriter.WriteStringToFile(_headArrayCSV.ToString(), folderName + "\\" + Scenario.Name + "_head_discharge_head_array.csv") &&
                            FileWriter.WriteStringToFile(_dischargeArrayCSV.ToString(), folderName + "\\" + Scenario.Name + "_head_discharge_discharge_array.csv"))
                        {
                            // The && chain stops at the first write that fails, so the later files
                            // are not written and the error message is shown.
                            MessageBox.Show(Properties.Resources.VO3_EXPORTSUCCESSFUL, Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                        }
                        else
                        {
                            MessageBox.Show(Properties.Resources.VO3_E_EXPORT, Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As with the XML export, exceptions are logged and not reported to the user.
                Logger.Log.Debug(ex);
            }
        }

        private void bnImportXML_Click(object sender, RoutedEventArgs e)
        {           
            try
            {
                string file;
                string name = name = (_tabControl.SelectedItem as TabItem).Name;

                if (!string.IsNullOrEmpty(file = FileDialogs.OpenFileDialog(name.ToString() + " Files (*." + name + ")|*." + name, "")))
                {                  
                    object scenarioObj = Scenario.GetPropertyValue(name.ToString());
                    Type collectionType = Functions.GetElementType(scenarioObj.GetType());
                    Type[] additionalTypes = new Type[] { scenarioObj.GetType(), collectionType };

                    // Anything other than an IList, including a failed read, is reported as an
                    // import error.
                    if (Functions.OpenObject<object>(file, additionalTypes) is IList importedList)
                    {                      
                        Type scenarioListType = scenarioObj.GetType();

                        Functions.GetElementTypeByPropertyName(scenarioListType);
                        // Add is looked up on the runtime type of the scenario's collection, so
                        // items go through that collection's own Add method.
                        MethodInfo method = scenarioListType.GetMethod("Add");

                        foreach (object item in importedList)
                        {
                            // Imported curves are appended as clones; existing curves are kept, so
                            // importing the same file twice duplicates entries. Each item must be
                            // a VALRENOObject.
                            method.Invoke(scenarioObj, new object[] { (item as VALRENOObject).Clone() });
                        }
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.VO3_E_IMPORT, Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }
		#endregion

		#region events

		private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabcontrol = sender as TabControl;

            // A SelectionChanged event with no selected tab skips the grid refresh but still
            // raises the IsExportVisible notice.
            if (tabcontrol.SelectedItem != null)
            {
                TabItem tabItem = tabcontrol.SelectedItem as TabItem;

                UpdateSelection(tabItem.Content as ListView);
			}

            OnPropertyChanged("IsExportVisible");
        }

        private void UpdateSelection(ListView listView)
        {
            if (listView.SelectedItem != null)
            {
                // Several selected rows are handed to the property grid together as an array.
                _propertyGrid.SelectedObjects = CollectionEdit.CreateArray(listView.SelectedItems);
            }
            else
            {
                // With no selection the property grid is cleared.
                _propertyGrid.SelectedObject = null;
            }

            listView.ScrollIntoView(listView.SelectedItem);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads PropertyChanged once per check, and does nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
