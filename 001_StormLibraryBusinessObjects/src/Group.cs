/*
 * Models one node of a library tree that holds child groups, rain, flow, temperature, evaporation
 * and groundwater gauges, six kinds of design storm and water quality items. Each kind is kept in
 * its own collection for Entity Framework and mirrored in one flat Items list for display. Items
 * is built lazily from the typed collections on first read; after that, the add and remove methods
 * update both the typed collection and Items, raise a change notice and mostly refresh the
 * collection view. Import methods such as AddGroup and AddRainGauge merge by name: they reuse a
 * same-named child or attach a copy without children, record new copies in the shared context's
 * ImportedItems, then recurse into the source's children. Removal methods can first pass the item
 * to the shared context's RemoveItem before detaching it from this group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Windows;
using VO3.BusinessObjects;
using GongSolutions.Wpf.DragDrop;
using System.Collections;
using System.Text.RegularExpressions;
using System.Data.Common;
using StormLibrary.BusinessObjects;
using System.Data.Entity.Infrastructure;

namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// Persisted group entity. Name, IDFGroups, Items, ItemCollectionView and OnPropertyChanged are
    /// not declared here and come from the base class. The navigation members are virtual so Entity
    /// Framework can create lazy-loading proxies for them.
    /// </summary>
    [Serializable]
    public class Group : IDFGroupCollection
    {
        #region Group Properties
        #region Database column

        /// <summary>
        /// Creates an empty group by chaining to the copy constructor with no source, so every
        /// collection starts as an empty HashSet and nothing is copied.
        /// </summary>
        public Group()
            : this(null, false)
        {

        }

        /// <summary>
        /// The collections are always replaced with fresh empty sets first, so a copy never shares
        /// a collection object with its source. With copyChildren false, which is how AddGroup
        /// calls it, the new group starts with no children from this constructor. With true, each
        /// gauge and child group is copied recursively with its own children, and storms and water
        /// quality items are copied through their one-argument constructors.
        /// </summary>
        public Group(Group ExistingGroup, bool copyChildren) : base(ExistingGroup, copyChildren)
        {
            DesignStormAES = new HashSet<DesignStormAES>();
            DesignStormChicagoes = new HashSet<DesignStormChicago>();
            DesignStormMasses = new HashSet<DesignStormMass>();
            DesignStormSCS = new HashSet<DesignStormSCS>();
            DesignStormReads = new HashSet<DesignStormRead>();
            DesignStormManualInputs = new HashSet<DesignStormManualInput>();
            RainGauges = new HashSet<RainGauge>();
            FlowGauges = new HashSet<FlowGauge>();
            TemperatureGauges = new HashSet<TemperatureGauge>();
            EvaporationGauges = new HashSet<EvaporationGauge> ();
            GroundwaterGauges = new HashSet<GroundwaterGauge> ();
            WaterQuality = new HashSet<WaterQuality>();
            Groups = new HashSet<Group>();
            // Items is not filled here; because it is built lazily from these sets on first read,
            // the copied children show up there without further work.
            if (ExistingGroup != null && copyChildren)
            {
                foreach(RainGauge rg in ExistingGroup.RainGauges)
                {
                    RainGauges.Add(new RainGauge(rg, true));
                }
                foreach(FlowGauge flowGauge in ExistingGroup.FlowGauges)
                {
                    FlowGauges.Add(new FlowGauge(flowGauge, true));
                }
                foreach (TemperatureGauge temperatureGauge in ExistingGroup.TemperatureGauges)
                {
                    TemperatureGauges.Add(new TemperatureGauge(temperatureGauge, true));
                }
                foreach (EvaporationGauge evaporationGauge in ExistingGroup.EvaporationGauges)
                {
                    EvaporationGauges.Add(new EvaporationGauge(evaporationGauge, true));
                }
                foreach (GroundwaterGauge groundwaterGauge in ExistingGroup.GroundwaterGauges)
                {
                    GroundwaterGauges.Add(new GroundwaterGauge(groundwaterGauge, true));
                }
                // Child groups are copied with copyChildren true, so the whole subtree below the
                // source is duplicated, however deep it goes.
                foreach (Group g in ExistingGroup.Groups){
                    Groups.Add(new Group(g, true));
                }
                // Design storm copies take only the source storm and have no copyChildren flag,
                // unlike the gauge copies above.
                foreach (DesignStormChicago ds in ExistingGroup.DesignStormChicagoes)
                {
                    DesignStormChicagoes.Add(new DesignStormChicago(ds));
                }
                foreach (DesignStormMass ds in ExistingGroup.DesignStormMasses)
                {
                    DesignStormMasses.Add(new DesignStormMass(ds));
                }
                foreach (DesignStormRead ds in ExistingGroup.DesignStormReads)
                {
                    DesignStormReads.Add(new DesignStormRead(ds));
                }
                foreach (DesignStormAES ds in ExistingGroup.DesignStormAES)
                {
                    DesignStormAES.Add(new DesignStormAES(ds));
                }
                foreach (DesignStormSCS ds in ExistingGroup.DesignStormSCS)
                {
                    DesignStormSCS.Add(new DesignStormSCS(ds));
                }
                foreach (DesignStormManualInput ds in ExistingGroup.DesignStormManualInputs)
                {
                    DesignStormManualInputs.Add(new DesignStormManualInput(ds));
                }
                foreach (WaterQuality wq in ExistingGroup.WaterQuality)
                {
                    WaterQuality.Add(new WaterQuality(wq));
                }
            }
        }

        /// <summary>
        /// Depth in the tree. IsTopGroup expects 0 for a top group, and AddNewGroup gives each new
        /// child its parent's level plus one.
        /// </summary>
        [Browsable(false)]
        public int Level
        {
            get;
            set;
        }

        [Browsable(false)]
        public long? ParentGroupId
        {
            get;
            set;
        }

        /// <summary>
        /// Set by each method here that attaches a child group; IsTopGroup, IsChildrenOf and
        /// getParentGroup read it to place the group in the tree.
        /// </summary>
        [Browsable(false)]
        public virtual Group ParentGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Browsable(false) on this and the other members keeps them out of a PropertyGrid. The
        /// typed collections are the source from which Items is rebuilt, so they must hold every
        /// child.
        /// </summary>
        [Browsable(false)]
        public virtual ICollection<Group> Groups
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<RainGauge> RainGauges
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<TemperatureGauge> TemperatureGauges
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<FlowGauge> FlowGauges
        {
            get;
            set;
        }
        [Browsable(false)]
        public virtual ICollection<EvaporationGauge> EvaporationGauges
        {
            get;
            set;
        }
        [Browsable(false)]
        public virtual ICollection<GroundwaterGauge> GroundwaterGauges
        {
            get;
            set;
        }

        /// <summary>
        /// The property has the same name as its element type, so inside this class DesignStormAES
        /// can mean either; in type positions such as new HashSet&lt;DesignStormAES&gt; and foreach
        /// declarations it resolves to the class.
        /// </summary>
        [Browsable(false)]
        public virtual ICollection<DesignStormAES> DesignStormAES
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<DesignStormChicago> DesignStormChicagoes
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<DesignStormMass> DesignStormMasses
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<DesignStormSCS> DesignStormSCS
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<DesignStormRead> DesignStormReads
        {
            get;
            set;
        }

        [Browsable(false)]
        public virtual ICollection<DesignStormManualInput> DesignStormManualInputs
        {
            get;
            set;
        }

        /// <summary>
        /// Like DesignStormAES, this property shares its name with its element type, and the same
        /// name resolution applies.
        /// </summary>
        [Browsable(false)]
        public virtual ICollection<WaterQuality> WaterQuality
        {
            get;
            set;
        }
        #endregion

        #region Child Group
        /// <summary>
        /// Attaches an already built group as it is: no copy, no name check and no ImportedItems
        /// record, so two children can end up with the same name. Null is ignored. Unlike
        /// AddNewGroup it leaves Level untouched.
        /// </summary>
        public void AddGroupOnly(Group group)
        {
            if (group == null)
            {
                return;
            }

            group.ParentGroup = this;
            Items.Add(group);
            Groups.Add(group);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Merges a group from another tree into this one by name. A child with the same name is
        /// reused; otherwise a copy without children is added and recorded as imported. Either way
        /// each child of the source is then merged into that target through the per-kind Add
        /// methods. Example: importing group X holding gauge R when this already has a child X
        /// holding only gauge Q adds R beside Q and creates no new group.
        /// </summary>
        public void AddGroup(Group existingGroup)
        {
            if (existingGroup == null)
            {
                return;
            }

            Group existingChildGroup = null;
            // string.Equals is ordinal and case sensitive, so "North" and "north" are treated as
            // different groups; when several children share a name the first one found is used.
            IEnumerable<Group> matchedGroups = (from g in Groups where g.Name.Equals(existingGroup.Name) select g);
            if (matchedGroups.Count() > 0)
            {
                existingChildGroup = matchedGroups.First();
            }

            if (existingChildGroup == null)
            {
                // Copied without children because the loops below merge them one by one, which
                // keeps already present children from being duplicated.
                existingChildGroup = new Group(existingGroup, false);
                existingChildGroup.ParentGroup = this;
                Items.Add(existingChildGroup);
                Groups.Add(existingChildGroup);

                OnPropertyChanged("Items");
                this.ItemCollectionView.Refresh();
                // Only a group created by this call is recorded as imported; a reused child is not
                // added again.
                StormLibrary.Singleton.DBContext.ImportedItems.Add(existingChildGroup);
            }

            foreach(Group g in existingGroup.Groups)
            {
                existingChildGroup.AddGroup(g);
            }
            foreach (RainGauge rg in existingGroup.RainGauges)
            {
                existingChildGroup.AddRainGauge(rg);
            }
            foreach (FlowGauge flowGauge in existingGroup.FlowGauges)
            {
                existingChildGroup.AddFlowGauge(flowGauge);
            }
            foreach (TemperatureGauge temperatureGauge in existingGroup.TemperatureGauges)
            {
                existingChildGroup.AddTemperatureGauge(temperatureGauge);
            }
            foreach (EvaporationGauge evaporationGauge in existingGroup.EvaporationGauges)
            {
                existingChildGroup.AddEvaporationGauge(evaporationGauge);
            }
            foreach (GroundwaterGauge groundwaterGauge in existingGroup.GroundwaterGauges)
            {
                existingChildGroup.AddGroundwaterGauge(groundwaterGauge);
            }
            // IDF groups are merged through the inherited AddIDF rather than a method of this
            // class.
            foreach (IDFGroup idfGroup in existingGroup.IDFGroups)
            {
                existingChildGroup.AddIDF(idfGroup);
            }
            // Storms are taken from the source's Items list filtered to DesignStorm, so one loop
            // covers all six kinds; AddDesignStorm picks the typed set for each.
            foreach (DesignStorm ds in existingGroup.Items.OfType<DesignStorm>())
            {
                existingChildGroup.AddDesignStorm(ds);
            }
            foreach (WaterQuality wq in existingGroup.WaterQuality)
            {
                // Passing false explicitly selects the two-argument overload, which adds a copy; a
                // one-argument call would bind to the overload that adds the object itself.
                existingChildGroup.AddWaterQuality(wq, false);
            }
            this.ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Creates a blank child; without a name argument it keeps whatever Name its constructor
        /// leaves. Level becomes this level plus one, so a child of a level-0 top group gets level
        /// 1 and its own child gets level 2. The new group is not recorded in ImportedItems.
        /// </summary>
        public Group AddNewGroup(string newGroupName = null)
        {
            Group newGroup = new Group();
            if (newGroupName != null)
            {
                newGroup.Name = newGroupName;
            }
            newGroup.Level = this.Level + 1;
            newGroup.ParentGroup = this;
            Items.Add(newGroup);
            Groups.Add(newGroup);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newGroup;
        }

        /// <summary>
        /// Removing a group itself only goes through the shared context; it does not take the group
        /// out of its parent's Groups or Items, which RemoveGroup on the parent does.
        /// </summary>
        public override void Remove()
        {
            StormLibrary.Singleton.DBContext.RemoveItem(this);
        }

        /// <summary>
        /// Context removal, when asked for, runs before the group leaves Groups and Items. With
        /// removeFromDatabase false the group is only detached from this parent's in-memory
        /// collections.
        /// </summary>
        public void RemoveGroup(Group group, bool removeFromDatabase = true)
        {
            if (removeFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(group);
            }

            Groups.Remove(group);
            Items.Remove(group);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Groundwater Gauge
        /// <summary>
        /// Attaches the given gauge itself, not a copy, and sets its Group to this. A null gauge
        /// throws at that assignment, as there is no null check. It raises the Items notice but,
        /// unlike AddNewGroundwaterGauge, does not refresh the collection view.
        /// </summary>
        public void AddGroundwaterGaugeOnly(GroundwaterGauge existingGwGauge)
        {
            existingGwGauge.Group = this;
            Items.Add(existingGwGauge);
            GroundwaterGauges.Add(existingGwGauge);
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Imports a groundwater gauge by name: the first gauge here with an equal Name is reused,
        /// otherwise a copy without children is attached and recorded in ImportedItems. The
        /// source's monitored water levels are merged into the target in both cases. Returns the
        /// new copy, or null when the gauge was reused or the input was null, so a null result does
        /// not mean failure.
        /// </summary>
        public virtual GroundwaterGauge AddGroundwaterGauge(GroundwaterGauge existingGwGauge)
        {
            if (existingGwGauge == null)
            {
                return null;
            }
            GroundwaterGauge output = null;
            GroundwaterGauge newGwGauge = null;
            IEnumerable<GroundwaterGauge> matchedGroundwaterGauges = (from location in GroundwaterGauges where location.Name.Equals(existingGwGauge.Name) select location);
            if (matchedGroundwaterGauges.Count() > 0)
            {
                newGwGauge = matchedGroundwaterGauges.First();
            }
            if (newGwGauge == null)
            {
                newGwGauge = new GroundwaterGauge(existingGwGauge, false);
                this.AddGroundwaterGaugeOnly(newGwGauge);
                output = newGwGauge;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newGwGauge);
            }
            // This loop runs for a reused gauge as well, so importing the same gauge twice hands
            // its monitored records to AddMoniteredGroundwater again.
            foreach (MonitoredGroundwater monitoredWL in existingGwGauge.MonitoredGroundwaters)
            {
                newGwGauge.AddMoniteredGroundwater(monitoredWL);
            }

            return output;
        }

        /// <summary>
        /// Creates a blank gauge owned by this group and refreshes the view; unlike the import path
        /// it is not recorded in ImportedItems.
        /// </summary>
        public virtual GroundwaterGauge AddNewGroundwaterGauge()
        {
            GroundwaterGauge newGwGauge = new GroundwaterGauge();
            newGwGauge.Group = this;
            Items.Add(newGwGauge);
            GroundwaterGauges.Add(newGwGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newGwGauge;
        }

        /// <summary>
        /// Context removal first when asked for, then the gauge leaves GroundwaterGauges and Items.
        /// For a gauge not held here both removes do nothing, but the notice and refresh still run.
        /// </summary>
        public virtual void RemoveGroundwaterGauge(GroundwaterGauge gwGauge, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(gwGauge);
            }
            GroundwaterGauges.Remove(gwGauge);
            Items.Remove(gwGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion


        #region Evaporation Gauge
        /// <summary>
        /// Same attach-as-is rule as AddGroundwaterGaugeOnly: Group is set, the gauge goes into
        /// Items and EvaporationGauges, and the notice is raised without a view refresh.
        /// </summary>
        public void AddEvaporationGaugeOnly(EvaporationGauge existingEvapGauge)
        {
            existingEvapGauge.Group = this;
            Items.Add(existingEvapGauge);
            EvaporationGauges.Add(existingEvapGauge);
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Name-based import as for groundwater gauges. Monitored evaporation records are merged
        /// into whichever gauge is the target, and the result is non-null only when a new copy was
        /// made.
        /// </summary>
        public virtual EvaporationGauge AddEvaporationGauge(EvaporationGauge existingEvapGauge)
        {
            if (existingEvapGauge == null)
            {
                return null;
            }
            EvaporationGauge output = null;
            EvaporationGauge newEvapGauge = null;
            IEnumerable<EvaporationGauge> matchedEvaporationGauges = (from location in EvaporationGauges where location.Name.Equals(existingEvapGauge.Name) select location);
            if (matchedEvaporationGauges.Count() > 0)
            {
                newEvapGauge = matchedEvaporationGauges.First();
            }
            if (newEvapGauge == null)
            {
                newEvapGauge = new EvaporationGauge(existingEvapGauge, false);
                this.AddEvaporationGaugeOnly(newEvapGauge);
                output = newEvapGauge;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newEvapGauge);
            }
            // Runs for a reused gauge too, so the target receives the source's records whether or
            // not it was just created.
            foreach (MonitoredEvaporation me in existingEvapGauge.MonitoredEvaporations)
            {
                newEvapGauge.AddMoniteredEvaporation(me);
            }

            return output;
        }

        /// <summary>
        /// Blank evaporation gauge owned by this group; not recorded as imported.
        /// </summary>
        public virtual EvaporationGauge AddNewEvaporationGauge()
        {
            EvaporationGauge newEvapGauge = new EvaporationGauge();
            newEvapGauge.Group = this;
            Items.Add(newEvapGauge);
            EvaporationGauges.Add(newEvapGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newEvapGauge;
        }

        /// <summary>
        /// Optional context removal, then the gauge leaves EvaporationGauges and Items, followed by
        /// the notice and a view refresh.
        /// </summary>
        public virtual void RemoveEvaporationGauge(EvaporationGauge evapGauge, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(evapGauge);
            }
            EvaporationGauges.Remove(evapGauge);
            Items.Remove(evapGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion


        #region Temperature Gauge
        /// <summary>
        /// Attaches the gauge itself with Group set to this; raises the Items notice without
        /// refreshing the view, like the other gauge Only methods.
        /// </summary>
        public void AddTemperatureGaugeOnly(TemperatureGauge existingTmpGauge)
        {
            existingTmpGauge.Group = this;
            Items.Add(existingTmpGauge);
            TemperatureGauges.Add(existingTmpGauge);
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Name-based import as for the other gauges: reuse the first same-named temperature gauge
        /// or attach a copy without children, then merge the source's monitored temperatures.
        /// Returns the new copy, or null when reused or when the input was null.
        /// </summary>
        public virtual TemperatureGauge AddTemperatureGauge(TemperatureGauge existingTmpGauge)
        {
            if (existingTmpGauge == null)
            {
                return null;
            }
            TemperatureGauge output = null;
            TemperatureGauge newTmpGauge = null;
            IEnumerable<TemperatureGauge> matchedTemperatureGauges = (from location in TemperatureGauges where location.Name.Equals(existingTmpGauge.Name) select location);
            if (matchedTemperatureGauges.Count() > 0)
            {
                newTmpGauge = matchedTemperatureGauges.First();
            }
            if (newTmpGauge == null)
            {
                newTmpGauge = new TemperatureGauge(existingTmpGauge, false);
                this.AddTemperatureGaugeOnly(newTmpGauge);
                output = newTmpGauge;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newTmpGauge);
            }
            foreach (MonitoredTemperature ms in existingTmpGauge.MonitoredTemperatures)
            {
                newTmpGauge.AddMoniteredTemperature(ms);
            }

            return output;
        }

        /// <summary>
        /// Blank temperature gauge owned by this group; not recorded as imported.
        /// </summary>
        public virtual TemperatureGauge AddNewTemperatureGauge()
        {             
            TemperatureGauge newTemperatureGauge = new TemperatureGauge();
            newTemperatureGauge.Group = this;
            Items.Add(newTemperatureGauge);
            TemperatureGauges.Add(newTemperatureGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newTemperatureGauge;
        }

        /// <summary>
        /// Optional context removal, then the gauge leaves TemperatureGauges and Items; the
        /// parameter is a temperature gauge despite being named location.
        /// </summary>
        public virtual void RemoveTemperatureGauge(TemperatureGauge location, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(location);
            }
            TemperatureGauges.Remove(location);
            Items.Remove(location);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Flow Gauge
        /// <summary>
        /// Attaches the flow gauge itself with Group set to this; raises the Items notice without
        /// refreshing the view.
        /// </summary>
        public void AddFlowGaugeOnly(FlowGauge existingFlowGauge)
        {
            existingFlowGauge.Group = this;
            Items.Add(existingFlowGauge);
            FlowGauges.Add(existingFlowGauge);
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Name-based import for flow gauges: the first gauge with an equal Name is reused,
        /// otherwise a copy without children is attached and recorded as imported. Monitored flows
        /// from the source are then added to the target through AddMonitoredFlow.
        /// </summary>
        public virtual FlowGauge AddFlowGauge(FlowGauge existingFlowGauge)
        {
            if (existingFlowGauge == null)
            {
                return null;
            }
            FlowGauge output = null;
            FlowGauge newFlowGauge = null;
            IEnumerable<FlowGauge> matchedFlowGauges = (from location in FlowGauges where location.Name.Equals(existingFlowGauge.Name) select location);
            if (matchedFlowGauges.Count() > 0)
            {
                newFlowGauge = matchedFlowGauges.First();
            }
            if (newFlowGauge == null)
            {
                newFlowGauge = new FlowGauge(existingFlowGauge, false);
                this.AddFlowGaugeOnly(newFlowGauge);
                output = newFlowGauge;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newFlowGauge);
            }
            foreach (MonitoredFlow mf in existingFlowGauge.MonitoredFlows)
            {
                newFlowGauge.AddMonitoredFlow(mf);
            }
            
            return output;
        }

        /// <summary>
        /// Blank flow gauge owned by this group; not recorded as imported.
        /// </summary>
        public virtual FlowGauge AddNewFlowGauge()
        {
            FlowGauge newFlowGauge = new FlowGauge();
            newFlowGauge.Group = this;
            Items.Add(newFlowGauge);
            FlowGauges.Add(newFlowGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newFlowGauge;
        }

        /// <summary>
        /// Optional context removal, then the gauge leaves FlowGauges and Items, followed by the
        /// notice and a refresh.
        /// </summary>
        public virtual void RemoveFlowGauge(FlowGauge location, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(location);
            }
            FlowGauges.Remove(location);
            Items.Remove(location);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Rain Gauge
        /// <summary>
        /// Attaches the rain gauge itself with Group set to this; raises the Items notice without
        /// refreshing the view.
        /// </summary>
        public void AddRainGaugeOnly(RainGauge existingLocation)
        {
            existingLocation.Group = this;
            Items.Add(existingLocation);
            RainGauges.Add(existingLocation);
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Name-based import for rain gauges, which carry two kinds of child data. Example:
        /// importing gauge "A" into a group that already holds a gauge named "A" creates nothing,
        /// merges the source's IDF groups and monitored storms into the existing gauge and returns
        /// null. Importing it into a group without one returns the new copy after the same merges.
        /// </summary>
        public virtual RainGauge AddRainGauge(RainGauge existingRainGauge)
        {
            if (existingRainGauge == null)
            {
                return null;
            }
            RainGauge output = null;
            RainGauge newRainGauge = null;
            IEnumerable<RainGauge> matchedRainGauges = (from location in RainGauges where location.Name.Equals(existingRainGauge.Name) select location);
            if (matchedRainGauges.Count() > 0)
            {
                newRainGauge = matchedRainGauges.First();
            }
            if (newRainGauge == null)
            {
                newRainGauge = new RainGauge(existingRainGauge, false);
                this.AddRainGaugeOnly(newRainGauge);
                output = newRainGauge;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newRainGauge);
            }
            // IDF groups are merged before monitored storms; both loops run against the reused or
            // the new gauge.
            foreach (IDFGroup idf in existingRainGauge.IDFGroups)
            {
                newRainGauge.AddIDF(idf);
            }
            foreach (MonitoredStorm ms in existingRainGauge.MonitoredStorms)
            {
                newRainGauge.AddMoniteredStorm(ms);
            }

            return output;
        }

        /// <summary>
        /// Blank rain gauge owned by this group; not recorded as imported.
        /// </summary>
        public virtual RainGauge AddNewRainGauge()
        {
            RainGauge newRainGauge = new RainGauge();
            newRainGauge.Group = this;
            Items.Add(newRainGauge);
            RainGauges.Add(newRainGauge);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return newRainGauge;
        }

        /// <summary>
        /// Optional context removal, then the gauge leaves RainGauges and Items, followed by the
        /// notice and a refresh.
        /// </summary>
        public virtual void RemoveRainGauge(RainGauge location, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(location);
            }
            RainGauges.Remove(location);
            Items.Remove(location);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion



        #region Design Storm
        /// <summary>
        /// Attaches the storm itself and files it in the set that matches DesignStormType. The
        /// as-casts expect that flag to match the storm's class. A type with no case here leaves
        /// the storm in Items only. Unlike the gauge variants, this one also refreshes the view.
        /// </summary>
        public void AddDesignStormOnly(DesignStorm existingDesignStorm)
        {
            existingDesignStorm.Group = this;
            Items.Add(existingDesignStorm);
            switch (existingDesignStorm.DesignStormType)
            {
                case DesignStormType.Chicago:
                    DesignStormChicagoes.Add(existingDesignStorm as DesignStormChicago);
                    break;
                case DesignStormType.Mass:
                    DesignStormMasses.Add(existingDesignStorm as DesignStormMass);
                    break;
                case DesignStormType.AES:
                    DesignStormAES.Add(existingDesignStorm as DesignStormAES);
                    break;
                case DesignStormType.SCS:
                    DesignStormSCS.Add(existingDesignStorm as DesignStormSCS);
                    break;
                case DesignStormType.Read:
                    DesignStormReads.Add(existingDesignStorm as DesignStormRead);
                    break;
                case DesignStormType.ManualInput:
                    DesignStormManualInputs.Add(existingDesignStorm as DesignStormManualInput);
                    break;
            }
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Looks up a storm of the given kind by exact, case-sensitive name. It returns the first
        /// match, or null when none matches or the type has no case. Each branch runs its query
        /// twice, once to count and once to take the first match.
        /// </summary>
        public DesignStorm getDesignStorm(DesignStormType type, string name)
        {
            switch (type)
            {
                case DesignStormType.AES:
                    if ((from d in DesignStormAES where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormAES where d.Name.Equals(name) select d).First();
                    }
                    break;
                case DesignStormType.Chicago:
                    if ((from d in DesignStormChicagoes where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormChicagoes where d.Name.Equals(name) select d).First();
                    }
                    break;
                case DesignStormType.ManualInput:
                    if ((from d in DesignStormManualInputs where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormManualInputs where d.Name.Equals(name) select d).First();
                    }
                    break;
                case DesignStormType.Mass:
                    if ((from d in DesignStormMasses where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormMasses where d.Name.Equals(name) select d).First();
                    }
                    break;
                case DesignStormType.Read:
                    if ((from d in DesignStormReads where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormReads where d.Name.Equals(name) select d).First();
                    }
                    break;
                case DesignStormType.SCS:
                    if ((from d in DesignStormSCS where d.Name.Equals(name) select d).Count() > 0)
                    {
                        return (from d in DesignStormSCS where d.Name.Equals(name) select d).First();
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Imports a storm. Unless isDuplicate is true, a same-named storm of the same kind is
        /// looked up; if one is found, nothing is added and null is returned, and no data is merged
        /// into it, unlike gauges. Otherwise a copy of the matching class is built, attached,
        /// recorded in ImportedItems and returned. With isDuplicate true a second storm with the
        /// same name can be added.
        /// </summary>
        public virtual DesignStorm AddDesignStorm(DesignStorm existingDesignStorm, bool isDuplicate = false)
        {
            if (existingDesignStorm == null)
            {
                return null;
            }
            DesignStorm output = null;
            DesignStorm newDesignStorm = null;
            if (!isDuplicate)
            {
                newDesignStorm = getDesignStorm(existingDesignStorm.DesignStormType, existingDesignStorm.Name);
            }
            if (newDesignStorm == null)
            {
                switch (existingDesignStorm.DesignStormType)
                {
                    case DesignStormType.Chicago:
                        newDesignStorm = new DesignStormChicago(existingDesignStorm as DesignStormChicago);
                        break;
                    case DesignStormType.Mass:
                        newDesignStorm = new DesignStormMass(existingDesignStorm as DesignStormMass);
                        break;
                    case DesignStormType.AES:
                        newDesignStorm = new DesignStormAES(existingDesignStorm as DesignStormAES);
                        break;
                    case DesignStormType.SCS:
                        newDesignStorm = new DesignStormSCS(existingDesignStorm as DesignStormSCS);
                        break;
                    case DesignStormType.Read:
                        newDesignStorm = new DesignStormRead(existingDesignStorm as DesignStormRead);
                        // A Read storm's time series is not mapped, so it is saved for the new copy
                        // right after copying. A ManualInput copy carries its mapped rows, which EF
                        // inserts on Save. The other types are not saved here.
                        newDesignStorm.SaveTimeSeries(newDesignStorm.DesignStormTimeSeries);
                        break;
                    case DesignStormType.ManualInput:
                        newDesignStorm = new DesignStormManualInput(existingDesignStorm as DesignStormManualInput);
                        break;
                }
                // Filing the copy in its typed set and in Items happens only for a newly built
                // storm.
                this.AddDesignStormOnly(newDesignStorm);
                output = newDesignStorm;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newDesignStorm);
            }

            return output;
        }

        /// <summary>
        /// Creates a blank storm of the requested kind and files it in this group; returns null for
        /// a type with no case. Group is set before delegating because the storm overload does not
        /// set it.
        /// </summary>
        public DesignStorm AddNewDesignStorm(DesignStormType type)
        {
            DesignStorm newDS = null;
            switch (type)
            {
                case DesignStormType.Chicago:
                    newDS = new DesignStormChicago();
                    break;
                case DesignStormType.Mass:
                    newDS = new DesignStormMass();
                    break;
                case DesignStormType.AES:
                    newDS = new DesignStormAES();
                    break;
                case DesignStormType.SCS:
                    newDS = new DesignStormSCS();
                    break;
                case DesignStormType.Read:
                    newDS = new DesignStormRead();
                    break;
                case DesignStormType.ManualInput:
                    newDS = new DesignStormManualInput();
                    break;
            }
            if (newDS == null)
            {
                return null;
            }
            newDS.Group = this;
            
            // newDS.Group was just set to this group, so this calls the storm overload below on
            // the same object.
            newDS.Group.AddNewDesignStorm(newDS);
            return newDS;
        }

        /// <summary>
        /// Attaches a storm the caller built, without copying it and without setting its Group, so
        /// callers set Group first, as the type overload does. A type with no case reaches the
        /// default branch and throws.
        /// </summary>
        public DesignStorm AddNewDesignStorm(DesignStorm storm)
        {
            if (storm == null)
            {
                return null;
            }
            Items.Add(storm);
            switch (storm.DesignStormType)
            {
                case DesignStormType.Chicago:
                    DesignStormChicagoes.Add(storm as DesignStormChicago);
                    break;
                case DesignStormType.Mass:
                    DesignStormMasses.Add(storm as DesignStormMass);
                    break;
                case DesignStormType.AES:
                    DesignStormAES.Add(storm as DesignStormAES);
                    break;
                case DesignStormType.SCS:
                    DesignStormSCS.Add(storm as DesignStormSCS);
                    break;
                case DesignStormType.Read:
                    DesignStormReads.Add(storm as DesignStormRead);
                    break;
                case DesignStormType.ManualInput:
                    DesignStormManualInputs.Add(storm as DesignStormManualInput);
                    break;
                default:
                   throw new Exception("Unknow Design Storm Type! Failed to add the new design storm " + storm.Name + "!");                    
            }
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return storm;
        }

        /// <summary>
        /// Context removal first when asked for, then the storm leaves the set for its
        /// DesignStormType and Items. designStorm must not be null, since its type is read even
        /// when deleteFromDatabase is false.
        /// </summary>
        public virtual void RemoveDesignStorm(DesignStorm designStorm, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(designStorm);
            }
            switch (designStorm.DesignStormType)
            {
                case DesignStormType.Chicago:
                    DesignStormChicagoes.Remove(designStorm as DesignStormChicago);
                    break;
                case DesignStormType.Mass:
                    DesignStormMasses.Remove(designStorm as DesignStormMass);
                    break;
                case DesignStormType.AES:
                    DesignStormAES.Remove(designStorm as DesignStormAES);
                    break;
                case DesignStormType.SCS:
                    DesignStormSCS.Remove(designStorm as DesignStormSCS);
                    break;
                case DesignStormType.Read:
                    DesignStormReads.Remove(designStorm as DesignStormRead);
                    break;
                case DesignStormType.ManualInput:
                    DesignStormManualInputs.Remove(designStorm as DesignStormManualInput);
                    break;
            }
            Items.Remove(designStorm);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Water Quality
        /// <summary>
        /// Adds the given item itself, not a copy, and leaves its Group as it is. A call with one
        /// argument binds here rather than to the overload with the optional flag.
        /// </summary>
        public WaterQuality AddWaterQuality(WaterQuality wq)
        {
            if (wq == null)
            {
                return null;
            }
            Items.Add(wq);
            WaterQuality.Add(wq);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
            return wq;
        }

        /// <summary>
        /// Adds a copy on every call: newWQ starts null, so the branch always runs, and the copy is
        /// set to this group, attached and recorded in ImportedItems. No lookup by name is made, so
        /// importing the same item twice adds two copies.
        /// </summary>
        public WaterQuality AddWaterQuality(WaterQuality wq, bool isDuplicate = false)
        {
            if (wq == null)
            {
                return null;
            }
            WaterQuality output = null;
            WaterQuality newWQ = null;            
            if (newWQ == null)
            {
                newWQ = new WaterQuality(wq);
                newWQ.Group = this;
                Items.Add(newWQ);
                WaterQuality.Add(newWQ);                
                OnPropertyChanged("Items");
                this.ItemCollectionView.Refresh();
                output = newWQ;
                StormLibrary.Singleton.DBContext.ImportedItems.Add(newWQ);
            }
            return output;
        }

        /// <summary>
        /// Optional context removal, then the item leaves WaterQuality and Items, followed by the
        /// notice and a refresh.
        /// </summary>
        public virtual void RemoveWaterQuality(WaterQuality wq, bool deleteFromDatabase = true)
        {
            if (deleteFromDatabase)
            {
                StormLibrary.Singleton.DBContext.RemoveItem(wq);
            }
            WaterQuality.Remove(wq);
            Items.Remove(wq);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Children
        /// <summary>
        /// Cache behind Items. Null means the list is rebuilt from the typed collections on the
        /// next read, which ResetItems arranges.
        /// </summary>
        private ObservableCollection<StormLibraryItem> _items;
        /// <summary>
        /// Built once, in a fixed order: child groups, IDF groups, the five gauge kinds, the six
        /// storm kinds (Chicago, Mass, SCS, AES, Read, ManualInput), then water quality items.
        /// After that the add and remove methods keep it in step by hand, so new items are appended
        /// at the end until the next rebuild. Changing a typed collection directly leaves the cache
        /// stale until ResetItems.
        /// </summary>
        public override ObservableCollection<StormLibraryItem> Items
        {
            get {
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach(Group g in Groups)
                    {
                        _items.Add(g);
                    }
                    foreach(IDFGroup g in IDFGroups)
                    {
                        _items.Add(g);
                    }
                    foreach(RainGauge g in RainGauges)
                    {
                        _items.Add(g);
                    }
                    foreach (FlowGauge g in FlowGauges)
                    {
                        _items.Add(g);
                    }
                    foreach (TemperatureGauge g in TemperatureGauges)
                    {
                        _items.Add(g);
                    }
                    foreach (EvaporationGauge g in EvaporationGauges)
                    {
                        _items.Add(g);
                    }
                    foreach (GroundwaterGauge g in GroundwaterGauges)
                    {
                        _items.Add(g);
                    }
                    foreach (DesignStormChicago d in DesignStormChicagoes)
                    {
                        _items.Add(d);
                    }
                    foreach (DesignStormMass d in DesignStormMasses)
                    {
                        _items.Add(d);
                    }
                    foreach (DesignStormSCS d in DesignStormSCS)
                    {
                        _items.Add(d);
                    }
                    foreach (DesignStormAES d in DesignStormAES)
                    {
                        _items.Add(d);
                    }
                    foreach (DesignStormRead d in DesignStormReads)
                    {
                        _items.Add(d);
                    }
                    foreach (DesignStormManualInput d in DesignStormManualInputs)
                    {
                        _items.Add(d);
                    }
                    foreach (WaterQuality d in WaterQuality)
                    {
                        _items.Add(d);
                    }
                }
                return _items;
            }            
        }

        /// <summary>
        /// Not stored by Entity Framework. True only when the group has no parent and its Level is
        /// 0, so a parentless group with a nonzero level does not count as a top group.
        /// </summary>
        [NotMapped]
        [Browsable(false)]
        public bool IsTopGroup
        {
            get
            {
                return ParentGroup == null && Level == 0;
            }
        }

        /// <summary>
        /// True when g is any ancestor, not only the direct parent, found by walking up
        /// ParentGroup. Example: with C under B under A, C.IsChildrenOf(A) checks B, then calls
        /// B.IsChildrenOf(A), which finds A. A null g or a group without a parent gives false, and
        /// in a tree without cycles a group is never its own child.
        /// </summary>
        public bool IsChildrenOf(Group g)
        {
            if (g == null)
            {
                return false;
            }
            if (ParentGroup == null)
            {
                return false;
            }
            if (ParentGroup.Equals(g))
            {
                return true;
            }
            else
            {
                return ParentGroup.IsChildrenOf(g);
            }
        }

        #region ToString
        /// <summary>
        /// Text dump of the base description followed by sections for rain gauges, temperature
        /// gauges and the AES, Chicago, Mass and SCS storms only. Flow, evaporation and groundwater
        /// gauges, Read and ManualInput storms, water quality items and child groups are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(base.ToString());
            sb.AppendLine("-----------------Rain Gauges-----------------");
            foreach (RainGauge location in RainGauges)
            {
                sb.AppendLine(location.ToString());
            }
            sb.AppendLine("-----------------Temperature Gauges-----------------");
            foreach (TemperatureGauge loc in TemperatureGauges)
            {
                sb.AppendLine(loc.ToString());
            }
            sb.AppendLine("-----------------Design Storm AES-----------------");
            foreach (DesignStormAES ds in DesignStormAES)
            {
                sb.AppendLine(ds.ToString());
            }
            sb.AppendLine("-----------------Desgin Storm Chicago-----------------");
            foreach (DesignStormChicago ds in DesignStormChicagoes)
            {
                sb.AppendLine(ds.ToString());
            }
            sb.AppendLine("-----------------Design Storm Mass-----------------");
            foreach (DesignStormMass ds in DesignStormMasses)
            {
                sb.AppendLine(ds.ToString());
            }
            sb.AppendLine("-----------------Design Storm SCS-----------------");
            foreach (DesignStormSCS ds in DesignStormSCS)
            {
                sb.AppendLine(ds.ToString());
            }
            
            return sb.ToString();
        }
        #endregion


        /// <summary>
        /// Returns ParentGroup through the base-class override, so it is null for a group without a
        /// parent.
        /// </summary>
        public override Group getParentGroup()
        {
            return ParentGroup;
        }

        /// <summary>
        /// Drops the cache and raises the notice, so the next read of Items rebuilds it from the
        /// typed collections in the fixed order.
        /// </summary>
        public override void ResetItems()
        {
            _items = null;
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Fixed value 1 for every group, overriding the base-class Order.
        /// </summary>
        public override int Order
        {
            get
            {
                return 1;
            }
        }
        #endregion
        #endregion

    }
}
