/*
 * Corrects a model raster against a TIN. It rasterizes the TIN and subtracts that raster from the
 * model raster. The difference is turned into points and interpolated back into a surface. That
 * surface is added to the model raster and written to OutputFolderPath, which is then added to the
 * map. Each step runs only if the previous one reported success. The indexer supplies validation
 * messages per property, or all of them for an empty name, which is what the dialog checks before
 * calling Run.
 */
using VO3.BusinessObjects;
using GIS.BusinessObjects;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using VO3.BusinessObjects.GIS.Layer;
using VO3.Properties;
using System;
using System.IO;

namespace VO3.GIS.DEMReconditioning
{
    public class RasterCorrectionViewModel : ViewModelBase
    {
        #region Properties
        public ImportedLayer RasterLayer { get; set; }
        public ImportedLayer TinLayer { get; set; }
        public Nullable<decimal> CellSize { get; set; }
        public Scenario Scenario { get; set; }

        private string _outputFolderPath;
        public string OutputFolderPath 
        { 
            get
            {
                return _outputFolderPath;
            }
            set
            {
                _outputFolderPath = value;
                OnPropertyChanged("OutputFolderPath");
            }
        }

        #endregion

        public RasterCorrectionViewModel(Scenario scenario)
        {
            Scenario = scenario;

            // The default cell size of 1 lets the cell size check pass without any input.
            CellSize = 1;

            // The default output is a "corrRaster" entry beside the project file, so
            // "folder\project.ext" gives "folder\corrRaster". With no project file path, the
            // output path stays null and fails validation.
            if (!string.IsNullOrEmpty(Scenario.Project.FilePath))
            {
                var info = new FileInfo(Scenario.Project.FilePath);
                OutputFolderPath = info.Directory.FullName + @"\corrRaster";
            }
        }

        public bool Run()
        {
            // Stays false unless every step succeeds up to adding the layer to the map.
            bool result = false;
            // The scratch workspace is opened before the try block, so an exception here is not
            // caught by this method.
            IWorkspace workspace = GISFunctions.OpenScratchWorkspace();

            try
            {
                #region Variables
                // The intermediate rasters and points use fixed names in the scratch workspace, so
                // every run writes to the same paths. The interpolation reads the points'
                // GRID_CODE field as its z value.
                string _TinRaster = workspace.PathName + @"\Raster";
                string _differenceRaster = workspace.PathName + @"\difference";
                string _diffPoints = workspace.PathName + @"\points";
                string _diffSurface = workspace.PathName + @"\surface";
                #endregion

                #region Run

                // 1. Convert Tin to Raster
                if (GISFunctions.CreateTinRaster(TinLayer.ArcLayer, _TinRaster, (decimal)CellSize))
                {
                    // 2. Substract Tin Raster to the model Raster
                    if (GISFunctions.RasterSubtract(GISFunctions.GetLayerPath(RasterLayer.ArcLayer), _TinRaster, _differenceRaster))
                    {
                        // 3. Convert Raster do Points
                        if (GISFunctions.RasterToPoint(_differenceRaster, "", _diffPoints))
                        {
                            // 4. Convert Points to an interpolated surface (natural neighbor) 
                            if (GISFunctions.CreateInterpolatedNaturalNeighborRaster(_diffPoints, "GRID_CODE", (decimal?)CellSize, null, _diffSurface))
                            {
                                // 5. Raster add the surface with the model Raster
                                if (GISFunctions.RasterAdd(_diffSurface, GISFunctions.GetLayerPath(RasterLayer.ArcLayer), OutputFolderPath))
                                {
                                    // Add the raster to the map
                                    VO3.BusinessObjects.Scenario.ActiveScenario.GISMap.AddImportedLayer(OutputFolderPath, null);
                                    // Set only after the corrected raster has been written and
                                    // added to the active scenario's map.
                                    result = true;
                                }
                            }
                        }
                    }
                }

                #endregion
            }
            catch (Exception er)
            {
                // An exception at any step is logged and Run returns false.
                ThirdParty.Logger.Logger.Log.Debug(er);
            }
            return result;
        }

        /// <summary>
        /// An empty or null column name runs every check; a specific name runs only its own. A
        /// whitespace-only name skips the two layer checks, which test with IsNullOrEmpty, but
        /// still runs the cell size and output path checks.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // Each message is appended with a newline, and the trailing newline is trimmed on
                // return.
                string result = string.Empty;

                try
                {
                    if (string.IsNullOrEmpty(columnName) || columnName == "RasterLayer") // Check if there is a layer selected
                    {
                        if (RasterLayer == null)
                            result += Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER + " (Raster Layer)" + Environment.NewLine;
                    }

                    if (string.IsNullOrEmpty(columnName) || columnName == "TinLayer") // Check if there is a layer selected
                    {
                        if (TinLayer == null)
                            result += Resources.LAYERFIELDSELECTION_E_SELECTEDLAYER + " (Tin Layer)" + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(columnName) || columnName == "CellSize") // Check if there is an cell size defined
                    {
                        if (!CellSize.HasValue)
                            result += Resources.INTERPOLATETORASTER_E_CELLSIZE + Environment.NewLine;
                    }

                    if (string.IsNullOrWhiteSpace(columnName) || columnName == "OutputFolderPath") // Check if there is an OutputFilePath defined
                    {
                        // A blank path gives the output path error. Otherwise the length error is
                        // added when the path's last segment is longer than 13 characters; for
                        // example "corrRaster" (10) passes and "correctedRaster" (15) fails.
                        if (string.IsNullOrWhiteSpace(OutputFolderPath))
                            result += Resources.DRMTGENERIC_E_OUTPUTPATH + Environment.NewLine;
                        //Geenrate the error if the output filename/path length is too big
                        else if (new FileInfo(OutputFolderPath).Name.Length > 13)
                            result += Resources.DRMTGENERIC_E_OUTPUTPATHLENGTH + Environment.NewLine;
                    }
                }
                catch (Exception er)
                {
                    ThirdParty.Logger.Logger.Log.Debug(er);
                }
                // An empty result means no errors, which is what the dialog's IsNullOrWhiteSpace
                // check expects.
                return result.TrimEnd();
            }
        }
    }
}
