/*
 * Names the kinds of input time series: precipitation, temperature, evaporation, groundwater
 * elevation and flow.
 */
namespace VO3.BusinessObjects.COtthymo
{
    public enum TimeSeriesType
    {
        Precipitation,
        Temperature,
        Evaporation,
        GroundwaterElevation,
        Flow
    }
}
