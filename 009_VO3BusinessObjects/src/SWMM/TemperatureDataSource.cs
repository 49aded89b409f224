/*
 * Names where temperature data comes from; NoData = 0 is the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum TemperatureDataSource
    {
        NoData,
        TimeSeries,
        ExternalClimateFile,
    }
}
