/*
 * Builds a distributed rainfall series for catchment polygons by interpolating raingauge readings
 * across space at each time step. A WPF view model lets the user pick a RainGroup and drag gauges
 * between the available and selected lists, and its indexer validates those choices. Run first
 * calls the subclass's InitializeRunParameters, which checks the storms through ValidateRain,
 * fixes the start, end and step, and creates one output storm per subcatchment. Run then walks the
 * steps: GetRain reads each selected gauge, a spline raster is built from those points, and
 * SetRainValue writes each catchment's sampled value into its storm. At the end the new RainGroup
 * is added to the project and saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ThirdParty.Logger;
using static ThirdParty.Logger.Logger;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.SWMM;
using VO3.BusinessObjects.SWMM.Hydrology;
using VO3.BusinessObjects.Interfaces;
using VO3.Properties;
using ESRI.ArcGIS.Geodatabase;
using VALRENO.Common;
using VALRENO;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Geometry;
using VO3.BusinessObjects.GIS;
using GIS.BusinessObjects;
using GongSolutions.Wpf.DragDrop;
using VO3.BusinessObjects.GIS.Layer;
using System.Data.Entity;
using System.Windows;
using ESRI.ArcGIS.Display;
namespace VO3.GIS
{
    /// <summary>
    /// Shared engine for the interpolation. Subclasses supply InitializeRunParameters, which must
    /// fill _subcatchmentStormMap and _raingroup.Storms and set CurrentTimeStep before Run steps
    /// through time.
    /// </summary>
    public abstract class DRMTRainGroupGenericViewModel : ViewModelBase, IDropTarget
    {
        #region Fields

        /// <summary>
        /// Backing field for OutputPath; the subclass reads it directly when it creates the output
        /// folder.
        /// </summary>
        protected string _outputPath;
        /// <summary>
        /// RainGroup built by the run. ValidateRain sets its Name, InitializeRunParameters fills
        /// its Storms, and Run adds it to the project.
        /// </summary>
        protected RainGroup _raingroup;

        /// <summary>
        /// List of catchments to apply runoff to
        /// </summary>
        public List<Glyph> Catchments;

        /// <summary>
        /// Rain series keyed by the 1-based storm index stored on Raingauge.StormIndex. Each
        /// ValidateRain call rebuilds it, and GetRain reads it.
        /// </summary>
        protected Dictionary<int, List<IDateTimeValue>> _rainValues = new Dictionary<int, List<IDateTimeValue>>();
        /// <summary>
        /// Links each catchment glyph to the storm that receives its interpolated values.
        /// SetRainValue skips any catchment that is missing here.
        /// </summary>
        protected Dictionary<Glyph, Storm> _subcatchmentStormMap = new Dictionary<Glyph, Storm>();
        /// <summary>
        /// GetRain keeps its TimeStep equal to the model step.
        /// </summary>
        protected DataValueComparator _comparator = new DataValueComparator();

        #endregion

        #region Properties
        /// <summary>
        /// Backing field for Rain.
        /// </summary>
        private RainGroup _rain;

        /// <summary>
        /// The current instance of Scenario this model acts against
        /// </summary>
        public Scenario Scenario { get; set; }
        /// <summary>
        /// Collection of available Raingauges
        /// </summary>
        public ObservableCollection<Raingauge> Raingauges { get; set; }
        /// <summary>
        /// Collection of user-selected Raingauges
        /// </summary>
        public ObservableCollection<Raingauge> SelectedRaingauges { get; set; }
        /// <summary>
        /// Selected Runoff RainGroup
        /// </summary>
        public RainGroup Rain
        {
            get { return _rain; }
            set
            {
                // Assigning the same instance again is ignored, so the user's gauge selection is
                // kept.
                if (_rain == value) { return; }
                _rain = value;

                // update raingauges and selectedraingagues
                if (_rain != null)
                {
                    // A non-null group rebuilds both lists from every distinct raingauge in the
                    // scenario, in NHYD order. A null group leaves the lists as they are.
                    SelectedRaingauges.Clear();
                    Raingauges.Clear();
                    foreach (var rg in Scenario.Glyphs.OfType<Raingauge>().OrderBy(item => item.NHYD).Distinct())
                    {
                        // A gauge is preselected only if its 1-based StormIndex points at a storm
                        // of this group. For example, with 3 storms, indexes 1 to 3 are selected,
                        // while 0 or 4 go to the available list.
                        if (rg.StormIndex > 0 && rg.StormIndex <= Rain.Storms.Count)
                        {
                            SelectedRaingauges.Add(rg);
                        }
                        else
                        {
                            Raingauges.Add(rg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ValidateRain fills these from the storm data. During Run, CurrentTimeStep walks from
        /// StartDateTime to EndDateTime in TimeStep increments.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime CurrentTimeStep { get; set; }
        public TimeSpan TimeStep { get; set; }
        /// <summary>
        /// Cell size of Spline output (optional)
        /// </summary>
        public decimal? SplineCellSize { get; set; }
        /// <summary>
        /// Type of Spline interpolation
        /// </summary>
        public esriGeoAnalysisSplineEnum SplineType { get; set; }
        /// <summary>
        /// Weigh (used by some Spline types)
        /// </summary>
        public decimal SplineWeight { get; set; }
        /// <summary>
        /// Number of Points (used by some spline methods)
        /// </summary>
        public int SplineNumPoints { get; set; }
        /// <summary>
        /// Count of Catchments, taken once in the constructor.
        /// </summary>
        public int CatchmentCount { get; set; }
        public bool UseAverageIntensity { get; set; }
        /// <summary>
        /// Raises a change notification so bound validation and views see a new path.
        /// </summary>
        public string OutputPath
        {
            get { return _outputPath; }
            set
            {
                if (_outputPath == value) { return; }
                _outputPath = value;
                OnPropertyChanged("OutputPath");
            }
        }
        /// <summary>
        /// List of available SPline interpolation types
        /// </summary>
        public System.Collections.IList SplineTypes
        {
            // Returns every value of the spline enum each time it is read, for binding as the list
            // of choices.
            get { return Enum.GetValues(typeof(esriGeoAnalysisSplineEnum)); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public DRMTRainGroupGenericViewModel()
        {
            // Works against the scenario that is active at construction; every later lookup uses
            // this reference.
            Scenario = Scenario.ActiveScenario;

            Raingauges = new ObservableCollection<Raingauge>();
            // Starts with every distinct raingauge selected and none available, until setting Rain
            // splits them again.
            SelectedRaingauges = new ObservableCollection<Raingauge>(Scenario.Glyphs.OfType<Raingauge>().OrderBy(item => item.NHYD).Distinct());
            SplineCellSize = null;
            SplineType = esriGeoAnalysisSplineEnum.esriGeoAnalysisSplineRegularized;
            // Spline defaults are regularized, with weight 0.1 and 12 points; a null cell size
            // passes no explicit size to CreateSplineRaster.
            SplineWeight = (decimal)0.1;
            SplineNumPoints = 12;
            UseAverageIntensity = false;

            // Catchments are polygon glyphs that implement IRainGauge. The user's current map
            // selection wins; with nothing selected, every such polygon is used.
            Catchments = Scenario.Glyphs.OfType<IRainGauge>().OfType<Glyph>().Where(item => item.IsSelected && item.Geometry is IPolygon).ToList();
            if (Catchments.Count == 0)
            {
                Catchments = Scenario.Glyphs.OfType<IRainGauge>().OfType<Glyph>().Where(item => item.Geometry is IPolygon).ToList();
            }

            CatchmentCount = Catchments.Count;
            // Asks for a folder name built from DRMT under the project directory. If nothing comes
            // back, it falls back to a DRMT folder in the user's Personal (Documents) folder.
            OutputPath = Functions.GenerateUniqueFoldername(VO3MainViewModel.Singleton.CurrentProject.DirectoryPath, "DRMT");
            if (string.IsNullOrEmpty(OutputPath))
            {
                OutputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DRMT");
            }

            // Starts as an empty-named group; ValidateRain later gives it a unique name.
            _raingroup = new RainGroup(string.Empty, null);
            _raingroup.AssignByName = true;
        }
        #endregion

        #region Drag and Drop methods

        /// <summary>
        /// Every drag over either list is accepted as a move and shown with a highlight adorner.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = System.Windows.DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Dropped data is either a list of gauges from a multi-selection or a single gauge.
            List<Raingauge> targets = new List<Raingauge>();
            if (dropInfo.Data is List<Raingauge>)
            {
                targets = dropInfo.Data as List<Raingauge>;
            }
            else
            {
                targets.Add(dropInfo.Data as Raingauge);
            }
            // Dropping onto the selected list moves gauges there; otherwise they move back to the
            // available list. IndexOf prevents duplicates when a gauge lands on its own list, and
            // Remove does nothing if the gauge is not in the source.
            if (dropInfo.TargetCollection == SelectedRaingauges)
            {
                foreach (Raingauge target in targets)
                {
                    if (SelectedRaingauges.IndexOf(target) == -1)
                        SelectedRaingauges.Add(target);
                    Raingauges.Remove(target);
                }
            }
            else
            {
                foreach (Raingauge target in targets)
                {
                    if (Raingauges.IndexOf(target) == -1)
                        Raingauges.Add(target);
                    SelectedRaingauges.Remove(target);
                }
            }
        }

        #endregion

        #region Run Methods

        /// <summary>
        /// Main procedure for running the Runoff model
        /// </summary>
        /// <returns>True/False indicating success or failure</returns>
        public bool Run()
        {
            GISFunctions.ShowGeoprocessingStatusDialog();
            var success = false;
            // Any exception in the run is logged and makes Run return false, including one
            // rethrown by InitializeRunParameters.
            try
            {
                IWorkspace workspace = GISFunctions.OpenScratchWorkspace();

                // Holds one temporary point feature per selected gauge; its RainValue field is
                // rewritten at every step.
                Dictionary<Raingauge, IFeature> temporaryFeatureMap = new Dictionary<Raingauge, IFeature>();
                // Tracks the step with the largest summed gauge rainfall and its raster path, so
                // that raster can be added to the map at the end.
                double currentMaximumRainfall = 0.0;
                string bestRasterPath = string.Empty;
                string tempFolder = Functions.GetTempFolder();

                GISFunctions.ShowGeoprocessingStatusDialog();

                // create temporary feature class
                ISpatialReference spatialRef = (((VO3.BusinessObjects.GIS.GenericLayer)Scenario.GISMap.GetLocalLayer(typeof(Raingauge))).ArcLayer as IGeoDataset).SpatialReference;
                // Point and polygon feature classes get random names from temp file names and use
                // the gauge layer's spatial reference. The polygon class holds one catchment at a
                // time for zonal statistics.
                IFeatureLayer rainGaugeLayer = GISFunctions.LoadEsriLayer(Path.Combine(workspace.PathName, GISFunctions.CreateFeatureClass(workspace.PathName, Path.GetFileNameWithoutExtension(Path.GetTempFileName()), esriGeometryType.esriGeometryPoint, "", "DISABLED", "DISABLED", spatialRef).AliasName)) as IFeatureLayer;
                IFeatureLayer catchmentLayer = GISFunctions.LoadEsriLayer(Path.Combine(workspace.PathName, GISFunctions.CreateFeatureClass(workspace.PathName, Path.GetFileNameWithoutExtension(Path.GetTempFileName()), esriGeometryType.esriGeometryPolygon, "", "DISABLED", "DISABLED", spatialRef).AliasName)) as IFeatureLayer;
                // Each gauge feature starts at 0.0, and its value is overwritten with that step's
                // reading before each spline.
                rainGaugeLayer.FeatureClass.AddField(new FieldClass { Name = "RainValue", Type = esriFieldType.esriFieldTypeDouble });
                int rainFieldIndex = rainGaugeLayer.FeatureClass.FindField("RainValue");
                foreach (Raingauge rg in SelectedRaingauges)
                {
                    var feature = rainGaugeLayer.FeatureClass.CreateFeature();
                    feature.Shape = rg.Geometry;
                    feature.set_Value(rainFieldIndex, 0.0);
                    feature.Store();
                    temporaryFeatureMap.Add(rg, feature);
                }

                //determine extent
                IEnvelope fullEnvelope = (rainGaugeLayer as IGeoDataset).Extent;
                // Must run before the loop, because it resets the storms and maps, validates the
                // rain and sets CurrentTimeStep to StartDateTime.
                this.InitializeRunParameters(false);
                // The interpolation extent is the gauge extent grown to cover every catchment, so
                // rasters also reach catchments outside the gauge network. Project reprojects each
                // polygon object into the gauge spatial reference.
                foreach (Glyph catchment in Catchments)
                {
                    var geometry = catchment.Geometry as IPolygon;
                    geometry.Project(spatialRef);
                    IEnvelope localEnvelope = new EnvelopeClass();
                    geometry.QueryEnvelope(localEnvelope);
                    fullEnvelope.Union(localEnvelope);
                }

                // One pass per time step from StartDateTime to EndDateTime inclusive. For example,
                // 00:00 to 01:00 at 15 minutes gives 5 passes.
                while (CurrentTimeStep <= EndDateTime)
                {
                    // Despite its name, this holds the sum of all gauge readings for the step.
                    // That sum decides whether to interpolate and which step is the wettest.
                    double maxRainValue = 0.0;
                    foreach (Raingauge target in SelectedRaingauges)
                    {
                        IFeature targetFeature = temporaryFeatureMap[target];
                        var thisRainValue = GetRain(target);
                        targetFeature.set_Value(rainFieldIndex, thisRainValue);
                        // A failed Store is tried once more; a second failure goes to Run's catch.
                        try { targetFeature.Store(); } catch { targetFeature.Store(); }
                        maxRainValue += thisRainValue;
                    }
                    // A step with no rain at any gauge skips the spline and writes 0 to every
                    // catchment.
                    if (maxRainValue > 0.0)
                    {
                        // The raster is named R plus the step's timestamp to the minute, so each
                        // step writes its own raster under OutputPath.
                        string outputRaster = OutputPath + "\\R" + CurrentTimeStep.ToString("yyyyMMddHHmm");
                        // Only a regularized-or-not flag is passed on, so every other enum value
                        // selects the same alternative spline.
                        GISFunctions.CreateSplineRaster(outputRaster, rainGaugeLayer, "RainValue", SplineCellSize, (SplineType == esriGeoAnalysisSplineEnum.esriGeoAnalysisSplineRegularized), SplineWeight, SplineNumPoints, fullEnvelope, true);
                        var rasterLayer = GISFunctions.LoadEsriLayer(outputRaster) as IRasterLayer;

                        if (rasterLayer != null)
                        {
                            // ComReleaser releases the raster layer and its raster when the block
                            // ends.
                            using (ComReleaser comReleaser = new ComReleaser())
                            {
                                comReleaser.ManageLifetime(rasterLayer);
                                comReleaser.ManageLifetime(rasterLayer.Raster);
                                foreach (Glyph catchment in Catchments)
                                {
                                    // In average mode the catchment is the only feature in the
                                    // temporary polygon class. Zonal statistics therefore give one
                                    // row whose Value is its OID and whose Mean is the raster
                                    // average over the polygon.
                                    if (UseAverageIntensity)
                                    {
                                        var geometry = catchment.Geometry as IPolygon;
                                        geometry.Project(spatialRef);
                                        var feature = catchmentLayer.FeatureClass.CreateFeature();
                                        feature.Shape = geometry as IGeometry;
                                        feature.Store();
                                        var outputLayerWithInterpolation = GISFunctions.ZonalStatisticsAsTable(catchmentLayer as IGeoDataset, rasterLayer as IGeoDataset, true);
                                        int indexMean = outputLayerWithInterpolation.FindField("Mean");
                                        var qf = new QueryFilterClass();
                                        qf.WhereClause = $"Value = {feature.OID}";
                                        IRow row = null;
                                        if ((row = outputLayerWithInterpolation.Search(qf, true).NextRow()) != null)
                                        {
                                            // A negative spline overshoot is clamped to 0. If no
                                            // row matches, the catchment gets no value for this
                                            // step.
                                            SetRainValue(catchment, Math.Max(0, Convert.ToDouble(row.get_Value(indexMean))));
                                        }

                                        // Deleting the feature means the next catchment's zonal
                                        // run sees only its own polygon.
                                        feature.Delete();
                                    }
                                    else
                                    {
                                        // In centroid mode the catchment takes the raster value at
                                        // its centroid, clamped at 0.
                                        IPoint centroid = (catchment.Geometry as IArea).Centroid;
                                        centroid.Project(spatialRef);
                                        SetRainValue(catchment, Math.Max(0.0, GISFunctions.IdentifyPixelValue(rasterLayer.Raster, centroid.X, centroid.Y)));
                                    }
                                }
                                // Forces a collection and runs pending finalizers, so COM wrappers
                                // from this step are released before the next raster.
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                            }


                            // Only a step whose raster loaded can become the one shown on the map.
                            if (maxRainValue > currentMaximumRainfall)
                            {
                                currentMaximumRainfall = maxRainValue;
                                bestRasterPath = outputRaster;
                            }
                        }
                    }
                    else
                    {
                        foreach (Glyph catchment in Catchments)
                        {
                            SetRainValue(catchment, 0.0);
                        }
                    }

                    CurrentTimeStep = CurrentTimeStep.Add(TimeStep);
                }

                //import default raster layer
                if (!string.IsNullOrEmpty(bestRasterPath))
                {
                    // Adds the wettest step's raster to the map with a stretched renderer. If no
                    // step had rain, nothing is added.
                    ImportedLayer layer = new ImportedLayer(bestRasterPath, Scenario.GISMap);
                    layer.RendererType = GenericLayer.LayerRendererType.Stretched;
                    Scenario.GISMap.AddImportedLayer(layer);
                }

                // The group is added to the project before saving. Run reports success only when
                // SaveChanges does not return -1.
                Scenario.Project.RainGroups.Add(_raingroup);
                success = Project.ActiveProject.DBContext.SaveChanges() != -1;
            }
            catch (System.Exception e)
            {
                Log.Debug(e);
            }

            return success;
        }

        /// <summary>
        /// Increments the current simulation time
        /// </summary>
        public void IncrementTimeStep()
        {
            // Advances the step in the same way as Run's loop.
            this.CurrentTimeStep = this.CurrentTimeStep.Add(this.TimeStep);
        }

        /// <summary>
        /// Queries a storm database by name
        /// </summary>
        /// <param name="Name">Name of the storm to find</param>
        /// <returns></returns>
        public VO3.BusinessObjects.RainGauge FindRainGauge(string Name)
        {
            // Matches the name exactly and case-sensitively; returns null when no gauge has that
            // name.
            return Scenario.RainGauges.Where(item => item.Name.Equals(Name)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the current rain for the given gauge at the current time step of the model,
        /// including reporting of NaN and gap-filling if applicable.
        /// </summary>
        /// <param name="raingague">Raingauge to use to get rainfall</param>
        /// <returns>Current rainfall</returns>
        public double GetRain(Raingauge raingague)
        {
            // Returns 0 when the series has no value inside the step window. It also returns 0
            // when the gauge's storm index is not in _rainValues, because the lookup exception is
            // logged and swallowed.
            double result = 0;
            try
            {
                _comparator.TimeStep = TimeStep;
                foreach (IDateTimeValue value in _rainValues[raingague.StormIndex])
                {
                    // Takes the first value whose time lies in [CurrentTimeStep, CurrentTimeStep +
                    // TimeStep). For example, with a 5-minute step at 10:00, a value at 10:00 or
                    // 10:04 matches, but 10:05 belongs to the next step.
                    if (value.DateTime >= this.CurrentTimeStep)
                    {
                        if (value.DateTime < this.CurrentTimeStep.Add(this.TimeStep))
                        {
                            result = value.Value;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Debug(e);
            }

            return result;
        }

        /// <summary>
        /// Validates that all rainfall aligns with the selected storms and timesteps
        /// </summary>
        /// <returns></returns>
        public bool ValidateRain()
        {
            // Always clears _rainValues first. On success it also sets StartDateTime, EndDateTime,
            // TimeStep and _raingroup.Name, so every call replaces the run state.
            bool result = false;
            try
            {
                DateTime minimumTimeStep = DateTime.MaxValue;
                DateTime maximumTimeStep = DateTime.MinValue;
                // MaxValue marks that no series has set the interval yet.
                TimeSpan? timeInterval = TimeSpan.MaxValue;
                _rainValues.Clear();
                // Each distinct storm index among the selected gauges is loaded once. Any index
                // outside 1..Storms.Count fails validation at once.
                foreach (int stormIndex in SelectedRaingauges.Select(item => item.StormIndex).Distinct())
                {
                    if (stormIndex > 0 && stormIndex - 1 < Rain.Storms.Count)
                    {
                        List<IDateTimeValue> rainValues = new List<IDateTimeValue>();
                        try
                        {
                            // A storm whose values cannot be read keeps an empty list, which the
                            // empty check below turns into failure.
                            rainValues = Rain.Storms[stormIndex - 1].GetDataValues().ToList();
                        }
                        catch (Exception) { }
                        _rainValues.Add(stormIndex, rainValues);
                    }
                    else
                    {
                        return false;
                    }
                }
                foreach (List<IDateTimeValue> entireRainSeries in _rainValues.Values)
                {
                    // An empty series fails. The step is the gap between the first two values, so
                    // a series with a single value throws and fails through the outer catch.
                    if (entireRainSeries.FirstOrDefault() == null)
                    {
                        return false;
                    }
                    // The first and last entries are taken as the series' start and end, so the
                    // values must be in time order.
                    DateTime minTime = entireRainSeries.First().DateTime;
                    DateTime maxTime = entireRainSeries.Last().DateTime;
                    TimeSpan newTimeInterval = entireRainSeries[1].DateTime.Subtract(minTime);
                    // Every series must share the first series' interval; for example, a 5-minute
                    // series and a 15-minute series fail together.
                    if (timeInterval != TimeSpan.MaxValue && newTimeInterval != timeInterval)
                    {
                        return false;
                    }
                    // The overall window spans the earliest start to the latest end across all
                    // series.
                    minimumTimeStep = DateTime.Compare(minimumTimeStep, minTime) < 0 ? minimumTimeStep : minTime;
                    maximumTimeStep = DateTime.Compare(maximumTimeStep, maxTime) > 0 ? maximumTimeStep : maxTime;
                    timeInterval = TimeSpan.Compare(timeInterval.Value, newTimeInterval) < 0 ? timeInterval : newTimeInterval;
                    // Becomes true once at least one series has passed; with no selected gauges it
                    // stays false.
                    result = true;
                }
                if (result)
                {
                    StartDateTime = minimumTimeStep;
                    EndDateTime = maximumTimeStep;
                    TimeStep = timeInterval.Value;
                    // Names the group "Scenario - Rain DRMT n", counting n up from 1 until no
                    // existing group has that name (trimmed, case-insensitive). SingleOrDefault
                    // throws if two existing groups share the candidate name, which makes
                    // validation fail.
                    int ct = 1;
                    do
                    {
                        _raingroup.Name = $"{Scenario.Name} - {Rain.Name} DRMT {ct++.ToString()}";
                    } while (Scenario.Project.RainGroups.Where(item => string.Compare(item.Name.Trim(), _raingroup.Name, true) == 0).SingleOrDefault() != null);
                }
            }
            catch (Exception ex)
            {
                result = false;
                Log.Debug(ex);
            }
            return result;
        }

        /// <summary>
        /// Sets the Rainfall value at the current timestep for a given Subcatchment
        /// </summary>
        /// <param name="catchmentFeature">Subcatchment at which to store value</param>
        /// <param name="newValue">Value to write</param>
        public void SetRainValue(Glyph catchmentFeature, double newValue)
        {
            try
            {
                // Only catchments mapped by InitializeRunParameters are written; others are
                // ignored. The value is stored at CurrentTimeStep, so the step must be set first.
                if (_subcatchmentStormMap.ContainsKey(catchmentFeature))
                {
                    _subcatchmentStormMap[catchmentFeature].SaveTimeSeriesStep(CurrentTimeStep, newValue);
                }
            }
            catch (Exception e)
            {
                Log.Debug(e);
            }
        }
        #endregion

        #region INotifyDataErrorInfo

        /// <summary>
        /// Gets the validation error, if any, for the specified property
        /// </summary>
        /// <param name="columnName">Name of the property on this model to Validate</param>
        /// <returns>Any error text related to the data binding</returns>
        public override string this[string columnName]
        {
            get
            {
                // Error texts are appended, one per line, to the base class's error. An empty
                // column name runs every check.
                string columnError = base[columnName];
                try
                {
                    if (string.IsNullOrEmpty(columnName) || columnName == "CatchmentFeatures")
                    {
                        if (Catchments.Count() == 0)
                        {
                            columnError += Resources.DRMTGENERIC_E_NOCATCHMENTFEATURES + Environment.NewLine;
                        }
                    }
                    // Checking Rain calls ValidateRain, which clears and rebuilds the rain state
                    // and renames the output group.
                    if (string.IsNullOrEmpty(columnName) || columnName == "Rain")
                    {
                        if (Rain == null)
                        {
                            columnError += Resources.DRMTGENERIC_E_NORUNS + Environment.NewLine;
                        }
                        else if (!ValidateRain())
                        {
                            columnError += Resources.DRMTGENERIC_E_RAINGAGUETIMESTEP + Environment.NewLine;
                        }
                    }
                    if (string.IsNullOrEmpty(columnName) || columnName == "SelectedRaingaugeFeatures")
                    {
                        // At least three selected gauges are required.
                        if (SelectedRaingauges.Count() < 3)
                        {
                            columnError += Resources.DRMTGENERIC_E_SELECTRAINGAGUES + Environment.NewLine;
                        }
                    }
                    if (string.IsNullOrEmpty(columnName) || columnName == "OutputPath")
                    {
                        // An empty path fails. Otherwise only the last folder name is measured and
                        // must be under 13 characters: DRMT passes, while DRMT_Output_1 (13
                        // characters) fails.
                        if (string.IsNullOrEmpty(OutputPath))
                        {
                            columnError += Resources.DRMTGENERIC_E_OUTPUTPATH + Environment.NewLine;
                        }
                        else
                            if (new DirectoryInfo(OutputPath).Name.Length >= 13)
                        {
                            columnError += Resources.DRMTGENERIC_E_OUTPUTPATHLENGTH + Environment.NewLine;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Debug(e);
                }
                return columnError;
            }
        }
        #endregion

        /// <summary>
        /// Subclass hook that Run calls before the time loop. It must prepare the storms, the
        /// catchment map and CurrentTimeStep.
        /// </summary>
        public abstract void InitializeRunParameters(bool isValidating);

        /// <summary>
        /// Comparer, ignoring the timestep part, used for getting the rainfall 
        /// </summary>
        public class DataValueComparator : IComparer<DataValue>
        {
            public TimeSpan TimeStep
            {
                get; set;
            }

            /// <summary>
            /// Null sorts first, even against another null. Otherwise x equals y whenever x minus y
            /// is less than TimeStep, which includes any x earlier than y. For example, with a
            /// 5-minute step, 10:03 against 10:00 gives 0, and 10:07 against 10:00 gives 1.
            /// </summary>
            public int Compare(DataValue x, DataValue y)
            {
                if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }
                if (x.DateTime.Subtract(y.DateTime).Ticks < TimeStep.Ticks)
                {
                    return 0;
                }
                else
                {
                    return DateTime.Compare(x.DateTime, y.DateTime);
                }
            }
        }
    }

    /// <summary>
    /// SWMM version that creates one StormSWMM time-series storm for each Subcatchment in the
    /// catchment list.
    /// </summary>
    public class SWMMDRMTRainGroupGenericViewModel : DRMTRainGroupGenericViewModel
    {
        #region Parameter Methods
        /// <summary>
        /// Initializes parameter values based on the selected Raingauges
        /// </summary>
        public override void InitializeRunParameters(bool isValidating)
        {
            DirectoryInfo outputLocation = new DirectoryInfo(_outputPath);
            try
            {
                _rainValues.Clear();
                _subcatchmentStormMap.Clear();
                _raingroup.Storms.Clear();
                // The result is not checked; if validation fails, TimeStep and the dates keep
                // their previous values.
                this.ValidateRain();
                // Creates the output folder if it is absent, so Run can write rasters there.
                if (!outputLocation.Exists)
                {
                    outputLocation.Create();
                }
                // Maps the data interval to the smallest bucket at or above it; for example, 10
                // minutes gives FIFTEEN_MINUTES and 45 gives ONE_HOUR. Steps over one day stay at
                // the FIVE_MINUTES default.
                RainGaugeTimeInterval timeIntervalFromTimespanSelected = RainGaugeTimeInterval.FIVE_MINUTES;
                if (TimeStep.TotalMinutes <= 1)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.ONE_MINUTE;
                }
                else if (TimeStep.TotalMinutes <= 5)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.FIVE_MINUTES;
                }
                else if (TimeStep.TotalMinutes <= 15)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.FIFTEEN_MINUTES;
                }
                else if (TimeStep.TotalMinutes <= 20)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.TWENTY_MINUTES;
                }
                else if (TimeStep.TotalMinutes <= 30)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.THIRTY_MINUTES;
                }
                else if (TimeStep.TotalMinutes <= 60)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.ONE_HOUR;
                }
                else if (TimeStep.TotalMinutes <= 360)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.SIX_HOURS;
                }
                else if (TimeStep.TotalMinutes <= 720)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.TWELVE_HOURS;
                }
                else if (TimeStep.TotalMinutes <= 1440)
                {
                    timeIntervalFromTimespanSelected = RainGaugeTimeInterval.ONE_DAY;
                }
                int orderIter = 1;

                // Subcatchments are ordered by NHYD and numbered from 1 in Order. Catchments that
                // are not Subcatchments get no storm and therefore no rain.
                foreach (Subcatchment captureObject in Catchments.OfType<Subcatchment>().OrderBy(item => item.NHYD))
                {
                    StormSWMM seriesToSave = new StormSWMM(captureObject.NHYD, string.Empty);
                    seriesToSave.Order = orderIter++;
                    seriesToSave.TimeInterval = timeIntervalFromTimespanSelected;
                    // RainFormat is copied from the first SWMM storm of the chosen group, so this
                    // line needs the group to hold at least one StormSWMM. Units are fixed to
                    // millimetres, and the station ID is the subcatchment's NHYD.
                    seriesToSave.RainFormat = Rain.Storms.OfType<StormSWMM>().FirstOrDefault().RainFormat;
                    seriesToSave.RainUnits = RainUnits.MM;
                    seriesToSave.StationID = captureObject.NHYD;
                    seriesToSave.DataSource = RainGaugeDataSource.TIMESERIES;
                    seriesToSave.GlyphId = captureObject.Id;
                    _raingroup.Storms.Add(seriesToSave);
                    _subcatchmentStormMap.Add(captureObject, seriesToSave);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown, so Run's catch returns false and
                // CurrentTimeStep is left unchanged.
                Log.Debug(e);
                throw;
            }
            // This runs only when setup completed.
            this.CurrentTimeStep = this.StartDateTime;
        }

        #endregion
    }
}
