using System;

namespace VO3.Windows.SWMM
{
    /// <summary>
    /// File dialog filters of the SWMM windows, chosen by the view model that opens the dialog.
    /// </summary>
    public static class SWMMScenarioFactory
    {
        /// <summary>
        /// The files CalibrationData.ReadFile reads: SWMM calibration files and CSV files. The one
        /// caller is the calibration view model.
        /// </summary>
        public static string GetFileDialogFilter(Type type)
        {
            return "Calibration Files (*.dat)|*.dat|CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
        }
    }
}
