/*
 * The view model splits the active scenario's raingauges into a source list and a selected list,
 * which the user rearranges by drag and drop, and it collects the target catchments once at
 * construction. Run pairs each selected gauge with the storm in Rain whose Order equals the
 * gauge's StormIndex. For every catchment it builds a DRMT grid from the catchment outline,
 * weights that grid by gauge position, and interpolates an average rain value for each time step.
 * Each series is written to a CSV file in OutputPath and stored as a storm in a new rain group
 * added to the project. Rain must be set before Run, because Run reads its storms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VALRENO;
using VALRENO.Common;
using GIS.BusinessObjects;
using GIS.BusinessObjects.Analysis;
using GongSolutions.Wpf.DragDrop;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Common;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using VO3.BusinessObjects.SWMM;
using VO3.GIS;
using System.IO;
using ThirdParty.Logger;

namespace VO3.GIS
{
    public class DRMTContinuousRainGroupGenericViewModel :ViewModelBase , IDropTarget
    {
        protected string _outputPath;   
        public Scenario Scenario { get; set; }
        public ObservableCollection<Raingauge> Raingauges { get; set; }
        public ObservableCollection<Raingauge> SelectedRaingauges { get; set; }
        /// <summary>
        /// Filled only in the constructor; Run produces one CSV file and one storm for each entry.
        /// </summary>
        public List<Glyph> Catchments;

        private RainGroup _rain;
        public RainGroup Rain
        {
            get { return _rain; }
            set
            {
                // Assigning the same group again returns early, so the gauge lists keep any
                // drag-and-drop changes.
                if (_rain == value)
                {
                    return;
                }
                _rain = value;

                if (_rain != null)
                {
                    SelectedRaingauges.Clear();
                    Raingauges.Clear();

                    // The gauges are sorted by NHYD, and Distinct drops repeated references to the
                    // same gauge.
                    foreach (var item in Scenario.Glyphs.OfType<Raingauge>().OrderBy(item => item.NHYD).Distinct())
                    {
                        // A gauge starts in the selected list only if its StormIndex lies in
                        // 1..Storms.Count. For example, with 3 storms an index of 0 or 4 puts the
                        // gauge in the source list. Run matches storms by Order, not by position.
                        if (item.StormIndex > 0 && item.StormIndex <= Rain.Storms.Count)
                            SelectedRaingauges.Add(item);
                        else
                            Raingauges.Add(item);
                    }
                }
            }
        }


        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime CurrentTimeStep { get; set; }
        public TimeSpan TimeStep { get; set; }
        
        /// <summary>
        /// The default of 50 for both fields is passed to DRMT as the interpolation cell size.
        /// </summary>
        public int _width = 50;
        public int _height = 50;
        public int IDWCellWidth
        {
            get { return _width; }
            set
            {
                if (_width == value)
                {
                    return;
                }
                // The change notification fires even when the value is rejected, so a bound field
                // showing the bad value is refreshed from the kept one.
                if (validateDimensions(value))
                {
                    _width = value;
                }
                OnPropertyChanged("IDWCellWidth");
            }
        }

        public int IDWCellHeight { get { return _height; }
            set
            {
                if (_height == value)
                {
                    return;
                }
                if (validateDimensions(value))
                {
                    _height = value;
                }
                OnPropertyChanged("IDWCellHeight");
            }
        }

        /// <summary>
        /// Validate Width and Height
        /// </summary>
        public bool validateDimensions(int num ) {
            // Any value below 1 shows a message and returns false, and the setter then keeps the
            // old size.
            if (num < 1)
            {
                MessageBox.Show("Value should be greater than Zero");
                return false;
            }
            return true;
        }

        public int CatchmentCount { get; set; }
        public bool UseAverageIntensity { get; set; }

        public string OutputPath
        {
            get { return _outputPath; }
            set
            {
                if (_outputPath == value)
                {
                    return;
                }
                _outputPath = value;
                OnPropertyChanged("OutputPath");
            }
        }

        /// <summary>
        /// DRMT Tool ViewModel that contains the raingauges source list, the DRMT group source list.
        ///  Can drag & drop items from the raingauges source list to the group catchments list.
        /// </summary>
        public DRMTContinuousRainGroupGenericViewModel()
        {
            Scenario = Scenario.ActiveScenario;
            Raingauges = new ObservableCollection<Raingauge>();
            // Every gauge starts as selected, whatever its storm index; the Rain setter re-sorts
            // the lists later.
            SelectedRaingauges = new ObservableCollection<Raingauge>(Scenario.Glyphs.OfType<Raingauge>().OrderBy(item => item.NHYD).Distinct());

            // The catchments are the selected glyphs that implement IRainGauge and are not
            // raingauges themselves.
            Catchments = (from item in Scenario.Glyphs.OfType<IRainGauge>().OfType<Glyph>()
                          where item.IsSelected && !(item is Raingauge)
                          select item).ToList();

            // If nothing is selected, every IRainGauge glyph with polygon geometry is used
            // instead.
            if (Catchments.Count == 0)
                Catchments = (from item in Scenario.Glyphs.OfType<IRainGauge>().OfType<Glyph>()
                              where item.Geometry is ESRI.ArcGIS.Geometry.IPolygon
                              select item).ToList();

            CatchmentCount = Catchments.Count;

            // The output folder gets a unique "DRMT" name under the project directory, or falls
            // back to a DRMT folder in the user's documents folder if that comes back empty.
            OutputPath = Functions.GenerateUniqueFoldername(
                   VO3MainViewModel.Singleton.CurrentProject.DirectoryPath, "DRMT");

            if (string.IsNullOrEmpty(OutputPath))
                OutputPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DRMT");
        }

        #region IDropTarget members

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Every drag over this target is accepted as a move and highlighted.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            List<Raingauge> raingauges = new List<Raingauge>();

            // A multi-item drag arrives as a list, and a single item is wrapped into a one-item
            // list.
            if (dropInfo.Data is List<Raingauge>)
                raingauges = (dropInfo.Data as List<Raingauge>);
            else
                raingauges.Add(dropInfo.Data as Raingauge);

            // A drop onto the selected list moves the gauges there, and a drop onto any other list
            // moves them back to the source list. The IndexOf check stops duplicates when a gauge
            // is dropped onto the list it already sits in.
            if (dropInfo.TargetCollection == SelectedRaingauges)
            {
                foreach (var raingauge in raingauges)
                {
                    if (SelectedRaingauges.IndexOf(raingauge) == -1)
                        SelectedRaingauges.Add(raingauge);
                    Raingauges.Remove(raingauge);
                }
            }
            else
            {
                foreach (var raingauge in raingauges)
                {
                    if (Raingauges.IndexOf(raingauge) == -1)
                        Raingauges.Add(raingauge);
                    SelectedRaingauges.Remove(raingauge);
                }
            }
        }

        #endregion //IDropTarget members

        #region Methods
        /// <returns>bool</returns>
        public bool Run()
        {
            List<double> values = new List<double>();
            List<int> raingaugeID = new List<int>();
            double average=0;
            try
            {
                // With no catchments the method returns before it creates any folder, file or
                // group.
                if (Catchments.Count < 1) return false;

                List<GenericPoint> raingaugeSettings = new List<GenericPoint>();
                foreach (var item in SelectedRaingauges)
                {
                    // A gauge whose StormIndex matches no storm Order is left out. Its first point
                    // supplies the location used for weighting.
                    if (!Rain.Storms.Any(x => x.Order == item.StormIndex))
                        continue;
                    raingaugeSettings.Add(item.Points[0]);
                    raingaugeID.Add(item.StormIndex);
                }

                List<List<IDateTimeValue>> rainInTD = new List<List<IDateTimeValue>>();
                // One storm is taken per kept gauge, the one whose Order matches its StormIndex,
                // so rainInTD is aligned with raingaugeSettings.
                foreach(var x in raingaugeID.Select(id => Rain.Storms.First(s => s.Order == id)))
                {
                    rainInTD.Add(x.MonitoredStormTimeSeries);
                }

                // The step count comes from the first storm, and every other series is indexed up
                // to it. If no gauge was kept, rainInTD is empty, this index throws, and Run
                // returns false through the catch.
                int ntimer = rainInTD[0].Count;
                RainGroup rainGroup = new RainGroup();
                rainGroup.AssignByName = true;
                rainGroup.Name = "RainExample";
                // The group is added to the project before any catchment is processed, and a storm
                // is appended to it as each catchment finishes.
                Scenario.Project.RainGroups.Add(rainGroup);

                if (!Directory.Exists(OutputPath))
                {
                    Directory.CreateDirectory(OutputPath);
                }
            
                foreach (var item in Catchments)
                {
                    // The grid is built over the catchment outline using the chosen cell size.
                    // Gauge X and Y become Long and Lat for the weights, in the same order as
                    // rainInTD.
                    global::GIS.BusinessObjects.Analysis.DRMT drmt = new global::GIS.BusinessObjects.Analysis.DRMT(IDWCellWidth, IDWCellHeight, item.Points.Select(p => new global::GIS.BusinessObjects.Analysis.ContourPoint { X = p.X, Y = p.Y }).ToList());
                    drmt.UpdateWeights(raingaugeSettings.Select(p => new DRMTParameter { Long = p.X, Lat = p.Y }).ToList()); 

                    // Each catchment gets its own file, named after the glyph and placed in
                    // OutputPath.
                    string filename = OutputPath + "\\" + item.Name + ".csv";
                    List<IDateTimeValue> values1 = new List<IDateTimeValue>();
                    using (var f = new StreamWriter(filename))
                    {
                        for (int i = 0; i < ntimer; i++)
                        {
                            List<double> t = new List<double>();
                            foreach (var rd in rainInTD)
                            {
                                t.Add(rd[i].Value);
                            }
                            // When every gauge reads zero, interpolation is skipped and 0 is
                            // written. Otherwise the grid mean is rounded to 2 decimals away from
                            // zero, so 0.125 becomes 0.13.
                            if (t.Any(x => x != 0 ))
                            {
                                double[,] grid = null;
                                double mean = -99;
                                drmt.CreateGridAndAverageValue(t, ref grid, ref mean);
                                average = Math.Round(mean, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                average = 0;
                            }
                            // Timestamps come from the first gauge's series, and each line holds
                            // "datetime,average".
                            f.WriteLine($"{rainInTD[0][i].DateTime},{average}");
                            values1.Add(new VO3.BusinessObjects.DataValue(rainInTD[0][i].DateTime, average));
                        }

                    }
                    // The storm is linked to the catchment through GlyphId and takes its name.
                    StormContinuousOtthymo storm = new StormContinuousOtthymo();
                    storm.GlyphId = item.Id;
                    storm.Name = item.Name;
                    storm.SaveTimeSeries(values1, false);
                    rainGroup.Storms.Add(storm);
                        
                }//foreach item in catchments

                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged at debug level and reported as false. Files and storms
                // created before the failure remain.
                ThirdParty.Logger.Logger.Log.Debug(e);
                return false;
            }
        }

        #endregion //Methods

        public bool CheckduplicateStormIndex()
        {
            // True when two or more selected gauges share a StormIndex, because both would read
            // the same storm.
            return SelectedRaingauges.GroupBy(x => x.StormIndex).Where(g => g.Count() > 1).Select(y => y.Key).ToList().Count > 0;
        }
        public bool ValidateStormNumbers()
        {
            // True only when there are at least two storms and their series lengths differ. With
            // zero or one storm it is false.
            return (Rain.Storms.Count > 1) ? Rain.Storms.Select(x => x.MonitoredStormTimeSeries.Count).Distinct().Count() > 1 : false;
        }

        public bool IsSimilarToStormData()
        {
            // True when the storms differ in start time or end time. With fewer than two storms it
            // is false.
            return (Rain.Storms.Count > 1) ? Rain.Storms.Select(x => x.StartingTime).Distinct().Count() > 1
                                           || Rain.Storms.Select(y => y.EndingTime).Distinct().Count() > 1
                                           :  false;
        }
    }
}
