/*
 * Holds one period's water balance as depths in mm plus peak flow, with yearly, monthly and
 * seasonal subclasses that differ in how the period is keyed and labelled. Derived properties
 * compute the runoff coefficient and storage changes for the general, wetland and LID views from
 * the stored fields. summarizeWaterBalance folds many records into the receiving instance by
 * summing depths and keeping the largest peak, and the seasonal constructor first filters records
 * by the month of their peak flow. CombineWaterBalance merges same-period records from several
 * areas into one area-weighted record.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using VO3.BusinessObjects.COtthymo.Route;

#endregion

namespace VO3.BusinessObjects.COtthymo
{
    [DataContract]
    public class WaterBalanceYearly : WaterBalance
    {
        [DataMember]
        public int Year
        {
            get;
            set;
        }

        public override WaterBalanceSummaryType SummarType
        {
            get { return WaterBalanceSummaryType.Year; }
        }

        /// <summary>
        /// Year -1 marks the averaged row.
        /// </summary>
        public override string PeriodName
        {
            get
            {
                if (Year != -1)
                    return Year.ToString();
                return "Avg";
            }
        }

        public WaterBalanceYearly()
        {
        }
    }

    [DataContract]
    public class WaterBalanceMonthly : WaterBalance
    {
        [DataMember]
        public int Month
        {
            get;
            set;
        }

        public override WaterBalanceSummaryType SummarType
        {
            get { return WaterBalanceSummaryType.Month; }
        }

        /// <summary>
        /// Month -1 is the average row and -2 the total row; 1 to 12 use the current culture's
        /// abbreviated month name, so 3 gives "Mar" under English settings, and any other value
        /// gives an empty label.
        /// </summary>
        public override string PeriodName
        {
            get
            {
                if (Month == -1)
                    return "Avg";
                if (Month == -2)
                    return "Total";
                if (Month >= 1 && Month <= 12)
                    return System.Globalization.DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(Month);
                return String.Empty;
            }
        }

        public WaterBalanceMonthly()
        {
        }
    }

    [DataContract]
    public class WaterBalanceSeasonal : WaterBalance
    {
        [DataMember]
        public WaterBalanceSeasonType Season
        {
            get;
            set;
        }

        public override WaterBalanceSummaryType SummarType
        {
            get { return WaterBalanceSummaryType.Season; }
        }

        public override string PeriodName
        {
            get { return VALRENO.ResourceEnumConverter.ConvertToString(Season); }
        }

        /// <summary>
        /// Month ranges are inclusive and Winter wraps the year as 12 to 2. A season outside the
        /// four cases leaves 1 to 1, which the filter in summarizeWaterBalance treats as wrapping
        /// and so keeps every month.
        /// </summary>
        private void getSeasonMonth(out int startMonth, out int endMonth)
        {
            startMonth = 1;
            endMonth = 1;
            switch (Season)
            {
                case WaterBalanceSeasonType.Spring:
                    startMonth = 3;
                    endMonth = 5;
                    break;
                case WaterBalanceSeasonType.Summer:
                    startMonth = 6;
                    endMonth = 8;
                    break;
                case WaterBalanceSeasonType.Fall:
                    startMonth = 9;
                    endMonth = 11;
                    break;
                case WaterBalanceSeasonType.Winter:
                    startMonth = 12;
                    endMonth = 2;
                    break;
            }
        }

        /// <summary>
        /// Records are assigned to a season by the month of PeakFlowTime. When endMonth &gt;
        /// startMonth the range is a plain inclusive one (Summer keeps 6, 7, 8); otherwise matching
        /// either bound is enough, so Winter keeps 12, 1 and 2.
        /// </summary>
        private void summarizeWaterBalance(IEnumerable<WaterBalance> data)
        {
            int startMonth = 0, endMonth = 0;
            getSeasonMonth(out startMonth, out endMonth);
            var selected =
                data.Where(wbs => (endMonth > startMonth)
                                      ? (wbs.PeakFlowTime.Month >= startMonth && wbs.PeakFlowTime.Month <= endMonth)
                                      : (wbs.PeakFlowTime.Month >= startMonth || wbs.PeakFlowTime.Month <= endMonth));
            base.summarizeWaterBalance(selected);
        }

        /// <summary>
        /// Season must be assigned before summarizing because the month filter reads it.
        /// </summary>
        public WaterBalanceSeasonal(WaterBalanceSeasonType season, IEnumerable<WaterBalance> data)
        {
            Season = season;
            summarizeWaterBalance(data);
        }

        /// <summary>
        /// Used by the object initializer in CombineWaterBalance; every total starts at zero.
        /// </summary>
        public WaterBalanceSeasonal()
        {
        }
    }

    [DataContract]
    public abstract class WaterBalance
    {
        [Browsable(false)]
        public abstract WaterBalanceSummaryType SummarType
        {
            get;
        }

        [Browsable(false)]
        public abstract string PeriodName
        {
            get;
        }

        [Browsable(false)]
        [DataMember]
        public double Area
        {
            get;
            set;
        }

        [DisplayName("P[mm]")]
        [DataMember]
        public double Precipitation
        {
            get;
            set;
        }

        [DisplayName("Rain[mm]")]
        [DataMember]
        public double Rainfall
        {
            get;
            set;
        }

        [DisplayName("Snow[mm]")]
        [DataMember]
        public double Snowfall
        {
            get;
            set;
        }

        [DisplayName("Snowmelt[mm]")]
        [DataMember]
        public double SnowMelt
        {
            get;
            set;
        }

        [DisplayName("ET[mm]")]
        [DataMember]
        public double ET
        {
            get;
            set;
        }

        [DisplayName("INFIL[mm]")]
        [DataMember]
        public double Infiltration
        {
            get;
            set;
        }

        [DisplayName("GWI[mm]")]
        [DataMember]
        public double GWI
        {
            get;
            set;
        }

        [DisplayName("Runoff[mm]")]
        [DataMember]
        public double Runoff
        {
            get;
            set;
        }

        /// <summary>
        /// Example: Runoff 120 over Precipitation 800 gives 0.15; zero or negative precipitation
        /// returns 0 instead of dividing.
        /// </summary>
        [DisplayName("Runoff Coef")]
        public double RunoffCoefficient
        {
            get
            {
                if (Precipitation > 0)
                    return Runoff / Precipitation;
                return 0;
            }
        }

        /// <summary>
        /// Infiltration is not subtracted here: with P 800, ET 450, GWI 150 and Runoff 120 the
        /// change is 80.
        /// </summary>
        [DisplayName("DELTA STOR [mm]")]
        public double StorageChange
        {
            get { return Precipitation - ET - GWI - Runoff; }
        }

        [DisplayName("Peak Flow [cms]")]
        [DataMember]
        public double PeakFlow
        {
            get;
            set;
        }

        [DataMember]
        public DateTime PeakFlowTime
        {
            get;
            set;
        }

        #region Wetland Agg

        /// <summary>
        /// The wetland properties reuse the general fields under other names: seepage is
        /// Infiltration, outflow is Runoff and inflow is GWI, so they store nothing of their own.
        /// </summary>
        [DataMember]
        [DisplayName("Wetland Seepage [mm]")]
        public double Seepage
        {
            get { return Infiltration; }
        }

        [DataMember]
        [DisplayName("Wetland Outflow [mm]")]
        public double Outflow
        {
            get { return Runoff; }
        }

        [DataMember]
        [DisplayName("Wetland inflow [mm]")]
        public double Inflow
        {
            get { return GWI; }
        }

        [DataMember]
        [DisplayName("Wetland storage change [mm]")]
        public double StorageChangeWetland
        {
            // Unlike StorageChange, GWI is added as inflow and Infiltration is subtracted as
            // seepage: 800 + 150 - 450 - 60 - 120 = 320 with Infiltration 60.
            get { return Precipitation + Inflow - ET - Seepage - Outflow; }
        }

        #endregion

        #region LID Agg

        [DisplayName("LID inflow[mm]")] [DataMember] public double LIDInflow { get; set; }

        [DisplayName("LIDET")] [DataMember] public double LIDET { get; set; }

        [DisplayName("INFIL[mm]")] [DataMember] public double LIDInfiltration { get; set; }

        [DisplayName("LID Outflow[mm]")] [DataMember] public double LIDOutflow { get; set; }
        [DisplayName("LID Overflow[mm]")] [DataMember] public double LIDOverflow { get; set; }
        [DisplayName("LID Underdrainflow[mm]")] [DataMember] public double LIDUnderdrainflow { get; set; }
        [DataMember] [DisplayName("LID outflow[mm]")] public List<OutflowType> Outflows { get; set; }

        [DataMember]
        [DisplayName("LID storage change [mm]")]
        public double LIDStorageChange
        {
            get
            {
                return LIDInflow -
                       LIDInfiltration -
                       LIDET -
                       LIDOutflow -
                       LIDOverflow -
                       LIDUnderdrainflow;
            }
        }

        /// <summary>
        /// Math.Round uses round-half-to-even, so 2.5 mm shows as 2 and 3.5 mm as 4.
        /// </summary>
        [Browsable(false)]
        public KeyValuePair<string, double>[] WaterBalanceRatios
        {
            get
            {
                return new KeyValuePair<string, double>[]
                           {
                               new KeyValuePair<string, double>("ET", Math.Round(ET)),
                               new KeyValuePair<string, double>("Runoff", Math.Round(Runoff)),
                               new KeyValuePair<string, double>("Infil", Math.Round(Infiltration)),
                               new KeyValuePair<string, double>("GWI", Math.Round(GWI))
                           };
            }
        }

        #endregion

        /// <summary>
        /// Overwrites this instance's fields rather than adding to them, and null or empty input
        /// returns leaving every field unchanged. Area is copied from the first record while depths
        /// are summed. PeakFlow is the maximum, and PeakFlowTime comes from the record holding it,
        /// the earliest in input order on a tie since OrderByDescending is a stable sort.
        /// </summary>
        protected virtual void summarizeWaterBalance(IEnumerable<WaterBalance> data)
        {
            if (data == null || data.Count() == 0)
                return;
            Area = data.First().Area;
            Precipitation = data.Sum(d => d.Precipitation);
            Rainfall = data.Sum(d => d.Rainfall);
            Snowfall = data.Sum(d => d.Snowfall);
            SnowMelt = data.Sum(d => d.SnowMelt);
            ET = data.Sum(d => d.ET);
            Infiltration = data.Sum(d => d.Infiltration);
            GWI = data.Sum(d => d.GWI);
            Runoff = data.Sum(d => d.Runoff);
            PeakFlow = data.Max(d => d.PeakFlow);
            PeakFlowTime = data.OrderByDescending(d => d.PeakFlow).Select(d => d.PeakFlowTime).First();
            this.LIDInflow = data.Sum(d => d.LIDInflow);
            this.LIDInfiltration = data.Sum(d => d.LIDInfiltration);
            this.LIDET = data.Sum(d => d.LIDET);
            this.LIDOutflow = data.Sum(d => d.LIDOutflow);
            this.LIDOverflow = data.Sum(d => d.LIDOverflow);
            this.LIDUnderdrainflow = data.Sum(d => d.LIDUnderdrainflow);
        }

        /// <summary>
        /// The result's subtype and period key come from the first record only; later records are
        /// not checked. Empty input throws from First(), and a first record whose SummarType
        /// matches none of the three cases leaves waterBalance null, so the Area assignment throws.
        /// </summary>
        public static WaterBalance CombineWaterBalance(IEnumerable<WaterBalance> glyphWaterBalance)
        {
            WaterBalance waterBalance = null;
            if(glyphWaterBalance.First().SummarType==WaterBalanceSummaryType.Year)
            {
                waterBalance = new WaterBalanceYearly()
                                   {
                                       Year = (glyphWaterBalance.First() as WaterBalanceYearly).Year
                                   };
            }
            else if (glyphWaterBalance.First().SummarType == WaterBalanceSummaryType.Month)
            {
                waterBalance = new WaterBalanceMonthly()
                                   {
                                       Month = (glyphWaterBalance.First() as WaterBalanceMonthly).Month
                                   };
            }
            else if (glyphWaterBalance.First().SummarType == WaterBalanceSummaryType.Season)
            {
                waterBalance = new WaterBalanceSeasonal()
                                   {
                                       Season = (glyphWaterBalance.First() as WaterBalanceSeasonal).Season
                                   };
            }
            // Each depth is area-weighted: areas 10 and 30 with precipitation 800 and 900 give
            // (8000 + 27000) / 40 = 875. PeakFlow, PeakFlowTime and the LID fields are not set and
            // keep their defaults. A zero total area yields NaN or infinity rather than an
            // exception, since these are doubles.
            double totalArea = glyphWaterBalance.Sum(wb => wb.Area);
            waterBalance.Area = totalArea;
            waterBalance.Precipitation = glyphWaterBalance.Sum(ss => ss.Precipitation*ss.Area)/totalArea;
            waterBalance.Rainfall = glyphWaterBalance.Sum(ss => ss.Rainfall*ss.Area) / totalArea;
            waterBalance.Snowfall = glyphWaterBalance.Sum(ss => ss.Snowfall * ss.Area) / totalArea;
            waterBalance.SnowMelt = glyphWaterBalance.Sum(ss => ss.SnowMelt * ss.Area) / totalArea;
            waterBalance.ET = glyphWaterBalance.Sum(ss => ss.ET * ss.Area) / totalArea;
            waterBalance.Infiltration = glyphWaterBalance.Sum(ss => ss.Infiltration * ss.Area) / totalArea;
            waterBalance.GWI = glyphWaterBalance.Sum(ss => ss.GWI * ss.Area) / totalArea;
            waterBalance.Runoff = glyphWaterBalance.Sum(ss => ss.Runoff * ss.Area) / totalArea;
            return waterBalance;
        }
    }

    /// <summary>
    /// One LID outflow split into its three components; WaterBalance keeps a list of these in
    /// Outflows.
    /// </summary>
    [DataContract]
    public class OutflowType
    {
        [DataMember]
        public double Outflow { get; set; }
        [DataMember]
        public double Overflow { get; set; }
        [DataMember]
        public double Underdrainflow { get; set; }
    }
}
