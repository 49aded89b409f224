/*
 * Prepares a copy of a scenario. It offers one option per cloneable field the scenario lists and a
 * default name. Clone copies the scenario, renames the copy and saves it through the project's
 * database context.
 */
using System.Collections.Generic;
using VALRENO.Common;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Schema;

namespace VO3.Windows.ScenarioManagement
{
    public class DuplicateScenarioViewModel : ViewModelBase
    {
        private Scenario _scenario;
        private IList<DuplicateOption> _duplicateOptions = new List<DuplicateOption>();                

        public DuplicateScenarioViewModel(Scenario scenario)
        {
            this._scenario = scenario;
            // Each System.Enum item the scenario lists becomes one DuplicateOption.
            foreach (System.Enum item in this._scenario.CloneableFieldsEnumType)
            {
                this.DuplicateOptions.Add(new DuplicateOption(item));
            }
            // The default name appends (Copy) with no space, so a scenario named Base is offered
            // as Base(Copy).
            this.ScenarioName = this._scenario.Name + "(Copy)";
        }

        public IList<DuplicateOption> DuplicateOptions
        {
            get
            {
                return this._duplicateOptions;
            }
        }

        public string ScenarioName
        {
            get;
            set;
        }

        public Scenario Clone()
        {
            Scenario cloned = null;
            try
            {
                // Passes the same option list the view binds to, so the user's choices decide what
                // is copied.
                cloned = this._scenario.Clone(this._duplicateOptions);
                cloned.Name = this.ScenarioName;
               
                cloned.Project.DBContext.SaveChanges();

            }
            catch (System.Exception ex)
            {
                // If SaveChanges throws, null is returned because the clone was not persisted.
                Logger.Log.Debug(ex);
                cloned = null;
            }
            return cloned;
        }
    }
}
