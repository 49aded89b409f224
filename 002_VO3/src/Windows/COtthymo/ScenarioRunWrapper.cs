/*
 * Pairs a scenario with one of its runs as a checkable, coloured list entry. It shows "Scenario -
 * Run" as its Name and raises CheckedChanged only when the check flag actually changes.
 */
using System;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects;
using System.Windows.Media;

namespace VO3.Windows.COtthymo
{
    public class ScenarioRunWrapper:VALRENO.Common.ViewModelBase,IEquatable<ScenarioRunWrapper>
    {
        public Scenario Scenario { get; set; }
        public IRun Run { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    if (CheckedChanged != null)
                    {
                        CheckedChanged(this, null);
                    }
                }
            }
        }
        public event EventHandler CheckedChanged;

        public string Name
        {
            get
            {
                return string.Format("{0} - {1}", Scenario.Name, Run.Name);
            }
        }

        /// <summary>
        /// Equality looks only at the scenario Id, so two runs of the same scenario count as equal,
        /// while IsSameAs also requires matching run Ids; both need a non-null other.
        /// </summary>
        public bool Equals(ScenarioRunWrapper other)
        {
            return other.Scenario.Id == this.Scenario.Id;
        }

        public bool IsSameAs(ScenarioRunWrapper other)
        {
            return other.Scenario.Id == this.Scenario.Id && other.Run.Id == this.Run.Id;
        }

        public Color Color { get; set; }
    }
}
