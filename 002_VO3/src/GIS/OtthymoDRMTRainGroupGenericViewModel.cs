using VALRENO;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Linq;
using System.Windows;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Otthymo.HydroGraph;
using VO3.GIS;
using VO3.Properties;
using VO3.BusinessObjects.Otthymo;
using ThirdParty.Logger;
using System.IO;
using System.Diagnostics;

namespace VO3.GIS
{
    public class OtthymoDRMTRainGroupGenericViewModel : DRMTRainGroupGenericViewModel
    {
        /// <summary>
        /// Rebuilds the per-catchment storms for this run. Any exception is logged and rethrown
        /// to the caller, so the run clock below is only reset when setup succeeds.
        /// </summary>
        public override void InitializeRunParameters(bool isValidating)
        {
            // Get the output directory.
            var dir = new DirectoryInfo(_outputPath);

            try
            {
                // Initialize the lists.
                _rainValues.Clear();
                // The map is rebuilt from scratch on every call, so it only holds catchments from
                // this pass.
                _subcatchmentStormMap.Clear();
                _raingroup.Storms.Clear();

                ValidateRain();

                // Create the path if it does not already exist.
                if (!dir.Exists)
                {
                    dir.Create();
                }

                // Create storms (one for each subcatchment).
                int index = 1;
                // Sorting by DeprecatedNhyd gives a stable storm order. Order runs 1..n in that
                // sort, e.g. three catchments get 1, 2, 3.
                foreach (var catchment in Catchments.OfType<HydroGraph>().OrderBy(item => item.DeprecatedNhyd))
                {
                    // Each storm takes the catchment's name and Id, so it can be matched back to
                    // its catchment later.
                    var storm = new StormOtthymo(catchment.Name, string.Empty)
                    {
                        Type = StormFileType.Read,
                        DataSource = Storm.DataSourceType.Calculated,
                        Order = index++,
                        TimeStep = Convert.ToDecimal(TimeStep.TotalMinutes),
                        IUnit = (Scenario.ActiveScenario as ScenarioOtthymo).Unit,
                        GlyphId = catchment.Id,
                    };

                    _raingroup.Storms.Add(storm);
                    _subcatchmentStormMap.Add(catchment, storm);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                throw;
            }

            // Runs after the try block, only when setup completed.
            CurrentTimeStep = StartDateTime;
        }
    }
}
