/*
 * Group of Groundwater items, built on ClimateGroup, that exposes its items through the base
 * TimeSeriesDataCollection and keeps them in a lazily created observable collection. Clone gives
 * the copy and its items fresh Ids and renumbers their Order. The string indexer builds validation
 * text for the group and each item. GetOrCreate finds or adds a group by name in a scenario's
 * project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Properties;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    [KnownType(typeof(Evaporation))]
    public class GroundwaterGroup : ClimateGroup
    {
        [DataMember]
        private ObservableCollection<Groundwater> _groundwaters;

        public GroundwaterGroup()
        {
        }

        public GroundwaterGroup(string name, string description = "") : base(name, description)
        {
        }

        [NotMapped]
        public override IEnumerable<TimeSeriesData> TimeSeriesDataCollection
        {
            get { return Groundwaters; }
        }

        public virtual ObservableCollection<Groundwater> Groundwaters
        {
            // Never returns null: the first read creates and stores an empty collection.
            get { return _groundwaters = _groundwaters ?? new ObservableCollection<Groundwater>(); }
            set
            {
                // Assigning the same instance raises nothing; assigning null clears the field, and
                // the next get replaces it with an empty collection.
                if (value != _groundwaters)
                {
                    _groundwaters = value;
                    OnPropertyChanged("Groundwaters");
                }
            }
        }

        /// <summary>
        /// The clone and each of its groundwaters get new Ids, and Order is renumbered from 1 in
        /// collection order, so three items get 1, 2 and 3.
        /// </summary>
        public override VALRENOObject Clone()
        {
            var clone = base.Clone() as GroundwaterGroup;
            clone.Id = System.Guid.NewGuid();
            int i = 1;
            foreach (var item in clone.Groundwaters)
            {
                item.Id = System.Guid.NewGuid();
                item.Order = i++;
            }

            return clone;
        }

        /// <summary>
        /// Returns validation text for one property, or for Name and Groundwaters together when
        /// columnName is null or empty; an empty string means no errors.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                StringBuilder validationMessage = new StringBuilder();
                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        validationMessage.AppendLine(Resources.SCENARIO_E_NAME);
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Groundwaters")
                {
                    if (this.Groundwaters.Count == 0)
                    {
                        validationMessage.AppendLine(Resources.RAINGROUP_E_STORMREQUIRED);
                    }
                    else
                    {
                        foreach (var item in this.Groundwaters)
                        {
                            var error = item.Error;
                            if (!string.IsNullOrWhiteSpace(error))
                            {
                                // Each failing item adds a header line with its 1-based position
                                // and name, then its own error text unchanged; an error on the
                                // second item named Well B gives the header Groundwater - 2 - Well
                                // B.
                                validationMessage.AppendLine(string.Format("Groundwater - {0} - {1}", Groundwaters.IndexOf(item) + 1, item.Name));
                                validationMessage.Append(error);
                            }
                        }
                    }
                }
                return validationMessage.ToString();
            }
        }

        public static GroundwaterGroup GetOrCreate(string name, Scenario scenario)
        {
            GroundwaterGroup items;

            try
            {
                // When several groups share the name, the last one wins; when none matches, a new
                // group is created and added to the project.
                items = scenario.Project.GroundwaterGroups.Where(item => item.Name == name).LastOrDefault();
                if (items == null)
                {
                    items = new GroundwaterGroup(name, "");
                    scenario.Project.GroundwaterGroups.Add(items);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null scenario or project, is logged and null
                // is returned instead of throwing.
                items = null;
                Logger.Log.Debug(ex);
            }
            return items;
        }
    }
}
