/*
 * Formats values for a simulation summary using the active scenario's unit system and the project
 * type. The converter parameter names the field. For a float value, area, flow and depth fields
 * are converted from imperial to metric when the scenario is not imperial, and zero pollutant
 * loads are shown as "N/A". The value is then formatted either by the RCS-project rules or with
 * the application's shared number format.
 */
using System;
using System.Windows.Data;
using VO3.BusinessObjects;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Extention;
using VO3.BusinessObjects.Qualhymo;
using ThirdParty.Logger;

namespace VO3.Converters
{
    /// <summary>
    /// Hydrograph Summary value convertor
    /// </summary>
    internal class SimulationSummaryValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float val = float.NaN;
            // val stays NaN for non-float values or when there is no active scenario, so the
            // non-RCS branch then formats NaN with the shared format.
            if (value is float && Scenario.ActiveScenario != null)
            {
                val = (float)value;
                // Qualhymo scenarios skip every unit conversion and N/A check, so their floats are
                // formatted unchanged.
                if (parameter is string && Scenario.ActiveScenario is ScenarioQualhymo == false)
                    switch ((string)parameter)
                    {
                        case "AREA":
                            if (Scenario.ActiveScenario.IsImperial == false)
                                val = val / 2.471f; //ac to ha
                            break;
                        case "PKFW":
                        case "DWF":
                            if (Scenario.ActiveScenario.IsImperial == false)
                                val = val / 35.31338f;//cfs to m3/s
                            break;
                        case "ROIN":
                            if (Scenario.ActiveScenario.IsImperial == false)
                                val = val * 25.4f;//in. to mm.
                            break;
                        case "RV":
                            if (Scenario.ActiveScenario.IsImperial == false)
                                val = val * 25.4f;//in. to mm.
                            break;

                        // These eight load fields treat exactly zero as having no result and
                        // return the text "N/A" before any formatting.
                        case "TSSAvg":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TPAvg":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TSSOverflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TPOverflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TSSUnderdrainflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TPUnderdrainflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TSSOutflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        case "TPOutflow":
                            if (val == 0)
                                return "N/A";
                            break;
                        default:
                            break;
                    }
            }

            // RCS projects format the original bound value rather than val, so the conversions
            // above do not reach them, although an "N/A" returned earlier still wins.
            if (Scenario.ActiveScenario != null && Scenario.ActiveScenario.Project.Type == ProjectType.RCS)
            {
                if (value is DateTime)
                {
                    return System.Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                }
                // PeakFlow and RunoffCoefficient use the shared format. Every other RCS field is
                // rounded to a whole number with F0, so 12.6 shows as 13.
                double origValue = System.Convert.ToDouble(value);
                if (parameter.ToString().Equals("PeakFlow"))
                {
                    return origValue.ToString(Settings.Singleton.StringFormat);
                }
                if (parameter.ToString().Equals("RunoffCoefficient"))
                {
                    return origValue.ToString(Settings.Singleton.StringFormat);
                }
                return origValue.ToString("F0");
            }
            else
            {
                return val.ToString(Settings.Singleton.StringFormat);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Not Implemented");
        }
    }
}
