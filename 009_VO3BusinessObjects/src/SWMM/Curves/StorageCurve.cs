/*
 * Holds a storage curve as a list of depth/area points that the property grid shows as a chart
 * sorted by depth. The constructor sets the "Storage" type label. PopulateProperties parses
 * consecutive token pairs into entries. The Collection getter creates the list whenever the field
 * is null.
 */
using VALRENO;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using VO3.BusinessObjects;
using VO3.BusinessObjects.CustomEditors;

namespace VO3.BusinessObjects.SWMM.Curves
{
    [DataContract]
    public class StorageCurve : BaseCurve
    {
        public StorageCurve()
        {
            _typeString = "Storage";
        }

        [DataMember]
        private ObservableCollection<StorageCurveEntry> _collection;

        [Category("Parameter"), PropertyOrder(3)]
        [CollectionEditor("Storage Curve Editor", DisplayChart=true, ChartTitle="Storage Curve", ChartXAxis="Depth", ChartYAxis="Area", SortedColumnName="Depth")]
        public ObservableCollection<StorageCurveEntry> Collection
        {
            get
            {
                // Creating the list lazily means the list returned is never null, even after the
                // setter was given null.
                if (_collection == null) { _collection = new ObservableCollection<StorageCurveEntry>(); }
                return _collection;
            }
            set
            {
                // SetModified is called while the field still holds the old list, since it
                // compares the old and new values.
                SetModified(this, "Collection", _collection, value);
                _collection = value;
                OnPropertyChanged("Collection");
            }
        }

        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // For example, tokens ["A","B","0","10","2","40"] with start 2 give the points
                // (0,10) and (2,40).
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new StorageCurveEntry() { Depth = Convert.ToDouble(parameters[i]), Area = Convert.ToDouble(parameters[i + 1]) });
                }
            }
            catch (Exception ex)
            {
                // A failed conversion leaves a partial list and is only logged.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
