/*
 * Groups named time series under one persisted id and name. The collection is created on demand,
 * and the string indexer checks that the group and every series in it have names. TimeSeriesGlyph
 * adds only property grid metadata to the series name.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using VALRENO;
using VO3.BusinessObjects.Interfaces;
using System.Runtime.Serialization;
using VO3.BusinessObjects.SWMM;
using System.ComponentModel;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects
{
    /// <summary>
    /// Class containing multiple time series
    /// </summary>
    [DataContract]
    public class TimeSeriesGroup : VALRENOObject
    {
        /// <summary>
        /// Generated by the constructor; deserialization restores the stored value instead.
        /// </summary>
        [DataMember]
        protected Guid _id;
        [DataMember]
        private string _name;
        [DataMember]
        private ObservableCollection<TimeSeriesGlyph> _timeSeriesCollection;

        /// <summary>
        /// Gets or sets id
        /// </summary>
        public virtual Guid Id
        {
            get { return _id; }
            set {
                if (_id == value) { return; }
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set {
                if (_name == value) { return; }
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// List of time series
        /// </summary>
        public ObservableCollection<TimeSeriesGlyph> TimeSeriesCollection
        {
            get
            {
                // Lazy creation covers both a new group and deserialized data that lack the
                // collection.
                if (_timeSeriesCollection == null) {
                    _timeSeriesCollection = new ObservableCollection<TimeSeriesGlyph>();
                }
                return _timeSeriesCollection;
            }
            set
            {
                // This SetModified overload receives the owner and property name together with the
                // old and new collections.
                SetModified(this, "TimeSeriesCollection", _timeSeriesCollection, value);
                _timeSeriesCollection = value;
                OnPropertyChanged("TimeSeriesCollection");
            }
        }

        public TimeSeriesGroup()
        {
            _id = Guid.NewGuid();
        }

        [Browsable(false)]
        public override string this[string columnName]
        {
            get
            {
                string error = string.Empty;

                // An empty group name returns at once, so series names are not checked until the
                // group has a name.
                if (string.IsNullOrEmpty(columnName) || columnName == "Name") {
                    if (string.IsNullOrEmpty(Name)) {
                        error += Properties.Resources.SCENARIO_E_NAME + Environment.NewLine;
                        // This early result keeps its trailing newline, and so does the one at the
                        // end.
                        return error;
                    }
                }

                if (string.IsNullOrEmpty(columnName) || columnName == "TimeSeriesCollection") {
                    // A single series with a null, empty or whitespace name adds one message,
                    // however many series lack names.
                    if (TimeSeriesCollection.Count(item => string.IsNullOrWhiteSpace(item.Name)) > 0) {
                        error += Properties.Resources.TIMESERIESGROUP_E_NHYDREQUIRED + Environment.NewLine;
                    }
                }

                return error;
            }
        }
    }

    /// <summary>
    /// Class containing one singe time series
    /// </summary>
    [DataContract]
    [DisplayName("")]
    public class TimeSeriesGlyph : TimeSeries
    {
        /// <summary>
        /// Overridden only to carry the NHYD label, category and grid order; reads and writes go
        /// straight to the base name.
        /// </summary>
        [DisplayName("NHYD")]
        [Description("NHYD of command")]
        [Category("Parameter")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(1)]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }
    }
}
