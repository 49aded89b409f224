/*
 * Hosts the storm library browser: a tree of library items, a property grid for the selected item
 * and a view model that runs library operations. Context menu actions raised by a converter in the
 * window's resources are forwarded to the view model. Items the view model adds are selected once
 * the tree has laid out their containers. Each selection updates the property grid, the view model
 * and the help topic together. Closing offers to save or discard pending database changes and then
 * closes the database; after the window has closed, the library singleton is cleared.
 */
using Fluent;
using StormLibrary;
using StormLibrary.BusinessObjects;
using System;
using System.ComponentModel;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ThirdParty.Controls;
using VO3.BusinessObjects;

namespace VO3.Windows.RainGaugeManagement
{
    /// <summary>
    /// Interaction logic for StormLibrary.xaml
    /// </summary>
    public partial class StormLibraryViewer : RibbonWindow
    {
        private StormLibraryViewModel _viewModel;
        /// <summary>
        /// Item waiting to be selected in the tree; it is set when the view model reports a new
        /// item and consumed on the next layout pass.
        /// </summary>
        private object _objectInTreeView = null;

        public StormLibraryViewer(Project project, Scenario scenario)
        {
            InitializeComponent();
            _viewModel = new StormLibraryViewModel(this);
            _viewModel.Project = project;
            _viewModel.Scenario = scenario;
            DataContext = _viewModel;
            // The converter lives in the window's XAML resources, so it gets the project and
            // scenario here rather than through binding.
            LibraryContextMenuConverter.Project = project;
            LibraryContextMenuConverter.Scenario = scenario;
            LibraryContextMenuConverter.OnLibraryOperationExecuted += new LibraryOperationExecutedEventHandler((s, e) =>
            {
                _viewModel.ExecuteLibraryOperation(e.LibraryOpertionType, e.Rain);
            });
            _viewModel.OnNewLibraryItemAdded += new NewLibraryItemAddedEventHandler((s, e) =>
            {
                _objectInTreeView = e.NewLibraryItem;
            });

            // A new item's TreeViewItem does not exist until the tree regenerates, so selection
            // waits for LayoutUpdated. Clearing the field afterwards makes each pending selection
            // happen once.
            _treeview.LayoutUpdated += new EventHandler((s, e) =>
            {
                if (_objectInTreeView != null)
                {
                    this.SetSelectedItem(_treeview, _objectInTreeView);
                    _objectInTreeView = null;
                }
            });
        }

        private StormLibraryContextMenuConverter LibraryContextMenuConverter
        {
            get
            {
                return Resources["ContextMenuConverter"] as StormLibraryContextMenuConverter;
            }
        }

        /// <summary>
        /// Selects and expands the first root only if its container already exists, then starts the
        /// view model's change tracking.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //select and expand the first node
            if (_treeview.Items.Count > 0)
            {
                var firstItem = _treeview.ItemContainerGenerator.ContainerFromItem(_treeview.Items[0]) as TreeViewItem;
                if (firstItem != null)
                {
                    firstItem.IsSelected = true;
                    firstItem.IsExpanded = true;

                }
            }

            _viewModel.AddNotifyChangeEvent();
        }

        /// <summary>
        /// A selection that is not a StormLibraryBase passes null to all three targets; that
        /// empties the grid and resets help to the general library topic.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            StormLibraryBase lib = (sender as TreeView).SelectedItem as StormLibraryBase;
            _propertyGrid.SelectedObject = lib;
            _viewModel.SelectedItem = lib;
            setHelp(lib);
        }
        /// <summary>
        /// Maps the item's type, or a type derived from it, to a help key. Checks run in order and
        /// the first match wins; null or any other type gets the general library key.
        /// </summary>
        private void setHelp(StormLibraryBase selectedItem)
        {
            if (selectedItem == null)
            {
                HelpProvider.SetHelpString(this, "StormLibrary_helpfile");
                return;
            }

            var tp = selectedItem.GetType();
            if (tp.Equals(typeof(IDFCurve)) || tp.IsSubclassOf(typeof(IDFCurve)))
            {
                HelpProvider.SetHelpString(this, "IDFCurve_helpfile");
                return;
            }
            if (tp.Equals(typeof(IDFGroup)) || tp.IsSubclassOf(typeof(IDFGroup)))
            {
                HelpProvider.SetHelpString(this, "IDFGroup_helpfile");
                return;
            }
            if (tp.Equals(typeof(DesignStormManualInput)) || tp.IsSubclassOf(typeof(DesignStormManualInput)))
            {
                HelpProvider.SetHelpString(this, "manualinput_helpfile");
                return;
            }
            if (tp.Equals(typeof(DesignStormRead)) || tp.IsSubclassOf(typeof(DesignStormRead)))
            {
                HelpProvider.SetHelpString(this, "readin_helpfile");
                return;
            }
            if (tp.Equals(typeof(DesignStormChicago)) || tp.IsSubclassOf(typeof(DesignStormChicago)))
            {
                HelpProvider.SetHelpString(this, "chicago_helpfile");
                return;
            }
            if (tp.Equals(typeof(DesignStormMass)) || tp.IsSubclassOf(typeof(DesignStormMass)))
            {
                HelpProvider.SetHelpString(this, "mass_helpfile");
                return;
            }
            HelpProvider.SetHelpString(this, "StormLibrary_helpfile");
        }
        /// <summary>
        /// Focuses the right-clicked node when it is not already selected, so the context menu
        /// targets that node; marking the event handled stops it routing further.
        /// </summary>
        private void OnTreeViewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
            if (treeViewItem != null && !treeViewItem.IsSelected)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks up the visual parents from the clicked element until it reaches a TreeViewItem,
        /// and returns null if there is none.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        public void SetSelectedItem(TreeView treeView, object item)
        {
            this.SetSelected(treeView, item);
        }

        /// <summary>
        /// Depth-first search through generated containers: it tries the item at this level, then
        /// recurses into each child container. Items without a generated container, such as those
        /// under collapsed nodes, are not found, and the method returns false.
        /// </summary>
        private bool SetSelected(ItemsControl parent, object child)
        {
            if (parent == null)
                return false;

            if (child == null)
                return false;

            var tvi = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
            if (tvi != null)
            {
                tvi.Focus();
                tvi.IsSelected = true;
                return true;
            }

            if (parent.Items.Count > 0)
            {
                foreach (object childItem in parent.Items)
                {
                    ItemsControl childControl = parent.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                    if (this.SetSelected(childControl, child))
                        return true;
                }
            }

            return false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With no pending changes, the window closes without a prompt.
            if (_viewModel.HasChanges)
            {
                var answer = MessageBox.Show("There are unsaved changes. Do you want to save these changes before closing library?",
                    StormLibrary.BusinessObjects.StormLibrary.LibraryName, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                // Cancel keeps the window open with the database and its pending changes, and
                // closing again passes through the same prompt.
                if (answer == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                else if (answer == MessageBoxResult.Yes)
                    StormLibrary.BusinessObjects.StormLibrary.Singleton.DBContext.SaveChanges();
                else if (answer == MessageBoxResult.No)
                    StormLibrary.BusinessObjects.StormLibrary.Singleton.DBContext.RejectChanges();
            }

            // This line runs on every close that is not cancelled, whether changes were saved,
            // rejected or absent.
            StormLibrary.BusinessObjects.StormLibrary.Singleton.DBContext.CloseDatabase();

        }

        /// <summary>
        /// Clears the shared library instance only after Closing has closed its database.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            StormLibrary.BusinessObjects.StormLibrary.ClearSingleton();
        }
    }
}
