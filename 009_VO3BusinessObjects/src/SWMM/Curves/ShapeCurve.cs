/*
 * Holds a shape curve as a list of relative depth/width points and builds that list from a
 * tokenised text record. The constructor sets the "Shape" type label. The property getter creates
 * the list on first access, and PopulateProperties appends parsed pairs through it. The setter
 * reports a change before it swaps in the new list.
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
    public class ShapeCurve : BaseCurve
    {
        public ShapeCurve()
        {
            _typeString = "Shape";
        }

        [DataMember]
        private ObservableCollection<ShapeCurveEntry> _collection;

        [Category("Parameter"), PropertyOrder(3)]
        [CollectionEditor("Shape Curve Editor", DisplayChart=true, ChartTitle="Shape Curve", ChartXAxis="DepthOverFullDepth", ChartYAxis="WidthOverFullDepth", SortedColumnName="DepthOverFullDepth")]
        public ObservableCollection<ShapeCurveEntry> Collection
        {
            get
            {
                // Creating the list on first access keeps the Add calls in PopulateProperties from
                // failing on a null list.
                if (_collection == null) { _collection = new ObservableCollection<ShapeCurveEntry>(); }
                return _collection;
            }
            set
            {
                // The old list is passed to SetModified before the field is replaced.
                SetModified(this, "Collection", _collection, value);
                _collection = value;
                OnPropertyChanged("Collection");
            }
        }

        public override void PopulateProperties(string[] parameters, int startOfValueIndex)
        {
            try
            {
                // Each pass reads one depth ratio and one width ratio. A trailing odd token is
                // ignored, and points are appended to any that are already present.
                for (int i = startOfValueIndex; i < parameters.Length - 1; i += 2)
                {
                    Collection.Add(new ShapeCurveEntry() { DepthOverFullDepth = Convert.ToDouble(parameters[i]), WidthOverFullDepth = Convert.ToDouble(parameters[i + 1]) });
                }
            }
            catch (Exception ex)
            {
                // A bad number or a null array is only logged, and any points already added are
                // kept.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
        }
    }
}
