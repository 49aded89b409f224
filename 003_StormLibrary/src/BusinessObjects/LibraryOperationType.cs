/*
 * Names the kinds of library operation a user can run, such as removing items, adding gauges or
 * storms from various sources, exporting, duplicating and grouping, so a single value can identify
 * which operation was executed.
 */
namespace StormLibrary.BusinessObjects
{
    /// <summary>
    /// The enum LibraryOperationType used to identify what type of
    /// rain operation users have executed.
    /// </summary>
    public enum LibraryOperationType
    {
        /// <summary>
        /// No member sets an explicit value, so Remove is 0 and each later member is one more than
        /// the one before it; inserting or reordering members changes the numbers of every member
        /// after that point.
        /// </summary>
        Remove,
        AddSubGroup,
        AddRainGauge,
        AddFlowGauge,
        AddTemperatureGauge,
        AddEvaporationGauge,
        AddGroundwaterGauge,
        AddIDF,
        AddIDFCurve,
        AddMonitoredStormFromDataCurrent,
        AddMASSDesignStormFromFile,
        AddChicagoInGroup,
        AddChicagoFromIDF,
        AddSCSFromIDF,
        AddAESFromIDF,
        AddChicagoFromIDFCurve,
        AddDesignStormManualInput,
        AddMonitoredStormManualInput,
        ImportMonitoredStormFromDataCurrent,
        ReadDesignStormFromSingleFile,
        ReadDesignStormFromMultipleFiles,
        AddMonitoredFlowFromFile,
        AddMonitoredTemperatureFromFile,
        AddMonitoredEvaporationFromFile,
        AddMonitoredGroundwaterFromFile,
        Export,
        Duplicate,
        CreateNewRainGroup,
        AddtoExistingGroup,
        AddtoModelAutomatically,
        AddRainGaugetoScenario,
        ExportToSWMHYMOHourlyAES,
        AddWaterQualityManualInput,
        AddWaterQualityToModel
    }
}
