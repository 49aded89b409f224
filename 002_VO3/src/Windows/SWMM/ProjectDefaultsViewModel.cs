using VALRENO.Common;
using System.Windows.Input;
using ThirdParty.Controls;
using System;
using ThirdParty.Logger;
using VO3.Properties;
using System.Windows;
using VO3.BusinessObjects.SWMM;
using VALRENO;
using VO3.BusinessObjects;
using MessageBox = System.Windows.MessageBox;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// ViewModel for project defaults.
    /// </summary>
    public class ProjectDefaultsViewModel : ViewModelBase
    {
        #region Members 

        private Scenario _scenario;

        private RelayCommand _exportCommand;
        #endregion

        #region Properties

        public ProjectDefaultValues DefaultValues { get { return (_scenario as ScenarioSWMM).DefaultValues; } set { (_scenario as ScenarioSWMM).DefaultValues = value; OnPropertyChanged("DefaultValues"); } } 
        #endregion

        #region Constructors

        public ProjectDefaultsViewModel(Scenario scenario)
        {
            _scenario = scenario;
        }

        #endregion

        #region Methods

        ///<summary>
        /// Imports a ProjectDefaultValues from a file.
        ///</summary>
        public void ImportExecute()
        {
#if SWMM
            try
            {
                string headerRemark = _scenario.Project.Type.ToString() + "Default";
                string filename = string.Empty;
                if (!string.IsNullOrEmpty(filename = FileDialogs.OpenFileDialog(headerRemark + " Files (*." + headerRemark + ")|*." + headerRemark, string.Empty)))
                {
                    Type[] knownTypes;

                    knownTypes = new Type[] { (_scenario as ScenarioSWMM).DefaultValues.GetType() };

                    object loadedDefaults = VALRENO.Functions.OpenObject<object>(filename, knownTypes);
                    if (loadedDefaults == null)
                    {
                        MessageBox.Show(Resources.VO3_E_IMPORT, Resources.PROJECTDEFAULTS_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                    else
                    {
                        DefaultValues = loadedDefaults as ProjectDefaultValues;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
#endif
        }

        #region Export Project Commands

        /// <summary>
        /// Get the command used to export the project defaults.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                if (_exportCommand == null)
                {
                    _exportCommand = new RelayCommand(
                        param => this.ExportExecute()
                        );
                }
                return _exportCommand;
            }
        }

        
        /// <summary>
        /// Execute the project defaults export.
        /// </summary>
        private void ExportExecute()
        {
#if SWMM
            try
            {

                string headerRemark = _scenario.Project.Type.ToString() + "Default";
                string filename = string.Empty;
                if (!string.IsNullOrEmpty(filename = FileDialogs.SaveFileDialog(headerRemark + " Files (*." + headerRemark + ")|*." +
                                                                                headerRemark, string.Empty)))
                {

                    Type[] knownTypes;

                    knownTypes = new Type[] { (_scenario as ScenarioSWMM).DefaultValues.GetType() };

                    if (VALRENO.Functions.SaveObject<object>(filename, (_scenario as ScenarioSWMM).DefaultValues, knownTypes))
                    {
                        MessageBox.Show(VO3.Properties.Resources.VO3_EXPORTSUCCESSFUL, VO3.Properties.Resources.PROJECTDEFAULTS_TITLE, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                    }
                    else
                    {
                        MessageBox.Show(Resources.VO3_E_EXPORT, VO3.Properties.Resources.PROJECTDEFAULTS_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            #endif
        }

        #endregion
        #endregion

    }
}
