using System;
using VALRENO;

namespace VO3.Wrapper
{
    /// <summary>
    /// The display text of an enum value in the form SWMM.cs calls it (value.ConvertToString()).
    /// </summary>
    internal static class EnumExtensions
    {
        public static string ConvertToString(this Enum value)
        {
            return ResourceEnumConverter.ConvertToString(value);
        }
    }
}
