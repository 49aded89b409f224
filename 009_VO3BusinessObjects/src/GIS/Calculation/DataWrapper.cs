/*
 * Holds a list of values, each paired with a weight and an external weight; the wrapper starts
 * with an empty list so items can be added at once.
 */
using System.Collections.ObjectModel;

namespace VO3.BusinessObjects.GIS.Calculation
{
    public class DataWrapper
    {
        public ObservableCollection<DataWeightPairs> Data { get; set; }
        public DataWrapper()
        {
            Data = new ObservableCollection<DataWeightPairs>();
        }
    }

    public class DataWeightPairs
    {
        public dynamic Value { get; set; }
        public decimal Weight { get; set; }
        public decimal ExternalWeight { get; set; }
        public DataWeightPairs(dynamic data, decimal weight, decimal externalWeight)
        {
            Value = data;
            Weight = weight;
            ExternalWeight = externalWeight;
        }
    }
}
