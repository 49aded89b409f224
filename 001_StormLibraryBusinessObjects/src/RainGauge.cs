/*
 * A rain gauge with a location, a Group and two kinds of children: IDF groups from the base
 * collection and monitored storms. Items lazily merges both into one observable list. Each add or
 * remove method keeps MonitoredStorms and any built Items list in step, then reports "Items" and
 * refreshes ItemCollectionView. Constructors can copy the location and, on request, the storms of
 * another gauge. Clone builds a shallow copy or, for a proxy, a new gauge with only the basic
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows.Controls.WpfPropertyGrid;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class RainGauge : IDFGroupCollection
    {
        #region Fields and Properties
        
        private double? _latitude;
        [PropertyOrder(5)]
        public double? Latitude
        {
            set
            {
                if (_latitude == value)
                    return;
                _latitude = value;
                OnPropertyChanged("Latitude");
            }
            get
            {
                return _latitude;
            }
        }


        private double? _longitude;
        [PropertyOrder(6)]
        public double? Longitude
        {
            set
            {
                if (_longitude == value)
                    return;
                _longitude = value;
                OnPropertyChanged("Longitude");
            }
            get
            {
                return _longitude;
            }
        }


        private double? _elevation;
        [PropertyOrder(7)]
        public double? Elevation
        {
            set
            {
                if (_elevation == value)
                    return;
                _elevation = value;
                OnPropertyChanged("Elevation");
            }
            get
            {
                return _elevation;
            }
        }

        [Browsable(false)]
        public long? GroupId { get; set; }

        private Group _group;
        [Browsable(false)]
        public virtual Group Group 
        {
            get
            {
                return _group;
            }
            set
            {
                if (_group == value)
                    return;
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        /// <summary>
        /// Set to an empty HashSet by the constructor, so storms have no guaranteed order.
        /// </summary>
        [Browsable(false)]
        public virtual ICollection<MonitoredStorm> MonitoredStorms { get; set; }


        private ObservableCollection<StormLibraryItem> _items;
        override public ObservableCollection<StormLibraryItem> Items
        {
            get
            {
                // Built once, IDF groups first and then storms; later changes to either source
                // show up only through the add and remove methods or after ResetItems.
                if (_items == null)
                {
                    _items = new ObservableCollection<StormLibraryItem>();
                    foreach (IDFGroup idfGroup in IDFGroups)
                    {
                        _items.Add(idfGroup);
                    }

                    foreach (MonitoredStorm monitoredStorm in MonitoredStorms)
                    {
                        _items.Add(monitoredStorm);
                    }
                }
                return _items;
            }
        }

        #endregion

        #region Methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Header line: the base text, then the coordinates joined by underscores, with a null
            // coordinate left empty; for example, base text X with no elevation gives
            // X_43.6_-79.4_.
            sb.AppendLine(string.Format("{0}_{1}_{2}_{3}", base.ToString(), this.Latitude, this.Longitude, this.Elevation));

            sb.AppendLine("-----------------IDFs-----------------");
            foreach (IDFGroup idfGroup in IDFGroups)
            {
                sb.AppendLine(idfGroup.ToString());
            }

            sb.AppendLine("-----------------Monitored Storm-----------------");
            foreach (MonitoredStorm monitoredStorm in MonitoredStorms)
            {
                sb.AppendLine(monitoredStorm.ToString());
            }

            return sb.ToString();
        }

        public override Group getParentGroup()
        {
            return this.Group;
        }

        public override void ResetItems()
        {
             // Dropping the cache makes the next read of Items rebuild it from IDFGroups and
             // MonitoredStorms.
             _items = null;
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }

        #region Monitored Storm
        public MonitoredStorm AddMoniteredStorm(MonitoredStorm existingStorm)
        {
            if (existingStorm == null)
                return null;

            // The storm passed in is copied, not attached, and the copy's readings are saved
            // before it is linked to this gauge and listed in ImportedItems.
            MonitoredStorm storm = new MonitoredStorm(existingStorm);
            storm.SaveTimeSeries(storm.DataCollection);
            storm.RainGauge = this;
            // Items is read before MonitoredStorms gains the storm: if this read builds the list,
            // it does not yet contain the storm, so the Add does not duplicate it.
            this.Items.Add(storm);
            this.MonitoredStorms.Add(storm);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();

            StormLibrary.Singleton.DBContext.ImportedItems.Add(storm);
            
            return storm;
        }

        /// <summary>
        /// Adds to _items only when it has been built; otherwise the next read of Items picks
        /// the storm up from MonitoredStorms.
        /// </summary>
        public MonitoredStorm AddNewMoniteredStorm(MonitoredStorm storm)
        {
            
            // The caller's instance is attached as is, with no copy, no save and no entry in
            // ImportedItems.
            storm.RainGauge = this;
            this.MonitoredStorms.Add(storm);
            if (this._items != null)
                this._items.Add(storm);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();

            return storm;
        }

        public MonitoredStorm AddNewMoniteredStorm()
        {
            // Creates a blank storm and attaches it the same way as the overload above.
            MonitoredStorm storm = new MonitoredStorm();
            storm.RainGauge = this;
            this.MonitoredStorms.Add(storm);
            if (this._items != null)
                this._items.Add(storm);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();

            return storm;
        }

        public override void Remove()
        {
            // A gauge outside any group has nothing to detach from, so Remove does nothing.
            if(this.Group != null)
                this.Group.RemoveRainGauge(this, true);
        }

        public void RemoveMoniteredStorm(MonitoredStorm storm)
        {
            // The storm leaves the database context first, then both in-memory lists; _items is
            // touched only if it has been built.
            StormLibrary.Singleton.DBContext.RemoveItem(storm);
            this.MonitoredStorms.Remove(storm);
            if (this._items != null)
                this._items.Remove(storm);
            OnPropertyChanged("Items");
            this.ItemCollectionView.Refresh();
        }
        #endregion

        #region Clone
        public RainGauge Clone()
        {
            // A proxy gets a new gauge carrying only name, description and location; otherwise
            // MemberwiseClone gives a shallow copy that shares its collections and cached lists
            // with this gauge.
            if (IsProxy(this))
                return new RainGauge()
                {
                    Name = this.Name,
                    Description = this.Description,
                    Latitude = this.Latitude,
                    Longitude = this.Longitude,
                    Elevation = this.Elevation
                };

            return this.MemberwiseClone() as RainGauge;
        }

        #endregion

        #endregion

        #region override properties
        
        override public int Order
        {
            get
            {
                return 2;
            }
        }


        #endregion

        public RainGauge()
            : this(null, false)
        {

        }

        public RainGauge(RainGauge ExistingRainGauge, bool copyChildren)
            : base(ExistingRainGauge, copyChildren)
        {
            // MonitoredStorms always starts as a fresh set; with copyChildren, each source storm
            // is added as a new MonitoredStorm made by its copy constructor.
            this.MonitoredStorms = new HashSet<MonitoredStorm>();

            if (ExistingRainGauge != null)
            {
                this.Latitude = ExistingRainGauge.Latitude;
                this.Longitude = ExistingRainGauge.Longitude;
                this.Elevation = ExistingRainGauge.Elevation;

                if (copyChildren)
                {
                    foreach (MonitoredStorm storm in ExistingRainGauge.MonitoredStorms)
                    {
                        MonitoredStorms.Add(new MonitoredStorm(storm));
                    }
                }
            }
        }
    }
}
