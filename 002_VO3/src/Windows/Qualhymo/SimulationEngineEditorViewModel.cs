using System;
using VALRENO;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Qualhymo.Commands;
using VALRENO.Common;
using VO3.BusinessObjects.Qualhymo;
using System.Collections;
using System.Collections.Generic;

namespace VO3.Windows.Qualhymo
{
    /// <summary>
    /// Creates, initializes, and sets the necessary data to display
    /// in a SimulationEngineEditor.
    /// </summary>
    public class SimulationEngineEditorViewModel : ViewModelBase
    {
        private ScenarioQualhymo _scenario;

        /// <summary>
        /// Gets the start command data to be used as input
        /// in a SimulationEngineEditor.
        /// </summary>
        public Start StartGlyph { get; private set; }

        /// <summary>
        /// Lists every ICase value for binding as the choices of a selector.
        /// </summary>
        public IList ICases { get { return Enum.GetValues(typeof(ICase)); } }

        /// <summary>
        /// Creates a new <see cref="SimulationEngineEditorViewModel"/>.
        /// </summary>
        public SimulationEngineEditorViewModel()
        {
            // The cast yields null when the current scenario is not a ScenarioQualhymo, and the
            // next line then throws.
            this._scenario = VO3MainViewModel.Singleton.CurrentScenario as ScenarioQualhymo;
            // Working on a clone keeps the scenario unchanged until SaveChanges.
            this.StartGlyph = this._scenario.Start.Clone() as Start;
        }

        /// <summary>
        /// Puts data entered in a SimulationEngineEditor in this 
        /// mini-viewModel into the appropriate BusinessObject(s).
        /// </summary>
        public void SaveChanges()
        {
            // Replaces the scenario's Start with the edited clone rather than copying values into
            // the old instance.
            this._scenario.Start = this.StartGlyph;
        }
    }
}
