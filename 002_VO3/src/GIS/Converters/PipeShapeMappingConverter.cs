using System;
using System.Collections.Generic;
using System.Windows.Data;
using VO3.BusinessObjects.SWMM;

namespace VO3.GIS.Converters
{
    public class PipeShapeMappingConverter : IMultiValueConverter
    {
        /// <summary>
        /// The dictionary maps a layer name to a shape; it is shared with the caller, so writes
        /// here change the caller's data.
        /// </summary>
        private Dictionary<string, PipeShape> _mapping = null;
        public Dictionary<string, PipeShape> Mapping
        {
            get { return _mapping; }
        }

        public PipeShape Shape { get; set; }
                
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A values array with fewer than two items throws and is logged, and the earlier
                // state is kept.
                if (values[0] != null && values[1] != null)
                {
                    // Throws if the first value is not a PipeShape, leaving Shape unchanged while
                    // the mapping may already be stale.
                    Shape = (PipeShape)values[0];
                    _mapping = values[1] as Dictionary<string, PipeShape>;
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // With no prior Convert, _mapping is null and its first use throws; the error is
                // logged and nothing is written.
                if (value != null)
                {
                    // The name chosen for the shape replaces the one it had, as the name
                    // converter shows one name for each shape.
                    foreach (string str in new List<string>(_mapping.Keys))
                    {
                        if (_mapping[str] == Shape) _mapping.Remove(str);
                    }
                    if (_mapping.ContainsKey(value.ToString()))
                    {
                        _mapping[value.ToString()] = Shape;
                    }
                    else
                    {
                        _mapping.Add(value.ToString(), Shape);
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return null;

        }
    }
}
