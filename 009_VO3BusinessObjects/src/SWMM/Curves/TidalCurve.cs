/*
 * Holds a tidal curve as a list of hour/stage points and reads them from a split text record. The
 * constructor sets the "Tidal" type label. The list is created the first time it is read.
 * PopulateProperties appends one entry for each pair of numeric tokens and logs any parse failure.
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
    public class TidalCurve : BaseCurve
    {
        public TidalCurve()
        {
            _typeString = "Tidal";
        }

        [DataMember]
        private ObservableCollection<TidalCurveEntry> _collection;

        [Category("Parameter"), PropertyOrder(3)]
        [CollectionEditor("Tidal Curve Editor", DisplayChart=true, ChartTitle="Tidal Curve", ChartXAxis="HourOfDay", ChartYAxis="Stage", SortedColumnName="HourOfDay")]
        public ObservableCollection<TidalCurveEntry> Collection
        {
            get
            {
                // Creating the list on demand means code that reads Collection never needs its own
                // null check.
                if (_collection == null) { _collection = new ObservableCollection<TidalCurveEntry>(); }
                return _collection;
            }
            set
            {
                // Change tracking sees the previous list before the assignment replaces it.
                SetModified(this, "Collection", _collection, value);
                _collection = value;
                OnPropertyChanged("Collection");
            }
        }

        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // The loop stops one token before the end, so an odd token left over at the end is
                // never read. For example, with 5 tokens and a start of 2, only the pair (2,3) is
                // added.
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new TidalCurveEntry() { HourOfDay = Convert.ToDouble(parameters[i]), Stage = Convert.ToDouble(parameters[i + 1]) });
                }
            }
            catch (Exception ex)
            {
                // A token that does not convert ends parsing. Entries added before it remain, and
                // the exception is only logged.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
