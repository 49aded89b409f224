/*
 * Builds a summary for one glyph, or with the single-argument constructor for the run's scenario,
 * that adds LID volumes and TSS and TP values to the base water balance summary. The glyph
 * constructor fetches monthly water balance and water quality records from a continuous run group.
 * It passes them first to CalculateYearMonthWaterBalance and then to
 * CalculateYearMonthWaterQuality. Each method bins records by the month and year of their
 * PeakFlowTime, builds monthly, seasonal and yearly lists, appends summary rows keyed by negative
 * numbers, and copies the Year = -1 row onto this object.
 */
namespace VO3.BusinessObjects.COtthymo {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using VALRENO.Common.Metadata;
    using Interfaces;

    /// <summary>
    /// The three quality lists are declared as List&lt;WaterQuality&gt; but are filled with
    /// WaterQualityYearly, WaterQualityMonthly and WaterQualitySeasonal instances, so
    /// DataContractSerializer needs these KnownType entries to write those derived types and read
    /// them back.
    /// </summary>
    [DataContract]
    [KnownType(typeof(WaterQualityYearly))]
    [KnownType(typeof(WaterQualityMonthly))]
    [KnownType(typeof(WaterQualitySeasonal))]
    public class WaterQualitySimulationSummaryContinuousOtthymo : SimulationSummaryContinuousOtthymo
    {
        #region properties

        #region LID properties

        #region Volume units converted to cubed meters from cubed feet
        /// <summary>
        /// The factor 35.3146667 is the number of cubic feet in one cubic metre, so a stored 2 m³
        /// pairs with about 70.629 ft³. Each LID volume here is overwritten by the Year = -1 row in
        /// CalculateYearMonthWaterBalance, which makes it a mean of the yearly totals.
        /// </summary>
        [DataMember]
        [DisplayName("LID Inflow")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDInflow { get; set; }

        [DataMember]
        [DisplayName("LID ET")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDET { get; set; }

        [DataMember]
        [DisplayName("LID INFIL")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDInfiltration { get; set; }

        [DataMember]
        [DisplayName("LID Outflow")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDOutflow { get; set; }

        [DataMember]
        [DisplayName("LID Overflow")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDOverflow { get; set; }

        [DataMember]
        [DisplayName("LID Underdrainflow")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double LIDUnderdrainflow { get; set; }

        [DataMember]
        [DisplayName("LID storage change")]
        [PropertyUnits("m³", "ft³", 35.3146667, 3)]
        public double StorageChangeLID {
            // The result is recomputed from the six LID volumes on every read. For example, inflow
            // 100, infiltration 30, ET 10, outflow 20, overflow 5 and underdrain 15 give 100 - 30
            // - 10 - 20 - 5 - 15 = 20.
            get { return this.LIDInflow - this.LIDInfiltration - this.LIDET - this.LIDOutflow - this.LIDOverflow - this.LIDUnderdrainflow; }
            // DataContractSerializer needs a set accessor on a [DataMember] property, and this
            // empty one satisfies it. A deserialized value is discarded, and the getter recomputes
            // the value from the six volumes.
            private set { }
        }

        #endregion

        #endregion

        #region Water quality

        /// <summary>
        /// The TSS and TP values are set only from the Year = -1 row in
        /// CalculateYearMonthWaterQuality, and they keep their defaults when that method does not
        /// run or finds no yearly rows. Enumerable.Average over float selectors returns float, so
        /// the aggregated rows stay in float.
        /// </summary>
        [DataMember]
        [DisplayName("TSS Average")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TSSAvg { get; set; }

        [DataMember]
        [DisplayName("TPP Average")]
        [Description("Total Phosphorous")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TPAvg { get; set; }

        [DataMember]
        [DisplayName("TSS Overflow")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TSSOverflow { get; set; }

        [DataMember]
        [DisplayName("TPP Overflow")]
        [Description("Total Phosphorous")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TPOverflow { get; set; }

        [DataMember]
        [DisplayName("TSS Underdrain")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TSSUnderdrainflow { get; set; }

        [DataMember]
        [DisplayName("TPP Underdrain")]
        [Description("Total Phosphorous")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TPUnderdrainflow { get; set; }

        [DataMember]
        [DisplayName("TSS Outflow")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TSSOutflow { get; set; }

        [DataMember]
        [DisplayName("TPP Outflow")]
        [Description("Total Phosphorous")]
        [PropertyUnits("mg/l", "mg/l", 1.0, 3)]
        public float TPOutflow { get; set; }

        /// <summary>
        /// Browsable(false) keeps these lists out of PropertyGrid-style displays. The lists stay
        /// null until CalculateYearMonthWaterQuality runs. After it runs, this list holds one row
        /// per calendar year found in the input, followed by a final Year = -1 mean row.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public List<WaterQuality> WaterQualityYearly { get; set; }

        /// <summary>
        /// After CalculateYearMonthWaterQuality runs, this list holds one row per calendar month
        /// present, in the order the months first appear in the input rather than sorted. A Month =
        /// -1 mean row follows when any month exists.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public List<WaterQuality> WaterQualityMonthly { get; set; }

        /// <summary>
        /// The list always gets exactly four entries, in the order Spring, Summer, Fall, Winter.
        /// Each entry is built from the monthly list before its Month = -1 row is added.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public List<WaterQuality> WaterQualitySeasonal { get; set; }

        #endregion
        #endregion
        /// <summary>
        /// Aggregation runs only when the run is a RunGroupContinuousOtthymo. Any other
        /// IRunSimulationSummary leaves the quality lists null and the summary values at their
        /// defaults, with only NHYD and GlyphId set.
        /// </summary>
        public WaterQualitySimulationSummaryContinuousOtthymo(IRunSimulationSummary run, Glyph glyph) : base(run) {
            // Convert.ToInt32 accepts whatever type glyph.NHYD holds. It rounds a floating value
            // to the nearest integer and throws when a string is not numeric.
            this.NHYD = System.Convert.ToInt32(glyph.NHYD);
            this.GlyphId = glyph.Id;
            var contRun = run as BusinessObjects.Data.RunGroupContinuousOtthymo;
            if (contRun == null) return;
            var monthlyWaterBalance = contRun.GetMonthlyWaterBalance(glyph);
            var monthlyWaterQuality = contRun.GetMonthlyWaterQuality(glyph);
            // The order matters: both calls write Area, PeakFlow and PeakFlowTime. Swapping them
            // would let the water balance values win over the water quality values.
            this.CalculateYearMonthWaterBalance(monthlyWaterBalance);
            this.CalculateYearMonthWaterQuality(monthlyWaterQuality);
        }
        /// <summary>
        /// This path sets NHYD to -1 and uses the scenario id as GlyphId. It runs neither Calculate
        /// method, so the quality lists stay null unless a caller runs
        /// CalculateYearMonthWaterQuality afterwards.
        /// </summary>
        public WaterQualitySimulationSummaryContinuousOtthymo(IRunSimulationSummary run) : base(run) {
            this.NHYD = -1;            
            this.GlyphId = run.Scenario.Id;
        }
        /// <summary>
        /// The input is enumerated several times, once for each Count() and once for each GroupBy.
        /// With empty input, the monthly and yearly lists end up empty, the four seasonal entries
        /// are built from an empty list, and the summary properties are left unchanged.
        /// </summary>
        public override void CalculateYearMonthWaterBalance(IEnumerable<WaterBalance> yearMonthWaterBalance) {
            this.WaterBalanceMonthly = new List<WaterBalance>();
            if (yearMonthWaterBalance.Count() > 0) {
                // Each record is binned by the calendar month of its PeakFlowTime, so records from
                // different years with the same month are averaged together. For example, two
                // January records with runoff 10 and 30 give a January row with runoff 20.
                // PeakFlow is the group maximum, and PeakFlowTime comes from the record holding
                // that maximum; OrderByDescending is stable, so a tie picks the earliest record in
                // input order. Area is taken from the first record.
                foreach (WaterBalanceMonthly item in yearMonthWaterBalance.GroupBy(waterBalance => waterBalance.PeakFlowTime.Month, (month, data) => new WaterBalanceMonthly {
                    Month = month,
                    Area = data.First().Area,
                    Precipitation = data.Average(d => d.Precipitation),
                    Rainfall = data.Average(d => d.Rainfall),
                    Snowfall = data.Average(d => d.Snowfall),
                    SnowMelt = data.Average(d => d.SnowMelt),
                    ET = data.Average(d => d.ET),
                    Infiltration = data.Average(d => d.Infiltration),
                    GWI = data.Average(d => d.GWI),
                    Runoff = data.Average(d => d.Runoff),
                    PeakFlow = data.Max(d => d.PeakFlow),
                    PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First(),
                    LIDInflow = data.Average(d => d.LIDInflow), LIDET = data.Average(d => d.LIDET),
                    LIDInfiltration = data.Average(d => d.LIDInfiltration), LIDOutflow = data.Average(d => d.LIDOutflow),
                    LIDOverflow = data.Average(d => d.LIDOverflow),
                    LIDUnderdrainflow = data.Average(d => d.LIDUnderdrainflow)
                })) {
                    this.WaterBalanceMonthly.Add(item);
                }
            }
            // Seasonal data
            this.WaterBalanceSeasonal = new List<WaterBalance>();
            // The seasons are built here, while the monthly list holds only calendar-month rows.
            // The Month = -1 and -2 summary rows are appended further down.
            this.WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Spring, this.WaterBalanceMonthly));
            this.WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Summer, this.WaterBalanceMonthly));
            this.WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Fall, this.WaterBalanceMonthly));
            this.WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Winter, this.WaterBalanceMonthly));
            // yearly data
            this.WaterBalanceYearly = new List<WaterBalance>();
            if (yearMonthWaterBalance.Count() > 0) {
                // Yearly rows sum the values within each calendar year of PeakFlowTime, giving
                // annual totals, while PeakFlow stays a maximum. For example, monthly runoff
                // values 10, 20 and 30 in one year give a yearly runoff of 60.
                foreach (WaterBalanceYearly item in yearMonthWaterBalance.GroupBy(waterBalance => waterBalance.PeakFlowTime.Year, (year, data) => new WaterBalanceYearly {
                    Year = year,
                    Area = data.First().Area,
                    Precipitation = data.Sum(d => d.Precipitation),
                    Rainfall = data.Sum(d => d.Rainfall),
                    Snowfall = data.Sum(d => d.Snowfall),
                    SnowMelt = data.Sum(d => d.SnowMelt),
                    ET = data.Sum(d => d.ET),
                    Infiltration = data.Sum(d => d.Infiltration),
                    GWI = data.Sum(d => d.GWI),
                    Runoff = data.Sum(d => d.Runoff),
                    PeakFlow = data.Max(d => d.PeakFlow),
                    PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First(),
                    LIDInflow = data.Sum(d => d.LIDInflow), LIDET = data.Sum(d => d.LIDET),
                    LIDInfiltration = data.Sum(d => d.LIDInfiltration), LIDOutflow = data.Sum(d => d.LIDOutflow),
                    LIDOverflow = data.Sum(d => d.LIDOverflow),
                    LIDUnderdrainflow = data.Sum(d => d.LIDUnderdrainflow)
                })) {
                    this.WaterBalanceYearly.Add(item);
                }
            }
            if (this.WaterBalanceYearly.Count > 0) {
                // The initializer is evaluated before Add, so these averages cover only the
                // per-year rows. Two years with runoff totals 300 and 500 give a Year = -1 runoff
                // of 400, the mean annual total.
                this.WaterBalanceYearly.Add(new WaterBalanceYearly {
                    Year = -1,
                    Area = this.WaterBalanceYearly.First().Area,
                    Precipitation = this.WaterBalanceYearly.Average(ss => ss.Precipitation),
                    Rainfall = this.WaterBalanceYearly.Average(ss => ss.Rainfall),
                    Snowfall = this.WaterBalanceYearly.Average(ss => ss.Snowfall),
                    SnowMelt = this.WaterBalanceYearly.Average(ss => ss.SnowMelt),
                    Runoff = this.WaterBalanceYearly.Average(ss => ss.Runoff),
                    Infiltration = this.WaterBalanceYearly.Average(ss => ss.Infiltration),
                    GWI = this.WaterBalanceYearly.Average(ss => ss.GWI), ET = this.WaterBalanceYearly.Average(ss => ss.ET),
                    PeakFlow = this.WaterBalanceYearly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterBalanceYearly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First(),
                    LIDInflow = this.WaterBalanceYearly.Average(ss => ss.LIDInflow),
                    LIDET = this.WaterBalanceYearly.Average(ss => ss.LIDET),
                    LIDInfiltration = this.WaterBalanceYearly.Average(ss => ss.LIDInfiltration),
                    LIDOutflow = this.WaterBalanceYearly.Average(ss => ss.LIDOutflow),
                    LIDOverflow = this.WaterBalanceYearly.Average(ss => ss.LIDOverflow),
                    LIDUnderdrainflow = this.WaterBalanceYearly.Average(ss => ss.LIDUnderdrainflow)
                });
                // Last() is the Year = -1 row just appended, so the summary properties, including
                // the LID volumes behind StorageChangeLID, take mean annual values.
                var data = this.WaterBalanceYearly.Last() as WaterBalanceYearly;
                this.Area = data.Area;
                this.Precipitation = data.Precipitation;
                this.Rainfall = data.Rainfall;
                this.Snowfall = data.Snowfall;
                this.SnowMelt = data.SnowMelt;
                this.ET = data.ET;
                this.Infiltration = data.Infiltration;
                this.GWI = data.GWI;
                this.Runoff = data.Runoff;
                this.PeakFlow = data.PeakFlow;
                this.PeakFlowTime = data.PeakFlowTime;
                this.LIDInflow = data.LIDInflow;
                this.LIDET = data.LIDET;
                this.LIDInfiltration = data.LIDInfiltration;
                this.LIDOutflow = data.LIDOutflow;
                this.LIDOverflow = data.LIDOverflow;
                this.LIDUnderdrainflow = data.LIDUnderdrainflow;
            }
            if (this.WaterBalanceMonthly.Count > 0) {
                // The Month = -1 row averages the per-month means, and it is computed before the
                // Month = -2 row exists. Area comes from the first month row in the list.
                this.WaterBalanceMonthly.Add(new WaterBalanceMonthly {
                    Month = -1,
                    Area = this.WaterBalanceMonthly.First().Area,
                    Precipitation = this.WaterBalanceMonthly.Average(ss => ss.Precipitation),
                    Rainfall = this.WaterBalanceMonthly.Average(ss => ss.Rainfall),
                    Snowfall = this.WaterBalanceMonthly.Average(ss => ss.Snowfall),
                    SnowMelt = this.WaterBalanceMonthly.Average(ss => ss.SnowMelt),
                    Runoff = this.WaterBalanceMonthly.Average(ss => ss.Runoff),
                    Infiltration = this.WaterBalanceMonthly.Average(ss => ss.Infiltration),
                    GWI = this.WaterBalanceMonthly.Average(ss => ss.GWI), ET = this.WaterBalanceMonthly.Average(ss => ss.ET),
                    PeakFlow = this.WaterBalanceMonthly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterBalanceMonthly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First(),
                    LIDInflow = this.WaterBalanceMonthly.Average(ss => ss.LIDInflow),
                    LIDET = this.WaterBalanceMonthly.Average(ss => ss.LIDET),
                    LIDInfiltration = this.WaterBalanceMonthly.Average(ss => ss.LIDInfiltration),
                    LIDOutflow = this.WaterBalanceMonthly.Average(ss => ss.LIDOutflow),
                    LIDOverflow = this.WaterBalanceMonthly.Average(ss => ss.LIDOverflow),
                    LIDUnderdrainflow = this.WaterBalanceMonthly.Average(ss => ss.LIDUnderdrainflow)
                });
                // The Month > 0 filter drops the Month = -1 row that is now in the list. If
                // January and July average runoff 10 and 30, the -1 row holds 20 and this row
                // holds 10 + 30 = 40; without the filter it would hold 60. PeakFlow and
                // PeakFlowTime are not filtered, but the -1 row repeats the largest monthly peak,
                // so the maximum is unchanged.
                this.WaterBalanceMonthly.Add(new WaterBalanceMonthly {
                    Month = -2,
                    Area = this.WaterBalanceMonthly.First().Area,
                    Precipitation = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Precipitation),
                    Rainfall = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Rainfall),
                    Snowfall = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Snowfall),
                    SnowMelt = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.SnowMelt),
                    Runoff = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Runoff),
                    Infiltration = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Infiltration),
                    GWI = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.GWI),
                    ET = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.ET),
                    PeakFlow = this.WaterBalanceMonthly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterBalanceMonthly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First(),
                    LIDInflow = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDInflow),
                    LIDET = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDET),
                    LIDInfiltration = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDInfiltration),
                    LIDOutflow = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDOutflow),
                    LIDOverflow = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDOverflow),
                    LIDUnderdrainflow = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.LIDUnderdrainflow)
                });
            }
        }
        /// <summary>
        /// This method follows the same month, season and year pattern as the water balance method.
        /// The differences are that only a Month = -1 row is appended, with no Month = -2 sum row,
        /// and that only some fields of the yearly summary row are copied onto this object. It can
        /// also be called on its own, for example after the scenario constructor, to fill the three
        /// quality lists.
        /// </summary>
        public void CalculateYearMonthWaterQuality(IEnumerable<WaterQuality> yearMonthWaterQuality) {
            this.WaterQualityMonthly = new List<WaterQuality>();

            if (yearMonthWaterQuality.Count() > 0) {
                // Records are binned by the month of PeakFlowTime, and every quality field is
                // averaged across the records in that month. For example, TSS values 4 and 8 in
                // two March records give a March TSS of 6. PeakFlow is the maximum, and
                // PeakFlowTime belongs to the record with that maximum.
                foreach (WaterQualityMonthly item in yearMonthWaterQuality.GroupBy(waterQuality => waterQuality.PeakFlowTime.Month, (month, data) => new WaterQualityMonthly {
                    Month = month,
                    Area = data.First().Area,
                    TP = data.Average(d => d.TP),
                    TSS = data.Average(d => d.TSS),
                    TPAvg = data.Average(d => d.TPAvg),
                    TSSAvg = data.Average(d => d.TSSAvg),
                    TPOutflow = data.Average(d => d.TPOutflow),
                    TSSOutflow = data.Average(d => d.TSSOutflow),
                    TPOverflow = data.Average(d => d.TPOverflow),
                    TSSOverflow = data.Average(d => d.TSSOverflow),
                    TPUnderdrainflow = data.Average(d => d.TPUnderdrainflow),
                    TSSUnderdrainflow = data.Average(d => d.TSSUnderdrainflow),
                    TPIN = data.Average(d => d.TPIN), TPAvgIN = data.Average(d => d.TPAvgIN),
                    TSSIN = data.Average(d => d.TSSIN), TSSAvgIN = data.Average(d => d.TSSAvgIN),
                    PeakFlow = data.Max(d => d.PeakFlow),
                    PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                })) {
                    this.WaterQualityMonthly.Add(item);
                }
            }

            // The seasonal entries are built from the monthly list before its Month = -1 row is
            // added, just as in the water balance method.
            this.WaterQualitySeasonal = new List<WaterQuality>();
            this.WaterQualitySeasonal.Add(new WaterQualitySeasonal(WaterQualitySeasonType.Spring, this.WaterQualityMonthly));
            this.WaterQualitySeasonal.Add(new WaterQualitySeasonal(WaterQualitySeasonType.Summer, this.WaterQualityMonthly));
            this.WaterQualitySeasonal.Add(new WaterQualitySeasonal(WaterQualitySeasonType.Fall, this.WaterQualityMonthly));
            this.WaterQualitySeasonal.Add(new WaterQualitySeasonal(WaterQualitySeasonType.Winter, this.WaterQualityMonthly));
            // yearly data
            this.WaterQualityYearly = new List<WaterQuality>();
            if (yearMonthWaterQuality.Count() > 0) {
                // Loads are summed per year; average concentrations such as TPAvg and TSSAvg are
                // averaged.
                foreach (WaterQualityYearly item in yearMonthWaterQuality.GroupBy(waterQuality => waterQuality.PeakFlowTime.Year, (year, data) => new WaterQualityYearly {
                    Year = year,
                    Area = data.First().Area,
                    TP = data.Sum(d => d.TP),
                    TSS = data.Sum(d => d.TSS),
                    TPAvg = data.Average(d => d.TPAvg),
                    TSSAvg = data.Average(d => d.TSSAvg),
                    TPOutflow = data.Sum(d => d.TPOutflow),
                    TSSOutflow = data.Sum(d => d.TSSOutflow),
                    TPOverflow = data.Sum(d => d.TPOverflow),
                    TSSOverflow = data.Sum(d => d.TSSOverflow),
                    TPUnderdrainflow = data.Sum(d => d.TPUnderdrainflow),
                    TSSUnderdrainflow = data.Sum(d => d.TSSUnderdrainflow),
                    TPIN = data.Sum(d => d.TPIN), TPAvgIN = data.Average(d => d.TPAvgIN),
                    TSSIN = data.Sum(d => d.TSSIN), TSSAvgIN = data.Average(d => d.TSSAvgIN),
                    PeakFlow = data.Max(d => d.PeakFlow),
                    PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                })) {
                    this.WaterQualityYearly.Add(item);
                }
            }
            // When the input is empty, no yearly rows exist and this block is skipped. The quality
            // summary properties then keep whatever values they had.
            if (this.WaterQualityYearly.Count > 0) {
                // As with the water balance, Year = -1 is the mean of the yearly values, and
                // Last() is that row, so the summary quality values are averages over the years.
                // Area, PeakFlow and PeakFlowTime set here overwrite the values the water balance
                // step wrote.
                this.WaterQualityYearly.Add(new WaterQualityYearly {
                    Year = -1,
                    Area = this.WaterQualityYearly.First().Area,
                    TP = this.WaterQualityYearly.Average(ss => ss.TP),
                    TSS = this.WaterQualityYearly.Average(ss => ss.TSS),
                    TPAvg = this.WaterQualityYearly.Average(ss => ss.TPAvg),
                    TSSAvg = this.WaterQualityYearly.Average(ss => ss.TSSAvg),
                    TPOutflow = this.WaterQualityYearly.Average(ss => ss.TPOutflow),
                    TSSOutflow = this.WaterQualityYearly.Average(ss => ss.TSSOutflow),
                    TPOverflow = this.WaterQualityYearly.Average(ss => ss.TPOverflow),
                    TSSOverflow = this.WaterQualityYearly.Average(ss => ss.TSSOverflow),
                    TPUnderdrainflow = this.WaterQualityYearly.Average(ss => ss.TPUnderdrainflow),
                    TSSUnderdrainflow = this.WaterQualityYearly.Average(ss => ss.TSSUnderdrainflow),
                    TPIN = this.WaterQualityYearly.Average(ss => ss.TPIN),
                    TPAvgIN = this.WaterQualityYearly.Average(ss => ss.TPAvgIN),
                    TSSIN = this.WaterQualityYearly.Average(ss => ss.TSSIN),
                    TSSAvgIN = this.WaterQualityYearly.Average(ss => ss.TSSAvgIN),
                    PeakFlow = this.WaterQualityYearly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterQualityYearly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                });
                // Only Area, the average concentrations, the outflow, overflow and underdrain
                // values, and the peak are copied. TP, TSS and the four IN values remain only on
                // the Year = -1 row in WaterQualityYearly.
                var data = this.WaterQualityYearly.Last() as WaterQualityYearly;
                this.Area = data.Area;
                this.TPAvg = data.TPAvg;
                this.TSSAvg = data.TSSAvg;
                this.TPOutflow = data.TPOutflow;
                this.TSSOutflow = data.TSSOutflow;
                this.TPOverflow = data.TPOverflow;
                this.TSSOverflow = data.TSSOverflow;
                this.TPUnderdrainflow = data.TPUnderdrainflow;
                this.TSSUnderdrainflow = data.TSSUnderdrainflow;
                this.PeakFlow = data.PeakFlow;
                this.PeakFlowTime = data.PeakFlowTime;
            }
            if (this.WaterQualityMonthly.Count > 0) {
                // Like the yearly mean, this Month = -1 row is computed before it is added, so it
                // averages only the calendar-month rows. It is the last row in
                // WaterQualityMonthly.
                this.WaterQualityMonthly.Add(new WaterQualityMonthly {
                    Month = -1,
                    Area = this.WaterQualityMonthly.First().Area,
                    TP = this.WaterQualityMonthly.Average(ss => ss.TP),
                    TSS = this.WaterQualityMonthly.Average(ss => ss.TSS),
                    TPAvg = this.WaterQualityMonthly.Average(ss => ss.TPAvg),
                    TSSAvg = this.WaterQualityMonthly.Average(ss => ss.TSSAvg),
                    TPOutflow = this.WaterQualityMonthly.Average(ss => ss.TPOutflow),
                    TSSOutflow = this.WaterQualityMonthly.Average(ss => ss.TSSOutflow),
                    TPOverflow = this.WaterQualityMonthly.Average(ss => ss.TPOverflow),
                    TSSOverflow = this.WaterQualityMonthly.Average(ss => ss.TSSOverflow),
                    TPUnderdrainflow = this.WaterQualityMonthly.Average(ss => ss.TPUnderdrainflow),
                    TSSUnderdrainflow = this.WaterQualityMonthly.Average(ss => ss.TSSUnderdrainflow),
                    TPIN = this.WaterQualityMonthly.Average(ss => ss.TPIN),
                    TPAvgIN = this.WaterQualityMonthly.Average(ss => ss.TPAvgIN),
                    TSSIN = this.WaterQualityMonthly.Average(ss => ss.TSSIN),
                    TSSAvgIN = this.WaterQualityMonthly.Average(ss => ss.TSSAvgIN),
                    PeakFlow = this.WaterQualityMonthly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterQualityMonthly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                });
            }
        }
    }
}
