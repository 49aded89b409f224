/*
 * Holds a rating curve as a list of head/outflow points and fills it from a record already split
 * into text tokens. The constructor fixes the curve type label. The list is created the first time
 * it is read. Each setter passes the old and new value to SetModified before it stores the value
 * and raises a change notice. The curve also carries a flag that marks it as system created.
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
    public class RatingCurve : BaseCurve
    {
        public RatingCurve()
        {
            _typeString = "Rating";
        }

        [DataMember]
        private ObservableCollection<RatingCurveEntry> _collection;

        [Category("Parameter"), PropertyOrder(3)]
        [CollectionEditor("Rating Curve Editor", DisplayChart=true, ChartTitle="Rating Curve", ChartXAxis="Head", ChartYAxis="Outflow", SortedColumnName="Head")]
        public ObservableCollection<RatingCurveEntry> Collection
        {
            get
            {
                // The list is created on first read, so PopulateProperties and the editor never
                // get null, even when the field was never assigned or was set to null.
                if (_collection == null) { _collection = new ObservableCollection<RatingCurveEntry>(); }
                return _collection;
            }
            set
            {
                // SetModified receives the old value here, so it has to run before the field is
                // overwritten.
                SetModified(this, "Collection", _collection, value);
                _collection = value;
                OnPropertyChanged("Collection");
            }
        }
        
        [DataMember]
        private bool _isSystemCreated;

        [Category("Parameter"), DisplayName("System Created"), PropertyOrder(3)]
        public bool IsSystemCreated
        {
            get { return _isSystemCreated; }

            set
            {
                // This setter passes only the old and new values to SetModified, without the owner
                // or the property name.
                SetModified(_isSystemCreated, value);
                _isSystemCreated = value;
                OnPropertyChanged("IsSystemCreated");
            }
        }

        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // Tokens are read in pairs starting at startOfValueIndex, and a last token without
                // a partner is dropped. For example, with 7 tokens and a start of 2, pairs (2,3)
                // and (4,5) are added and token 6 is skipped.
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new RatingCurveEntry() { Head = Convert.ToDouble(parameters[i]), Outflow = Convert.ToDouble(parameters[i + 1]) });
                }
            }
            catch (Exception ex)
            {
                // A token that does not parse as a number ends the loop. Pairs added before it
                // stay in the list, and the error is only logged.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
