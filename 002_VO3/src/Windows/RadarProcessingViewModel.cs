/*
 * Builds one SWMM rain for Scenario from a folder of timed radar rainfall grids, with one storm
 * per subcatchment. Run reads each file as a frame of point intensities clipped to an enlarged
 * subcatchment extent. It then feeds these frames through a chain of iterators: integration into
 * cumulative depth, linear resampling onto the TimeStep grid, conversion back into hourly
 * intensities, interpolation into rasters named by timestamp, and an optional adjustment against
 * gauge series from CorrectionRain. None of that chain runs until Run enumerates the corrected
 * paths, so exceptions from any stage reach Run's catch. Each resulting raster is sampled per
 * subcatchment to build the storm series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRENO.Common;
using GIS.BusinessObjects;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects;
using VO3.BusinessObjects.GIS.Layer;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.Common;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.GeoAnalyst;

namespace VO3.Windows
{
    public class RadarProcessingViewModel : ViewModelBase
    {
        #region Private Variables

        /// <summary>
        /// Folder scanned for frame files; Run skips all processing when it does not exist.
        /// </summary>
        private string _inputFolderPath;
        /// <summary>
        /// Receives the interpolated rasters and a CorrectedRaster subfolder; Run creates it when
        /// missing.
        /// </summary>
        private string _outputFolderPath;
        private RasterConditionalOpClass _rasterConditionalOp = new RasterConditionalOpClass();
        private RasterMathOpsClass _rasterMath = new RasterMathOpsClass();
        private RasterMakerOpClass _rasterMakerOp = new RasterMakerOpClass();

        #endregion

        #region Public Properties

        public string InputFolderPath
        {
            get { return _inputFolderPath; }
            set
            {
                // Equal assignments return early, so no PropertyChanged is raised for an unchanged
                // path.
                if (_inputFolderPath == value) return;
                _inputFolderPath = value;
                OnPropertyChanged("InputFolderPath");
            }
        }

        public string OutputFolderPath
        {
            get { return _outputFolderPath; }
            set
            {
                if (_outputFolderPath == value) return;
                _outputFolderPath = value;
                OnPropertyChanged("OutputFolderPath");
            }
        }

        /// <summary>
        /// The enum's integer value is used as a count of minutes in three places: the resampling
        /// step, the GetRain search window and the divisor that turns step depth into an hourly
        /// rate.
        /// </summary>
        public RainGaugeTimeInterval TimeStep { get; set; }

        /// <summary>
        /// Supplies rain gauge series for correction, one storm per gauge StormIndex. If this is
        /// null, or fewer than three gauges have usable data, the rasters pass through uncorrected.
        /// </summary>
        public Rain CorrectionRain { get; set; }

        /// <summary>
        /// Hours added to every timestamp parsed from a file name, before any integration or
        /// resampling.
        /// </summary>
        public int RadarHourCorrection { get; set; }

        public ScenarioSWMM Scenario { get; set; }

        /// <summary>
        /// True reads extension-less text frames through ReadEnvironmentCanadaFiles; false reads
        /// .flt grids through ReadNexRadFiles.
        /// </summary>
        public bool ProcessECData { get; set; }

        /// <summary>
        /// True samples each subcatchment by its zonal mean; false samples only the cell under each
        /// area's centroid.
        /// </summary>
        public bool UseAverageIntensity { get; set; }

        #endregion

        #region Constructors

        public RadarProcessingViewModel()
        {
            TimeStep = RainGaugeTimeInterval.FIVE_MINUTES;
            ProcessECData = true;
            UseAverageIntensity = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the value of the first entry, in list order, whose time falls in the half-open
        /// window starting at searchTime and lasting one TimeStep; 0 when none does. Example: if
        /// TimeStep converts to 5, a search at 10:00 matches an entry at 10:03 but not one at
        /// 10:05.
        /// </summary>
        public double GetRain(List<TimeSeriesDataEntry> values, DateTime searchTime)
        {
            double currentRain = 0;
            try
            {
                DateTime addTime = searchTime.AddMinutes(Convert.ToInt32(TimeStep));
                foreach (TimeSeriesDataEntry temp in values)
                {
                    if (temp.DateTime >= searchTime && temp.DateTime < addTime)
                    {
                        currentRain = temp.Value;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null list or any other failure is logged, and the result stays 0.
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return currentRain;
        }

        /// <summary>
        /// Returns true only after a new Rain has been added to the project. A missing input
        /// folder, no sampled subcatchments or any logged exception from the lazy pipeline all give
        /// false.
        /// </summary>
        public bool Run()
        {
            // Both paths are wrapped outside the try, so a null path throws to the caller; the
            // validation indexer reports empty paths beforehand.
            DirectoryInfo sourceOutputFolder = new DirectoryInfo(InputFolderPath);
            DirectoryInfo startDirectory = new DirectoryInfo(OutputFolderPath);
            bool stormAdded = false;
            try
            {
                // Scenario must be set and must hold a subcatchment layer; its extent bounds every
                // later step.
                LocalLayer temp = Scenario.GISMap.GetLocalLayer(typeof(Subcatchment));
                var geoCS = GISFunctions.SpatialReferenceFactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_WGS1984);
                var envelop = (temp.ArcLayer as IGeoDataset).Extent;
                // With the ratio flag set, the envelope is scaled threefold about its centre, e.g.
                // a 10 km wide extent becomes 30 km, so interpolation near the subcatchment edges
                // has surrounding data.
                envelop.Expand(3, 3, true);
                // After projection the envelope is in WGS84, the same system used for the
                // interpolation points, and the frame readers filter raw file coordinates against
                // it.
                envelop.Project(geoCS);

                if (sourceOutputFolder.Exists)
                {
                    if (!startDirectory.Exists)
                    {
                        startDirectory.Create();
                    }

                    var tempScratchWorkspace = GISFunctions.OpenScratchWorkspace();
                    // 250 cells span the shorter side. For example, a 0.3 by 0.5 degree envelope
                    // gives 0.3 / 250 = 0.0012 degrees per cell.
                    decimal cellSize = Convert.ToDecimal(Math.Min(envelop.Height, envelop.Width) / 250);
                    // A zero raster over the envelope at this cell size is created and given, with
                    // a fresh GUID-named temp path, to the analysis environment setup before any
                    // raster is interpolated.
                    IRaster constantRaster = GISFunctions.CreateConstantRaster(0, tempScratchWorkspace, Convert.ToDouble(cellSize), envelop, geoCS);
                    new RasterLayer().CreateFromRaster(constantRaster);
                    GISFunctions.SetRasterAnalysisEnvironment(constantRaster, VALRENO.Functions.GetTempFolder() + Guid.NewGuid().ToString());

                    DirectoryInfo correctedRaster = new DirectoryInfo(startDirectory.FullName + Path.DirectorySeparatorChar + "CorrectedRaster");
                    // Each stage from here to the correction step is an iterator. These lines only
                    // wire the chain together, and frames are read and processed one by one as the
                    // foreach below pulls paths.
                    var dateTimeCollection = ProcessECData ? ReadEnvironmentCanadaFiles(sourceOutputFolder, envelop) : ReadNexRadFiles(sourceOutputFolder, envelop, tempScratchWorkspace);
                    var cumulativeCollection = CreateCumulativeVolume(dateTimeCollection);
                    var cumulativeInteropCollection = CreateInterpolatedCumulativeTimestep(cumulativeCollection);
                    var newIntensityCollection = CreateIntensityFromCumulativeTimestep(cumulativeInteropCollection);
                    var rasterPaths = CreateRasterFromDateTimeDictionary(newIntensityCollection, envelop, cellSize, startDirectory, tempScratchWorkspace);
                    var correctedPaths = CorrectRasterWithRaingague(rasterPaths, geoCS, envelop, cellSize, correctedRaster, tempScratchWorkspace);

                    var correctedGlyphPaths = new Dictionary<Glyph, System.Collections.ObjectModel.ObservableCollection<TimeSeriesDataEntry>>();
                    foreach (string path in correctedPaths)
                    {
                        var layer = GISFunctions.LoadEsriLayer(path) as IRasterLayer;
                        // Both the raster step and the correction step name outputs with a
                        // trailing yyyyMMddHHmm and no extension, so the last 12 characters give
                        // the interval start time.
                        DateTime currentDateTime = DateTime.ParseExact(path.Substring(path.Length - 12, 12), "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        if (UseAverageIntensity)
                        {
                            // One row per subcatchment zone. The row's Value field, combined with
                            // the layer's object class ID, identifies the glyph, and Mean is the
                            // average intensity over that zone.
                            var statisticTable = GISFunctions.ZonalStatisticsAsTable(temp.ArcLayer as IGeoDataset, layer as IGeoDataset, true);
                            if (statisticTable != null)
                            {
                                var meanFieldIndex = statisticTable.FindField("Mean");
                                var valueFieldIndex = statisticTable.FindField("Value");
                                foreach (IRow tempRow in GISFunctions.GetFeatures(statisticTable, "", false))
                                {
                                    Glyph glyph = Scenario.GISMap.GetGlyph((temp.ArcLayer as IFeatureLayer).FeatureClass.ObjectClassID, Convert.ToInt32(tempRow.Value[valueFieldIndex]));
                                    // A glyph gets its collection on first sight, and each later
                                    // raster appends one entry, giving one time series per
                                    // subcatchment in raster order.
                                    if (!correctedGlyphPaths.ContainsKey(glyph))
                                    {
                                        correctedGlyphPaths.Add(glyph, new System.Collections.ObjectModel.ObservableCollection<TimeSeriesDataEntry>());
                                    }
                                    // Negative interpolated intensities are clamped to 0.
                                    correctedGlyphPaths[glyph].Add(new TimeSeriesDataEntry(currentDateTime, Math.Max(0, Convert.ToDouble(tempRow.Value[meanFieldIndex]))));
                                }
                            }
                        }
                        else
                        {
                            var glyphs = temp.GetGlyphs();
                            foreach (var glyph in glyphs)
                            {
                                // Only area geometries have a centroid to sample; other glyphs get
                                // no series.
                                if (glyph.Geometry is IArea)
                                {
                                    if (!correctedGlyphPaths.ContainsKey(glyph))
                                    {
                                        correctedGlyphPaths.Add(glyph, new System.Collections.ObjectModel.ObservableCollection<TimeSeriesDataEntry>());
                                    }
                                    correctedGlyphPaths[glyph].Add(new TimeSeriesDataEntry(currentDateTime, Math.Max(0, GISFunctions.IdentifyPixelValue(layer.Raster, ((IArea)glyph.Geometry).Centroid))));
                                }
                            }
                        }
                    }

                    // Nothing is added when no raster produced a sample, and Run then returns
                    // false.
                    if (correctedGlyphPaths.Count > 0)
                    {
                        // Create a new Rain for the resulting RAIN
                        Rain newRain = new Rain(Scenario.Name + "-RADAR-" + DateTime.Now.ToString("yyyyMMdd HH:mm"), string.Empty);
                        newRain.IsDRMT = true;
                        int iCounter = 1;
                        foreach (var path in correctedGlyphPaths.Keys)
                        {
                            // One storm per sampled subcatchment, named by its NHYD, with a
                            // 1-based Index following the dictionary's key enumeration.
                            SWMMStorm newStorm = new SWMMStorm(path.NHYD, string.Empty);
                            newStorm.TimeInterval = TimeStep;
                            newStorm.GlyphId = path.Id;
                            newStorm.Index = iCounter++;
                            // The storm takes the collection built above as its time series.
                            newStorm.TimeSeriesCollection = correctedGlyphPaths[path];
                            newStorm.RainUnits = RainUnits.MM;
                            newRain.InputFiles.Add(newStorm);
                        }
                        Scenario.Project.Rains.Add(newRain);
                        stormAdded = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ThirdParty.Logger.Logger.Log.Debug(ex);
            }

            return stormAdded;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads matching files in name order and parses the first 12 characters of each name as
        /// the frame time; a name shorter than 12 characters throws. Each line beginning "Data "
        /// holds comma-separated triples of Y, X and intensity. Negative intensities become 0, and
        /// points outside the envelope are dropped.
        /// </summary>
        private IEnumerable<DateTimeDictionary> ReadEnvironmentCanadaFiles(DirectoryInfo directory, IEnvelope envelop)
        {
            foreach (FileInfo fileEntry in directory.GetFiles("*.").OrderBy(item => item.Name))
            {
                DateTime currentDateTime;
                // Names that do not parse as a timestamp are skipped silently.
                if (DateTime.TryParseExact(fileEntry.Name.Substring(0, 12), "yyyyMMddHHmm", null, System.Globalization.DateTimeStyles.None, out currentDateTime))
                {
                    using (StreamReader sr = fileEntry.OpenText())
                    {
                        var intensityFrame = new DateTimeDictionary(currentDateTime.AddHours(RadarHourCorrection));
                        string line = string.Empty;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.StartsWith("Data ", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string[] splitString = line.Substring(5, line.Length - 5).Split(',');
                                // The split length is assumed to be a multiple of three; a
                                // trailing partial triple throws.
                                for (int i = 0; i < splitString.Length; i += 3)
                                {
                                    var X = Convert.ToDouble(splitString[i + 1], System.Globalization.CultureInfo.InvariantCulture);
                                    var Y = Convert.ToDouble(splitString[i], System.Globalization.CultureInfo.InvariantCulture);
                                    var data = Math.Max(0, Convert.ToDouble(splitString[i + 2], System.Globalization.CultureInfo.InvariantCulture));
                                    if (X >= envelop.XMin && X <= envelop.XMax && Y >= envelop.YMin && Y <= envelop.YMax)
                                    {
                                        // A repeated coordinate within one file throws, because
                                        // Add rejects duplicate keys.
                                        intensityFrame.Add(new PointStruct(X, Y), data);
                                    }
                                }

                                // One frame object exists per file and is yielded after each Data
                                // line, so several Data lines yield the same, growing frame.
                                yield return intensityFrame;
                            }

                        }
                    }
                }
            }
        }

        private IEnumerable<DateTimeDictionary> ReadNexRadFiles(DirectoryInfo sourceDirectory, IEnvelope envelope, IWorkspace tempscratchWorkspace)
        {
            // Skips the first two underscore-terminated segments and captures the date that
            // follows, e.g. "a_b_20200101_1230.flt" gives 20200101_1230.
            Regex fileNameExpression = new Regex(@"([^_]*_){2}(?<date>\d{8}_\d{4})");
            foreach (FileInfo fileEntry in sourceDirectory.GetFiles("*.flt").OrderBy(item => item.Name))
            {
                var match = fileNameExpression.Match(fileEntry.Name);
                DateTime currentDateTime;
                if (match.Success && DateTime.TryParseExact(match.Groups["date"].Value, "yyyyMMdd_HHmm", null, System.Globalization.DateTimeStyles.None, out currentDateTime))
                {
                    // Every cell value of these grids is multiplied by 25.4 before entering the
                    // pipeline.
                    yield return ConvertRasterToDateTimeCollection(fileEntry.FullName, currentDateTime.AddHours(RadarHourCorrection), envelope, tempscratchWorkspace, 25.4);
                }
            }
        }

        /// <summary>
        /// Converts the grid to point features in a fresh GUID-named temp folder, limited by the
        /// envelope. It then keys each point's grid_code value, multiplied by the factor, by its
        /// coordinates.
        /// </summary>
        private DateTimeDictionary ConvertRasterToDateTimeCollection(string path, DateTime dateTime, IEnvelope envelope, IWorkspace tempscratchWorkspace, double unitConversionFactor)
        {
            string tempFolder = VALRENO.Functions.GetTempFolder();
            string tempGuid = Guid.NewGuid().ToString();
            string tempFolderRaster = tempFolder + tempGuid + Path.DirectorySeparatorChar;
            var dateTimeDictionary = new DateTimeDictionary(dateTime);
            Directory.CreateDirectory(tempFolderRaster);
            // If the conversion fails, the frame is returned empty but keeps its date, and later
            // steps treat its points as 0.
            if (GISFunctions.RasterToPoint(path, "Value", tempFolderRaster + "Point" + ".shp", envelope, true))
            {
                var shapefile = GISFunctions.LoadEsriLayer(tempFolderRaster + "Point" + ".shp") as IFeatureLayer;
                var fieldIndex = shapefile.FeatureClass.FindField("grid_code");
                foreach (IFeature tempFeature in GISFunctions.GetFeatures(shapefile, null, true))
                {
                    var tempPoint = tempFeature.Shape as IPoint;
                    dateTimeDictionary.Add(new PointStruct(tempPoint.X, tempPoint.Y), Convert.ToDouble(tempFeature.Value[fieldIndex]) * unitConversionFactor);
                }
            }
            return dateTimeDictionary;
        }

        /// <summary>
        /// Integrates intensity over time by holding each frame's rate until the next frame. The
        /// first frame gives zeros at its points. Each later frame adds the previous frame's rate
        /// multiplied by the hours elapsed.
        /// </summary>
        private IEnumerable<DateTimeDictionary> CreateCumulativeVolume(IEnumerable<DateTimeDictionary> intensityCollections)
        {
            DateTimeDictionary lastIntensityCollection = null;
            DateTimeDictionary cumulativeCollection = null;
            foreach (var intensityCollection in intensityCollections)
            {
                if (lastIntensityCollection == null)
                {
                    lastIntensityCollection = intensityCollection;
                    cumulativeCollection = new DateTimeDictionary(intensityCollection.Date);
                    foreach (var tempPoint in lastIntensityCollection.Keys)
                    {
                        cumulativeCollection.Add(tempPoint, 0);
                    }
                }
                else
                {
                    // Example: 6 at a point at 10:00, with the next frame at 10:10, adds 6 × 10/60
                    // = 1 to that point's total.
                    var timeDiff = (intensityCollection.Date - lastIntensityCollection.Date).TotalHours;
                    foreach (var tempPoint in lastIntensityCollection.Keys)
                    {
                        // Points first seen in a later frame start at 0; they only accumulate once
                        // that frame becomes the previous one.
                        if (!cumulativeCollection.ContainsKey(tempPoint))
                        {
                            cumulativeCollection.Add(tempPoint, 0);
                        }
                        cumulativeCollection[tempPoint] += lastIntensityCollection[tempPoint] * timeDiff;
                    }
                }
                // A copy is yielded because cumulativeCollection keeps changing; the copy fixes
                // the totals as they stand at this frame's date.
                yield return new DateTimeDictionary(intensityCollection.Date, cumulativeCollection);

                lastIntensityCollection = intensityCollection;
            }
        }

        /// <summary>
        /// Resamples cumulative frames onto a grid of TimeStep minutes that starts at the first
        /// frame's date, by linear interpolation between each pair of neighbouring frames. No time
        /// after the last frame is produced. The step must convert to a positive count of minutes,
        /// otherwise addDate never advances.
        /// </summary>
        private IEnumerable<DateTimeDictionary> CreateInterpolatedCumulativeTimestep(IEnumerable<DateTimeDictionary> cumulativeCollections)
        {
            DateTimeDictionary beginCumulativeCollection = null;
            DateTime addDate = DateTime.MaxValue;
            int timeStep = Convert.ToInt32(TimeStep);
            foreach (var tempCumulativeCollection in cumulativeCollections)
            {
                if (beginCumulativeCollection == null)
                {
                    addDate = tempCumulativeCollection.Date;
                }
                else
                {
                    // Example: frames at 10:00 and 10:10 with a step of 5 yield 10:00, 10:05 and
                    // 10:10, leaving addDate at 10:15. A next frame at 10:20 then yields 10:15 and
                    // 10:20, so no time is yielded twice.
                    while (addDate <= tempCumulativeCollection.Date)
                    {
                        yield return GetInterpolatedCumulativeRaster(beginCumulativeCollection, tempCumulativeCollection, addDate);
                        addDate = addDate.AddMinutes(timeStep);
                    }
                }
                beginCumulativeCollection = tempCumulativeCollection;
            }
        }

        /// <summary>
        /// Differences each pair of consecutive resampled totals and scales the result to a
        /// per-hour rate. Each rate is stamped with the earlier time, so a rate covers the step
        /// that starts at its date. The last total yields no rate.
        /// </summary>
        private IEnumerable<DateTimeDictionary> CreateIntensityFromCumulativeTimestep(IEnumerable<DateTimeDictionary> cumulativeCollections)
        {
            DateTimeDictionary beginCumulativeCollection = null;
            int timeStep = Convert.ToInt32(TimeStep);
            foreach (var tempCumulativeCollection in cumulativeCollections)
            {
                if (beginCumulativeCollection != null)
                {
                    var intensityCollection = new DateTimeDictionary(beginCumulativeCollection.Date);
                    foreach (var point in tempCumulativeCollection.Keys.ToList())
                    {
                        // Example: totals of 1 at 10:00 and 2 at 10:05 with a step of 5 give (2 −
                        // 1) × 60 / 5 = 12 per hour at 10:00; a point missing from the earlier
                        // frame counts as 0.
                        intensityCollection.Add(point, (tempCumulativeCollection[point] - (beginCumulativeCollection.Keys.Contains(point) ? beginCumulativeCollection[point] : 0)) * 60 / timeStep);
                    }
                    yield return intensityCollection;
                }
                beginCumulativeCollection = tempCumulativeCollection;
            }
        }

        /// <summary>
        /// Writes each intensity frame as Z-valued points into one reused Points feature class in
        /// the scratch workspace, then interpolates them by natural neighbour into a raster named
        /// by the frame time in the output folder.
        /// </summary>
        private IEnumerable<string> CreateRasterFromDateTimeDictionary(IEnumerable<DateTimeDictionary> collections, IEnvelope envelope, decimal cellSize, DirectoryInfo outputDirectory, IWorkspace tempScratchWorkspace)
        {
            LocalLayer tempLayer = Scenario.GISMap.GetLocalLayer(typeof(Subcatchment));
            var geoCS = GISFunctions.SpatialReferenceFactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_WGS1984);
            var spatialReference = (tempLayer.ArcLayer as IGeoDataset).SpatialReference;
            GISFunctions.CreateFeatureClass(tempScratchWorkspace.PathName, "Points", ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint, "", "Enabled", "DISABLED", geoCS);
            IFeatureLayer filteredNodeFeatureLayer = GISFunctions.LoadEsriLayer(tempScratchWorkspace.PathName + Path.DirectorySeparatorChar + "Points") as IFeatureLayer;

            foreach (var collection in collections)
            {
                (filteredNodeFeatureLayer.FeatureClass as ITableWrite2).Truncate();
                // The feature class is emptied before each frame so only that frame's points are
                // interpolated; the releaser frees the insert cursor when the block ends.
                using (ComReleaser cr = new ComReleaser())
                {
                    var insert = filteredNodeFeatureLayer.FeatureClass.Insert(true);
                    cr.ManageLifetime(insert);

                    foreach (var point in collection.Keys)
                    {
                        var newPoint = new PointClass();
                        (newPoint as IZAware).ZAware = true;
                        newPoint.Y = point.Y;
                        newPoint.X = point.X;
                        newPoint.Z = collection[point];
                        var featureBuffer = filteredNodeFeatureLayer.FeatureClass.CreateFeatureBuffer();
                        featureBuffer.Shape = newPoint;
                        insert.InsertFeature(featureBuffer);
                    }
                    insert.Flush();

                    // The trailing 12-character timestamp is the contract that Run and the
                    // correction step rely on to recover the time.
                    string nexrad = outputDirectory.FullName + Path.DirectorySeparatorChar + collection.Date.ToString("yyyyMMddHHmm");
                    // A failed interpolation skips the frame silently, leaving a gap in the
                    // series.
                    if (GISFunctions.CreateInterpolatedNaturalNeighborRaster(filteredNodeFeatureLayer, "Shape.Z", cellSize, envelope, nexrad, true))
                    {
                        yield return nexrad;
                    }
                }
            }
        }

        /// <summary>
        /// Uses gauges from CorrectionRain to adjust each raster. For every raster, gauge rain for
        /// that interval becomes a spline surface. The difference between this surface and the
        /// radar raster is turned into points, re-interpolated by natural neighbour and added back
        /// onto the radar raster, which is written under the same timestamp.
        /// </summary>
        private IEnumerable<string> CorrectRasterWithRaingague(IEnumerable<string> rasterPaths, ISpatialReference spatialReference, IEnvelope envelope, decimal cellSize, DirectoryInfo outputFolder, IWorkspace tempScratchWorkspace)
        {
            Dictionary<Glyph, List<TimeSeriesDataEntry>> correctionRasterGlyph = new Dictionary<Glyph, List<TimeSeriesDataEntry>>();
            string tempFolder = VALRENO.Functions.GetTempFolder();
            DirectoryInfo rasterWorkSpace = new DirectoryInfo(tempFolder + Path.DirectorySeparatorChar + Guid.NewGuid().ToString());
            var tempLayer = Scenario.GISMap.GetLocalLayer(typeof(Raingauge));
            rasterWorkSpace.Create();
            if (CorrectionRain != null)
            {
                foreach (var tempGauge in tempLayer.GetGlyphs().OfType<Raingauge>())
                {
                    // StormIndex is 1-based into CorrectionRain.InputFiles; zero or out-of-range
                    // indexes leave the gauge unused.
                    var inputFile = ((tempGauge.StormIndex > 0) && (tempGauge.StormIndex <= CorrectionRain.InputFiles.Count)) ? CorrectionRain.InputFiles[tempGauge.StormIndex - 1] : null;
                    var correctionData = inputFile == null ? null : (inputFile as SWMMStorm).GetRain();
                    if (tempGauge.Geometry != null && correctionData != null && correctionData.Count > 0)
                    {
                        correctionRasterGlyph.Add(tempGauge, correctionData);
                    }
                }
            }

            // With fewer than three usable gauges, the paths pass through unchanged.
            if (correctionRasterGlyph.Count < 3)
            {
                foreach (string path in rasterPaths)
                {
                    yield return path;
                }
            }
            else
            {
                IFeatureClass correctionPoints = GISFunctions.CreateFeatureClass(tempScratchWorkspace.PathName, "correctionPoint", ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint, "", "Enabled", "DISABLED", spatialReference);
                foreach (string path in rasterPaths)
                {
                    DateTime currentDateTime = DateTime.ParseExact(path.Substring(path.Length - 12, 12), "yyyyMMddHHmm", null);
                    // If the correction feature class could not be created, no path is yielded for
                    // any raster.
                    if (correctionPoints != null)
                    {
                        (correctionPoints as ITableWrite2).Truncate();
                        using (ComReleaser cr = new ComReleaser())
                        {
                            var insert = correctionPoints.Insert(true);
                            cr.ManageLifetime(insert);

                            foreach (var tempGlyph in correctionRasterGlyph.Keys)
                            {
                                var featureBuffer = correctionPoints.CreateFeatureBuffer();

                                var oldPoint = tempGlyph.Geometry as IPoint;
                                var newPoint = new PointClass { X = oldPoint.X, Y = oldPoint.Y, SpatialReference = oldPoint.SpatialReference };
                                (newPoint as IZAware).ZAware = true;
                                // Gauge points are projected into the subcatchment spatial
                                // reference before insertion.
                                newPoint.Project(spatialReference);
                                // The raster time is an interval start, matching GetRain's window
                                // of one TimeStep from that time.
                                newPoint.Z = GetRain(correctionRasterGlyph[tempGlyph], currentDateTime);
                                featureBuffer.Shape = newPoint;
                                insert.InsertFeature(featureBuffer);
                            }
                            insert.Flush();
                        }
                        string outputFile = outputFolder.FullName + Path.DirectorySeparatorChar + currentDateTime.ToString("yyyyMMddHHmm");
                        if (!outputFolder.Exists)
                        {
                            outputFolder.Create();
                        }

                    
                        // The && chain stops at the first failing step; the intermediate rasters
                        // reuse the same names in the temp workspace for every timestamp.
                        if (GISFunctions.CreateSplineRaster(rasterWorkSpace.FullName + "\\rasterSpline", tempScratchWorkspace.PathName + "\\correctionPoint", "Shape.Z", cellSize, true, 0.1M, 12, envelope,false) &&
                            GISFunctions.RasterSubtract(rasterWorkSpace.FullName + "\\rasterSpline", path, rasterWorkSpace.FullName + "\\difference") &&
                            GISFunctions.RasterToPoint(rasterWorkSpace.FullName + "\\difference", "", rasterWorkSpace.FullName + "\\differencep.shp", null, false) &&
                            GISFunctions.CreateInterpolatedNaturalNeighborRaster(rasterWorkSpace.FullName + "\\differencep.shp", "GRID_CODE", cellSize, envelope, rasterWorkSpace.FullName + "\\surface", false) &&
                            GISFunctions.RasterAdd(rasterWorkSpace.FullName + "\\surface", path, outputFile))
                        {
                            yield return outputFile;
                        }
                        else
                        {
                            // When any step fails, the uncorrected raster stands in for that
                            // timestamp.
                            yield return path;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns one of the two input frames itself when its time matches the search time
        /// exactly. Otherwise it builds a new frame over endFrame's keys, using a value of 0 for
        /// keys missing from beginFrame.
        /// </summary>
        private DateTimeDictionary GetInterpolatedCumulativeRaster(DateTimeDictionary beginFrame, DateTimeDictionary endFrame, DateTime searchTime)
        {
            if (beginFrame.Date == searchTime)
            {
                return beginFrame;
            }
            else if (endFrame.Date == searchTime)
            {
                return endFrame;
            }
            var newFrame = new DateTimeDictionary(searchTime);
            var timeDifference = (searchTime - beginFrame.Date).TotalMinutes;
            foreach (var key in endFrame.Keys)
            {
                var lastValue = beginFrame.ContainsKey(key) ? beginFrame[key] : 0;
                var currentValue = endFrame[key];
                // Example: a begin value of 1 at 10:00 and an end value of 3 at 10:10, searched at
                // 10:05, give 1 + (5/10) × (3 − 1) = 2.
                newFrame.Add(key, lastValue + ((timeDifference / (endFrame.Date - beginFrame.Date).TotalMinutes) * (currentValue - lastValue)));
            }
            return newFrame;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Coordinate key for the frame dictionaries. Two points match only when both doubles are
        /// exactly equal, so frames must come from the same coordinates to line up.
        /// </summary>
        private class PointStruct
        {
            public PointStruct(double x, double y)
            {
                X = x;
                Y = y;
            }

            public double X;
            public double Y;

            public override bool Equals(object obj)
            {
                return X == ((PointStruct)obj).X && Y == ((PointStruct)obj).Y;
            }

            /// <summary>
            /// Combines both coordinate hashes so equal points always share a hash, as Dictionary
            /// lookups require.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = 17;
                    hash = hash * 23 + this.X.GetHashCode();
                    hash = hash * 23 + this.Y.GetHashCode();
                    return hash;
                }

            }
        }

        /// <summary>
        /// One timestamped frame that maps each point to a value; the same type holds intensities
        /// and cumulative totals.
        /// </summary>
        private class DateTimeDictionary : Dictionary<PointStruct, double>
        {
            public DateTime Date { get; set; }

            public DateTimeDictionary(DateTime date)
                : base()
            {
                Date = date;
            }

            /// <summary>
            /// Copies every entry of clone at construction, so later changes to either dictionary
            /// do not affect the other.
            /// </summary>
            public DateTimeDictionary(DateTime date, DateTimeDictionary clone)
                : base(clone)
            {
                Date = date;
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns newline-separated messages for the named property, or for both folder paths when
        /// the name is null or blank; an empty string means valid.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                try
                {
                    if (String.IsNullOrWhiteSpace(columnName) || (columnName == "OutputFolderPath"))
                    {
                        if (String.IsNullOrWhiteSpace(OutputFolderPath))
                        {
                            result += String.Format("{0}{1}", VO3.Properties.Resources.VO3_E_OUTPUTFOLDERREQUIRED, Environment.NewLine);
                        }
                    }
                    if (String.IsNullOrWhiteSpace(columnName) || (columnName == "InputFolderPath"))
                    {
                        if (String.IsNullOrWhiteSpace(InputFolderPath))
                        {
                            result += String.Format("{0}{1}", VO3.Properties.Resources.VO3_E_INPUTFOLDERREQUIRED, Environment.NewLine);
                        }
                    }
                    
                }
                catch (Exception ex)
                {
                    ThirdParty.Logger.Logger.Log.Debug(ex);
                }
                // TrimEnd drops the trailing newline added after the last message.
                return result.TrimEnd();
            }
        }



        #endregion
    }
}
