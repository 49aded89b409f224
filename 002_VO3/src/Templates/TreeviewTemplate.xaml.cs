using System.Windows;
using System.Windows.Input;

namespace VO3.Templates
{
    /// <summary>
    /// This class is event code behind the TreeViewTemplate
    /// </summary>
    public partial class TreeviewTemplate : ResourceDictionary
    {
        public TreeviewTemplate()
        {
            InitializeComponent();


        }

        //Had to do this so that the TreeView after a drag could receive mouse clicks, otherwise the drag's
        //mouse up/mouse down events were being seen by the TreeView, and so it was ignoring subsequent mouse clicks
        private void MouseEnter(object sender, MouseEventArgs e)
        {
            // Taking focus and becoming a focus scope on hover lets the tree receive clicks again
            // after a drag.
            Keyboard.Focus((FrameworkElement)sender);
            FocusManager.SetIsFocusScope((FrameworkElement)sender, true);
        }
    }
}
