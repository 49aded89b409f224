using System;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// File dialog filters of the SWMM windows, chosen by the view model that opens the dialog.
    /// </summary>
    public static class SWMMScenarioFactory
    {
        /// <summary>
        /// The calibration view model reads SWMM calibration files and CSV files (see
        /// CalibrationData.ReadFile); any other caller gets all files.
        /// </summary>
        public static string GetFileDialogFilter(Type type)
        {
            if (type == typeof(PlotCalibrationDataViewModel))
            {
                return "Calibration Files (*.dat)|*.dat|CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
            }
            return "All Files (*.*)|*.*";
        }
    }
}
