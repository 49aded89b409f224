/*
 * Keeps one entry per property in a shared property-to-field dictionary. Convert records which
 * property and which dictionary this instance serves and makes sure the property has an entry;
 * ConvertBack later writes the chosen field name into that entry. The state lives on the instance,
 * so if one instance serves several bindings, ConvertBack writes under whichever property the
 * latest Convert saw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

namespace VO3.GIS.Converters
{
    /// <summary>
    /// This converter takes a PropertyInfo and a dictionary with a string key and string value,
    /// and stores the layer field name selected in the combo box for that property in the dictionary.
    /// </summary>
    public class LayerFieldsMappingConverter : IMultiValueConverter
    {
        private Dictionary<string, string> _mapping=null;
        public Dictionary<string, string> Mapping
        {
            get { return _mapping; }
        }
        public string PropertyName{get;set;}

       public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Fewer than two values, or values of other types, leave the earlier state
                // unchanged.
                if (values.Count() > 1 && values[0] is PropertyInfo && values[1] is Dictionary<string, string>)
                {
                    PropertyName=(values[0] as PropertyInfo).Name;
                    _mapping=values[1] as Dictionary<string, string>;
                    // An empty string marks a property with no field chosen yet; an existing
                    // choice is not overwritten.
                    if (!_mapping.ContainsKey(PropertyName)) _mapping.Add(PropertyName,string.Empty);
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
                // Nothing is written until a Convert has stored the dictionary, and a null
                // selection leaves the old entry as it was.
                if (_mapping != null && _mapping.ContainsKey(PropertyName) && value!=null)
                { 
                    _mapping[PropertyName] = value.ToString();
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
