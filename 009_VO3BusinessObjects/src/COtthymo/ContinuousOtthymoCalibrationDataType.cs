/*
 * Picks whether calibration data is flow or water level; with no explicit values, Flow is 0 and
 * therefore the default.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.COtthymo
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ContinuousOtthymoCalibrationDataType
    {
        Flow,
        WaterLevel
    }
}
