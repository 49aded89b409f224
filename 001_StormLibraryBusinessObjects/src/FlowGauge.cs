/*
 * A gauge that owns the monitored flow series for one location. MonitoredFlows is the stored child
 * set. Items is an observable copy of that set, built on first read, for display. The Add methods
 * set the flow's parent link, put the flow in both collections and refresh the collection view.
 * The Remove method takes a flow out of the shared database context and out of both collections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SQLite;
using System.Collections.ObjectModel;
using VO3.BusinessObjects;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class FlowGauge : Gauge
    {
        #region constructors
        public FlowGauge() : this(null, false) { }
        public FlowGauge(FlowGauge ExistingFlowGauge, bool copyChildren) : base(ExistingFlowGauge)
        {
            MonitoredFlows = new HashSet<MonitoredFlow>();
            // Children are copied only when copyChildren is true. Each copy goes through the
            // MonitoredFlow copy constructor and so gets its own Id and its own data rows.
            if (ExistingFlowGauge != null & copyChildren)
                foreach (var item in ExistingFlowGauge.MonitoredFlows)
                    MonitoredFlows.Add(new MonitoredFlow(item));
        }
        #endregion
        #region object
        [Browsable(false)]
        public virtual ICollection<MonitoredFlow> MonitoredFlows { get; set; }
        #endregion
        private ObservableCollection<StormLibraryItem> _items;
        public override ObservableCollection<StormLibraryItem> Items
        {
            get
            {
                // Items is filled from MonitoredFlows only once. After that it changes only
                // through the Add and Remove methods here, so changing MonitoredFlows directly
                // leaves Items out of step.
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach (var item in MonitoredFlows)
                        _items.Add(item);
                }
                return _items;
            }
        }

        /// <summary>
        /// Used for importing. A null source gives null. Otherwise the source is copied, the copy's
        /// data is saved, the copy is linked to this gauge and it is recorded in ImportedItems.
        /// </summary>
        public MonitoredFlow AddMonitoredFlow(MonitoredFlow existingFlow)
        {
            if (existingFlow == null)
                return null;
            MonitoredFlow flow = new MonitoredFlow(existingFlow);
            // The copy is saved before it is linked to the gauge or shown.
            flow.SaveTimeSeries(flow.DataCollection);
            flow.FlowGauge = this;
            Items.Add(flow);
            MonitoredFlows.Add(flow);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            StormLibrary.Singleton.DBContext.ImportedItems.Add(flow);
            return flow;
        }

        /// <summary>
        /// Attaches the given flow as it is: it is not copied, saved or recorded as imported.
        /// </summary>
        public MonitoredFlow AddNewFlow(MonitoredFlow flow)
        {
            flow.FlowGauge = this;
            Items.Add(flow);
            MonitoredFlows.Add(flow);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return flow;
        }

        public MonitoredFlow AddNewFlow()
        {
            MonitoredFlow flow = new MonitoredFlow();
            flow.FlowGauge = this;
            Items.Add(flow);
            MonitoredFlows.Add(flow);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return flow;
        }

        public void RemoveMonitoredFlow(MonitoredFlow temp)
        {
            // The flow leaves the database context first and then both collections, so it vanishes
            // from storage and from the view together.
            StormLibrary.Singleton.DBContext.RemoveItem(temp);
            MonitoredFlows.Remove(temp);
            Items.Remove(temp);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
        }
        public override void Remove()
        {
            // Removing the gauge goes through its group; a gauge without a group is left
            // unchanged.
            if (Group != null)
                Group.RemoveFlowGauge(this, true);
        }
        public override int Order
        {
            get
            {
                // Order places flow gauges at 13.
                return 13;
            }
        }
        /// <summary>
        /// The text is the base gauge description, a separator line, then one line per monitored
        /// flow.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("-----------------Monitored Temperature-----------------");
            foreach (var item in MonitoredFlows)
                sb.AppendLine(item.ToString());
            return sb.ToString();
        }
    }
}
