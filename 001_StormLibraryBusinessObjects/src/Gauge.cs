/*
 * Abstract base for a located gauge that belongs to a Group and exposes child items for display.
 * Latitude, Longitude, Elevation and Group report a change through OnPropertyChanged only when the
 * new value differs from the stored one. The copy constructor takes the location from an existing
 * gauge, and the parameterless constructor passes null so nothing is copied. Subclasses supply
 * Items, and ItemCollectionView wraps them in a sorted view that is built on first read.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls.WpfPropertyGrid;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    abstract public class Gauge : StormLibraryItem
    {
        #region Fields and Properties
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


        private double? _latitude;
        [PropertyOrder(5)]
        public double? Latitude
        {
            set
            {
                // Nullable comparison: assigning null when the value is already null is a no-op,
                // while null to a number or back counts as a change.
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

        

        [NotMapped]
        [Browsable(false)]
        abstract public ObservableCollection<StormLibraryItem> Items { get; }

        /// <summary>
        /// The parent is the Group property itself, so a gauge outside any group returns null.
        /// </summary>
        public override Group getParentGroup()
        {
            return this.Group;
        }

        #endregion

        public Gauge()
            :this(null)
        {

        }

        public Gauge(Gauge ExistingGauge)
            : base(ExistingGauge)
        {
            // With no source gauge the coordinates stay null.
            if (ExistingGauge != null)
            {
                this.Latitude = ExistingGauge.Latitude;
                this.Longitude = ExistingGauge.Longitude;
                this.Elevation = ExistingGauge.Elevation;
            }
            
        }

        private ICollectionView _itemCollectionView;
        [NotMapped]
        [Browsable(false)]
        public ICollectionView ItemCollectionView
        { 
            get
            {
                // The view is created once around the collection Items returns at that moment and
                // is reused on every later read; it sorts with NaturalComparer through CustomSort.
                if (this._itemCollectionView == null)
                {
                    var collectionView = new ListCollectionView(Items);
                    collectionView.CustomSort = new NaturalComparer();
                    this._itemCollectionView = collectionView;
                }
                return this._itemCollectionView; 
            }
        }

    }
}
