/*
 * Lets the user pick type-and-property paths from the active scenario's command types, list
 * Id/Value pairs, and then write each value into the matching glyphs in one pass. The window and
 * every later instance share one static view model, so selections and entered pairs survive
 * closing and reopening until Reset builds a fresh one. OK calls AssignValues. That method indexes
 * the scenario's glyphs by normalized name or NHYD. For every selected path and every pair, it
 * sets the property on glyphs of exactly that type and reports how many assignments succeeded.
 */
using System;
using System.Linq;
using System.Windows;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.Otthymo;

namespace VO3.Windows.PropertyEditor
{
    /// <summary>
    /// Interaction logic for BatchAssignValues.xaml
    /// </summary>
    public partial class BatchAssignValues : Window
    {
        /// <summary>
        /// Static, so it outlives any single window; the constructor reuses it when it is already
        /// present.
        /// </summary>
        private static BatchAssignValuesViewModel _viewModel;
        public BatchAssignValues()
        {
            DataContext = _viewModel ?? (_viewModel = new BatchAssignValuesViewModel());
            InitializeComponent();
        }
        
        private void bnOK_Click(object sender, RoutedEventArgs e)
        {
            // The count shown is the number of successful SetPropertyValue calls, not the number
            // of distinct glyphs, so one glyph hit by two selected paths counts twice.
            MessageBox.Show(String.Format(VO3.Properties.Resources.BATCHASSIGNCNVALUES_I_CNVALUES, _viewModel.AssignValues()), Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }
        
        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            // Replacing both the shared field and DataContext discards every selection and pair,
            // and the next window opened also gets this new instance.
            DataContext = _viewModel = new BatchAssignValuesViewModel();
        }
    }

    public class BatchAssignValuesViewModel : ViewModelBase
    {
        /// <summary>
        /// One selectable row per type and property path; IsSelected starts false and raises no
        /// change notification.
        /// </summary>
        public class TypePath
        {
            public Type Type { get; set; }
            public string Path { get; set; }
            public bool IsSelected { get; set; }
        }

        /// <summary>
        /// Raises change notifications so edits in a bound grid are seen; Id is matched only after
        /// trimming and lower-casing.
        /// </summary>
        public class IdValue:VALRENOObject
        {
            private string _id;
            public string Id
            {
                get { return _id; }
                set
                {
                    if (_id == value) return;
                    _id = value;
                    OnPropertyChanged("Id");
                }
            }

            private string _value;
            public string Value
            {
                get { return _value; }
                set
                {
                    if (_value == value) return;
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public System.Collections.Generic.List<TypePath> TypePaths { get; set; }
        public System.Collections.Generic.List<IdValue> Values { get; set; }
        /// <summary>
        /// When true, glyphs are matched by Name; otherwise they are matched by NHYD.
        /// </summary>
        public bool AssignByName { get; set; }
        public BatchAssignValuesViewModel()
        {
            TypePaths = new System.Collections.Generic.List<TypePath>();
            Values = new System.Collections.Generic.List<IdValue>();
            // Raingauge types are left out, and every other command type contributes one row per
            // contained path of each browsable property.
            foreach (Type t in ScenarioOtthymo.ActiveScenario.GetCommandTypes())
            {
                if (t==typeof(Raingauge))
                {
                    continue;
                }
                else
                {
                    var browsableProperties = t.GetBrowsableProperties();
                    foreach (var prop in browsableProperties)
                    {
                        var propertyPaths = prop.GetContainedPropertyPath(false);
                        foreach (var propertyPath in propertyPaths)
                        {
                            TypePaths.Add(new TypePath() { Type = t, Path = propertyPath });
                        }
                    }

                }



            }
        }

        public int AssignValues()
        {
            int count = 0;
            try
            {
                if (ScenarioOtthymo.ActiveScenario is ScenarioOtthymo)
                {
                    // Maps a normalized key to all glyphs sharing it, so glyphs with duplicate
                    // names or NHYD values each receive the value.
                    System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Glyph>> ids = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Glyph>>();
                    foreach (Glyph glyph in (ScenarioOtthymo.ActiveScenario as ScenarioOtthymo).Glyphs)
                    {
                        string key = AssignByName ? glyph.Name : glyph.NHYD;
                        // Null becomes the empty string, and case and outer spaces are dropped: "
                        // Pond1 " and "pond1" share the key "pond1".
                        key = (key ?? "").Trim().ToLower();
                        if (!ids.ContainsKey(key))
                        {
                            ids.Add(key, new System.Collections.Generic.List<Glyph>());
                        }
                        ids[key].Add(glyph);
                    }

                    // Example: one selected path on a type, plus a pair whose Id matches two
                    // glyphs of that type, gives up to two assignments; glyphs of other types
                    // under the same key are skipped.
                    foreach (var item in TypePaths.Where(item => item.IsSelected))
                    {
                        foreach (var pairs in Values)
                        {
                            string newKey = (pairs.Id ?? "").Trim().ToLower();
                            if (ids.ContainsKey(newKey))
                            {
                                foreach (Glyph targetGlyph in ids[newKey])
                                {
                                    // The type comparison is exact, so subclasses of item.Type are
                                    // not matched, and count rises only when SetPropertyValue
                                    // reports success.
                                    if ((targetGlyph).GetType() == item.Type && ((targetGlyph as VALRENO.VALRENOObject)).SetPropertyValue(item.Path, pairs.Value))
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception is logged, and the assignments made so far stay in place, with
                // their count still returned.
                Logger.Log.Debug(exc);
            }
            return count;
        }
    }
}
