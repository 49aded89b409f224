/*
 * Builds a design storm from a mass curve, a list of ordered values stored in a text file with
 * this layout: a description line, a time-step line, a count line, one value per line, and -1 at
 * the end. calculateTimeSeries(true) reloads MassCurveSeries from MassCurveFilePath and detaches
 * the old entries from the database context. Both calculateTimeSeries variants then convert the
 * storm with toRainGroupStorm and copy its dated values into DesignStormTimeSeries as minute
 * offsets. When no file exists at the path, toRainGroupStorm first writes the curve into a MASS
 * folder. toResourceLibraryStorm is the import path: it copies fields from a StormOtthymo and then
 * rereads the file.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;
using ThirdParty.Logger;
using VO3.BusinessObjects;
using System.ComponentModel;
#endregion
namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormMass:DesignStormNotSaveTimeSeries
    {
        #region data members and constructors
        /// <summary>
        /// The time step the design storm is produced at, kept separate from TimeStepMinute, which
        /// is taken from the mass curve file.
        /// </summary>
        protected int _userTimeStepMinute = 10;
        private double _totalPrecipitation = 65;
        private String _massCurveFilePath = string.Empty;
        
        public DesignStormMass():this(null)
        {
        }
        public DesignStormMass(DesignStormMass ExistingMass)
            : base(ExistingMass)
        {
            // The copy gets new MassCurveSeries objects that carry only Order and Value. Fields
            // are copied directly, so the constructor triggers no recalculation.
            this.MassCurveSeries = new ObservableCollection<MassCurveSeries>();
            this.DesignStormType = DesignStormType.Mass;
            if (ExistingMass != null)
            {
                _totalPrecipitation = ExistingMass.TotalPrecipitation;
                _massCurveFilePath = ExistingMass.MassCurveFilePath;
                _userTimeStepMinute = ExistingMass.UserTimeStepMinute;
                foreach (MassCurveSeries loopMassCurveSeries in ExistingMass.MassCurveSeries)
                {
                    this.MassCurveSeries.Add(new MassCurveSeries { Order = loopMassCurveSeries.Order, Value = loopMassCurveSeries.Value });
                }
            }

        }
        #endregion
        #region properties
        /// <summary>
        /// This is read-only in the grid because a reread sets it from the second line of the mass
        /// curve file.
        /// </summary>
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(9)]
        [DisplayName("Mass Curve Time Step (minute)")]
        [ReadOnly(true)]
        public override int TimeStepMinute
        {
            get
            {
                return base.TimeStepMinute;
            }
            set
            {
                base.TimeStepMinute = value;
            }
        }
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(8)]
        [DisplayName("Design Storm Time Step (minute)")]
        public virtual int UserTimeStepMinute
        {
            get { return _userTimeStepMinute; }
            set
            {
                // The comparison runs before Math.Abs, so setting -10 while the value is 10 still
                // stores 10 and recalculates.
                if (_userTimeStepMinute == value)
                    return;

                _userTimeStepMinute = Math.Abs(value);
                this.OnPropertyChanged("UserTimeStepMinute");
                // calculateTimeSeries may set UserTimeStepMinute again from the new series; that
                // nested call stops at the equality check once the value is unchanged.
                calculateTimeSeries();
                OnPropertyChanged("MaxTime");
            }
        }
        [Browsable(false)]
        public override int TotalDurationHour
        {
            get
            {
                return base.TotalDurationHour;
            }
            set
            {
                base.TotalDurationHour = value;
            }
        }
        [DisplayName("Total Precipitation (mm)")]
        [System.Windows.Controls.WpfPropertyGrid.PropertyOrder(7)]
        public double TotalPrecipitation
        {
            get { return _totalPrecipitation; }
            set
            {
                if (_totalPrecipitation == value)
                    return;
                _totalPrecipitation = value;
                this.OnPropertyChanged("TotalPrecipitation");
                // Storms of type Read store the new total but do not rebuild their series here.
                if (this.DesignStormType!=DesignStormType.Read)
                    calculateTimeSeries();
                OnPropertyChanged("MaxTime");
            }
        }
        [Browsable(false)]
        public string MassCurveFilePath
        {
            get { return _massCurveFilePath; }
            set
            {
                if (value.Equals(_massCurveFilePath))
                    return;
                _massCurveFilePath = value;
                this.OnPropertyChanged("MassCurveFilePath");

            }
        }
        public override void setNameAsFileName()
        {
            // The name is replaced only when a non-empty file name can be taken from the path.
            String fileName = getFileName(MassCurveFilePath);
            if (!String.IsNullOrEmpty(fileName))
            {
                this.Name = fileName;
            }
        }
         [Browsable(false)]
        public virtual ObservableCollection<MassCurveSeries> MassCurveSeries { get; set; }
        #endregion
        #region functions

        public override string ToString()
        {
            StringBuilder anwser = new StringBuilder();
            anwser.AppendLine(base.ToString());
            anwser.AppendLine("----------------- Mass  -----------------");
            anwser.AppendLine(string.Format("{0}_{1}", TotalPrecipitation, MassCurveFilePath));
            return anwser.ToString();
        }
        /// <summary>
        /// Writes the curve only when the path is empty or points to no file, and only when the
        /// list has entries. The target is a new GUID-named file, with no extension, inside a new
        /// GUID-named temp folder, and MassCurveFilePath is then pointed at it.
        /// </summary>
        public void saveMassCurve()
        {
            if (!String.IsNullOrEmpty(MassCurveFilePath) && File.Exists(MassCurveFilePath))
                return;

            if (MassCurveSeries.Count == 0)
            {
                return;
            }

            String tempDir = Path.GetTempPath();
            String tempDirName = Guid.NewGuid().ToString();
            tempDir += tempDirName + Path.DirectorySeparatorChar;

            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }
            
            tempDir += Guid.NewGuid().ToString();
            saveMassCurve(tempDir);
            MassCurveFilePath = tempDir;
        }
        /// <summary>
        /// Writes the layout that calculateTimeSeries(true) reads; the trailing -1 is the negative
        /// value that ends its read loop. An existing file is overwritten.
        /// </summary>
        private void saveMassCurve(String massFile)
        {
            if (MassCurveSeries.Count == 0)
            {
                return;
            }
            using (StreamWriter streamWriter = new StreamWriter(massFile))
            {
                streamWriter.WriteLine(Description);
                streamWriter.WriteLine(TimeStepMinute);
                streamWriter.WriteLine(MassCurveSeries.Count);
                foreach (MassCurveSeries loopMass in MassCurveSeries)
                {
                    streamWriter.WriteLine(loopMass.Value);
                }
                streamWriter.WriteLine(-1);
            }
        }
        /// <summary>
        /// A TotalPrecipitation of zero or less returns at once and leaves the series as it is.
        /// Without a reread, the current MassCurveSeries is converted as is.
        /// </summary>
        public void calculateTimeSeries(bool needRereadMassCurve)
        {
            if (TotalPrecipitation <= 0)
                return;

            if (needRereadMassCurve)
            {
                if (!File.Exists(MassCurveFilePath))
                    return;

                
                // Any failure while removing the old entries from the context is ignored, and the
                // list is cleared either way.
                try
                {
                    if (MassCurveSeries.Count > 0)
                    {
                        StormLibrary.Singleton.DBContext.MassCurveSeries.RemoveRange(MassCurveSeries);
                    }
                }
                catch
                { }
                MassCurveSeries.Clear();
                

                try
                {
                    using (StreamReader sr = new StreamReader(MassCurveFilePath))
                    {
                        String readline;
                        int lineCount = 0;
                        int order = 1;

                        while ((readline = sr.ReadLine()) != null)
                        {
                            lineCount++;
                            if (lineCount == 1)
                            {
                                // description
                                Description = readline;
                                continue;
                            }
                            if (lineCount == 2)
                            {
                                // The value goes through a double first, so text such as "10.0" is
                                // accepted and rounded to an integer.
                                _timeStepMinute = Convert.ToInt32(Convert.ToDouble(readline));
                                OnPropertyChanged("TimeStepMinute");
                                continue;
                            }
                            if (lineCount == 3)
                            {
                                _totalDurationHour = _timeStepMinute * Convert.ToInt32(Convert.ToDouble(readline)) / 60;
                                OnPropertyChanged("TotalDurationHour");
                                continue;
                            }

                            // Non-numeric text throws; the catch below logs it and keeps the
                            // values read up to that point, so the series is built from that
                            // partial list.
                            double double_value = Double.Parse(readline);
                            if (double_value < 0)
                            {
                                break;
                            }
                            //data
                            MassCurveSeries.Add(new MassCurveSeries { DesignStormMass = this, Order = order++, Value = double_value });
                        }
                    }
                    OnPropertyChanged("MassCurveSeries");
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
            }

            // With no curve values, DesignStormTimeSeries is left untouched.
            if (MassCurveSeries.Count == 0)
                return;
            //importing the storm time series
            DesignStormTimeSeries.Clear();
            // toRainGroupStorm can write a mass curve file as a side effect when MassCurveFilePath
            // points to no file.
            IEnumerable<IDateTimeValue> storm = toRainGroupStorm().GetDataValues();
            DateTime startTime = storm.First().DateTime;
            foreach (var loopValue in storm)
            {
                DesignStormTimeSeries.Add(new DesignStormTimeSeries { DateTime = Convert.ToInt32(loopValue.DateTime.Subtract(startTime).TotalMinutes), Amount = loopValue.Value });
            }
            // The user step is taken from the gap between the first two entries, for example 0 and
            // 5 minutes gives 5. When that differs from the current value, the setter runs
            // calculateTimeSeries() again.
            if (DesignStormTimeSeries.Count>=2)
                UserTimeStepMinute =  Convert.ToInt32(DesignStormTimeSeries[1].DateTime_DateTime.Subtract(DesignStormTimeSeries[0].DateTime_DateTime).TotalMinutes);
            OnPropertyChanged("DesignStormTimeSeries");
            DesignStormTimeSeriesView.Refresh();
        }
        public override void calculateTimeSeries()
        {
            calculateTimeSeries(false);
        }
        public override Storm toRainGroupStorm()
        {
            var anwser = base.toRainGroupStorm() as StormOtthymo;
            if (anwser != null)
            {
                anwser.UserTimeStep = UserTimeStepMinute;
                String filePath=MassCurveFilePath;
                // With no file at the current path, a file is placed in a MASS subfolder beside
                // the active project file, or under a new GUID temp folder if the project path has
                // no directory.
                if (!File.Exists(filePath))
                {
                    String directory = Path.GetDirectoryName(Project.ActiveProject.FilePath);
                    if (String.IsNullOrEmpty(directory))
                    {
                        String tempDir = Path.GetTempPath();
                        String tempDirName = Guid.NewGuid().ToString();
                        directory = tempDir + tempDirName + Path.DirectorySeparatorChar;
                    }
                    directory = Path.Combine(directory, "MASS");
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    String fileName = Path.GetFileName(MassCurveFilePath);
                    // Without a file name in the current path, the name becomes "<Name>.mst".
                    if (String.IsNullOrEmpty(fileName))
                    {
                        fileName = String.Format("{0}.mst", Name);
                    }
                    filePath = Path.Combine(directory, fileName);
                    // A taken name gets a numeric suffix, for example storm.mst becomes
                    // storm1.mst, then storm2.mst. If suffixes 1 to 998 are all taken, the
                    // suffix-999 path is used whether or not it exists.
                    if (File.Exists(filePath))
                    {
                        String extensionName=Path.GetExtension(fileName);
                        String fileName_NoExtention=Path.GetFileNameWithoutExtension(fileName);
                        for (int i = 1; i < 1000;i++ )
                        {
                            filePath = Path.Combine(directory, String.Format("{0}{1}{2}", fileName_NoExtention,i,extensionName));
                            if (!File.Exists(filePath))
                            {
                                break;
                            }
                        }

                    }
                    
                    // MassCurveFilePath is not changed here; only the returned storm points to the
                    // new file, and nothing is written when the curve list is empty.
                    saveMassCurve(filePath);
                }

                anwser.Type = StormFileType.Mass;
                anwser.TotalPercipitation = Convert.ToDecimal(TotalPrecipitation);
                anwser.AbsoluteFilePath = filePath;
                // Both paths receive the same full path.
                anwser.RelativeFilePath = filePath;
                anwser.DataSource = Storm.DataSourceType.File;
            }
            return anwser;
        }

        public override int Order
        {
            // This storm type returns 9, where the Read storm returns 5 and the SCS storm returns
            // 6.
            get { return 9; }
        }

        

        /// <summary>
        /// Precipitation and user step are written to their fields, so their setters do not
        /// recalculate before the file has been read. calculateTimeSeries(true) then loads the
        /// curve from the storm's absolute file path.
        /// </summary>
        public override void toResourceLibraryStorm(StormOtthymo storm)
        {
            MassCurveSeries = new ObservableCollection<MassCurveSeries>();
            this.DesignStormType = DesignStormType.Mass;
            this._totalPrecipitation = (double)storm.TotalPercipitation;
            this._userTimeStepMinute = (int)storm.UserTimeStep;
            this.TotalDurationHour = (int)storm.TotalDuration;
            MassCurveFilePath = storm.AbsoluteFilePath;
            calculateTimeSeries(true);

        }
        #endregion

    }
}
