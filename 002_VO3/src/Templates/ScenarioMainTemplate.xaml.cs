/*
 * Code-behind for the scenario template's docking manager, keeping the scenario view models in
 * step with AvalonDock. When a document closes and its content is a PaneViewModel, that pane is
 * told it is closing and is then removed from the active scenario's DocumentPanes. A change of
 * active document is copied to ActivePane. Exceptions in either handler are logged at debug level
 * and swallowed.
 */
using System;
using System.Windows;
using AvalonDock;
using ThirdParty.Logger;

namespace VO3.Templates
{
        /// <summary>
    /// This class is event code behind the ScenarioMainTemplate
    /// </summary>
    public partial class ScenarioMainTemplate:ResourceDictionary
    {
        public ScenarioMainTemplate()
        {
            InitializeComponent();
        }
        
        private void DockingManager_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            try
            {
                if (e.Document.Content is PaneViewModel)
                {
                    ((PaneViewModel)e.Document.Content).PaneClosing();
                    VO3MainViewModel.Singleton.ActiveScenarioMainViewModel.DocumentPanes.Remove((PaneViewModel)e.Document.Content);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log.Debug(ex);
            }

        }

        /// <summary>
        /// Content that is not a PaneViewModel sets ActivePane to null.
        /// </summary>
        private void DockingManager_ActiveDocumentChanged(object sender, EventArgs e)
        {
            try 
            {
                //Used to update ActiveDocument
                ((sender as DockingManager).DataContext as ScenarioMainViewModel).ActivePane =
                (sender as DockingManager).ActiveContent as PaneViewModel;
            }
            catch (System.Exception ex)
            {
                Logger.Log.Debug(ex);
            }
   
        }

    }
}
