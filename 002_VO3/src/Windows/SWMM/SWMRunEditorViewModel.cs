/*
 * View model for the run editor that exposes the run group being edited and a busy flag. The flag
 * raises a change notification on every set, even when the value is unchanged.
 */
using VALRENO;
using VALRENO.Common;
using System;
using VO3.BusinessObjects.Data;

namespace VO3.Windows.SWMM
{
    public class SWMRunEditorViewModel : ViewModelBase
    {
        #region Members 
        
        private Boolean _isBusy =false;

        #endregion
        #region Properties

        public RunGroup RunGroup { get; set; }

        public Boolean IsBusy {
            get { return _isBusy; } 
            set { 
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            } 
        }
        #endregion
        #region Constructors

        public SWMRunEditorViewModel(RunGroup simulationRunGroup)
        {
            RunGroup = simulationRunGroup;
        }

        #endregion

        #region Methods

        #region ICEGObjectDataErrorInfo Members

        public override string this[string columnName]
        {
            get
            {
                // Per-column validation is delegated to the run group. Concatenating with an empty
                // string turns a null result into an empty string, and trailing whitespace is then
                // trimmed.
                string ret = string.Empty + RunGroup[columnName];
                return ret.TrimEnd();
            }
        }

        #endregion


        #endregion
    }
}
