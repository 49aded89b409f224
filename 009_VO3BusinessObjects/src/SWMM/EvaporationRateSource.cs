/*
 * Names where evaporation rates come from: constant, time series, file, temperature or monthly
 * values.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM        
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum EvaporationRateSource
    {
        Constant,
        TimeSeries,
        File,
        Temperature,
        Monthly
    }
}
