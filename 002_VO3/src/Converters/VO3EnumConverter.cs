/*
 * Supplies enum display text from the application's resource table by passing its resource manager
 * to the ResourceEnumConverter base. GISUnits uses it as its type converter.
 */
using System;
using VALRENO.Interface;
using VALRENO;
using VO3.BusinessObjects;
using VO3.GIS;
using VO3.Properties;
using System.Windows.Interop;
using VO3.Windows;
using VO3.Converters;
using ThirdParty.Logger;
using VO3.BusinessObjects.SWMM;
namespace VO3.Converters
{
    public class VO3EnumConverter : ResourceEnumConverter
    {
        public VO3EnumConverter(Type type)
            : base(type, Resources.ResourceManager)
        {
        }
    }
}
