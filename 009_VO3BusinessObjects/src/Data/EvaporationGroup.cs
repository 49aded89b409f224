/*
 * Groups several Evaporation series under one name and hands them to ClimateGroup as its
 * time-series collection, so the group's window and step come from these members. The Evaporations
 * list is created on first read and serialized through its DataMember field. Clone gives the copy
 * and its members new Ids and renumbers their Order. Validation gathers the name error and
 * per-member errors into one text. GetOrCreate finds a group by name in the scenario's project, or
 * adds a new one.
 */
namespace VO3.BusinessObjects.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;
    using VO3.BusinessObjects.Interfaces;
    using VO3.BusinessObjects.Properties;
    using ThirdParty.Logger;
    using VALRENO;
    using System.Data.SQLite;

    [Serializable]
    [DataContract(IsReference = true)]
    [KnownType(typeof(Evaporation))]
    public class EvaporationGroup : ClimateGroup
    {
        [DataMember]
        private ObservableCollection<Evaporation> _evaporations;

        public EvaporationGroup(){ }

        public EvaporationGroup(string name, string description = "")
            : base(name, description) { }

        #region Properties Not Mapped

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override System.Collections.Generic.IEnumerable<TimeSeriesData> TimeSeriesDataCollection
        {
            get { return this.Evaporations; }
        }

        public virtual ObservableCollection<Evaporation> Evaporations
        {
            // Creates an empty collection on first access, so this getter never returns null. The
            // setter may still store null, and the next read replaces it with a new empty
            // collection.
            get { return _evaporations ?? (_evaporations = new ObservableCollection<Evaporation>()); }
            set
            {
                if (value != this._evaporations)
                {
                    this._evaporations = value;
                    this.OnPropertyChanged("Evaporations");
                }
            }
        }

        #endregion

        #region Methods

        #region Clone

        public override VALRENOObject Clone()
        {
            var raingroup = base.Clone() as EvaporationGroup;
            raingroup.Id = Guid.NewGuid();
            int order = 1;
            // Members reached through the clone get new Ids, so they share no keys with the
            // source. Their Order is rewritten as 1, 2, 3 in collection order.
            foreach (var storm in raingroup.Evaporations)
            {
                storm.Id = Guid.NewGuid();
                storm.Order = order++;
            }
            return raingroup;
        }

        #endregion

        #region Validation

        // validation summary
        public override string this[string columnName]
        {
            get
            {
                StringBuilder errors = new StringBuilder();
                // A null or empty columnName runs every rule for a full check, while a specific
                // property name runs only its own block.
                if (string.IsNullOrEmpty(columnName) || columnName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        errors.AppendLine(Resources.SCENARIO_E_NAME);
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "Evaporations")
                {
                    if (Evaporations.Count == 0)
                    {
                        errors.AppendLine(Resources.RAINGROUP_E_STORMREQUIRED);
                    }
                    else
                    {
                        // Each member's own Error text is collected. Members that report nothing
                        // add no lines.
                        foreach (Evaporation evaporation in Evaporations)
                        {
                            var item = evaporation.Error;
                            if (!string.IsNullOrWhiteSpace(item))
                            {
                                // Headers use the 1-based position. For example, an invalid second
                                // member named X adds the line Evaporation - 2 - X, followed by
                                // that member's own error text.
                                errors.AppendLine(string.Format("Evaporation - {0} - {1}", Evaporations.IndexOf(evaporation) + 1, evaporation.Name));
                                errors.Append(item);     // do not need to add new line - aleady had new line
                            }
                        }
                    }
                }
                return errors.ToString();
            }
        }

        #endregion

        #region Methods

        public static EvaporationGroup GetOrCreate(string name, Scenario scenario)
        {
            EvaporationGroup evaporationGroup;

            try
            {
                // Matching is exact and case-sensitive. When several groups share the name,
                // LastOrDefault picks the one added last.
                evaporationGroup = scenario.Project.EvaporationGroups.Where(item => item.Name == name).LastOrDefault();
                if (evaporationGroup == null)
                {
                    evaporationGroup = new EvaporationGroup(name);
                    scenario.Project.EvaporationGroups.Add(evaporationGroup);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null scenario or project, is logged and yields null, so
                // callers have to check the result.
                evaporationGroup = null;
                Logger.Log.Debug(ex);
            }

            return evaporationGroup;
        }

        #endregion

        #endregion
    }
}
