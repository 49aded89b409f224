/*
 * Names the concentration unit choices: milligrams, micrograms or counts per liter.
 */
using System.ComponentModel;

namespace VO3.BusinessObjects.SWMM
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ConcentrationUnit
    {
        MilligramsLiter,
        MicrogramsLiter,
        CountsLiter
    }
}
