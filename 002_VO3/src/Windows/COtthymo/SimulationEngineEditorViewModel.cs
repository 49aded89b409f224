/*
 * Holds a clone of the current project's continuous engine parameters for editing and exposes its
 * snow, initial abstraction, soil and time step parts as separate properties for binding. Edits
 * change only the clone until SaveChanges puts it into the project, so closing without saving
 * discards them. Two lazily created relay commands open child dialogs on copies of a sinusoidal
 * parameter or a monthly value list. They copy the results back into the originals only when the
 * dialog returns true.
 */
namespace VO3.Windows.COtthymo
{
    public class SimulationEngineEditorViewModel : VALRENO.Common.ViewModelBase
    {
        VO3.BusinessObjects.Project _project;

        public VO3.BusinessObjects.COtthymo.Parameters.SnowParameters SnowParameters { get; private set; }
        public VO3.BusinessObjects.COtthymo.Parameters.InitialAbstractionParameters InitialAbstractionParameters { get; private set; }
        public VO3.BusinessObjects.COtthymo.Parameters.SoilParameters SoilParameters { get; private set; }
        public VO3.BusinessObjects.COtthymo.Parameters.TimeStepParameters TimeStepParameters { get; private set; }
        public VO3.BusinessObjects.COtthymo.Parameters.ContinuousOtthymoEngineParameters ContinuousOtthymoEngineParameters { get; private set; }

        /// <summary>
        /// A new list of allowed time step values is built on each read.
        /// </summary>
        public System.Collections.Generic.List<int> AllSimulationTimeSteps
        {
            get { return new System.Collections.Generic.List<int>() { 5, 10, 15, 20, 30, 60 }; }
        }

        public SimulationEngineEditorViewModel()
        {
            // The project is read once at construction, so SaveChanges writes to this project even
            // if CurrentProject changes later.
            VO3.BusinessObjects.Project project = VO3MainViewModel.Singleton.CurrentProject;
            _project = project;

            // Because of the clone, the four sub-parameter properties set below point into the
            // copy and not into the project's own objects.
            ContinuousOtthymoEngineParameters = (project.ContinuousOtthymoEngineParameters.Clone() as VO3.BusinessObjects.COtthymo.Parameters.ContinuousOtthymoEngineParameters);
            SnowParameters = ContinuousOtthymoEngineParameters.SnowParameters;
            InitialAbstractionParameters = ContinuousOtthymoEngineParameters.InitialAbstractionParameters;
            SoilParameters = ContinuousOtthymoEngineParameters.SoilParameters;
            TimeStepParameters = ContinuousOtthymoEngineParameters.TimeStepParameters;
        }


        public void SaveChanges()
        {
            // Replaces the project's whole parameter object with the edited copy instead of
            // copying fields into the old one.
            _project.ContinuousOtthymoEngineParameters = ContinuousOtthymoEngineParameters;
        }

        #region Edit Parameter
        private VALRENO.Common.RelayCommand _editSinusoidalCommand = null;
        public VALRENO.Common.RelayCommand EditSinusoidalCommand
        {
            get
            {
                // The command is created on first read and the same instance is returned
                // afterwards.
                if (_editSinusoidalCommand == null)
                {
                    _editSinusoidalCommand = new VALRENO.Common.RelayCommand(ExecutedEditSinusoidalCommand);
                }
                return _editSinusoidalCommand;
            }
        }

        public void ExecutedEditSinusoidalCommand(object param)
        {
            var oldParameter = param as BusinessObjects.COtthymo.Parameters.SinusoidalParameter;
            // A param that is not a SinusoidalParameter is ignored.
            if (oldParameter != null)
            {
                // The dialog edits a clone, so cancelling leaves the bound original unchanged.
                var para = oldParameter.Clone() as BusinessObjects.COtthymo.Parameters.SinusoidalParameter;
                var wnd = new SinusoidalParameterEditor(para);
                var dialogResult = wnd.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // Only Min, Max and MinMonth are copied back, in place, so the original object
                    // stays the one the window is bound to.
                    oldParameter.Min = para.Min;
                    oldParameter.Max = para.Max;
                    oldParameter.MinMonth = para.MinMonth;
                }
            }
        }

        private VALRENO.Common.RelayCommand _editMonthlyParameterCommand = null;
        public VALRENO.Common.RelayCommand EditMonthlyParameterCommand
        {
            get
            {
                if (_editMonthlyParameterCommand == null)
                {
                    _editMonthlyParameterCommand = new VALRENO.Common.RelayCommand(ExecutedEditMonthlyParameterCommand);
                }
                return _editMonthlyParameterCommand;
            }
        }

        public void ExecutedEditMonthlyParameterCommand(object param)
        {
            var monthlyValues = param as System.Collections.IList;
            // The param must be an IList; anything else is ignored.
            if (monthlyValues != null)
            {
                var newMonthlyValues = new System.Collections.ObjectModel.ObservableCollection<VALRENO.VALRENOObject>();
                for (int i = 0; i < monthlyValues.Count; i++)
                {
                    // Each item is cloned so the monthly editor works on copies rather than the
                    // bound originals.
                    newMonthlyValues.Add((monthlyValues[i] as VALRENO.VALRENOObject).Clone());
                }

                var wnd = new MonthlyDataEditor(newMonthlyValues);
                var dialogResult = wnd.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    for (int i = 0; i < monthlyValues.Count; i++)
                    {
                        // On OK each original slot is replaced by index with its edited clone, so
                        // the list object itself is kept and its owner sees the new items.
                        monthlyValues[i] = newMonthlyValues[i];
                    }
                }
            }
        }
        #endregion
    }
}
