/*
 * An evaporation gauge in the storm library tree that owns a set of monitored evaporation records.
 * MonitoredEvaporations is the mapped child collection. Items is an observable list built from it
 * on first read and then cached, so each add and remove method updates both collections, raises
 * "Items" and refreshes ItemCollectionView to keep the view in step. Removing the gauge itself
 * goes through its parent Group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using VO3.BusinessObjects.Data;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using System.Windows.Controls.WpfPropertyGrid;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class EvaporationGauge : Gauge
    {
        private int? _dataType;

        public EvaporationGauge() : this(null, false)
        {
        }
        /// <summary>
        /// Passes the existing gauge to the base constructor. Child records are deep-copied through
        /// their own copy constructor only when copyChildren is true; otherwise the new gauge
        /// starts with an empty set.
        /// </summary>
        public EvaporationGauge(EvaporationGauge ExistingEvaporationGauge, bool copyChildren)
            : base(ExistingEvaporationGauge)
        {
            MonitoredEvaporations = new HashSet<MonitoredEvaporation>();
            if ((ExistingEvaporationGauge != null) && (copyChildren))
            {
                foreach (MonitoredEvaporation monitoredEvaporation in ExistingEvaporationGauge.MonitoredEvaporations)
                {
                    this.MonitoredEvaporations.Add(new MonitoredEvaporation(monitoredEvaporation));
                }
            }
        }
        #region Properties

        [Browsable(false)]
        public int? DataType
        {
            get { return _dataType; }
            set
            {
                // An unchanged value returns early, so no change notification is raised.
                if (_dataType == value)
                    return;

                _dataType = value;
                OnPropertyChanged("DataType");
            }
        }

        /// <summary>
        /// Evaporation Type
        /// </summary>

        [NotMapped]
        [PropertyOrder(8)]
        [DisplayName("Type")]
        [Description("Type of Evaporation Data. It could be Lake Evaporation, Pan Evaporation and Caculated Potential Evapotranspiration (PET).")]
        public EvaporationType EvaporationType
        {
            get
            {
                // Stored values outside the Lake to Potential range, or null, read back as
                // Potential.
                if (DataType.HasValue && DataType.Value >= Convert.ToInt32(EvaporationType.Lake) && DataType.Value <= Convert.ToInt32(EvaporationType.Potential))
                {
                    return (EvaporationType)(DataType);
                }
                else
                {                    
                    return EvaporationType.Potential;
                } 
            }
            set
            {
                // The enum is stored as its integer in DataType, and the getter casts it back.
                DataType = Convert.ToInt32(value);
            }
        }


        [Browsable(false)]
        public virtual ICollection<MonitoredEvaporation> MonitoredEvaporations { get; set; }

        private ObservableCollection<StormLibraryItem> _items;
        /// <summary>
        /// Built once from MonitoredEvaporations and cached, so later changes made to
        /// MonitoredEvaporations alone do not appear here.
        /// </summary>
        public override ObservableCollection<StormLibraryItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach (var ET in MonitoredEvaporations)
                    {
                        _items.Add(ET);
                    }
                }
                return _items;
            }
        }

        /// <summary>
        /// Add Monitored Evaporation
        /// </summary>
        /// <param name="existingEvap"></param>
        /// <returns></returns>
        public MonitoredEvaporation AddMoniteredEvaporation(MonitoredEvaporation existingEvap)
        {
            // A null argument returns null with no side effects.
            if (existingEvap == null)
                return null;

            // Works on a copy, so the caller's object stays detached; the copy's time series is
            // saved from its own DataCollection before it is attached to this gauge.
            MonitoredEvaporation evap = new MonitoredEvaporation(existingEvap);
            evap.SaveTimeSeries(evap.DataCollection);
            evap.EvaporationGauge = this;
            Items.Add(evap);
            MonitoredEvaporations.Add(evap);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();

            // Of the three add methods, only this import path registers the new record in the
            // shared context's ImportedItems.
            StormLibrary.Singleton.DBContext.ImportedItems.Add(evap);

            return evap;
        }

       
        /// <summary>
        /// Attaches the caller's instance as is, with no copy, no time-series save and no
        /// ImportedItems entry; a null argument throws on the first assignment.
        /// </summary>
        public MonitoredEvaporation AddNewMoniteredEvaporation(MonitoredEvaporation evap)
        {
            evap.EvaporationGauge = this;
            Items.Add(evap);
            MonitoredEvaporations.Add(evap);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return evap;
        }

        public MonitoredEvaporation AddNewMoniteredEvaporation()
        {
            MonitoredEvaporation monitoredET = new MonitoredEvaporation();
            monitoredET.EvaporationGauge = this;
            Items.Add(monitoredET);
            MonitoredEvaporations.Add(monitoredET);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
            return monitoredET;
        }

        public void RemoveMonitoredEvaporation(MonitoredEvaporation evap)
        {
            // The record is removed from the shared DB context first, then from both collections.
            StormLibrary.Singleton.DBContext.RemoveItem(evap);
            MonitoredEvaporations.Remove(evap);
            Items.Remove(evap);
            OnPropertyChanged("Items");
            ItemCollectionView.Refresh();
        }

        /// <summary>
        /// Removal is delegated to the parent group, and a gauge with no group is left untouched.
        /// </summary>
        public override void Remove()
        {
            if (this.Group != null)
            {
                this.Group.RemoveEvaporationGauge(this, true);
            }
        }

        /// <summary>
        /// Fixed rank 11; TemperatureGauge returns 10 and WaterQuality returns 15.
        /// </summary>
        public override int Order
        {
            get
            {
                return 11;
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Output is the base summary, a header line, and then one line for each monitored
        /// evaporation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.ToString());
            sb.AppendLine("-----------------Monitored Evaporations-----------------");

            foreach (MonitoredEvaporation evap in MonitoredEvaporations)
            {
                sb.AppendLine(evap.ToString());
            }

            return sb.ToString();
        }

        #endregion
    }
}
