/*
 * Holds one period's water-quality results for an area: peak flow and its time, TSS and TP loads,
 * and concentrations for overflow, underdrain flow and outflow, with inflow values kept alongside.
 * The reduction properties are computed from the stored values on every read, so they follow any
 * change to TP, TPIN or the others at once. Subclasses supply the summary type and period name,
 * and can call summarizeWaterQuality to fold many periods into one instance that then yields
 * combined reductions. Only DataMember properties pass through data-contract serialization; inflow
 * and volume values do not.
 */
#region

using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

#endregion

namespace VO3.BusinessObjects.COtthymo
{
    [DataContract]
    public abstract class WaterQuality
    {
        #region Public Properties

        /// <summary>
        /// Abstract, so each subclass fixes its own summary kind; Browsable(false) hides it from
        /// property grids.
        /// </summary>
        [Browsable(false)]
        public abstract WaterQualitySummaryType SummarType { get; }
        [Browsable(false)]
        public abstract string PeriodName { get; }

        /// <summary>
        /// Serialized but hidden; when periods are folded it is copied from the first period rather
        /// than summed.
        /// </summary>
        [Browsable(false), DataMember]
        public double Area { get; set; }

        [DisplayName("Peak Flow [cms]"), DataMember]
        public double PeakFlow { get; set; }

        /// <summary>
        /// With no DisplayName, a grid shows the property name itself.
        /// </summary>
        [DataMember]
        public DateTime PeakFlowTime { get; set; }

        [DataMember, DisplayName("TSS [mg]")]
        public float TSS { get; set; }

        [DataMember, DisplayName("TP [mg]")]
        public float TP { get; set; }

        [DataMember, DisplayName("TSS Average [mg/l]")]
        public float TSSAvg { get; set; }

        [DataMember, DisplayName("TP Average [mg/l]")]
        public float TPAvg { get; set; }

        [DataMember, DisplayName("Overflow TSS [mg/l]")]
        public float TSSOverflow { get; set; }

        [DataMember, DisplayName("Overflow TP [mg/l]")]
        public float TPOverflow { get; set; }

        [DataMember, DisplayName("Underdrain TSS [mg/l]")]
        public float TSSUnderdrainflow { get; set; }

        [DataMember, DisplayName("Underdrain TP [mg/l]")]
        public float TPUnderdrainflow { get; set; }

        [DataMember, DisplayName("Outflow TSS [mg/l]")]
        public float TSSOutflow { get; set; }

        [DataMember, DisplayName("Outflow TP [mg/l]")]
        public float TPOutflow { get; set; }

        #endregion

        #region Public Properties

        #region TP

        /// <summary>
        /// Not a DataMember, so it is lost through data-contract serialization and must be set
        /// again afterwards.
        /// </summary>
        [Browsable(false)]
        public double TPIN { get; set; }

        /// <summary>
        /// Widens the float TP to double to match TPIN in the rate arithmetic.
        /// </summary>
        [Browsable(false)]
        public double TPOut { get { return TP; } }

        /// <summary>
        /// Positive when the load fell from inflow to outflow; TPIN 10 and TP 4 give 6.
        /// </summary>
        [Browsable(false)]
        public double TPReduction { get { return TPIN - TP; } }

        [Browsable(false)]
        public double TPReductionRate
        {
            get
            {
                // With TPIN 10 and TP 4 this is 0.6; with TP 12 it is -0.2, which the next step
                // turns into 0. When both are 0 the division gives NaN, and NaN > 0 is false, so 0
                // is returned there too.
                var rate = TPReduction / TPIN;
                return rate > 0
                           ? rate
                           : 0;
            }
        }

        #endregion

        #region TP Average

        [Browsable(false)]
        public double TPAvgIN { get; set; }

        [Browsable(false)]
        public double TPAvgOut { get { return TPAvg; } }

        [Browsable(false)]
        public double TPAvgReduction { get { return TPAvgIN - TPAvg; } }

        [Browsable(false)]
        public double TPAvgReductionRate
        {
            get
            {
                // Same clamping on concentrations: TPAvgIN 0.5 and TPAvg 0.2 give 0.6.
                var rate = TPAvgReduction / TPAvgIN;
                return rate > 0
                           ? rate
                           : 0;
            }
        }

        #endregion

        #region TSS

        [Browsable(false)]
        public double TSSIN { get; set; }

        [Browsable(false)]
        public double TSSOut { get { return TSS; } }

        [Browsable(false)]
        public double TSSReduction { get { return TSSIN - TSS; } }

        [Browsable(false)]
        public double TSSReductionRate
        {
            get
            {
                // TSSIN 200 and TSS 50 give 150 / 200 = 0.75.
                var rate = TSSReduction / TSSIN;
                return rate > 0 ? rate : 0;
            }
        }

        #endregion

        #region TSS Average

        [Browsable(false)]
        public double TSSAvgIN { get; set; }

        [Browsable(false)]
        public double TSSAvgOut { get { return TSSAvg; } }

        [Browsable(false)]
        public double TSSAvgReduction { get { return TSSAvgIN - TSSAvg; } }

        [Browsable(false)]
        public double TSSAvgReductionRate
        {
            get
            {
                var rate = TSSAvgReduction / TSSAvgIN;
                return rate > 0 ? rate : 0;
            }
        }

        #endregion

        #region Volume

        [Browsable(false)]
        public double VolumeIN { get; set; }

        [Browsable(false)]
        public double VolumeOut { get; set; }

        /// <summary>
        /// Stored rather than computed from VolumeIN and VolumeOut, so callers must set it
        /// themselves.
        /// </summary>
        [Browsable(false)]
        public double VolumeReduction { get; set; }

        [Browsable(false)]
        public double VolumeReductionPer
        {
            get
            {
                // VolumeIN 100 and VolumeReduction 30 give 0.3; a negative result returns 0.
                var rate = VolumeReduction / VolumeIN;
                return rate > 0
                           ? rate
                           : 0;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Folds several periods into this instance: loads and the other values are summed,
        /// average concentrations (TSSAvg, TPAvg and their inflow values) are averaged, Area comes
        /// from the first item, and the peak is the largest single
        /// peak. A null or empty sequence returns early and leaves every value unchanged.
        /// </summary>
        protected virtual void summarizeWaterQuality(IEnumerable<WaterQuality> data)
        {
            // Count() and each aggregate below walk the sequence again, so a lazily built sequence
            // is evaluated once per line.
            if (data == null || data.Count() == 0)
            {
                return;
            }

            Area = data.First().Area;
            // Summing floats yields a float, so very large totals lose precision.
            TP = data.Sum(d => d.TP);
            TSS = data.Sum(d => d.TSS);
            // Average concentrations are averaged, so two periods at 10 mg/l each give
            // 10 mg/l here.
            TSSAvg = data.Average(d => d.TSSAvg);
            TPAvg = data.Average(d => d.TPAvg);
            TSSOutflow = data.Sum(d => d.TSSOutflow);
            TPOutflow = data.Sum(d => d.TPOutflow);
            TSSOverflow = data.Sum(d => d.TSSOverflow);
            TPOverflow = data.Sum(d => d.TPOverflow);
            TSSUnderdrainflow = data.Sum(d => d.TSSUnderdrainflow);
            TPUnderdrainflow = data.Sum(d => d.TPUnderdrainflow);

            // Inflow values are folded as the outflow values are, so the reduction rates below
            // compare like with like.
            TSSIN = data.Sum(d => d.TSSIN);
            TPIN = data.Sum(d => d.TPIN);
            TPAvgIN = data.Average(d => d.TPAvgIN);
            TSSAvgIN = data.Average(d => d.TSSAvgIN);

            PeakFlow = data.Max(d => d.PeakFlow);
            // OrderByDescending is a stable sort, so when periods tie on the largest peak the time
            // comes from the earliest of them in the sequence. Peaks of 2.0 at 10:00 and 3.5 at
            // 14:00 give 3.5 and 14:00.
            PeakFlowTime = data.OrderByDescending(d=>d.PeakFlow).Select(d=>d.PeakFlowTime).First();
        }
    }
}
