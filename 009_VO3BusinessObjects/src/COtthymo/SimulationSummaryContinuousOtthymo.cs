/*
 * Holds the water-balance totals of one continuous simulation, for a single glyph or for several
 * glyphs merged, and builds monthly, seasonal and yearly breakdowns from per-month results. The
 * glyph constructor pulls the monthly series from a continuous run group and passes it to
 * CalculateYearMonthWaterBalance. That method averages calendar months across years, sums each
 * year and derives four seasons from the monthly rows. It then appends summary rows keyed by
 * negative numbers and copies the all-years row into the top-level totals.
 * CombineSimulationSummary area-weights the totals of several such summaries and merges their rows
 * key by key into a summary built with the run-only constructor, matching the -1 summary rows
 * across glyphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Interfaces;
namespace VO3.BusinessObjects.COtthymo
{
    /// <summary>
    /// KnownType entries let the data-contract serializer write and read the three WaterBalance
    /// subclasses stored in the List&lt;WaterBalance&gt; members below.
    /// </summary>
    [DataContract,
    KnownType(typeof(WaterBalanceYearly)),
    KnownType(typeof(WaterBalanceMonthly)),
    KnownType(typeof(WaterBalanceSeasonal))]
    public class SimulationSummaryContinuousOtthymo : SimulationSummary
    {
        /// <summary>
        /// DT is overridden only to hide it from property grids; storage and behaviour stay in the
        /// base class.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override float DT 
        {
            get { return base.DT; }
            set { base.DT = value; }
        }
        /// <summary>
        /// Area is the weight used when CombineSimulationSummary averages glyphs; after
        /// CalculateYearMonthWaterBalance it comes from the first yearly row.
        /// </summary>
        [System.ComponentModel.Browsable(false),
        DataMember]
        public double Area { get; set; }

        [System.ComponentModel.DisplayName("P[mm]"),
        DataMember]
        public double Precipitation { get; set; }

        [System.ComponentModel.DisplayName("Rain[mm]"),
        DataMember]
        public double Rainfall { get; set; }

        [System.ComponentModel.DisplayName("Snow[mm]"),
        DataMember]
        public double Snowfall { get; set; }

        [System.ComponentModel.DisplayName("Snowmelt[mm]"),
        DataMember]
        public double SnowMelt { get; set; }

        [System.ComponentModel.DisplayName("ET[mm]"),
        DataMember]
        public double ET { get; set; }

        [System.ComponentModel.DisplayName("INFIL[mm]"),
        DataMember]
        public double Infiltration { get; set; }

        [System.ComponentModel.DisplayName("GWI[mm]"),
        DataMember]
        public double GWI { get; set; }

        [System.ComponentModel.DisplayName("Runoff[mm]"),
        DataMember]
        public double Runoff { get; set; }

        /// <summary>
        /// Derived on each read and not a DataMember, so it is recomputed after deserialization
        /// rather than stored. Example: Runoff 120 mm and Precipitation 400 mm give 0.3; zero or
        /// negative precipitation returns 0 instead of dividing.
        /// </summary>
        [System.ComponentModel.DisplayName("Runoff Coef")]
        public double RunoffCoefficient
        {
            get
            {
                if (Precipitation > 0)
                    return Runoff / Precipitation;
                else
                    return 0;
            }
        }

        [System.ComponentModel.DisplayName("Peak Flow [cms]"),
        DataMember]
        public double PeakFlow { get; set; }

        [System.ComponentModel.DisplayName("Peak Flow Time"),
        DataMember]
        public DateTime PeakFlowTime { get; set; }

        /// <summary>
        /// One row per year plus, last, a Year = -1 row averaging all years; set by
        /// CalculateYearMonthWaterBalance or CombineSimulationSummary and null until then.
        /// </summary>
        [DataMember, System.ComponentModel.Browsable(false)]
        public List<WaterBalance> WaterBalanceYearly { get; set; }

        /// <summary>
        /// One row per calendar month, then Month = -1 (average of the months) and Month = -2 (sum
        /// of the months, an average annual total).
        /// </summary>
        [DataMember, System.ComponentModel.Browsable(false)]
        public List<WaterBalance> WaterBalanceMonthly { get; set; }

        /// <summary>
        /// Season rows, built from the calendar-month rows before the -1 and -2 rows are appended.
        /// </summary>
        [DataMember, System.ComponentModel.Browsable(false)]
        public List<WaterBalance> WaterBalanceSeasonal { get; set; }

        #region contructors 
        /// <summary>
        /// Only a RunGroupContinuousOtthymo run has monthly data to summarize; for any other run
        /// the breakdown lists stay null and the totals stay zero.
        /// </summary>
        public SimulationSummaryContinuousOtthymo(IRunSimulationSummary run, Glyph glyph) : base(run)
        {
            NHYD = Convert.ToInt32(glyph.NHYD);
            GlyphId = glyph.Id;

            var contRun = run as VO3.BusinessObjects.Data.RunGroupContinuousOtthymo;
            if (contRun == null)
                return;

            var wbWatershedMonthly = contRun.GetMonthlyWaterBalance(glyph);
            CalculateYearMonthWaterBalance(wbWatershedMonthly);
        }

        /// <summary>
        /// Builds a summary not tied to one glyph: NHYD is -1 and GlyphId takes the scenario's id.
        /// CombineSimulationSummary fills in the totals and lists afterwards.
        /// </summary>
        public SimulationSummaryContinuousOtthymo(IRunSimulationSummary run)
            : base(run)
        {
            NHYD = -1;
            GlyphId = run.Scenario.Id;
        } 
        #endregion

        /// <summary>
        /// The sequence must not be empty, since First throws. The first summary's lists must be
        /// populated and hold at least one positive year and month. Year, month and season ranges
        /// come only from that first summary, so keys that other summaries have outside its range
        /// are dropped. PeakFlow and PeakFlowTime of the result are not set here.
        /// </summary>
        public static SimulationSummaryContinuousOtthymo CombineSimulationSummary(IEnumerable<SimulationSummaryContinuousOtthymo> glyphSimulationSummary)
        {
            var combinedSummary = new SimulationSummaryContinuousOtthymo(glyphSimulationSummary.First().Run);

            // Totals are area-weighted means. Example: areas 2 and 3 with precipitation 100 and
            // 200 mm give (2*100 + 3*200) / 5 = 160 mm. A total area of zero yields NaN rather
            // than an exception, since these are doubles.
            var totalArea = glyphSimulationSummary.Sum(summary => summary.Area);
            combinedSummary.Area = totalArea;
            combinedSummary.Precipitation = glyphSimulationSummary.Sum(summary => summary.Precipitation * summary.Area) / totalArea;
            combinedSummary.Rainfall = glyphSimulationSummary.Sum(summary => summary.Rainfall * summary.Area) / totalArea;
            combinedSummary.Snowfall = glyphSimulationSummary.Sum(summary => summary.Snowfall * summary.Area) / totalArea;
            combinedSummary.SnowMelt = glyphSimulationSummary.Sum(summary => summary.SnowMelt * summary.Area) / totalArea;
            combinedSummary.ET = glyphSimulationSummary.Sum(summary => summary.ET * summary.Area) / totalArea;
            combinedSummary.Infiltration = glyphSimulationSummary.Sum(summary => summary.Infiltration * summary.Area) / totalArea;
            combinedSummary.GWI = glyphSimulationSummary.Sum(summary => summary.GWI * summary.Area) / totalArea;
            combinedSummary.Runoff = glyphSimulationSummary.Sum(summary => summary.Runoff * summary.Area) / totalArea;

            var yearlyWaterBalance = new List<WaterBalance>();
            // The minimum skips the Year = -1 summary row; the maximum needs no filter because any
            // real year exceeds -1.
            var minYear = glyphSimulationSummary.First().WaterBalanceYearly.Where(waterBalance => (waterBalance as WaterBalanceYearly).Year > 0).Min(waterBalance => (waterBalance as WaterBalanceYearly).Year);
            var maxYear = glyphSimulationSummary.First().WaterBalanceYearly.Max(waterBalance => (waterBalance as WaterBalanceYearly).Year);

            // Rows for the same year are gathered across all summaries and merged by
            // WaterBalance.CombineWaterBalance, so the output keeps ascending year order.
            for (int year = minYear; year <= maxYear; year++)
            {
                var yearWaterBalances = new List<WaterBalance>();
                foreach (var simulationSummary in glyphSimulationSummary)
                {
                    yearWaterBalances.AddRange(simulationSummary.WaterBalanceYearly.Where(waterBalance => (waterBalance as WaterBalanceYearly).Year == year));
                }
                yearlyWaterBalance.Add(WaterBalance.CombineWaterBalance(yearWaterBalances));

                // Appending the -1 rows on the last pass keeps the all-years row at the end,
                // matching the layout CalculateYearMonthWaterBalance produces.
                if (year == maxYear)
                {
                    yearWaterBalances.Clear();
                    foreach (var simulationSummary in glyphSimulationSummary)
                    {
                        // Each summary's all-years row is merged into one all-years row for the
                        // combined result.
                        yearWaterBalances.AddRange(simulationSummary.WaterBalanceYearly.Where(waterBalance => (waterBalance as WaterBalanceYearly).Year == -1));
                    }
                    yearlyWaterBalance.Add(WaterBalance.CombineWaterBalance(yearWaterBalances));
                }
            }

            var monthlyWaterBalance = new List<WaterBalance>();
            // Same scheme as the years: the range comes from the first summary's positive months
            // and the -1 rows are merged after the last month. The -2 rows are never gathered, so
            // the combined monthly list has no annual-total row.
            var minMonth = glyphSimulationSummary.First().WaterBalanceMonthly.Where(waterBalance => (waterBalance as WaterBalanceMonthly).Month > 0).Min(waterBalance => (waterBalance as WaterBalanceMonthly).Month);
            var maxMonth = glyphSimulationSummary.First().WaterBalanceMonthly.Max(waterBalance => (waterBalance as WaterBalanceMonthly).Month);

            for (int month = minMonth; month <= maxMonth; month++)
            {
                var monthWaterBalances = new List<WaterBalance>();
                foreach (var simulationSummary in glyphSimulationSummary)
                {
                    monthWaterBalances.AddRange(simulationSummary.WaterBalanceMonthly.Where(waterBalance => (waterBalance as WaterBalanceMonthly).Month == month));
                }
                // Months that no summary has are skipped rather than passed to CombineWaterBalance
                // as an empty list.
                if (monthWaterBalances.Count > 0)
                {
                    monthlyWaterBalance.Add(WaterBalance.CombineWaterBalance(monthWaterBalances));
                }

                if (month == maxMonth)
                {
                    monthWaterBalances.Clear();
                    foreach (var simulationSummary in glyphSimulationSummary)
                    {
                        monthWaterBalances.AddRange(simulationSummary.WaterBalanceMonthly.Where(waterBalance => (waterBalance as WaterBalanceMonthly).Month == -1));
                    }
                    monthlyWaterBalance.Add(WaterBalance.CombineWaterBalance(monthWaterBalances));
                }
            }

            var seasonalWaterBalance = new List<WaterBalance>();
            // Seasons are keyed by the integer value of their WaterBalanceSeasonType, and the loop
            // walks every integer between the smallest and largest present.
            var minSeason = glyphSimulationSummary.First().WaterBalanceSeasonal.Min(waterBalance => Convert.ToInt32((waterBalance as WaterBalanceSeasonal).Season));
            var maxSeason = glyphSimulationSummary.First().WaterBalanceSeasonal.Max(waterBalance => Convert.ToInt32((waterBalance as WaterBalanceSeasonal).Season));

            for (int season = minSeason; season <= maxSeason; season++)
            {
                var seasonWaterBalances = new List<WaterBalance>();
                foreach (var simulationSummary in glyphSimulationSummary)
                {
                    seasonWaterBalances.AddRange(simulationSummary.WaterBalanceSeasonal.Where(waterBalance => Convert.ToInt32((waterBalance as WaterBalanceSeasonal).Season) == season));
                }
                // Integers in that range with no matching rows add nothing.
                if (seasonWaterBalances.Count > 0)
                {
                    seasonalWaterBalance.Add(WaterBalance.CombineWaterBalance(seasonWaterBalances));
                }
            }

            // The lists are assigned only after all three are built.
            combinedSummary.WaterBalanceYearly = yearlyWaterBalance;
            combinedSummary.WaterBalanceMonthly = monthlyWaterBalance;
            combinedSummary.WaterBalanceSeasonal = seasonalWaterBalance;
            return combinedSummary;
        }
        
        /// <summary>
        /// Input is one WaterBalance per month of the simulation; the month and year a row counts
        /// toward are read from its PeakFlowTime. The method replaces all three lists and, when
        /// yearly rows exist, overwrites the top-level totals.
        /// </summary>
        public virtual void CalculateYearMonthWaterBalance(IEnumerable<WaterBalance> yearMonthWaterBalance)
        {
            WaterBalanceMonthly = new List<WaterBalance>();
            if (yearMonthWaterBalance.Count() > 0)
            {
                // Groups by calendar month across years and averages each quantity. Example:
                // January rows with 40 and 60 mm precipitation in two years give a January row of
                // 50 mm. PeakFlow is the largest January peak and PeakFlowTime the time of the row
                // holding it.
                foreach (var item in 
                    yearMonthWaterBalance.GroupBy(item => item.PeakFlowTime.Month, (month, data) => 
                    new WaterBalanceMonthly()
                    {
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
                        PeakFlowTime = data.OrderByDescending(d=>d.PeakFlow).Select(d=>d.PeakFlowTime).First()
                    }))
                {
                    WaterBalanceMonthly.Add(item);
                }
            }

            // Built here, while the monthly list holds only calendar-month rows; all four seasons
            // are added even when the monthly list is empty.
            WaterBalanceSeasonal = new List<WaterBalance>();
            WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Spring, WaterBalanceMonthly));
            WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Summer, WaterBalanceMonthly));
            WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Fall, WaterBalanceMonthly));
            WaterBalanceSeasonal.Add(new WaterBalanceSeasonal(WaterBalanceSeasonType.Winter, WaterBalanceMonthly));

            WaterBalanceYearly = new List<WaterBalance>();
            if (yearMonthWaterBalance.Count() > 0)
            {
                // Groups by calendar year and sums each quantity, so a partial first or last year
                // sums only the months present.
                foreach (var item in
                   yearMonthWaterBalance.GroupBy(item => item.PeakFlowTime.Year, (year, data) =>
                   new WaterBalanceYearly()
                   {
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
                       PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                   }))
                {
                    WaterBalanceYearly.Add(item);
                }
            }

            // The all-years row averages the annual sums. Its initializer is evaluated before Add,
            // so it averages only real years. Example: annual precipitation of 800 and 900 mm
            // gives 850 mm.
            if (WaterBalanceYearly.Count > 0)
            {
                WaterBalanceYearly.Add(new WaterBalanceYearly() 
                { 
                    Year = -1,//All.
                    Area = WaterBalanceYearly.First().Area,
                    Precipitation = WaterBalanceYearly.Average(ss => ss.Precipitation),
                    Rainfall = WaterBalanceYearly.Average(ss => ss.Rainfall),
                    Snowfall = WaterBalanceYearly.Average(ss => ss.Snowfall),
                    SnowMelt = WaterBalanceYearly.Average(ss => ss.SnowMelt),
                    Runoff = WaterBalanceYearly.Average(ss => ss.Runoff),
                    Infiltration = WaterBalanceYearly.Average(ss => ss.Infiltration),
                    GWI = WaterBalanceYearly.Average(ss => ss.GWI),
                    ET = WaterBalanceYearly.Average(ss => ss.ET),
                    PeakFlow = WaterBalanceYearly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = WaterBalanceYearly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                });

                // The -1 row just added is last, so the top-level totals become average annual
                // values and PeakFlow becomes the largest peak of the whole run.
                var wb = WaterBalanceYearly.Last() as WaterBalanceYearly;
                this.Area = wb.Area;
                this.Precipitation = wb.Precipitation;
                this.Rainfall = wb.Rainfall;
                this.Snowfall = wb.Snowfall;
                this.SnowMelt = wb.SnowMelt;
                this.ET = wb.ET;
                this.Infiltration = wb.Infiltration;
                this.GWI = wb.GWI;
                this.Runoff = wb.Runoff;
                this.PeakFlow = wb.PeakFlow;
                this.PeakFlowTime = wb.PeakFlowTime;
            }

            if (this.WaterBalanceMonthly.Count > 0)
            {
                // Computed before Add, so the average spans only the calendar-month rows.
                this.WaterBalanceMonthly.Add(new WaterBalanceMonthly()
                {
                    Month = -1,//Average for each month
                    Area = this.WaterBalanceMonthly.First().Area,
                    Precipitation = this.WaterBalanceMonthly.Average(ss => ss.Precipitation),
                    Rainfall = this.WaterBalanceMonthly.Average(ss => ss.Rainfall),
                    Snowfall = this.WaterBalanceMonthly.Average(ss => ss.Snowfall),
                    SnowMelt = this.WaterBalanceMonthly.Average(ss => ss.SnowMelt),
                    Runoff = this.WaterBalanceMonthly.Average(ss => ss.Runoff),                    
                    Infiltration = this.WaterBalanceMonthly.Average(ss => ss.Infiltration),
                    GWI = this.WaterBalanceMonthly.Average(ss => ss.GWI),
                    ET = this.WaterBalanceMonthly.Average(ss => ss.ET),
                    PeakFlow = this.WaterBalanceMonthly.Max(ss => ss.PeakFlow),
                    PeakFlowTime = this.WaterBalanceMonthly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                });

                // Summing the calendar-month averages gives an average annual total, and the Month
                // > 0 filter keeps the -1 row just added out of the sums. The peak includes the -1
                // row, but that row's peak equals the largest monthly peak, so the result is the
                // same.
                this.WaterBalanceMonthly.Add(new WaterBalanceMonthly()
                {
                    Month = -2,//Year
                    Area = this.WaterBalanceMonthly.First().Area,
                    Precipitation = this.WaterBalanceMonthly.  Where(ss => (ss as WaterBalanceMonthly).Month > 0)
                                                                .Sum(ss => ss.Precipitation),

                    Rainfall = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0)
                                                        .Sum(ss => ss.Rainfall),

                    Snowfall = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0)
                                                        .Sum(ss => ss.Snowfall),
                    
                    SnowMelt = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0)
                                                        .Sum(ss => ss.SnowMelt),

                    Runoff = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0)
                                                        .Sum(ss => ss.Runoff),
                    
                    Infiltration = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.Infiltration),
                    GWI = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.GWI),
                    ET = this.WaterBalanceMonthly.Where(ss => (ss as WaterBalanceMonthly).Month > 0).Sum(ss => ss.ET),
                    PeakFlow = this.WaterBalanceMonthly.Max(ss => ss.PeakFlow),

                    PeakFlowTime = this.WaterBalanceMonthly.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First()
                });
            }
        }
    }
}
