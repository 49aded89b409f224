/*
 * A window that assigns a set of catch basins to one drainage node through an undoable
 * AssignCatchBasinCommand on the map's scenario. The selected basins and node are set from outside
 * through SelectedCatchBasins and SelectedNode. The Reset button and every completed Assign
 * attempt clear that selection together with the scenario and map selections. Closing the window
 * resets the current GIS tool to none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VALRENO;
using VALRENO.Common;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS;
using VO3.BusinessObjects.SWMM.Hydraulics.Nodes;
using VO3.BusinessObjects.SWMM.Hydraulics.Support;

namespace VO3.GIS.SWMM
{
    /// <summary>
    /// Assigns catch basins to drainage network nodes
    /// </summary>
    public partial class AssignCatchBasinForm : Window, INotifyPropertyChanged
    {
        #region Constructor

        public AssignCatchBasinForm(GenericMap map)
        {
            // Construction errors are logged, not rethrown, so the caller still gets a window
            // object.
            try
            {
                BindingErrorTraceListener.SetTrace();
                _genericMap = map;
                InitializeComponent();
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #endregion

        #region Events and Handlers

        /// <summary>
        /// Event fired when control's property changes. 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public GenericMap Map
        {
            get { return _genericMap; }
        }

        public List<CatchBasin> SelectedCatchBasins
        {
            get { return _selectedCatchBasins; }
            // Setting the list raises a change only for CatchBasinText, which updates the count
            // label.
            set
            {
                _selectedCatchBasins = value;
                OnPropertyChanged("CatchBasinText");
            }
        }

        public Node SelectedNode
        {
            get { return _selectedNode; }
            set
            {
                _selectedNode = value;
                OnPropertyChanged("SelectedNode");
            }
        }


        public string CatchBasinText
        {
            // Shows the count, for example "3 selected"; a null list reads as "0 selected".
            get { return (_selectedCatchBasins != null ? _selectedCatchBasins.Count : 0) + " selected"; }
        }

        public bool IsClosed { get; set; }

        #endregion

        #region private methods

        private VO3.BusinessObjects.GIS.GenericMap _genericMap;
        private List<CatchBasin> _selectedCatchBasins = new List<CatchBasin>();
        private Node _selectedNode;

        private void AssignCatchBasinForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                IsClosed = true;
                VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.GISViewModel.SetCurrentTool(
                    GISViewModel.ToolType.None, null);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private void bnReset_Click(object sender, RoutedEventArgs e)
        {
            ClearSelection();
        }

        private void bnAssign_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The node is checked before the basins, so at most one error message is shown for
                // a click.
                if (_selectedNode == null)
                {
                    MessageBox.Show(Properties.Resources.ASSIGNCATCHBASIN_E_SELECTJUNCTION,
                                    Properties.Resources.ASSIGNCATCHBASIN_TITLE,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (_selectedCatchBasins.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.ASSIGNCATCHBASIN_E_SELECTCATCHBASIN,
                                    Properties.Resources.ASSIGNCATCHBASIN_TITLE,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // A false return means the assignment was not recorded in the undo history,
                    // and the user is told to select a junction again.
                    if (
                        !Map.Scenario.UndoRedo.InsertUndoRedo(new AssignCatchBasinCommand(Map.Scenario,
                                                                                          SelectedCatchBasins,
                                                                                          SelectedNode), true))
                    {
                        MessageBox.Show(Properties.Resources.ASSIGNCATCHBASIN_E_SELECTJUNCTION,
                                        Properties.Resources.ASSIGNCATCHBASIN_TITLE,
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // The selection is cleared whether or not the command was recorded, so the
                    // next assignment starts empty.
                    ClearSelection();
                }
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        private void ClearSelection()
        {
            try
            {
                // An empty list rather than null keeps the Count check in bnAssign_Click valid,
                // and going through the property resets the label to "0 selected".
                SelectedCatchBasins = new List<CatchBasin>();
                SelectedNode = null;
                Map.Scenario.ClearSelectedGlyphs();
                Map.ArcMap.ClearSelection();
                Map.Refresh(false);
            }
            catch (Exception exception)
            {
                Logger.Log.Debug(exception);
            }
        }

        #endregion

        #region events

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
