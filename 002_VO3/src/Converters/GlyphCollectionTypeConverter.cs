using System;
using System.Windows.Data;
using VO3.BusinessObjects;

namespace VO3.Converters
{
	/// <summary>
	/// GlyphCollectionTypeConverter used to check the type
	/// </summary>
	public class GlyphCollectionTypeConverter : IValueConverter
    {
        /// <summary>
        /// Converts the GlyphType
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The type param</param>
        /// <param name="parameter">The parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns the object</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListCollectionView collectionView = null;
            try
            {
                // The parameter must be a type name that Type.GetType can resolve, normally
                // assembly-qualified; otherwise it returns null and no view is built.
                Type glyphType = Type.GetType(parameter.ToString());
                Scenario scenario = value as Scenario;
                if (scenario != null && glyphType != null)
                {
                    // A new view is made on every call; it wraps scenario.Glyphs and follows its
                    // changes.
                    collectionView = new ListCollectionView(scenario.Glyphs);
                    // Keeps glyphs of the given type or any subtype.
                    collectionView.Filter = new Predicate<object>((item) => { return glyphType.IsAssignableFrom(item.GetType()); });
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return collectionView;
        }

        /// <summary>
        /// Converts the back
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The type param</param>
        /// <param name="parameter">The parameter object param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>Returns not implemented</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
