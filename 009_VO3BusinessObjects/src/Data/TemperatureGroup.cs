/*
 * Groups Temperature series under a climate group, following the same pattern as RainGroup. The
 * lazily created observable collection also serves as the base time-series sequence. Indexer
 * validation combines a name check with each item's Error text, and GetOrCreate returns the last
 * group with a given name in the scenario's project or adds a new one. Clone differs from
 * RainGroup: it re-ids and renumbers the items already in the base clone's Temperatures instead of
 * adding copies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    [KnownType(typeof(Temperature))]
    public class TemperatureGroup : ClimateGroup
    {

        [DataMember]
        private ObservableCollection<Temperature> _temperatures = null;

        public TemperatureGroup() { }

        public TemperatureGroup(string name, string description = "")
            : base(name, description)
        {
        }

        [NotMapped]
        public override IEnumerable<TimeSeriesData> TimeSeriesDataCollection
        {
            get { return Temperatures; }
        }

        public virtual ObservableCollection<Temperature> Temperatures
        {
            get { return _temperatures ?? (_temperatures = new ObservableCollection<Temperature>()); }
            set
            {
                if (value != _temperatures)
                {
                    _temperatures = value;
                    OnPropertyChanged("Temperatures");
                }
            }
        }

        public override VALRENO.VALRENOObject Clone()
        {
            TemperatureGroup clone = base.Clone() as TemperatureGroup;
            // The copy gets its own Id before its items are renumbered.
            clone.Id = Guid.NewGuid();

            int counter = 1;
            // Walks the clone's collection and gives each item a new Id and an Order of 1 to n in
            // collection order; with three items, for example, the orders are 1, 2 and 3.
            foreach (Temperature val in clone.Temperatures)
            {
                val.Id = Guid.NewGuid();
                val.Order = counter++;
            }

            return clone;
        }

        public override string this[string columnName]
        {
            get
            {
                StringBuilder result = new StringBuilder();
                if ((string.IsNullOrEmpty(columnName) || columnName == "Name") && string.IsNullOrEmpty(Name))
                    result.AppendLine(Properties.Resources.SCENARIO_E_NAME);

                if (string.IsNullOrEmpty(columnName) || columnName == "Temperatures")
                {
                    // An empty group reports the same resource message that rain groups use for a
                    // missing storm.
                    if (Temperatures.Count == 0)
                        result.AppendLine(Properties.Resources.RAINGROUP_E_STORMREQUIRED);
                    else
                    {
                        foreach (Temperature item in Temperatures)
                        {
                            string error = item.Error;
                            if (!string.IsNullOrWhiteSpace(error))
                            {
                                // For example, a failing first item named "T1" writes "Temperature
                                // - 1 - T1" on its own line, followed by its error text.
                                result.AppendLine(string.Format("Temperature - {0} - {1}", Temperatures.IndexOf(item) + 1, item.Name));
                                result.Append(error);
                            }
                        }
                    }
                }
                return result.ToString();
            }
        }

        public static TemperatureGroup GetOrCreate(string name, Scenario scenario)
        {
            TemperatureGroup temperatureGroup = null;

            try
            {
                // If several groups share the name, LastOrDefault picks the last one.
                temperatureGroup = scenario.Project.TemperatureGroups.Where(item => item.Name == name).LastOrDefault();

                if (temperatureGroup == null)
                {
                    temperatureGroup = new TemperatureGroup(name);
                    scenario.Project.TemperatureGroups.Add(temperatureGroup);
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a null scenario or project, is logged and gives a
                // null result.
                temperatureGroup = null;
                Logger.Log.Debug(ex);
            }

            return temperatureGroup;
        }
    }
}
