/*
 * Represents one simulation run that ties together a scenario, a rain group and an optional water
 * quality set. RainGroup and Scenario are stored as ids and resolved lazily from
 * Project.ActiveProject, and setting either object keeps its id in step. Storm lookups go through
 * the resolved rain group, either by glyph id when the group assigns by name or else by 1-based
 * index. The class also builds a per-run temporary folder path and can delete that folder, pick
 * the next free "Run NN" name within its scenario, and validate its name and rain group.
 * Subclasses can override HasData, GetDataResult and SetStartEndDateFromStorm.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.IO;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Data.Entity;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Data
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class RunGroup : VALRENOObject, VO3.BusinessObjects.Interfaces.IRun
    {
        [DataMember]
        private Guid _id;
        [DataMember]
        private string _name;
        private RainGroup _rainGroup;
        private WaterQuality _waterquality;
        private Scenario _scenario;
        private string _status;

        /// <summary>
        /// Runs start selected, so the rain-group check in the indexer applies to a new run by
        /// default.
        /// </summary>
        private bool _isSelected = true;
        protected RunGroup()
        {
            // Each instance receives a fresh Id, which also becomes part of TempFolderPath.
            this._id = Guid.NewGuid();
        }

        [Browsable(false)]
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Category("General")]
        [DisplayName("Name")]
        [Description("Name")]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string Name
        {
            get { return _name; }
            set
            {
                // SetModified receives the old and new values before the field changes; the change
                // notification below fires on every set, even when the value is the same.
                SetModified(_name, value);
                _name = value;

                OnPropertyChanged("Name");
            }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        [DataMember]
        public Guid RainGroupId { get; set; }


        [NotMapped]
        public RainGroup RainGroup
        {
            get
            {
                // The cached group is returned as is; a lookup happens only while nothing is
                // cached and the id is not Empty, and it gives null when no group in the active
                // project has that id.
                if (RainGroupId != Guid.Empty && _rainGroup == null)
                    _rainGroup = Project.ActiveProject.RainGroups.Where(item => item.Id == RainGroupId).FirstOrDefault();
                return _rainGroup;
            }
            set
            {
                if (_rainGroup == value)
                    return;


                _rainGroup = value;

                // Keeps RainGroupId matching the object, with Empty for null, so the id that is
                // stored always follows the last assignment.
                RainGroupId = (value != null ? value.Id : Guid.Empty);

                OnPropertyChanged("RainGroup");

                // Runs after the notification; the base version does nothing, so only subclasses
                // react to the new group.
                SetStartEndDateFromStorm();
            }
        }

        [DataMember]
        public Guid WaterQualityId
        {
            // Read-only and derived from the held object, so it is Empty whenever no water quality
            // set is assigned.
            get { return _waterquality == null ? Guid.Empty : _waterquality.Id; }
        }


        [NotMapped]
        public WaterQuality WaterQuality
        {
            get
            {
                if (WaterQualityId != Guid.Empty && _waterquality == null)
                    _waterquality = Project.ActiveProject.WaterQualitys.Where(item => item.Id == WaterQualityId).FirstOrDefault();
                return _waterquality;
            }
            set
            {
                if (_waterquality == value)
                    return;


                _waterquality = value;

                OnPropertyChanged("WaterQuality");
            }
        }

        [DataMember]
        public Guid ScenarioId { get; set; }

        [NotMapped]
        public Scenario Scenario
        {
            get
            {
                // Unlike RainGroup, a cached scenario is looked up again when it is no longer in
                // the active project's Scenarios; if ScenarioId is Empty, the cached object is
                // kept.
                if (_scenario == null || !(Project.ActiveProject.Scenarios.Contains(_scenario)))
                    if (ScenarioId != Guid.Empty)
                        _scenario = Project.ActiveProject.Scenarios.Where(item => item.Id == ScenarioId).FirstOrDefault();
                return _scenario;
            }
            set
            {
                if (_scenario == value)
                    return;


                _scenario = value;

                ScenarioId = (value != null ? value.Id : Guid.Empty);

                OnPropertyChanged("Scenario");
            }
        }

        [NotMapped]
        public string TempFolderPath
        {
            get
            {
                string RunDirectoryTemp = string.Empty;

                // Reads the _scenario field rather than the Scenario property, so the path stays
                // empty until a scenario is assigned or resolved; otherwise it is the temp folder
                // followed by the project Id, a separator, this run's Id and a final separator.
                if (_scenario != null && _scenario.Project != null)
                    RunDirectoryTemp = Functions.GetTempFolder() + _scenario.Project.Id + Path.DirectorySeparatorChar +
                                              _id + Path.DirectorySeparatorChar;
                return RunDirectoryTemp;
            }
        }

        [NotMapped]
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }


        public virtual bool HasData()
        {
            return true;
        }

        public virtual void ClearSimulationResults()
        {
            // If TempFolderPath is empty, there is no folder to delete.
            if (string.IsNullOrEmpty(TempFolderPath))
                return;
            // The delete is recursive; a failure is only logged, so the folder may remain
            // afterwards.
            DirectoryInfo runDirectory = new DirectoryInfo(TempFolderPath);
            if (runDirectory.Exists)
            {
                try { runDirectory.Delete(true); }
                catch (Exception ex) { Logger.Log.Debug(ex); }
            }
        }

        public virtual void SetStartEndDateFromStorm()
        { }

        public void SetUniqueRunName()
        {
            // The query is lazy and runs again for Count and for each Any call; it includes this
            // run if it is already in RunGroups.
            var runs = Project.ActiveProject.RunGroups.Where(item => item.Scenario == this.Scenario);
            // With 3 runs in the scenario the first candidate is "Run 04"; "00" pads to at least
            // two digits, so 100 gives "Run 100".
            int counter = runs.Count() + 1;

            while (true)
            {
                // The test is case-insensitive and uses StartsWith, so another run named "run 04b"
                // also blocks "Run 04" and the counter moves on to "Run 05".
                if (!runs.Where(item => item != this && item.Name.StartsWith("Run " + counter.ToString("00"), StringComparison.InvariantCultureIgnoreCase)).Any())
                {
                    this.Name = "Run " + counter.ToString("00");
                    break;
                }
                else
                    counter++;
            }
        }


        public virtual bool GetDataResult(Glyph glyph, Enum enumValue, int childIndex, DateTime dateTimeOffset, out double[] x, out double[] y)
        {
            // The base run has no results: both arrays come back null and the call reports false.
            x = null;
            y = null;
            return false;
        }

        /// <summary>
        /// index is 1-based. Out-of-range indexes fall back to the first storm, and a group with no
        /// storms gives null. An index of 0 or below also falls back to the first storm.
        /// </summary>
        public virtual Storm GetStorm(int index)
        {
            Storm storm = null;

            int stormindex = (index - 1);
            // Read once into a local so the lazy lookup in the RainGroup getter runs only once per
            // call.
            var rainGroup = RainGroup;
            if (rainGroup != null)
            {
                storm = stormindex >= 0 && rainGroup.Storms.Count > stormindex ? rainGroup.Storms[stormindex] : rainGroup.Storms.FirstOrDefault();
            }
            return storm;
        }

        public virtual Storm GetStorm(IRainGauge iRaingague)
        {
            if (RainGroup == null)
                return null;

            // Glyph matching is used only when the group assigns by name and the gauge is a Glyph;
            // the first storm whose GlyphId equals the gauge Id wins.
            if (RainGroup.AssignByName && iRaingague is Glyph)
            {
                Glyph gauge = iRaingague as Glyph;
                var storms = RainGroup.Storms.Where(storm => storm.GlyphId.Equals(gauge.Id));
                if (storms.Count() > 0)
                    return storms.First();
            }

            // Used when there is no glyph match or by-name assignment is off; the gauge's
            // StormIndex follows the 1-based rules of GetStorm(int).
            return GetStorm(iRaingague.StormIndex);
        }

        public override string ToString()
        {
            return Name;
        }

        public override VALRENOObject Clone()
        {
            RunGroup clone = base.Clone() as RunGroup;
            // When the base clone is not a RunGroup, the copy is taken from the database as an
            // untracked entity with the same Id.
            if (clone == null)
                foreach (var entity in Project.ActiveProject.DBContext.RunGroups.AsNoTracking())
                    if (entity.Id == Id)
                    {
                        clone = entity;
                        break;
                    }
            // A new Id keeps the copy from sharing the original's key and temp folder.
            clone.Id = Guid.NewGuid();

            return clone;
        }

        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if ((string.IsNullOrEmpty(columnName) || columnName == "Name") && string.IsNullOrEmpty(Name))
                    result += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;

                // The rain group is checked only for selected runs; an invalid rain group adds its
                // message without a trailing line break.
                if (string.IsNullOrEmpty(columnName) || columnName == "RainGroup")
                    if (IsSelected)
                    {
                        if (RainGroup == null)
                            result += Properties.Resources.RAINGROUP_E_RAIN + Environment.NewLine;
                        else if (!string.IsNullOrWhiteSpace(RainGroup.Error))
                            result += Properties.Resources.RAINGROUP_E_INVALIDRAIN;
                    }

                return result;
            }
        }
    }
}
