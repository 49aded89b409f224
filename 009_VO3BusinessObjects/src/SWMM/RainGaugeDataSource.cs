using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    /// <summary>
    /// Rain comes from a time series or from a file.
    /// </summary>
    [TypeConverter(typeof(LocalizedEnumConverter))]
    /// <summary>
    /// Rain Gauge Data Source
    /// </summary>
    public enum RainGaugeDataSource
    {
        TIMESERIES,
        FILE,
    }
}
