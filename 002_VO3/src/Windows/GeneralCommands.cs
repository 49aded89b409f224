/*
 * Expands or collapses the first-level items of a tree view through two shared routed commands.
 * The executed handlers check the command source and call the overload for a plain TreeView or a
 * MultipleSelectionTreeView; any other source is ignored. Each overload walks the item containers
 * by index and sets IsExpanded, so deeper levels keep their state.
 */
using System.Windows.Input;
using System.Windows;
using ThirdParty.Controls;
using System.Windows.Controls;

namespace VO3.Windows
{
    #region Excute Commands
    
    public static class GeneralCommands
    {
        #region Expand and Collapse All

        /// <summary>
        /// These commands do nothing until a CommandBinding links them to the executed handlers
        /// below.
        /// </summary>
        public static ICommand ExpandAllCommand = new RoutedCommand();
        public static ICommand CollapseAllCommand = new RoutedCommand();

        public static void ExecutedExpandAllCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The TreeView test runs first, so a source that is a TreeView never reaches the
            // second branch.
            if (e.Source is TreeView)
            { ExpandTreeView(e.Source as TreeView); }
            else if (e.Source is MultipleSelectionTreeView)
            { ExpandTreeView(e.Source as MultipleSelectionTreeView); }
        }


        public static void ExecutedCollapseAllCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Source is TreeView)
            { CollapseTreeView(e.Source as TreeView); }
            else if (e.Source is MultipleSelectionTreeView)
            { CollapseTreeView(e.Source as MultipleSelectionTreeView); }
        }

        public static void ExpandTreeView(System.Windows.Controls.TreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                // Each item's container must already be generated, and the cast requires it to be
                // a TreeViewItem.
                TreeViewItem item = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i);
                item.IsExpanded = true;
            }

        }

        public static void CollapseTreeView(System.Windows.Controls.TreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                TreeViewItem item = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i);
                item.IsExpanded = false;
            }

        }

        /// <summary>
        /// The argument's static type picks this overload over the TreeView one; the loop is the
        /// same.
        /// </summary>
        public static void ExpandTreeView(MultipleSelectionTreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                TreeViewItem item = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i);
                item.IsExpanded = true;
            }

        }

        public static void CollapseTreeView(MultipleSelectionTreeView treeView)
        {
            for (int i = 0; i < treeView.Items.Count; i++)
            {
                TreeViewItem item = (TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(i);
                item.IsExpanded = false;
            }

        }
        #endregion       
    }
    #endregion
}
