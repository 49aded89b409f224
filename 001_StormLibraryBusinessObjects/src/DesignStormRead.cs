/*
 * Loads a design storm's time series from a file. A path whose extension contains ".stm" is read
 * as an STM text file (unit code, name, time step, value count, values, then a negative
 * terminator); any other path is read as a CSV of minute,amount rows after a header line.
 * calculateTimeSeries calls DeleteTimeSeries before either reader appends entries, logs any
 * exception, and always raises the change notification and refreshes the view. toRainGroupStorm
 * packs the series into a StormOtthymo. toResourceLibraryStorm imports from one and uses that
 * storm's own values when the file yields none. Every construction draws a new Id from the
 * context's CurrentDesignStormReads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ThirdParty.Logger;
using System.Data.Entity;
using VO3.BusinessObjects;
using VO3.BusinessObjects.Data;
using VO3.BusinessObjects.Interfaces;

namespace StormLibrary.BusinessObjects
{
    [Serializable]
    public class DesignStormRead : DesignStorm
    {
        #region data members and constructors

        /// <summary>
        /// The default is Chicago; the constructor and toResourceLibraryStorm also reset it to
        /// Chicago.
        /// </summary>
        private OriginalDesignStormType _originalType = OriginalDesignStormType.Chicago;
        private String _filePath = String.Empty;
        public DesignStormRead():this(null)
        {
        }
        public DesignStormRead(DesignStormRead existingReadStorm)
            : base(existingReadStorm)
        {

            this.Id = StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentDesignStormReads);
            this.DesignStormType = DesignStormType.Read;
            this.OriginalDesignStormType = OriginalDesignStormType.Chicago;
            if (existingReadStorm != null)
            {
                FilePath = existingReadStorm.FilePath;
                // The source series is copied only if this storm's series is still empty after the
                // base constructor. Each copied entry points back to this storm through
                // DesignStormRead.
                if (DesignStormTimeSeries.Count == 0)
                {
                    foreach (IDataWithTimeStamp loopTimeSeries in existingReadStorm.DesignStormTimeSeries)
                    {
                        DesignStormTimeSeries.Add(new DesignStormTimeSeries
                        {
                            DesignStormRead = this,
                            DateTime_DateTime = loopTimeSeries.DateTime_DateTime,
                            Amount = loopTimeSeries.Value1,
                        });

                    }
                }
            }
        }
        #endregion
        #region properties
        [System.ComponentModel.Browsable(false)]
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
        [System.ComponentModel.Browsable(false)]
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
        [System.ComponentModel.Browsable(false)]
        public override Unit Unit
        {
            get
            {
                return base.Unit;
            }
            set
            {
                base.Unit = value;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public virtual OriginalDesignStormType OriginalDesignStormType
        {
            get { return _originalType; }
            set
            {
                if (_originalType == value)
                    return;
                _originalType = value;
                OnPropertyChanged("OriginalDesignStormType");
            }
        }
 
        public static List < OriginalDesignStormType> OriginalDesignStormTypes
        {
            get
            { 
                // Each read returns a new list of three types, so changing it has no lasting
                // effect.
                return new List<OriginalDesignStormType>()
                {
                    OriginalDesignStormType.Chicago,
                    OriginalDesignStormType.AES,
                    OriginalDesignStormType.SCS
                }; 
            }
        }

        /// <summary>
        /// Builds a throwaway storm, which also draws a new Id, and parses the whole file to test
        /// for at least one entry.
        /// </summary>
        public static bool HasData(String file)
        {
            DesignStormRead ds = new DesignStormRead { FilePath = file };
            ds.calculateTimeSeries();
            return ds.DesignStormTimeSeries.Count > 0;
        }
        [System.ComponentModel.Browsable(false)]
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                // Null and unchanged paths are ignored and raise no notification.
                if (value == null || _filePath.Equals(value))
                    return;
                _filePath = value;
                this.OnPropertyChanged("FilePath");

            }
        }
        public override void setNameAsFileName()
        {
            String fileName=getFileName(FilePath);
            if (!String.IsNullOrEmpty(fileName))
            {
                this.Name = fileName;

            }
        }
        

        #endregion


        #region functions

        private void readstm()
        {
            if (!File.Exists(FilePath))
                return;
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String readline;
                int lineCount = 0;
                int timeStepCount = 0;
                // Unit code 2 keeps amounts as read; any other code multiplies them by 25.4.
                int unitType = 2;
                int totalData = 0;
                int savedInt=-1;
                double savedDouble=-1.0;
                while ((readline = sr.ReadLine()) != null)
                    {
                    lineCount++;
                    if (lineCount <= 4)
                    {
                        savedInt=-1;
                        if (!Int32.TryParse(readline, out savedInt))
                        {
                           if(Double.TryParse(readline,out savedDouble))
                           {
                               savedInt=System.Convert.ToInt32( savedDouble);
                           }
                        }
                       
                    }
                    if (lineCount == 1 && savedInt > 0)
                    {
                        unitType = savedInt;
                        continue;
                    }
                    if (lineCount == 2)
                    {
                        Name = readline;
                        Description=readline;
                        continue;
                    }
                    if (lineCount == 3 && savedInt > 0)
                    {
                        _timeStepMinute = savedInt;
                        OnPropertyChanged("TimeStepMinute");
                        continue;
                    }
                    if (lineCount == 4 && savedInt > 0)
                    {
                        totalData = savedInt;
                        continue;
                    }
                    double double_value=-1.0;
                    if (Double.TryParse(readline, out double_value))
                    {
                        if(double_value <0)
                        {
                            break;
                        }
                        //data
                        DesignStormTimeSeries.Add(new DesignStormTimeSeries { DesignStormRead = this, DateTime = timeStepCount * TimeStepMinute, Amount = unitType == 2 ? double_value : double_value * 25.4 });
                        timeStepCount++;
                    }
                }

                if (timeStepCount != totalData) // trust the timestep count
                {
                    totalData = timeStepCount;
                }
                Unit = (Unit)unitType;
                // Integer division: a 5-minute step with 30 values gives 150/60 = 2 hours.
                _totalDurationHour = TimeStepMinute * totalData / 60;
                OnPropertyChanged("TotalDurationHour");
            }
        }
        /// <summary>
        /// format must be 
        /// time in minutes, amount
        /// 30,156.39
        /// 120,0.06
        /// </summary>
        private void readcsv()
        {
            if (!File.Exists(FilePath))
                return;
            using (StreamReader sr = new StreamReader(FilePath))
            {
                String readline;
                int lineCount = 0;
                // Both the time step and the duration are derived from the accepted rows rather
                // than read from the file.
                int timeStepCount = -1;
                double savedDouble = 0;
                // The starting value of int.MaxValue lets Math.Min find the smallest positive gap.
                // Rows at 0, 5 and 15 give 5; with fewer than two rows, or no positive gap, the
                // step stays int.MaxValue.
                _timeStepMinute = int.MaxValue;
                    while ((readline = sr.ReadLine()) != null)
                    {
                        lineCount++;
                        if (lineCount >= 2)
                        {
                            String[] values= readline.Split(new char[]{','});
                            // A row is kept only if it has two fields, its amount is a
                            // non-negative number and its time is a non-negative integer. Because
                            // the checks short-circuit, an invalid amount leaves timeStepCount as
                            // it was.
                            if (values.Length >= 2 && Double.TryParse(values[1], out savedDouble) && savedDouble >= 0 && Int32.TryParse(values[0], out timeStepCount) && timeStepCount >= 0)
                            {
                                if (DesignStormTimeSeries.Count > 0)
                                {
                                    int interval=timeStepCount - ((DesignStormTimeSeries)DesignStormTimeSeries[DesignStormTimeSeries.Count - 1]).DateTime;
                                    if (interval > 0)
                                    {
                                        _timeStepMinute = Math.Min(_timeStepMinute, interval);
                                    }
                                }
                                DesignStormTimeSeries.Add(new DesignStormTimeSeries { DesignStormRead = this, DateTime = timeStepCount, Amount = savedDouble });
                            }
                        }
                    }

               
                // timeStepCount holds the time of the last row whose time field was parsed. A last
                // time of 150 gives 2 hours; if no row reached that parse it is -1, which gives 0.
                _totalDurationHour =  timeStepCount / 60;
                OnPropertyChanged("TimeStepMinute");
                OnPropertyChanged("TotalDurationHour");
            }
        }

        public override void calculateTimeSeries()
        {
            // A missing file returns before DeleteTimeSeries, so the existing series is kept.
            if (!File.Exists(FilePath))
                return;

            try
            {
                
                DeleteTimeSeries();
                FileInfo fi = new FileInfo(FilePath);
                // The extension is compared in lower case, so ".STM" also selects the STM reader.
                if (fi.Extension.ToLower().Contains(".stm"))
                {
                    readstm();
                }
                else
                {
                    readcsv();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            finally
            {
                // These run even after a logged exception, so the view shows whatever was read
                // before the failure.
                OnPropertyChanged("DesignStormTimeSeries");
                DesignStormTimeSeriesView.Refresh();
            }
        }
        public override Storm toRainGroupStorm()
        {
            var anwser = base.toRainGroupStorm() as StormOtthymo;

            if (anwser != null)
            {
                anwser.Type = StormFileType.Read;
                // An empty Description is replaced by Name.
                anwser.Description = String.IsNullOrEmpty(Description) ? Name : Description;
                anwser.DataSource = Storm.DataSourceType.Imported;
                saveTimeSeriesToOtthymoStorm(anwser);
            }
            return anwser;
        }
        public override int Order
        {
            get { return 5; }
        }

        protected override string TimeSeriesDataForeignKey
        {
            get { return "DesignStormReadId"; }
        }

        public override void toResourceLibraryStorm(StormOtthymo storm)
        {
            // The import first reads FilePath. HasData then parses the same file again through a
            // second instance to decide whether to fall back.
            this.Id=StormLibraryContext.GetUniqueID(StormLibrary.Singleton.DBContext.CurrentDesignStormReads);
            this.DesignStormType=DesignStormType.Read;
            this.OriginalDesignStormType=OriginalDesignStormType.Chicago;
            FilePath = storm.AbsoluteFilePath;
            calculateTimeSeries();
            if (!HasData(storm.AbsoluteFilePath))
            {
                DateTime dt = new DateTime(2000, 1, 1);
               var tempDesignStormReadTimeSeries= new List<IDataWithTimeStamp>();
                // The fallback timestamps start at 2000-01-01 00:00 and step by the storm's
                // TimeStepMinute, for example 00:00, 00:10 and 00:20 for a 10-minute step.
                foreach (IDateTimeValue loopValue in storm.DesignStormTimeSeries)
                {
                    tempDesignStormReadTimeSeries.Add(new DesignStormTimeSeries() { DateTime_DateTime = dt, Amount = loopValue.Value });
                    dt = dt.AddMinutes(storm.TimeStepMinute);
                }
                if(tempDesignStormReadTimeSeries.Count()>0)
                {
                // Fallback entries are added only if the series is still empty, so values read
                // from the file are never mixed with them.
                if (DesignStormTimeSeries.Count == 0)
                {
                    foreach (var loopValue in tempDesignStormReadTimeSeries)
                    {
                        DesignStormTimeSeries.Add(new DesignStormTimeSeries() { DateTime_DateTime = loopValue.DateTime_DateTime, Amount = loopValue.Value1, DesignStormRead = this });
                    }
                }
                }
            }

            
        }
        #endregion
    }
}
