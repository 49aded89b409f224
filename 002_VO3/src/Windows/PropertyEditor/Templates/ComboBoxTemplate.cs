/*
 * Builds a property-grid editor whose inline template is a Grid holding one combo box, filled from
 * a collection read off the active scenario and with its SelectedItem bound to the row's Value.
 * When each generated combo box loads, ComboBox_Loaded records it, selects the empty entry if
 * needed and attaches SelectedIndexChanged, which writes the choice back into the row's
 * PropertyItemValue. Double-clicking can open a collection editor over the same scenario property
 * and select what it returns. Dispose detaches the handlers from the last loaded combo box.
 */
using VALRENO;
using VALRENO.Common;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;
using VO3.Properties;
using VO3.Windows.PropertyEditor;

namespace VO3.Windows.PropertyEditor.Templates
{  
    public class ComboBoxTemplate : System.Windows.Controls.WpfPropertyGrid.PropertyEditor, IDisposable
    {
        /// <summary>
        /// Supplies the data source property name, display path, empty-entry settings and whether
        /// double-click opens an editor.
        /// </summary>
        ComboBoxEditAttribute _attribute;
        /// <summary>
        /// Holds the combo box from the most recent Loaded event; Dispose acts only on this one.
        /// </summary>
        ComboBox _comboBox;

        /// <summary>
        /// The delegates are kept in fields so Dispose can remove the same instances that were
        /// attached.
        /// </summary>
        SelectionChangedEventHandler _selectionChangedDelagate;
        MouseButtonEventHandler _mouseButtonDelegate;
        RoutedEventHandler _routedEventDelegate;
        public ComboBoxTemplate(ComboBoxEditAttribute attribute)
        {
            // Any exception while building the template is logged at debug level and leaves
            // InlineTemplate unset.
            try
            {
                _attribute = attribute;
                // Set up tracing for binding errors.
                //
                BindingErrorTraceListener.SetTrace();

                // FrameworkElementFactory lets the template carry live objects, the item
                // collection and handler delegates, which a XAML string could not reference.
                DataTemplate dataTemplate = new DataTemplate();
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Grid));

                // The optional placeholder goes ahead of the data, so with IncludeNull it sits at
                // index 0 and the data items start at index 1.
                CompositeCollection itemsSourceCollection = new CompositeCollection();
                if (_attribute.IncludeNull)
                {
                    // SelectedIndexChanged recognises the placeholder by its ComboBoxItem type and
                    // maps it to null.
                    ComboBoxItem item = new ComboBoxItem()
                    {
                        Content = _attribute.EmptyString,
                        IsEnabled = true
                    };
                    itemsSourceCollection.Add(item);
                }

                // The collection is read once, at construction; a property value that is not
                // IEnumerable leaves Collection null through the as-cast.
                itemsSourceCollection.Add(new CollectionContainer()
                {
                    Collection =
                                BusinessObjects.Scenario.ActiveScenario.GetPropertyValue(attribute.DatasourceProperty) as IEnumerable
                });

                FrameworkElementFactory _filterTextBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
                // This single CompositeCollection instance is shared by every combo box the
                // template creates.
                _filterTextBoxFactory.SetValue(ComboBox.ItemsSourceProperty, itemsSourceCollection);
                // Typing jumps to the first item whose displayed text starts with the typed
                // letters, ignoring case.
                _filterTextBoxFactory.SetValue(ComboBox.IsTextSearchEnabledProperty, true);
                _filterTextBoxFactory.SetValue(ComboBox.IsTextSearchCaseSensitiveProperty, false);

                _filterTextBoxFactory.SetBinding(ComboBox.SelectedItemProperty, new Binding("Value"));

                // Without a display path each item is shown through its ToString result.
                if (!string.IsNullOrWhiteSpace(attribute.DisplayPath))
                    _filterTextBoxFactory.SetValue(ComboBox.DisplayMemberPathProperty, attribute.DisplayPath);

                // The delegates are created once here, and the factory attaches these same
                // instances to every combo box it builds.
                _filterTextBoxFactory.AddHandler(ComboBox.MouseDoubleClickEvent, _mouseButtonDelegate = new MouseButtonEventHandler(ComboBox_MouseDoubleClick));
                _filterTextBoxFactory.AddHandler(ComboBox.LoadedEvent, _routedEventDelegate = new RoutedEventHandler(ComboBox_Loaded));

                
                // With an empty string configured, the placeholder at index 0 starts selected;
                // ComboBox_Loaded repeats this at load even when EmptyString is empty.
                if (_attribute.IncludeNull && !string.IsNullOrEmpty(_attribute.EmptyString))
                {
                    _filterTextBoxFactory.SetValue(ComboBox.SelectedIndexProperty, 0);
                }
                factory.AppendChild(_filterTextBoxFactory);

                dataTemplate.VisualTree = factory;

                InlineTemplate = dataTemplate;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, not the UI thread, so Dispose leaves the
        /// combo box handlers alone there.
        /// </summary>
        ~ComboBoxTemplate()
        {
            Dispose();
        }

        /// <summary>
        /// Copies the new selection into the row's Value, turning the placeholder into null.
        /// Example: with IncludeNull set, picking the placeholder makes AddedItems[0] a
        /// ComboBoxItem, so Value becomes null.
        /// </summary>
        public void SelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox combo = sender as ComboBox;
                var selected = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
                if (selected is ComboBoxItem)
                    selected = null;
                // Without IncludeNull a null selection, such as a cleared one with no added items,
                // is not written, so Value keeps its last item.
                if(_attribute.IncludeNull || selected != null)
                    (combo.DataContext as PropertyItemValue).Value = selected;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Returns at once unless ShowEditor is true; otherwise opens a modal CollectionEdit over
        /// the same scenario property, starting from the current selection and titled with the
        /// property's display name plus " Editor".
        /// </summary>
        private void ComboBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_attribute.ShowEditor == false)
                    return;

                ComboBox combo = sender as ComboBox;

                CollectionEdit GlyphNameList = new CollectionEdit(BusinessObjects.Scenario.ActiveScenario, _attribute.DatasourceProperty, combo.SelectedItem as VALRENOObject, true, false, false);
                GlyphNameList.Title = (combo.DataContext as PropertyItemValue).ParentProperty.DisplayName + @" Editor";
                GlyphNameList.Owner = Application.Current.MainWindow;

                // On OK the dialog's chosen object becomes the selection, which raises
                // SelectionChanged and so writes Value; the view refresh makes the list show edits
                // made in the dialog.
                if (GlyphNameList.ShowDialog().Value == true)
                {
                    combo.SelectedItem = GlyphNameList.selectedObject;
                    ICollectionView view = CollectionViewSource.GetDefaultView(combo.ItemsSource);
                    if (view != null)
                        view.Refresh();
                }
            }
            catch (Exception ex)
            {

                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Runs for each generated combo box on every load. The handler is attached only after
        /// selecting index 0, so that initial selection does not reach SelectedIndexChanged and
        /// write null into Value.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            _comboBox = (ComboBox)sender;
            if (_attribute.IncludeNull && _comboBox.SelectedItem == null)
                _comboBox.SelectedIndex = 0;

            _comboBox.AddHandler(Selector.SelectionChangedEvent, _selectionChangedDelagate = new SelectionChangedEventHandler(SelectedIndexChanged));
        }

        /// <summary>
        /// Does nothing unless a combo box has loaded and the caller is on that box's dispatcher
        /// thread.
        /// </summary>
        public void Dispose()
        {
            if (_comboBox != null && _comboBox.CheckAccess())
            {
                _comboBox.SelectionChanged -= _selectionChangedDelagate;
                _comboBox.MouseDoubleClick -= _mouseButtonDelegate;
                _comboBox.Loaded -= _routedEventDelegate;
            }
        }
    }

}
