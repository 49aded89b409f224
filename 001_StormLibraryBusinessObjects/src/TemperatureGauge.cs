/*
 * A temperature gauge in the storm library tree that owns monitored temperature records.
 * MonitoredTemperatures is the mapped child collection, and Items is an observable list built from
 * it on first read and then cached. Each add and remove method therefore updates both collections,
 * raises "Items" and refreshes ItemCollectionView. Removing the gauge itself is handled by its
 * parent Group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class TemperatureGauge : Gauge
    {     
        public TemperatureGauge() : this(null, false)
        {
        }
        /// <summary>
        /// Passes the existing gauge to the base constructor. Children are deep-copied only when
        /// copyChildren is true; otherwise the new set stays empty.
        /// </summary>
        public TemperatureGauge(TemperatureGauge ExistingTemperatureGauge, bool copyChildren)
            : base(ExistingTemperatureGauge)
        {
            MonitoredTemperatures = new HashSet<MonitoredTemperature>();
            if ((ExistingTemperatureGauge != null) && (copyChildren))
            {
                foreach (MonitoredTemperature monitoredTemperature in ExistingTemperatureGauge.MonitoredTemperatures)
                {
                    this.MonitoredTemperatures.Add(new MonitoredTemperature(monitoredTemperature));
                }
            }
        }
        #region Properties

        [Browsable(false)]
        public virtual ICollection<MonitoredTemperature> MonitoredTemperatures { get; set; }

        private ObservableCollection<StormLibraryItem> _items;
        /// <summary>
        /// Cached after the first read, so changes made only to MonitoredTemperatures later are not
        /// reflected here.
        /// </summary>
        public override ObservableCollection<StormLibraryItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach (MonitoredTemperature MTTmp in MonitoredTemperatures)
                    {
                        _items.Add(MTTmp);
                    }
                }
                return _items;
            }
        }

        public MonitoredTemperature AddMoniteredTemperature(MonitoredTemperature existingTmp)
        {
            // A null argument returns null and changes nothing.
            if (existingTmp == null)
                return null;

            // Copies the record so the caller's object stays detached, then saves the copy's time
            // series from its own DataCollection before attaching it.
            MonitoredTemperature tmp = new MonitoredTemperature(existingTmp);
            tmp.SaveTimeSeries(tmp.DataCollection);
            tmp.TemperatureGauge = this;
            Items.Add(tmp);
            MonitoredTemperatures.Add(tmp);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();

            // Only this import path adds the new record to the shared context's ImportedItems; the
            // AddNew overloads do not.
            StormLibrary.Singleton.DBContext.ImportedItems.Add(tmp);

            return tmp;
        }
        /// <summary>
        /// Attaches the given instance without copying or saving its time series; a null argument
        /// throws on the first assignment.
        /// </summary>
        public MonitoredTemperature AddNewMoniteredTemperature(MonitoredTemperature tmp)
        {
            tmp.TemperatureGauge = this;
            Items.Add(tmp);
            MonitoredTemperatures.Add(tmp);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return tmp;
        }

        public MonitoredTemperature AddNewMoniteredTemperature()
        {
            MonitoredTemperature monitoredTemperature = new MonitoredTemperature();
            monitoredTemperature.TemperatureGauge = this;
            Items.Add(monitoredTemperature);
            MonitoredTemperatures.Add(monitoredTemperature);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return monitoredTemperature;
        }

        public void RemoveMonitoredTemperature(MonitoredTemperature temp)
        {
            // The record is removed from the DB context before it is taken out of both
            // collections.
            StormLibrary.Singleton.DBContext.RemoveItem(temp);
            MonitoredTemperatures.Remove(temp);
            Items.Remove(temp);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Delegates to the parent group; a gauge without a group is not removed.
        /// </summary>
        public override void Remove()
        {
            if (this.Group != null)
            {
                this.Group.RemoveTemperatureGauge(this, true);
            }
        }

        /// <summary>
        /// Fixed rank 10, one below EvaporationGauge's 11.
        /// </summary>
        public override int Order
        {
            get { return 10; }
        }
        #endregion

        #region Method

        /// <summary>
        /// Produces the base summary, a header line and one line for each monitored temperature.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("-----------------Monitored Temperature-----------------");

            foreach (MonitoredTemperature mt in MonitoredTemperatures)
            {
                sb.AppendLine(mt.ToString());
            }

            return sb.ToString();
        }

        #endregion
    }
}
