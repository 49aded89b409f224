using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace VALRENO
{
    /// <summary>
    /// Converts enum values to the display texts held in a resource manager under
    /// "&lt;enum type name&gt;_&lt;value name&gt;", and back. A value with no such resource shows its own name.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        #region Private Members

        private readonly ResourceManager _resourceManager;

        #endregion

        public ResourceEnumConverter(Type type, ResourceManager resourceManager)
            : base(type)
        {
            _resourceManager = resourceManager;
        }

        #region Public Methods

        /// <summary>
        /// The display text of a value, through the converter its enum type names.
        /// </summary>
        public static string ConvertToString(Enum value)
        {
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
        }

        /// <summary>
        /// Each value of an enum type with its display text.
        /// </summary>
        public static List<KeyValuePair<Enum, string>> GetValues(Type enumType)
        {
            List<KeyValuePair<Enum, string>> values = new List<KeyValuePair<Enum, string>>();

            foreach (Enum value in Enum.GetValues(enumType))
            {
                values.Add(new KeyValuePair<Enum, string>(value, ConvertToString(value)));
            }

            return values;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                return GetText(value, culture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;

            if (text != null)
            {
                foreach (object enumValue in Enum.GetValues(EnumType))
                {
                    if (GetText(enumValue, culture) == text)
                    {
                        return enumValue;
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        #endregion

        #region Private Methods

        private string GetText(object value, CultureInfo culture)
        {
            string text = null;

            try
            {
                text = _resourceManager.GetString(EnumType.Name + "_" + value, culture);
            }
            catch (MissingManifestResourceException)
            {
            }

            return text ?? value.ToString();
        }

        #endregion
    }
}
