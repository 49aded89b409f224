/*
 * Builds the list of properties a label editor may offer for the selected glyphs: NAME and NHYD
 * from Glyph, then the public properties of a simulation summary type chosen by the active project
 * type and, in continuous projects, by the kinds of glyphs selected. When one glyph is selected,
 * properties already on its label are left out; with several selected, none are excluded. It reads
 * the shared Project.ActiveProject and Scenario.ActiveScenario, so both must be set before
 * conversion. Any exception is logged and whatever was gathered so far is returned.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.COtthymo.HydroGraph;
using VO3.BusinessObjects.COtthymo.LID;
using VO3.BusinessObjects.COtthymo.Operation;
using VO3.BusinessObjects.COtthymo.Route;
using VO3.BusinessObjects.Otthymo;
using VO3.BusinessObjects.Qualhymo;

namespace VO3.Converters
{
    /// <summary>
    /// Converter Label Editor Available Properties
    /// </summary>
    public class LabelEditorAvailablePropertiesConverter : IValueConverter
    {
        /// <summary>
        /// Convert the input
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The target type param</param>
        /// <param name="parameter">the parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>returns the result</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Type proType;
            PropertyInfo[] properties = null;
            ObservableCollection<PropertyInfo> availableProperties = new ObservableCollection<PropertyInfo>();
            try
            {
                // A value that is not a Glyph array gives null, and then neither loop adds
                // anything, so the result is empty; an empty array throws at selectedGlyphs[0],
                // which is caught and also yields an empty list.
                Glyph[] selectedGlyphs = value as Glyph[];
                proType = typeof(Glyph);
                properties = proType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var property in properties)
                {
                    // Only NAME and NHYD are taken from Glyph itself, matched without regard to
                    // case.
                    if ((String.Equals(property.Name, "NAME", StringComparison.InvariantCultureIgnoreCase)
                        || String.Equals(property.Name, "NHYD", StringComparison.InvariantCultureIgnoreCase))
                        && selectedGlyphs != null && (selectedGlyphs.Length > 1 || selectedGlyphs[0].Label.Properties.Contains(property.Name) == false))
                    {
                        availableProperties.Add(property);
                    }
                }

                switch (Project.ActiveProject.Type)
                {
                    case ProjectType.Otthymo:
                        proType = typeof(SimulationSummaryOtthymo);
                        break;
                    case ProjectType.ContinuousOtthymo:
                        // The first selected glyph of a hydrograph, route or junction type picks
                        // the continuous summary, and the first of an LID-style type picks the
                        // water quality summary; break leaves only this foreach, and glyphs of
                        // other types before it are skipped.
                        foreach (Glyph selectedGlyph in Scenario.ActiveScenario.SelectedGlyphs)
                        {
                            if (selectedGlyph is NasHyd || selectedGlyph is StandHyd || selectedGlyph is RouteReservoir || selectedGlyph is AddHyd || selectedGlyph is Junction)
                            {
                                proType = typeof(SimulationSummaryContinuousOtthymo);
                                break;
                            }
                            if (selectedGlyph is SoakawayPit || selectedGlyph is Pavement || selectedGlyph is EnhancedSwale || selectedGlyph is RainGarden || selectedGlyph is Chamber || selectedGlyph is Bioretention)
                            {
                                proType = typeof(WaterQualitySimulationSummaryContinuousOtthymo);
                                break;
                            }
                        }
                        // Still holding Glyph here means no selected glyph matched either group,
                        // so the list returned holds at most NAME and NHYD.
                        if (proType.Equals(typeof(Glyph)))
                        {
                            return availableProperties;
                        }
                        break;
                    case ProjectType.Qualhymo:
                        proType = typeof(SimulationSummaryQualhymo);
                        break;
                    case ProjectType.MassDevelopment:
                        proType = typeof(SimulationSummary);
                        break;

                    default:
                        break;
                }
                // Get the Internal Props of Glyph & SimSummary
                properties = proType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                // Counts selected glyphs of the Otthymo LID type; when every selected glyph is
                // one, which also holds when none are selected since 0 equals 0, TSSC, TPPC, TSSL
                // and TPPL are dropped.
                int lidCount = 0;
                foreach (var glyph in Scenario.ActiveScenario.SelectedGlyphs)
                {
                    lidCount += (glyph is VO3.BusinessObjects.Otthymo.LID.LID ? 1 : 0);
                }
                if (Scenario.ActiveScenario.SelectedGlyphs.Count == lidCount)
                {
                    // Exclude TSSC, TPPC, TSSL, TPPL
                    properties = properties.Where(prop => prop.Name != "TSSC" && prop.Name != "TPPC" && prop.Name != "TSSL" && prop.Name != "TPPL").ToArray();

                    var size = properties.Length;
                    // In Otthymo projects the properties declared directly on
                    // WaterQualitySimulationSummaryOtthymo are then appended after the kept ones,
                    // by growing the array and copying into its new tail starting at index size.
                    if (Project.ActiveProject.Type == ProjectType.Otthymo)
                    {
                        // Get the properties belongs to WaterQualitySimulationSummary & LID unhandle properties TSSC, TPPC, TSSL, TPPL
                        var lidProps = typeof(WaterQualitySimulationSummaryOtthymo).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                        // Resize
                        Array.Resize(ref properties, properties.Length + lidProps.Length);
                        lidProps.CopyTo(properties, size);
                    }
                }


                foreach (PropertyInfo property in properties)
                {
                    // A property with no Browsable attribute counts as browsable; inherited
                    // attributes are searched too.
                    var browsable = property.GetCustomAttributes(typeof(BrowsableAttribute), true);
                    if (browsable.Length == 0 || ((BrowsableAttribute)browsable[0]).Browsable)
                    {
                        // Same label check as for NAME and NHYD: with one glyph selected,
                        // properties whose names already appear on its label are skipped.
                        if (selectedGlyphs != null && (selectedGlyphs.Length > 1 || selectedGlyphs[0].Label.Properties.Contains(property.Name) == false))
                        {
                            availableProperties.Add(property);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }
            return availableProperties;
        }

        /// <summary>
        /// Converts Back the input
        /// </summary>
        /// <param name="value">The value param</param>
        /// <param name="targetType">The target type param</param>
        /// <param name="parameter">the parameter param</param>
        /// <param name="culture">The culture param</param>
        /// <returns>The wrong return type</returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
