/*
 * A gauge that owns groundwater level series. MonitoredGroundwaters is the stored child set. Items
 * is an observable list built from that set on first read and shown through ItemCollectionView.
 * Each add method sets the series' GroundwaterGauge link and then updates both collections and the
 * view. The remove method also drops the series from the shared database context.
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
    public class GroundwaterGauge : Gauge
    {
        #region constructors
        public GroundwaterGauge() : this(null, false) { }
        public GroundwaterGauge(GroundwaterGauge ExistingGroundwaterGauge, bool copyChildren) : base(ExistingGroundwaterGauge)
        {
            MonitoredGroundwaters = new HashSet<MonitoredGroundwater>();
            // Child series are copied only when copyChildren is true. Each copy goes through the
            // MonitoredGroundwater copy constructor rather than sharing the source's objects.
            if (ExistingGroundwaterGauge != null & copyChildren)
                foreach (var item in ExistingGroundwaterGauge.MonitoredGroundwaters)
                    MonitoredGroundwaters.Add(new MonitoredGroundwater(item));
        }
        #endregion
        #region object
        [Browsable(false)]
        public virtual ICollection<MonitoredGroundwater> MonitoredGroundwaters { get; set; }
        #endregion
        private ObservableCollection<StormLibraryItem> _items;
        public override ObservableCollection<StormLibraryItem> Items
        {
            get
            {
                // Items is built once from MonitoredGroundwaters. After that, both collections are
                // kept in step only by the add and remove methods below.
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach (var item in MonitoredGroundwaters)
                        _items.Add(item);
                }
                return _items;
            }
        }

        /// <summary>
        /// Used for importing. A null source gives null. Otherwise the copy's data is saved before
        /// it is linked and shown. Adding it to ImportedItems records it in the shared context.
        /// </summary>
        public MonitoredGroundwater AddMoniteredGroundwater(MonitoredGroundwater existingGw)
        {
            if (existingGw == null)
                return null;
            MonitoredGroundwater tmp = new MonitoredGroundwater(existingGw);
            tmp.SaveTimeSeries(tmp.DataCollection);
            tmp.GroundwaterGauge = this;
            Items.Add(tmp);
            MonitoredGroundwaters.Add(tmp);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            StormLibrary.Singleton.DBContext.ImportedItems.Add(tmp);
            return tmp;
        }

        /// <summary>
        /// Attaches an existing series as it is. Unlike the import path, it does not copy, save or
        /// record the series as imported.
        /// </summary>
        public MonitoredGroundwater AddNewMoniteredGroundwater(MonitoredGroundwater gw)
        {
            gw.GroundwaterGauge = this;
            Items.Add(gw);
            MonitoredGroundwaters.Add(gw);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return gw;
        }

        /// <summary>
        /// Creates an empty series through its parameterless constructor and attaches it to this
        /// gauge.
        /// </summary>
        public MonitoredGroundwater AddNewMoniteredGroundwater()
        {
            MonitoredGroundwater gw = new MonitoredGroundwater();
            gw.GroundwaterGauge = this;
            Items.Add(gw);
            MonitoredGroundwaters.Add(gw);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();

            return gw;
        }

        public void RemoveMonitoredGroundwater(MonitoredGroundwater gw)
        {
            // The series is dropped from the context before the collections, so storage and
            // display lose it in the same call.
            StormLibrary.Singleton.DBContext.RemoveItem(gw);
            MonitoredGroundwaters.Remove(gw);
            Items.Remove(gw);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
        }
        public override void Remove()
        {
            // The gauge removes itself through its parent group; with no group, nothing happens.
            if (Group != null)
                Group.RemoveGroundwaterGauge(this, true);
        }
        public override int Order
        {
            get
            {
                // Order places groundwater gauges at 12, just before flow gauges at 13.
                return 12;
            }
        }
        /// <summary>
        /// Produces the base gauge description, a separator line, then one line for each monitored
        /// groundwater series.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("-----------------Monitored Groundwaters-----------------");
            foreach (var item in MonitoredGroundwaters)
                sb.AppendLine(item.ToString());
            return sb.ToString();
        }
    }
}
