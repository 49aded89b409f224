/*
 * Holds the settings of a design storm and turns them into a rainfall time series for the Chicago,
 * Mass and Read storm types. GetDataValues picks a generator by Type, then scales every value by
 * RFACT or by XK·XL^XM and moves times by NSHIFT steps; GetDataValuesXY and ToVO3InputFile both
 * use its result. Mass and Read storms get raw values from GetOriginalTimeSeriesValues, which
 * reads the storm file when DataSource is File and otherwise pads the stored series with zeros.
 * ReadStormFile and Export share one line layout, and the Generate and Populate methods write and
 * parse flat parameter lists by the same positions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using VALRENO;
using VALRENO.Common.Metadata;
using System.Linq;
using System.Windows.Controls.WpfPropertyGrid;
using System.IO;
using VO3.BusinessObjects.Properties;
using VO3.BusinessObjects.Otthymo.DesignStorms;
using VO3.BusinessObjects.CustomEditors;
using VO3.BusinessObjects.Interfaces;

using System.Runtime.Serialization;
using ThirdParty.Logger;

namespace VO3.BusinessObjects.Data
{
    /// <summary>
    /// Serialized both as a data contract, through the members marked DataMember with object
    /// references kept, and as Serializable; the two CategoryOrder entries set where the IDF Curve
    /// and Modify Storm groups sit in the property grid.
    /// </summary>
    [DataContract(IsReference = true)]
    [CategoryOrder("IDF Curve", 3)]
    [CategoryOrder("Modify Storm", 4)]
    [Serializable]
    public class StormOtthymo : Storm
    {
        #region Properties

        /// <summary>
        /// Unit code of the storm. ReadStormFile sets it from the first line of a Read storm file,
        /// and GenerateParameters and Export write it as its integer value. Like most setters here,
        /// it notifies only on a real change.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("General")]
        [DisplayName("IUNITS")]
        [Description("1 indicates in/hr, 2 indicates mm/hr")]
        [PropertyOrder(10)]
        public Unit IUnit
        {
            get { return _iUnit; }
            set
            {
                if (_iUnit != value)
                {
                    _iUnit = value;
                    OnPropertyChanged("IUnit");
                }
            }
        }

        [Category("General")]
        [DisplayName("Type")]
        [Description("Type of Storm")]
        [PropertyOrder(4)]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public StormFileType Type
        {
            get { return _type; }
            // When the type changes while the source is Imported, it falls back to File through
            // the DataSource setter, so GetOriginalTimeSeriesValues reads FileName again instead
            // of the stored series, and DataSource is notified as well.
            set
            {
                if (_type != value)
                {
                    _type = value;

                    if (DataSource == Storm.DataSourceType.Imported)
                    {
                        DataSource = Storm.DataSourceType.File;
                    }
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// DT in minutes, the spacing used for generated, read and exported values. ReadStormFile
        /// overwrites it from the file, and the Chicago builder divides by it, so a zero step
        /// throws there and GetDataValues logs it and returns an empty list.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("General")]
        [DisplayName(@"DT [min]")]
        [Description("Storm's time increment")]
        [NumberRange(1.0, Double.PositiveInfinity, 1)]
        [PropertyOrder(13)]
        public decimal TimeStep
        {
            get { return _timeStep; }
            set
            {
                if (_timeStep != value)
                {
                    _timeStep = value;
                    OnPropertyChanged("TimeStep");
                }
            }
        }

        /// <summary>
        /// SDT in minutes, the output step of a mass storm; GenerateMassStormValues resamples to it
        /// only when it is smaller than TimeStep and fits into it a near-whole number of times. It
        /// has no EdmScalarProperty and, unlike TimeStep, changing it also notifies
        /// DesignStormTimeSeries.
        /// </summary>
        [Category("General")]
        [DisplayName("SDT [min]")]
        [Description("Description of Design Storm")]
        [NumberRange(1.0, 1000.0, 0)]
        [PropertyOrder(11)]
        public decimal UserTimeStep
        {
            get { return _userTimeStep; }
            set
            {
                if (_userTimeStep != value)
                {
                    SetModified(_userTimeStep, value);
                    _userTimeStep = value;
                    OnPropertyChanged("UserTimeStep");
                    OnPropertyChanged("DesignStormTimeSeries");
                }
            }
        }

        /// <summary>
        /// TD in hours; the Chicago builder turns it into whole minutes, e.g. 4 h gives 240 min and
        /// 24 steps of 10 min. A zero value makes the Chicago generator return no values.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("General")]
        [DisplayName(@"TD (hr)")]
        [Description("Total duration of the storm")]
        [NumberRange(0.0, 1000.0, 0)]
        [PropertyOrder(11)]
        public decimal TotalDuration
        {
            get { return _totalDuration; }
            set
            {
                if (_totalDuration != value)
                {
                    SetModified(_totalDuration, value);
                    _totalDuration = value;
                    OnPropertyChanged("TotalDuration");
                }
            }
        }

        /// <summary>
        /// R places the peak: the Chicago peak falls in step round(TD·60·R/DT), e.g. 240·0.333/10 =
        /// 7.99 rounds to step 8. Zero, like a zero TD, yields no Chicago values.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("General")]
        [DisplayName(@"R")]
        [Description("Ratio of time to peak to total duration")]
        [NumberRange(0.0, 1.0, 0)]
        [PropertyOrder(12)]
        public decimal Ratio
        {
            get { return _ratio; }
            set
            {
                if (_ratio != value)
                {
                    SetModified(_ratio, value);
                    _ratio = value;
                    OnPropertyChanged("Ratio");
                }
            }
        }

        /// <summary>
        /// PTOT multiplies each step's difference of the mass curve in GenerateMassStormValues;
        /// GenerateParameters writes it twice for a mass storm.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("General")]
        [DisplayName(@"PTOT [mm]")]
        [Description("Total Precipitation of Mass Storm")]
        [NumberRange(0.0, 1000.0, 0)]
        [PropertyOrder(14)]
        public decimal TotalPercipitation
        {
            get { return _totalPrecipitation; }
            set
            {
                if (_totalPrecipitation != value)
                {
                    SetModified(_totalPrecipitation, value);
                    _totalPrecipitation = value;
                    OnPropertyChanged("TotalPercipitation");
                }
            }
        }

        /// <summary>
        /// Holds the value stored in the DataSource column. DataSource below hides the base member
        /// and reads and writes this field. The constructor sets it directly, which skips the file
        /// import that the setter performs.
        /// </summary>
        [Column("DataSource")]
        [Browsable(false)]
        public DataSourceType dataSourceDatabase { get; set; }

        [DisplayName(@"Data Source")]
        [Description("Data Source")]
        [Category("General")]
        [PropertyOrder(15)]
        [NotMapped]
        public new DataSourceType DataSource
        {
            get { return dataSourceDatabase; }
            set
            {
                if (dataSourceDatabase != value)
                {
                    // Moving to Imported reads the current file while the old source is still set
                    // and, if it gave any values, passes them to SaveTimeSeries; an empty or
                    // unreadable file still changes the source. The read also sets Description,
                    // TimeStep and, for Read storms, IUnit from the file.
                    if (value == DataSourceType.Imported)
                    {
                        List<IDateTimeValue> tempCollectionValues = ReadStormFile();
                        if (tempCollectionValues.Count > 0)
                        {
                            SaveTimeSeries(tempCollectionValues, true);
                        }
                    }

                    dataSourceDatabase = value;
                    OnPropertyChanged("DataSource");
                }
            }
        }

        /// <summary>
        /// Both path forms are serialized as data members and forward to the FilePath helper, so
        /// setting either during load fills the same object.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public string RelativeFilePath
        {
            get { return FilePath.RelativePath; }
            set { FilePath.RelativePath = value; }
        }

        [DataMember]
        [Browsable(false)]
        public string AbsoluteFilePath
        {
            get { return FilePath.AbsolutePath; }
            set { FilePath.AbsolutePath = value; }
        }

        /// <summary>
        /// Created on first use. While no save path delegate is attached and a project is active,
        /// it attaches one that reads the active project's path each time it is called, so later
        /// project path changes are seen. The setter ignores null, so assigning null keeps the
        /// current helper.
        /// </summary>
        [NotMapped]
        [Browsable(false)]
        private RelativeFilePath FilePath
        {
            get
            {
                if (_filePath == null)
                {
                    _filePath = new RelativeFilePath();
                }
                if (_filePath.SaveFilePath == null && Project.ActiveProject != null)
                {
                    _filePath.SaveFilePath = () => Project.ActiveProject.FilePath;
                }
                return _filePath;
            }
            set
            {
                if (value != null)
                    _filePath = value;
            }
        }

        [DisplayName("File Name")]
        [Description("Name of data file")]
        [Category("General")]
        [FilePathEdit("Storm Files (*.mst;*.stm)|*.mst;*.stm|Text Files (*.txt)|*.txt)")]
        [PropertyOrder(16)]
        [NotMapped]
        public string FileName
        {
            get { return FilePath.CurrentFilePath; }
            // Always notifies, even for the same path. A non-blank path also renames the storm to
            // the file's base name, e.g. chi100.stm becomes chi100; a blank one clears the path
            // but keeps the name.
            set
            {
                FilePath.CurrentFilePath = value;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Name = Path.GetFileNameWithoutExtension(value);
                }
                OnPropertyChanged("FileName");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        /// <summary>
        /// ICASE chooses, in GenerateChicagoStormValues and GenerateParameters, between A, B and C
        /// and a curve fitted to the TI pairs. Its setter raises no change notification and calls
        /// no SetModified, unlike the other IDF settings.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("IDF Curve")]
        [DisplayName("ICASE")]
        [Description("Choice of IDF Curve calculation")]
        [PropertyOrder(10)]
        public ChicagoICase IDFType
        {
            get { return _IDFType; }
            set { _IDFType = value; }
        }

        /// <summary>
        /// A, B and C are the constants of the intensity formula a/(t+b)^c that the Chicago builder
        /// uses when ICASE is the regression equation.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("IDF Curve")]
        [DisplayName(@"A")]
        [Description("Constant A in the IDF equation")]
        [PropertyOrder(11)]
        [NumberRange(0.001, 10000.0, 3)]
        public decimal A
        {
            get { return _a; }
            set
            {
                if (value != _a)
                {
                    SetModified(_a, value);
                    _a = value;
                    OnPropertyChanged("A");
                    OnPropertyChanged("DesignStormTimeSeries");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("IDF Curve")]
        [DisplayName(@"B")]
        [Description("Constant B in the IDF equation")]
        [PropertyOrder(12)]
        [NumberRange(0.001, 10000.0, 3)]
        public decimal B
        {
            get { return _b; }
            set
            {
                if (value != _b)
                {
                    SetModified(_b, value);
                    _b = value;
                    OnPropertyChanged("B");
                    OnPropertyChanged("DesignStormTimeSeries");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [Category("IDF Curve")]
        [DisplayName(@"C")]
        [Description("Constant C in the IDF equation")]
        [PropertyOrder(13)]
        [NumberRange(0.001, 10000.0, 3)]
        public decimal C
        {
            get { return _c; }
            set
            {
                if (value != _c)
                {
                    SetModified(_c, value);
                    _c = value;
                    OnPropertyChanged("C");
                    OnPropertyChanged("DesignStormTimeSeries");
                }
            }
        }

        /// <summary>
        /// Created empty on first read. PopulateProperties appends pairs without clearing,
        /// GenerateParameters writes them sorted by Time, and the fit in GenerateChicagoStormValues
        /// needs at least two pairs.
        /// </summary>
        [DisplayName("TI Pairs")]
        [Description("Time-Intensity value pairs")]
        [Category("IDF Curve")]
        [CollectionEditor("Time-Intensity Editor", 20, "", false, "", "", "", false, true, SortedColumnName = "Time")]
        [PropertyOrder(13)]
        public virtual ICollection<StormOtthymoIntensitySeries> TimeIntensity
        {
            get { return _stormTimeIntensitySeries ?? (_stormTimeIntensitySeries = new ObservableCollection<StormOtthymoIntensitySeries>()); }
            set
            {
                if (value != _stormTimeIntensitySeries)
                {
                    _stormTimeIntensitySeries = value;
                    OnPropertyChanged("TimeIntensity");
                    OnPropertyChanged("DesignStormTimeSeries");
                }
            }
        }

        /// <summary>
        /// The modify-storm setters have no equality check, so each assignment calls SetModified
        /// and notifies, even with the same value.
        /// </summary>
        [DisplayName("Type")]
        [Description("Modify Storm Type")]
        [Category("Modify Storm")]
        [PropertyOrder(10)]
        public ModifyStormType ModifyStormType
        {
            get { return _modifyStormType; }
            set
            {
                SetModified(_modifyStormType, value);
                _modifyStormType = value;
                OnPropertyChanged("ModifyStormType");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        /// <summary>
        /// Number of DT steps to move the storm; GetDataValues moves every time by NShift·TimeStep
        /// minutes, e.g. 2 steps of 10 min move each value 20 min later.
        /// </summary>
        [DisplayName("NSHIFT")]
        [Description("Time step")]
        [Category("Modify Storm")]
        [NumberRange(0.0, 1000.0, 0)]
        [PropertyOrder(11)]
        public int NShift
        {
            get { return _nshift; }
            set
            {
                SetModified(_nshift, value);
                _nshift = value;
                OnPropertyChanged("NShift");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        /// <summary>
        /// Used only when ModifyStormType is Factor; GetDataValues multiplies every value by it and
        /// skips that pass when it is exactly 1.
        /// </summary>
        [DisplayName("RFACT")]
        [Description("Factor used to multiply all rainfall increments")]
        [Category("Modify Storm")]
        [NumberRange(0.0, 1000.0, 3)]
        [PropertyOrder(12)]
        public decimal RFact
        {
            get { return _rfact; }
            set
            {
                SetModified(_rfact, value);
                _rfact = value;
                OnPropertyChanged("RFact");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        /// <summary>
        /// In Equation mode, XK, XL and XM replace RFACT with the factor XK·XL^XM; the defaults
        /// 0.95, 3 and −0.156 give 0.95·0.8425 ≈ 0.80.
        /// </summary>
        [DisplayName("XK")]
        [Description("Constant in equation")]
        [Category("Modify Storm")]
        [NumberRange(0.0, 1000.0, 3)]
        [PropertyOrder(13)]
        public decimal Xk
        {
            get { return _xk; }
            set
            {
                SetModified(_xk, value);
                _xk = value;
                OnPropertyChanged("Xk");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        [DisplayName("XL")]
        [Description("Distance from the epicentre of the storm to the centre of the watershed")]
        [PropertyUnits("KM", "MI", 0.62137119d, 3)]
        [Category("Modify Storm")]
        [NumberRange(1d, 1000d, 3)]
        [PropertyOrder(14)]
        public decimal Xl
        {
            get { return _xl; }
            set
            {
                SetModified(_xl, value);
                _xl = value;
                OnPropertyChanged("Xl");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        [DisplayName("XM")]
        [Description("Exponent used in equation")]
        [Category("Modify Storm")]
        [NumberRange(-1000.0, 1000.0, 3)]
        [PropertyOrder(15)]
        public decimal Xm
        {
            get { return _xm; }
            set
            {
                SetModified(_xm, value);
                _xm = value;
                OnPropertyChanged("Xm");
                OnPropertyChanged("DesignStormTimeSeries");
            }
        }

        #endregion Properties

        #region Attributes

        /// <summary>
        /// DataContractSerializer creates objects without running field initializers, so these
        /// defaults reach new storms only; loaded storms take what was stored.
        /// </summary>
        [DataMember]
        private Unit _iUnit = Unit.Metric;

        [DataMember]
        private StormFileType _type;

        [DataMember]
        private decimal _timeStep = 10;  //TimeStep as in MTS or STM files

        [DataMember]
        private decimal _userTimeStep = 10;  //SDT

        [DataMember]
        private decimal _totalDuration = 4;

        [DataMember]
        private decimal _ratio = 0.333m;

        [DataMember]
        private decimal _totalPrecipitation = 65;  //PTOT

        private string _relativeFilePath = string.Empty;
        /// <summary>
        /// Backing field of FilePath, created on demand there.
        /// </summary>
        private RelativeFilePath _filePath;

        [DataMember]
        private ChicagoICase _IDFType = ChicagoICase.RegressionEquation;

        [DataMember]
        private decimal _a = 1770.0m;

        [DataMember]
        private decimal _b = 4.0m;

        [DataMember]
        private decimal _c = 0.82m;

        [DataMember]
        private ICollection<StormOtthymoIntensitySeries> _stormTimeIntensitySeries;

        /// <summary>
        /// The modify-storm defaults below are the same literals ModifyStormHasChanged treats as
        /// unchanged, so changing one means changing both.
        /// </summary>
        [DataMember]
        private ModifyStormType _modifyStormType = ModifyStormType.Factor;

        [DataMember]
        private int _nshift;

        [DataMember]
        private decimal _rfact = 1.000m;

        [DataMember]
        private decimal _xk = 0.95m;

        [DataMember]
        private decimal _xl = 3;

        [DataMember]
        private decimal _xm = -0.156m;

        #endregion Attributes

        /// <summary>
        /// Starts with a File source set on the field, so no import is attempted before a file name
        /// exists.
        /// </summary>
        public StormOtthymo(string name, string description = "")
            : base(name, description)
        {
            dataSourceDatabase = DataSourceType.File;
        }

        /// <summary>
        /// Names a new storm Storm with an empty description.
        /// </summary>
        public StormOtthymo()
            : this("Storm")
        {
        }

        /// <summary>
        /// Builds the grid visibility map, from property name to shown flag, using Type, ICASE and
        /// the modify mode. IUnit, Type, DataSource and ICASE are always hidden. Chicago shows TD,
        /// R and DT; Mass shows PTOT and SDT; FileName shows for Mass or Read only with a File
        /// source. For Chicago, ICASE picks A, B, C or the TI pairs; the modify mode picks RFACT or
        /// XK, XL and XM.
        /// </summary>
        public override Dictionary<string, bool> GetPropertiesAndBrowsables()
        {
            Dictionary<string, bool> dictProp = new Dictionary<string, bool>();
            bool chicagoType = Type == StormFileType.Chicago,
                readType = Type == StormFileType.Read,
                massType = Type == StormFileType.Mass;
            dictProp.Add(GetPropertyName(() => IUnit), false);
            dictProp.Add(GetPropertyName(() => Type), false);
            dictProp.Add(GetPropertyName(() => TotalDuration), chicagoType);
            dictProp.Add(GetPropertyName(() => Ratio), chicagoType);
            dictProp.Add(GetPropertyName(() => TimeStep), chicagoType);
            dictProp.Add(GetPropertyName(() => TotalPercipitation), massType);
            dictProp.Add(GetPropertyName(() => DataSource), false);
            dictProp.Add(GetPropertyName(() => FileName), (massType || readType) && DataSource == DataSourceType.File);
            dictProp.Add(GetPropertyName(() => UserTimeStep), massType);

            bool iDFRegression = IDFType == ChicagoICase.RegressionEquation;
            dictProp.Add(GetPropertyName(() => IDFType), false);
            dictProp.Add(GetPropertyName(() => A), chicagoType && iDFRegression);
            dictProp.Add(GetPropertyName(() => B), chicagoType && iDFRegression);
            dictProp.Add(GetPropertyName(() => C), chicagoType && iDFRegression);
            dictProp.Add(GetPropertyName(() => TimeIntensity), chicagoType && !iDFRegression);

            // Reads the field rather than the property; both give the same value.
            bool modifyTypeFactor = _modifyStormType == ModifyStormType.Factor;
            dictProp.Add(GetPropertyName(() => RFact), modifyTypeFactor);
            dictProp.Add(GetPropertyName(() => Xk), !modifyTypeFactor);
            dictProp.Add(GetPropertyName(() => Xl), !modifyTypeFactor);
            dictProp.Add(GetPropertyName(() => Xm), !modifyTypeFactor);

            return dictProp;
        }

        /// <summary>
        /// Fills x with OLE automation dates and y with the values of GetDataValues, stepping from
        /// startingTime by DT rather than using each value's own time. An empty series gives two
        /// empty arrays.
        /// </summary>
        public override void GetDataValuesXY(DateTime startingTime, DateTime endingTime, out double[] x, out double[] y)
        {
            x = null;
            y = null;
            IEnumerable<IDateTimeValue> values = GetDataValues();
            if (values == null) return;
            x = new double[values.Count()];
            y = new double[values.Count()];
            int count = 0;
            DateTime atDateTime = startingTime;
            // DT in hours for AddHours, e.g. 10 min gives 0.1667 h.
            double hours = Convert.ToDouble(TimeStep) / 60;

            foreach (var v in values)
            {
                x[count] = atDateTime.ToOADate();
                y[count] = v.Value;
                atDateTime = atDateTime.AddHours(hours);
                count++;
            }
        }

        /// <summary>
        /// Builds a fresh list on each call: a generator by Type, then the RFACT or equation
        /// factor, then the NSHIFT time shift. Every generator creates new value objects, so
        /// scaling and shifting here never alter stored series. Another type, a null from the
        /// Chicago generator, or an exception before generation all give an empty list. An
        /// exception after generation returns the values as far as they were changed.
        /// </summary>
        public override IEnumerable<IDateTimeValue> GetDataValues()
        {
            List<IDateTimeValue> designStormValues = null;
            try
            {
                switch (Type)
                {
                    case StormFileType.Chicago:
                        designStormValues = GenerateChicagoStormValues();
                        break;

                    case StormFileType.Mass:
                        designStormValues = GenerateMassStormValues();
                        break;

                    case StormFileType.Read:
                        designStormValues = GenereateReadStormValues();
                        break;
                }
                double rFact = Convert.ToDouble(RFact);
                if (ModifyStormType == ModifyStormType.Equation)
                {
                    rFact = Convert.ToDouble(Xk * Convert.ToDecimal(Math.Pow(Convert.ToDouble(Xl), Convert.ToDouble(Xm))));
                }
                if (rFact != 1d)
                {
                    foreach (var v in designStormValues)
                    {
                        v.Value *= rFact;
                    }
                }
                if (NShift != 0)
                {
                    double minutes = Convert.ToDouble(TimeStep) * NShift;
                    foreach (var s in designStormValues)
                    {
                        s.DateTime = s.DateTime.AddMinutes(minutes);
                    }
                    // The list is filtered to times at or after the zero origin and re-sorted, so
                    // the result stays in time order.
                    var firstTime = new DateTime(1, 1, 1, 0, 0, 0);
                    designStormValues = designStormValues
                        .Where(d => d.DateTime >= firstTime)
                        .OrderBy(d => d.DateTime)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level; callers get whatever the list held.
                Logger.Log.Debug(ex);
            }
            return designStormValues ?? new List<IDateTimeValue>();
        }

        /// <summary>
        /// Builds the Chicago hyetograph from a, b and c, with one value per DT over TD and the
        /// peak at step ir. Each other step is the change over one DT of the cumulative depth
        /// a·t/(t/r+b)^c before the peak, or a·t/(t/(1−r)+b)^c after it, divided by DT. Times sit
        /// on the first day, and DateTime_uint holds minutes from the start.
        /// </summary>
        private List<IDateTimeValue> GenerateChicagoStormValues(float intensityA, float conBB, float conCC)
        {
            // Total minutes rounded half up, e.g. TD 4 gives 240.
            int INU = Convert.ToInt32(Math.Floor(_totalDuration * 60 + 0.5m));

            // ir is the 1-based step holding the peak: 240·0.333/10 + 0.5 floors to 8, so the peak
            // is at index 7, minute 70. iu is the step count, 24 in that case.
            var ir = Convert.ToInt32(Math.Floor((decimal)INU * this._ratio / this.TimeStep + 0.5m));
            //  Find number of time increments in hydrograph
            var iu = Convert.ToInt32(Math.Floor((decimal)INU / this.TimeStep + 0.5m));
            float deltaT = Convert.ToSingle(this.TimeStep);
            float r = Convert.ToSingle(this.Ratio);

            // Times from the peak to the near and far edges of the step being filled; the peak
            // step covers r·DT before the peak and (1−r)·DT after it, so the first neighbours
            // start there.
            float xi = (1.0f - r) * deltaT;
            float xip = xi + deltaT;
            float xit = deltaT * r;
            float xitp = xit + deltaT;
            List<IDateTimeValue> chicagoIdfValues = new List<IDateTimeValue>();
            // More than 800 steps gives an empty list, which GetDataValues returns as is.
            if (Math.Floor((decimal)INU / this.TimeStep + 0.5m) <= 800)
            {
                for (var index = 0; index < iu; index++)
                {
                    Int32 atMinutes = Convert.ToInt32(this.TimeStep * index);
                    chicagoIdfValues.Add(new DataValue
                    {
                        DateTime = new DateTime(1, 1, 1, atMinutes / 60, atMinutes % 60, 0),
                        DateTime_uint = atMinutes
                    });
                }

                // The peak step takes the IDF intensity for duration DT, a/(DT+b)^c, rounded to 4
                // decimals; with 1770, 4, 0.82 and DT 10 that is 1770/14^0.82 ≈ 203.3.
                chicagoIdfValues[ir - 1].Value = Convert.ToSingle(Math.Round(intensityA / Math.Pow(deltaT + conBB, conCC), 4));

                //  Calculate summation terms of Chicago distribution.  Note: IR denotes beginning of recession limb.
                for (var index = ir - 2; index > -1; index--)
                {
                    // Walks from the step before the peak back to index 0, so xit grows with
                    // distance from the peak; an ir of 1 skips this loop.
                    chicagoIdfValues[index].Value = Convert.ToSingle(Math.Round(1 / deltaT * (intensityA * xitp) / Math.Pow(xitp / r + conBB, conCC) - 1 / deltaT * (intensityA * xit) / Math.Pow(xit / r + conBB, conCC), 4));
                    xit += deltaT;
                    xitp = xit + deltaT;
                }
                for (var index = ir; index < iu; index++)
                {
                    // Falling limb, from the step after the peak to the end; an ir equal to iu
                    // skips it.
                    chicagoIdfValues[index].Value = Convert.ToSingle(Math.Round(1 / deltaT * (intensityA * xip) / Math.Pow(xip / (1 - r) + conBB, conCC) - 1 / deltaT * (intensityA * xi) / Math.Pow(xi / (1 - r) + conBB, conCC), 4));
                    xi += deltaT;
                    xip += deltaT;
                }
            }
            return chicagoIdfValues;
        }

        /// <summary>
        /// Chooses a, b and c and passes them to the builder: A, B and C as entered for the
        /// regression ICASE, otherwise a fit of the TI pairs. Any exception during the fit is
        /// logged, and the builder still runs with the values reached so far, which start at zero.
        /// </summary>
        private List<IDateTimeValue> GenerateChicagoStormValues()
        {
            float intensityA = 0, conBB = 0, conCC = 0;
            try
            {
                // A zero R or TD returns null, which GetDataValues turns into an empty list.
                if (Ratio == 0 || TotalDuration == 0) return null;
                if (IDFType == ChicagoICase.TimeIntensityPairs)
                {
                    var sumY = 0.0f;
                    var sumX = 0.0f;
                    var sumXY = 0.0f;
                    var sumXX = 0.0f;
                    var sumYY = 0.0f;

                    var tempY = 0.0f;
                    var tempX = 0.0f;

                    var rcoef = 0.0f;
                    // b starts at 1.5 and moves in steps that also start at 1.5 and halve whenever
                    // the fit gets worse.
                    var deltaTime = 1.5f;
                    var maxCoef = 0.0f;
                    float sizeXY = TimeIntensity.Count;

                    var intensityAs = new float[20];
                    var conBBs = new float[20];
                    var conCCs = new float[20];
                    var rcoefs = new float[20];
                    var declinedIndex = 0;

                    // With fewer than two pairs no fit runs and a, b and c stay zero, which makes
                    // every Chicago value zero.
                    if (sizeXY > 1)
                    {
                        conBB = deltaTime;
                        // Each pass tries 20 values of b and keeps each try's a, c and |r| in the
                        // arrays; the do loop repeats passes, continuing from where the last one
                        // stopped.
                        do
                        {
                            for (var loop = 0; loop < 20; loop++)
                            {
                                sumY = 0.0f;
                                sumX = 0.0f;
                                sumXY = 0.0f;
                                sumXX = 0.0f;
                                sumYY = 0.0f;
                                foreach (var item in TimeIntensity)
                                {
                                    // Fits log10 i = log10 a − c·log10(t + b), so for a fixed b
                                    // the power law becomes a straight line in log space.
                                    tempX = Convert.ToSingle(Math.Log((Convert.ToSingle(item.Time) + conBB)) / Math.Log(10.0));
                                    // A zero intensity enters as a log of 0 instead of minus
                                    // infinity.
                                    tempY = (Convert.ToSingle(item.Value) != 0) ? Convert.ToSingle(Math.Log(Convert.ToSingle(item.Value)) / Math.Log(10.0)) : 0;
                                    sumY += tempY;
                                    sumX += tempX;
                                    sumXY += tempX * tempY;
                                    sumXX += tempX * tempX;
                                    sumYY += tempY * tempY;
                                }
                                var sumXSquared = sumX * sumX;
                                var sumYSquared = sumY * sumY;

                                // Ordinary least squares over the n pairs: finalA is the
                                // intercept, finalB the slope and finalR the correlation
                                // coefficient.
                                var finalA = (sumY * sumXX - sumX * sumXY) / (sizeXY * sumXX - sumXSquared);
                                var finalB = (sizeXY * sumXY - sumX * sumY) / (sizeXY * sumXX - sumXSquared);
                                var finalR = (sizeXY * sumXY - sumX * sumY) / (Convert.ToSingle(Math.Sqrt((sizeXY * sumXX - sumXSquared) * (sizeXY * sumYY - sumYSquared))));

                                rcoefs[loop] = Math.Abs(finalR);
                                rcoef = finalR;
                                conBBs[loop] = conBB;
                                // a is ten to the intercept, and c is the slope's magnitude, since
                                // intensity falls with duration and the slope is normally
                                // negative.
                                intensityAs[loop] = Convert.ToSingle(Math.Pow(10.0, finalA));
                                conCCs[loop] = Math.Abs(finalB);
                                // Hill climbing on |r|: after the first try b always steps up.
                                // Later, b steps up again when |r| rose, and steps back with a
                                // halved step when it fell, so b closes in on the best fit. An
                                // equal |r| leaves b and the step unchanged.
                                if (loop > 0)
                                {
                                    if (rcoefs[loop] > rcoefs[loop - 1])
                                    {
                                        conBB += deltaTime;
                                    }
                                    if (rcoefs[loop] < rcoefs[loop - 1])
                                    {
                                        conBB -= deltaTime;
                                        deltaTime = deltaTime / 2;
                                    }
                                }
                                else conBB = conBB + deltaTime;
                            }
                            // Picks the try with the largest |r| from the latest pass;
                            // declinedIndex keeps it for the loop test and the result.
                            maxCoef = 0;
                            for (var loop = 0; loop < 20; loop++)
                            {
                                if (maxCoef < rcoefs[loop])
                                {
                                    maxCoef = rcoefs[loop];
                                    declinedIndex = loop;
                                }
                            }
                        } while (rcoefs[declinedIndex] <= 0.9999 && deltaTime >= 0.0001);
                        // Rounds a, b and c half up to 3 decimals, e.g. 4.2376 becomes 4.238.
                        intensityA = Convert.ToSingle(Math.Floor(intensityAs[declinedIndex] * 1000f + 0.5f) / 1000);
                        conBB = Convert.ToSingle(Math.Floor(conBBs[declinedIndex] * 1000f + 0.5f) / 1000);
                        conCC = Convert.ToSingle(Math.Floor(conCCs[declinedIndex] * 1000f + 0.5f) / 1000);
                    }
                }
                else
                {
                    intensityA = Convert.ToSingle(A);
                    conBB = Convert.ToSingle(B);
                    conCC = Convert.ToSingle(C);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return GenerateChicagoStormValues(intensityA, conBB, conCC);
        }

        /// <summary>
        /// Converts a mass curve into intensities: each raw value minus the one before, times PTOT,
        /// divided by DT in hours, gives the rate over that step, with 0 for the first entry. When
        /// SDT is smaller than DT and fits into it a near-whole number of times, the rates are
        /// linearly resampled to SDT; otherwise they keep the DT spacing. Exceptions are logged,
        /// and the values built so far are returned.
        /// </summary>
        private List<IDateTimeValue> GenerateMassStormValues()
        {
            List<IDateTimeValue> timeSeriesValues = GetOriginalTimeSeriesValues();
            var tempCollectionValues = new List<IDateTimeValue>();

            try
            {
                // A zero DT or no raw values returns an empty list.
                if (_timeStep > 0 && timeSeriesValues.Count > 0)
                {
                    var n = timeSeriesValues.Count;
                    var ptemp = new decimal[n];
                    decimal timeStepConverted = TimeStep;
                    decimal userTimeStepConverted = UserTimeStep;
                    // Steps of 1 or more are taken as minutes and made hours; smaller values are
                    // used as they are.
                    if (timeStepConverted >= 1)
                    {
                        timeStepConverted = timeStepConverted / 60;
                    }
                    if (userTimeStepConverted >= 1)
                    {
                        userTimeStepConverted = userTimeStepConverted / 60;
                    }
                    ptemp[0] = 0;

                    for (var loop = 1; loop < timeSeriesValues.Count; loop++)
                    {
                        // Example: cumulative values 0.10 and 0.25 with PTOT 65 and DT 10 min give
                        // (0.15·65)/(1/6) = 58.5 per hour.
                        ptemp[loop] = (Convert.ToDecimal(timeSeriesValues[loop].Value) - Convert.ToDecimal(timeSeriesValues[loop - 1].Value)) * _totalPrecipitation / timeStepConverted;
                    }
                    // Steps within 0.001 h of each other count as equal, which sends them to the
                    // branch without resampling.
                    if (Math.Abs(timeStepConverted - userTimeStepConverted) < 0.001m)
                    {
                        userTimeStepConverted = timeStepConverted;
                    }
                    // n now counts steps rather than values.
                    n--;
                    // npp is the output step count, e.g. 24 steps of 10 min at SDT 5 give floor(48
                    // + 0.55) = 48.
                    var npp = Convert.ToInt32(Math.Floor(n * timeStepConverted / userTimeStepConverted + 0.55m));
                    // More than 400 output steps gives an empty list.
                    if (npp > 400)
                    {
                        return tempCollectionValues;
                    }
                    // Resamples only when SDT is smaller and DT/SDT is near a whole number, e.g.
                    // 10 and 5 (ratio 2) qualify while 10 and 4 (ratio 2.5) do not.
                    if (userTimeStepConverted < timeStepConverted && timeStepConverted / userTimeStepConverted - Math.Floor(timeStepConverted / userTimeStepConverted + 0.0001m) < 0.01m)
                    {
                        // k tracks elapsed input time and dtInputSum the next output time, both in
                        // hours; the output starts with a zero at time 0.
                        decimal shp, k = 0;
                        decimal dtInputSum = userTimeStepConverted;
                        ptemp[0] = 0;
                        var atDate = new DateTime(1, 1, 1, 0, 0, 0);
                        tempCollectionValues.Add(new DataValue { DateTime = atDate, Value = 0 });
                        atDate = atDate.AddHours(Convert.ToDouble(userTimeStepConverted));
                        for (var n1 = 1; n1 < n + 1; n1++)
                        {
                            k = k + timeStepConverted;
                            // Every output time that falls inside the current input step gets a
                            // value interpolated linearly between the rates at the step's start
                            // and end, e.g. halfway through a step going from 20 to 40 gives 30.
                            while (k > dtInputSum)
                            {
                                tempCollectionValues.Add(new DataValue { DateTime = atDate, Value = Convert.ToSingle(ptemp[n1 - 1] + (dtInputSum - (k - timeStepConverted)) / timeStepConverted * (ptemp[n1] - ptemp[n1 - 1])) });
                                atDate = atDate.AddHours(Convert.ToDouble(userTimeStepConverted));
                                dtInputSum = dtInputSum + userTimeStepConverted;
                            }
                            // An output time within 0.01 h of the step's end takes that step's own
                            // rate directly.
                            shp = Math.Abs(k - dtInputSum);
                            if (shp <= 0.01m)
                            {
                                tempCollectionValues.Add(new DataValue { DateTime = atDate, Value = Convert.ToSingle(ptemp[n1]) });
                                atDate = atDate.AddHours(Convert.ToDouble(userTimeStepConverted));
                                dtInputSum = dtInputSum + userTimeStepConverted;
                            }
                        }
                        timeStepConverted = userTimeStepConverted;
                        n = npp;
                    }
                    else
                    {
                        // No resampling: one value per raw entry at DT spacing, starting with the
                        // 0 at time zero.
                        var atDate = new DateTime(1, 1, 1, 0, 0, 0);
                        for (var loop = 0; loop < n + 1; loop++)
                        {
                            tempCollectionValues.Add(new DataValue { DateTime = atDate, Value = Convert.ToSingle(ptemp[loop]) });
                            atDate = atDate.AddHours(Convert.ToDouble(timeStepConverted));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return tempCollectionValues;
        }

        /// <summary>
        /// Read storms use the raw values unchanged, from the file or the stored series.
        /// </summary>
        private List<IDateTimeValue> GenereateReadStormValues()
        {
            return GetOriginalTimeSeriesValues();
        }

        /// <summary>
        /// Reads the storm file at the current path in the layout Export writes. For Read storms
        /// the first line is a unit code; then come the description, DT, a count line that is
        /// parsed but not used, and one value per line until a line starting with -1 or the end of
        /// the file. It sets IUnit, Description and TimeStep as it goes. A missing file gives an
        /// empty list; any read or parse error is swallowed, returning the values read so far.
        /// </summary>
        private List<IDateTimeValue> ReadStormFile()
        {
            var timeSeriesValues = new List<IDateTimeValue>();

            try
            {
                string path = FilePath.CurrentFilePath;
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return timeSeriesValues;

                using (var reader = new StreamReader(path))
                {
                    if (Type == StormFileType.Read)
                    {
                        // A code equal to the value of Unit.Metric means metric; any other number
                        // means imperial.
                        IUnit = Convert.ToInt32(reader.ReadLine().Trim()) == (int)Unit.Metric ? Unit.Metric : Unit.Imperial;
                    }
                    Description = reader.ReadLine().Trim();
                    TimeStep = Convert.ToDecimal(reader.ReadLine().Trim());
                    Convert.ToInt32(reader.ReadLine().Trim());
                    var valueIndex = 0;
                    for (var line = reader.ReadLine(); line != null && !line.Trim().StartsWith("-1"); line = reader.ReadLine(), valueIndex++)
                    {
                        DateTime timeOrigin = new DateTime(1, 1, 1);
                        // Each value is stamped valueIndex·DT minutes after 1 January of year 1,
                        // e.g. the fourth value at DT 10 sits at minute 30; Convert.ToInt32 rounds
                        // a fractional product.
                        timeSeriesValues.Add(new DataValue(timeOrigin.AddMinutes(Convert.ToInt32(TimeStep * valueIndex)), Convert.ToSingle(line.Trim())));
                    }
                }
            }
            catch (Exception)
            {
            }
            return timeSeriesValues;
        }

        /// <summary>
        /// Raw values for Mass and Read storms: the file when the source is File, otherwise the
        /// stored series with zeros filling gaps from time zero at DT spacing. Errors are logged,
        /// and the list so far is returned.
        /// </summary>
        private List<IDateTimeValue> GetOriginalTimeSeriesValues()
        {
            var timeSeriesValues = new List<IDateTimeValue>();
            try
            {
                if (DataSource == DataSourceType.File)
                {
                    timeSeriesValues = ReadStormFile();
                }
                else
                {
                    // Example with DT 10 and stored values at 00:20 and 00:30: zeros are added at
                    // 00:00 and 00:10, then both values follow. atTime advances by DT after each
                    // stored value whatever its time, so the padding only lines up when stored
                    // values sit on the DT grid.
                    var atTime = new DateTime(1, 1, 1, 0, 0, 0);
                    foreach (var timeSeriesValue in GetTimeSeries())
                    {
                        while (atTime < timeSeriesValue.DateTime)
                        {
                            timeSeriesValues.Add(new DataValue { DateTime = atTime, Value = 0 });
                            atTime = atTime.AddMinutes(Convert.ToDouble(TimeStep));
                        }
                        timeSeriesValues.Add(new DataValue { DateTime = timeSeriesValue.DateTime, Value = Convert.ToDouble(timeSeriesValue.Value) });
                        atTime = atTime.AddMinutes(Convert.ToDouble(TimeStep));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return timeSeriesValues;
        }

        /// <summary>
        /// Writes Mass and Read storms to a storm file in the layout ReadStormFile reads, asking
        /// for a path with a save dialog only when none is passed. Other types write nothing and
        /// return true; errors are logged.
        /// </summary>
        public bool Export(string filepath = "")
        {
            var dlg = new System.Windows.Forms.SaveFileDialog();
            bool result = false;
            try { 
            switch (Type)
            {
                case StormFileType.Mass:
                case StormFileType.Read:
                {
                    dlg.Title = Type == StormFileType.Read ? Resources.READSTORM_EXPORT : Resources.MASSSTORM_EXPORT;
                    dlg.Filter = Type == StormFileType.Read ? "Read Storm Files (*.stm)|*.stm" : "Mass Storm Files (*.mst)|*.mst";
                    // A passed path skips the dialog entirely; otherwise only an OK result writes
                    // the file.
                    if (!string.IsNullOrEmpty(filepath) || dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        filepath = string.IsNullOrEmpty(filepath) ? dlg.FileName : filepath;
                        var timeSeriesValues = GetOriginalTimeSeriesValues();
                        using (var sw = new StreamWriter(filepath))
                        {
                            // Read files start with the integer unit code; both kinds then hold
                            // the description, DT, the value count, the values and a closing -1
                            // line.
                            if (Type == StormFileType.Read)
                            {
                                sw.WriteLine(Convert.ToInt32(IUnit));
                            }
                            sw.WriteLine(Description);
                            sw.WriteLine(TimeStep);
                            sw.WriteLine(timeSeriesValues.Count);

                            foreach (var timeSeries in timeSeriesValues)
                            {
                                sw.WriteLine(timeSeries.Value);
                            }
                            sw.WriteLine("-1");
                        }
                    }
                    break;
                }
                default:
                    return true;
            }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return result;
        }

        /// <summary>
        /// True when the modify settings differ from their defaults: in Factor mode, NSHIFT 0 with
        /// RFACT 1; in Equation mode, NSHIFT 0 with XK 0.95, XL 3 and XM −0.156.
        /// </summary>
        public bool ModifyStormHasChanged()
        {
            if (ModifyStormType == ModifyStormType.Factor)
            {
                return NShift != 0 || RFact != 1;
            }
            return NShift != 0 || Xk != 0.95m || Xl != 3 || Xm != -0.156m;
        }

        /// <summary>
        /// Always five numbers: the mode code and NSHIFT, then either RFACT followed by two 1s in
        /// Factor mode, or XK, XL and XM in Equation mode.
        /// </summary>
        public virtual float[] ModifyStormGenerateParameters()
        {
            var stormParam = new List<float>();
            stormParam.Add(Convert.ToInt32(ModifyStormType));
            if (ModifyStormType == ModifyStormType.Factor)
            {
                stormParam.Add(Convert.ToSingle(NShift));
                stormParam.Add(Convert.ToSingle(RFact));
                stormParam.Add(Convert.ToSingle(1));
                stormParam.Add(Convert.ToSingle(1));
            }
            else
            {
                stormParam.Add(Convert.ToSingle(NShift));
                stormParam.Add(Convert.ToSingle(Xk));
                stormParam.Add(Convert.ToSingle(Xl));
                stormParam.Add(Convert.ToSingle(Xm));
            }
            return stormParam.ToArray();
        }

        /// <summary>
        /// Flat parameter list for the type. Chicago: unit code, TD, R, DT and ICASE code, then
        /// either A, B and C or the TI pairs sorted by time and ending in −1. Mass: PTOT, SDT and
        /// PTOT again. Any other type gives an empty array.
        /// </summary>
        public float[] GenerateParameters()
        {
            var stormParam = new List<float>();
            switch (Type)
            {
                case StormFileType.Chicago:
                    {
                        stormParam.Add(Convert.ToInt32(IUnit));
                        stormParam.Add(Convert.ToSingle(this.TotalDuration));
                        stormParam.Add(Convert.ToSingle(this.Ratio));
                        stormParam.Add(Convert.ToSingle(this.TimeStep));
                        stormParam.Add(Convert.ToInt32(this.IDFType));
                        if (IDFType == ChicagoICase.RegressionEquation)
                        {
                            stormParam.Add(Convert.ToSingle(this.A));
                            stormParam.Add(Convert.ToSingle(this.B));
                            stormParam.Add(Convert.ToSingle(this.C));
                        }
                        else
                        {
                            foreach (var item in TimeIntensity.OrderBy(item => item.Time))
                            {
                                stormParam.Add(Convert.ToSingle(item.Time));
                                stormParam.Add(Convert.ToSingle(item.Value));
                            }
                            stormParam.Add(-1);
                        }
                        break;
                    }
                case StormFileType.Mass:
                    {
                        stormParam.Add(Convert.ToSingle(this.TotalPercipitation));
                        stormParam.Add(Convert.ToSingle(this.UserTimeStep));
                        stormParam.Add(Convert.ToSingle(this.TotalPercipitation));
                        break;
                    }
            }
            return stormParam.ToArray();
        }

        /// <summary>
        /// Copies through the base Clone, then gives the copy an Imported source, a new Id, the
        /// original's monitored series and a name ending in -Copy. The series is read from this
        /// storm before cloning. Setting DataSource may import the copy's file first; the captured
        /// series is saved after that.
        /// </summary>
        public override VALRENOObject Clone()
        {
            List<IDateTimeValue> originalTimeSeriesValues = MonitoredStormTimeSeries;
            var newObj = base.Clone() as StormOtthymo;
            newObj.DataSource = DataSourceType.Imported;
            newObj.Id = Guid.NewGuid();
            newObj.SaveTimeSeries(originalTimeSeriesValues, false);
            newObj.Name = newObj.Name + "-Copy";
            return newObj;
        }

        /// <summary>
        /// Validation message for a column, added to the base result. Mass and Read storms with a
        /// File source and a blank file name get the select-file message, both for the FileName
        /// column and for the whole object (an empty name).
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                var result = base[columnName];

                if (string.IsNullOrEmpty(columnName) || columnName == "FileName")
                {
                    switch (Type)
                    {
                        case StormFileType.Chicago:
                            break;
                        default:
                            {
                                if (DataSource == DataSourceType.File && string.IsNullOrWhiteSpace(FileName))
                                {
                                    result += Resources.VO3_E_SELECTFILE + Environment.NewLine;
                                }
                                break;
                            }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Fills properties from parameter text. Chicago uses the positions GenerateParameters
        /// writes. Mass reads PTOT and SDT, then takes the last line as a file path, and for Read
        /// the whole text is the path. Paths found in stormMapping are replaced by their mapped
        /// value. Values go through the setters, and any error is logged, leaving the properties
        /// set so far.
        /// </summary>
        public void PopulateProperties(string parameter, Dictionary<string, string> stormMapping, string path)
        {
            try
            {
                // TrimEnd with an empty array trims whitespace. Only a Chicago storm's pair list
                // ends in the "-1" marker, so only that suffix is removed.
                parameter = parameter.TrimEnd(new char[] { });
                if (Type == StormFileType.Chicago && parameter.EndsWith("-1")) parameter = parameter.Substring(0, parameter.Length - 2);

                // Takes unsigned numbers only; no Chicago or mass storm value is negative.
                var regex = new System.Text.RegularExpressions.Regex(@"[0-9]+\.?[0-9]+|\.?[0-9]+");
                var param = regex.Matches(parameter);
                switch (Type)
                {
                    case StormFileType.Chicago:
                        // The unit code is the number GenerateParameters writes (Unit as a number),
                        // as the file reader reads it.
                        IUnit = base.ParseInt32(param[0].Value) == (int)Unit.Metric ? Unit.Metric : Unit.Imperial;
                        TotalDuration = Convert.ToDecimal(param[1].Value);
                        Ratio = Convert.ToDecimal(param[2].Value);
                        TimeStep = Convert.ToDecimal(param[3].Value);
                        // ICASE code 1 means the regression equation; any other number means TI
                        // pairs.
                        IDFType = base.ParseInt32(param[4].Value) == 1 ? ChicagoICase.RegressionEquation : ChicagoICase.TimeIntensityPairs;
                        if (IDFType == ChicagoICase.RegressionEquation)
                        {
                            A = Convert.ToDecimal(param[5].Value);
                            B = Convert.ToDecimal(param[6].Value);
                            C = Convert.ToDecimal(param[7].Value);
                        }
                        else
                        {
                            // Reads pairs from position 5 onward, two numbers per pair, until the
                            // matches run out.
                            for (int index = 5, subindex = 0; index + subindex * 2 < param.Count; subindex++)
                            {
                                TimeIntensity.Add(new StormOtthymoIntensitySeries
                                {
                                    Time = Convert.ToDecimal(param[index + subindex * 2].Value),
                                    Value = Convert.ToDecimal(param[index + 1 + subindex * 2].Value)
                                });
                            }
                        }
                        break;

                    case StormFileType.Mass:
                        TotalPercipitation = Convert.ToDecimal(param[0].Value);
                        UserTimeStep = Convert.ToDecimal(param[1].Value);
                        // Splits on CR and LF separately with empty parts dropped, so the last
                        // part is the last non-empty line.
                        var parameterToArray = parameter.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (parameterToArray.Count() > 0)
                        {
                            var storedFilePath = parameterToArray[parameterToArray.Count() - 1].Replace(Environment.NewLine, "").Replace("\"", "");
                            if (stormMapping.ContainsKey(storedFilePath))//Doing it for it is not likely that the path will look the same in different computers
                            {
                                storedFilePath = stormMapping[storedFilePath];
                            }
                            FileName = storedFilePath;
                            // An existing file switches the source to Imported, which makes the
                            // DataSource setter read it right away and pass its values to
                            // SaveTimeSeries.
                            if (File.Exists(storedFilePath))
                            {
                                DataSource = DataSourceType.Imported;
                            }
                        }
                        break;

                    case StormFileType.Read:

                        // The whole text, with line breaks and quotes removed, is the path.
                        var strFilePath = parameter.Replace(Environment.NewLine, "").Replace("\"", "");

                        //Doing it for it is not likely that the path will look the same in different computers
                        if (stormMapping.ContainsKey(strFilePath))
                        {
                            strFilePath = stormMapping[strFilePath];
                        }
                        FileName = strFilePath;
                        if (File.Exists(strFilePath))
                        {
                            DataSource = DataSourceType.Imported;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// Parses modify settings in the positions ModifyStormGenerateParameters writes: mode code,
        /// NSHIFT, then either RFACT or XK, XL and XM. Errors are logged, leaving the properties
        /// set so far.
        /// </summary>
        public void PopulateModifyStormProperties(string parameter)
        {
            try
            {
                parameter = parameter.TrimEnd(new char[] { });
                // Unlike the storm parser, this pattern takes a leading minus, since XM can be
                // negative, e.g. -0.156.
                var regex = new System.Text.RegularExpressions.Regex(@"-?[0-9]+\.?[0-9]+|-?\.?[0-9]+");
                var param = regex.Matches(parameter);
                // Code 1 means Factor; any other number means Equation.
                ModifyStormType = base.ParseInt32(param[0].Value) == 1 ? ModifyStormType.Factor : ModifyStormType.Equation;
                NShift = base.ParseInt32(param[1].Value);
                if (ModifyStormType == ModifyStormType.Factor)
                {
                    RFact = Convert.ToDecimal(param[2].Value);
                }
                else
                {
                    Xk = Convert.ToDecimal(param[2].Value);
                    Xl = Convert.ToDecimal(param[3].Value);
                    Xm = Convert.ToDecimal(param[4].Value);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
        }

        /// <summary>
        /// The largest DateTime_uint in DesignStormTimeSeries, at least 10, plus one DT (10 when DT
        /// is not positive), which is the end of the last step; e.g. a last start of 230 with DT 10
        /// gives 240. Each entry must be a DataValue for the cast.
        /// </summary>
        [NotMapped]
        [Browsable(false)]
        public double MaxTime
        {
            get
            {
                decimal timeStep = TimeStep > 0 ? TimeStep : 10;
                int maxTime = 10;
                foreach (var value in DesignStormTimeSeries)
                {
                    maxTime = Math.Max(maxTime, (value as DataValue).DateTime_uint);
                }
                return Convert.ToDouble(maxTime + timeStep);
            }
        }

        /// <summary>
        /// Wraps the storm as a ReadStorm input for the gauge, with its unit, DT and TD·60/DT
        /// increments. Values come from GetDataValues but are re-stamped by position at DT spacing,
        /// so their own times, including any NSHIFT move, are dropped.
        /// </summary>
        public InputFile ToVO3InputFile(RainGauge gauge)
        {
            var readStorm = new ReadStorm(Name, Description, gauge);
            readStorm.Units = IUnit;
            readStorm.TimeStep = TimeStep;
            // E.g. TD 4 and DT 10 give 24 increments; Convert.ToInt32 rounds a fractional count to
            // the nearest integer, with halves going to the even one.
            readStorm.NumberOfIncrements = Convert.ToInt32(TotalDuration * 60 / TimeStep);
            int valueIndex = 0;
            var dataValues = new List<DataValue>();
            foreach (var timeSeries in GetDataValues())
            {
                int atMinutes = Convert.ToInt32(TimeStep * valueIndex++);
                var dataValue = new DataValue();
                // Minutes carry into hours and days, e.g. 1500 min becomes day 2, 01:00.
                dataValue.DateTime = new DateTime(1, 1, 1 + atMinutes / 60 / 24, atMinutes / 60 % 24, atMinutes % 60, 0);
                dataValue.Value = timeSeries.Value;
                dataValues.Add(dataValue);
            }
            readStorm.DataValues = dataValues;
            return readStorm;
        }
    }
}
