/*
 * Groups an ordered set of storms under a climate group and exposes them both as a typed
 * observable collection and as the base class's generic time-series sequence. The string indexer
 * builds validation text from the group's own name check and from each storm's Error text,
 * labelling each failing storm by its 1-based position. Clone gives the copy a new Id and adds
 * cloned Otthymo-type storms, numbering their Order after the original count. GetOrCreate finds a
 * group by name in the scenario's project or adds a new one, and returns null if any step throws.
 */
using System;
using System.Text;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using ThirdParty.Logger;
using System.Collections.Generic;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    [KnownType(typeof(StormOtthymo))]
    [KnownType(typeof(StormSWMM))]
    [KnownType(typeof(StormContinuousOtthymo))]
    public class RainGroup : ClimateGroup
    {
        /// <summary>
        /// Backing field that the Storms getter creates on first read, so code using the property
        /// never sees null.
        /// </summary>
        ObservableCollection<Storm> _storms;

        public RainGroup() { }

        public RainGroup(string name, string description = "") :
            base(name, description)
        {
        }

        [NotMapped]
        public override IEnumerable<TimeSeriesData> TimeSeriesDataCollection
        {
            // Storms is returned directly as the base sequence, so the time-series view and the
            // typed collection are the same object.
            get { return Storms; }
        }

        public virtual ObservableCollection<Storm> Storms
        {
            get { return _storms ?? (_storms = new ObservableCollection<Storm>()); }
            set
            {
                // Reference comparison: assigning the instance already held raises no change
                // notification.
                if (value != _storms)
                {
                    _storms = value;
                    OnPropertyChanged("Storms");
                }
            }
        }

        [NotMapped]
        public bool IsContinuous
        {
            get
            {
                // Only the first storm is inspected: an empty group or an empty first design
                // series gives false, and true needs that series' first entry to be a
                // StormTimeSeries.
                return Storms.Count <= 0 ? false :
                       Storms.First().DesignStormTimeSeries.Count <= 0 ? false :
                       Storms.First().DesignStormTimeSeries.First() is StormTimeSeries ? true : false;
            }
        }

        public override VALRENO.VALRENOObject Clone()
        {
            // Captured before base.Clone so the loop below walks the source group's storms.
            ObservableCollection<Storm> originalStorms = this.Storms;
            RainGroup clone = base.Clone() as RainGroup;
            clone.Id = Guid.NewGuid();

            int stormOrder = 1;
            // With 3 source storms the added copies get Order 4, 5 and 6; the initial value of 1
            // is used only when there are none, and then the loop does nothing.
            if (originalStorms.Count() > 0)
                stormOrder = originalStorms.Count + 1;

            foreach (var storm in originalStorms)
            {
                // The continuous type is tested before StormOtthymo, so a storm matching both
                // tests takes this branch; storms of any other type are not added.
                if (storm is StormContinuousOtthymo)
                {
                    StormContinuousOtthymo cloneStorm = (storm as StormContinuousOtthymo).Clone() as StormContinuousOtthymo;
                    cloneStorm.Order = stormOrder++;
                    clone.Storms.Add(cloneStorm);
                }
                else if (storm is StormOtthymo)
                {
                    StormOtthymo cloneStorm = (storm as StormOtthymo).Clone() as StormOtthymo;
                    cloneStorm.Order = stormOrder++;
                    clone.Storms.Add(cloneStorm);
                }
            }

            return clone;
        }

        public override string this[string columnName]
        {
            get
            {
                StringBuilder result = new StringBuilder();
                // An empty columnName means validation of the whole object, so every check below
                // runs.
                if ((string.IsNullOrEmpty(columnName) || columnName == "Name") && string.IsNullOrEmpty(Name))
                    result.AppendLine(Properties.Resources.SCENARIO_E_NAME);

                if (string.IsNullOrEmpty(columnName) || columnName == "Storms")
                {
                    if (Storms.Count == 0)
                        result.AppendLine(Properties.Resources.RAINGROUP_E_STORMREQUIRED);
                    else
                    {
                        foreach (Storm item in Storms)
                        {
                            string error = item.Error;
                            if (!string.IsNullOrWhiteSpace(error))
                            {
                                // For a failing second storm named "A" this writes "Storm - 2 - A"
                                // on its own line, then the storm's error text with no extra line
                                // break; IndexOf gives the first position if the same storm
                                // appears twice.
                                result.AppendLine(string.Format("Storm - {0} - {1}", Storms.IndexOf(item) + 1, item.Name));
                                result.Append(error);
                            }
                        }
                    }
                }
                return result.ToString();
            }
        }

        public static RainGroup GetOrCreate(string name, Scenario scenario)
        {
            RainGroup rainGroup = null;

            try
            {
                // If several groups share the name, LastOrDefault picks the last one.
                rainGroup = scenario.Project.RainGroups.Where(item => item.Name == name).LastOrDefault();

                if (rainGroup == null)
                {
                    rainGroup = new RainGroup(name);
                    scenario.Project.RainGroups.Add(rainGroup);

                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a null scenario or project, is logged and turned into
                // a null result, so callers must check for null.
                rainGroup = null;
                Logger.Log.Debug(ex);
            }

            return rainGroup;
        }
    }
}
