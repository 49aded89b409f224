/*
 * The water quality result record shared by single-storm results and by the monthly, yearly and
 * seasonal summaries. Every stored value has a backing field and a setter that raises
 * PropertyChanged only on a real change. SummarType and PeriodName are not mapped; the summary
 * subclasses override them to name their kind and period. Summarize turns a set of
 * WaterCalculations into this record's totals and peak through the virtual summarizeWaterQuality,
 * and does nothing for the single-storm kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Windows.Controls.WpfPropertyGrid.Metadata;
using VO3.BusinessObjects.Interfaces;
using VALRENO;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Carto;

namespace VO3.BusinessObjects.Data
{
    [DataContract(IsReference = true)]
    public class WaterQuality : VALRENOObject
    {
        /// <summary>
        /// Primary key of the WaterQuality table.
        /// </summary>
        [Key, EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int WaterQualityID
        {
            get { return _WaterQualityID; }
            set
            {
                if (_WaterQualityID == value)
                    return;
                _WaterQualityID = value;
                OnPropertyChanged("WaterQualityID");
            }
        }
        /// <summary>
        /// Summarize drops any row whose GraphSequence is 99 before aggregating.
        /// </summary>
        [DataMember]
        public int GraphSequence
        {
            get { return _GraphSequence; }
            set
            {
                if (_GraphSequence == value)
                    return;
                _GraphSequence = value;
                OnPropertyChanged("GraphSequence");
            }
        }
        /// <summary>
        /// Not stored. The base kind is SingleStorm, which Summarize treats as having nothing to
        /// aggregate.
        /// </summary>
        [NotMapped]
        public virtual WaterQualitySummaryType SummarType
        {
            get
            {
                return WaterQualitySummaryType.SingleStorm;
            }
        }
        /// <summary>
        /// Empty for the base record; the subclasses return their period label.
        /// </summary>
        [NotMapped]
        public virtual string PeriodName
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// TN and BOD are not touched by summarizeWaterQuality, so a summary keeps whatever value
        /// they already had.
        /// </summary>
        [DataMember]
        public double TN
        {
            get { return _TN; }
            set
            {
                if (_TN == value)
                    return;
                _TN = value;
                OnPropertyChanged("TN");
            }
        }
        [DataMember]
        public double TP
        {
            get { return _TP; }
            set
            {
                if (_TP == value)
                    return;
                _TP = value;
                OnPropertyChanged("TP");
            }
        }
        [DataMember]
        public double BOD
        {
            get { return _BOD; }
            set
            {
                if (_BOD == value)
                    return;
                _BOD = value;
                OnPropertyChanged("BOD");
            }
        }
        [DataMember]
        public double TSS
        {
            get { return _TSS; }
            set
            {
                if (_TSS == value)
                    return;
                _TSS = value;
                OnPropertyChanged("TSS");
            }
        }

        /// <summary>
        /// The average, outflow, overflow, underdrain and IN loads are filled per month by the
        /// monthly reader but are not summed by summarizeWaterQuality, which leaves them unchanged
        /// on a summary row.
        /// </summary>
        [DataMember]
        public double TSSAvg
        {
            get { return _TSSAvg; }
            set
            {
                if (_TSSAvg == value)
                    return;
                _TSSAvg = value;
                OnPropertyChanged("TSSAvg");
            }
        }

        [DataMember]
        public double TPAvg
        {
            get { return _TPAvg; }
            set
            {
                if (_TPAvg == value)
                    return;
                _TPAvg = value;
                OnPropertyChanged("TPAvg");
            }
        }

        [DataMember]
        public double TSSOutflow
        {
            get { return _TSSOutflow; }
            set
            {
                if (_TSSOutflow == value)
                    return;
                _TSSOutflow = value;
                OnPropertyChanged("TSSOutflow");
            }
        }

        [DataMember]
        public double TPOutflow
        {
            get { return _TPOutflow; }
            set
            {
                if (_TPOutflow == value)
                    return;
                _TPOutflow = value;
                OnPropertyChanged("TPOutflow");
            }
        }

        [DataMember]
        public double TSSOverflow
        {
            get { return _TSSOverflow; }
            set
            {
                if (_TSSOverflow == value)
                    return;
                _TSSOverflow = value;
                OnPropertyChanged("TSSOverflow");
            }
        }

        [DataMember]
        public double TPOverflow
        {
            get { return _TPOverflow; }
            set
            {
                if (_TPOverflow == value)
                    return;
                _TPOverflow = value;
                OnPropertyChanged("TPOverflow");
            }
        }

        [DataMember]
        public double TSSUnderdrainflow
        {
            get { return _TSSUnderdrainflow; }
            set
            {
                if (_TSSUnderdrainflow == value)
                    return;
                _TSSUnderdrainflow = value;
                OnPropertyChanged("TSSUnderdrainflow");
            }
        }

        [DataMember]
        public double TPUnderdrainflow
        {
            get { return _TPUnderdrainflow; }
            set
            {
                if (_TPUnderdrainflow == value)
                    return;
                _TPUnderdrainflow = value;
                OnPropertyChanged("TPUnderdrainflow");
            }
        }

        [DataMember]
        public double TSSIN
        {
            get { return _TSSIN; }
            set
            {
                if (_TSSIN == value)
                    return;
                _TSSIN = value;
                OnPropertyChanged("TSSIN");
            }
        }

        [DataMember]
        public double TPIN
        {
            get { return _TPIN; }
            set
            {
                if (_TPIN == value)
                    return;
                _TPIN = value;
                OnPropertyChanged("TPIN");
            }
        }

        [DataMember]
        public double TSSAvgIN
        {
            get { return _TSSAvgIN; }
            set
            {
                if (_TSSAvgIN == value)
                    return;
                _TSSAvgIN = value;
                OnPropertyChanged("TSSAvgIN");
            }
        }

        [DataMember]
        public double TPAvgIN
        {
            get { return _TPAvgIN; }
            set
            {
                if (_TPAvgIN == value)
                    return;
                _TPAvgIN = value;
                OnPropertyChanged("TPAvgIN");
            }
        }

        /// <summary>
        /// On monthly rows VolumeIN is the LID inflow, and VolumeOut is the sum of outflow,
        /// overflow and underdrain flow.
        /// </summary>
        [DataMember]
        public double VolumeIN
        {
            get { return _VolumeIN; }
            set
            {
                if (_VolumeIN == value)
                    return;
                _VolumeIN = value;
                OnPropertyChanged("VolumeIN");
            }
        }

        [DataMember]
        public double VolumeOut
        {
            get { return _VolumeOut; }
            set
            {
                if (_VolumeOut == value)
                    return;
                _VolumeOut = value;
                OnPropertyChanged("VolumeOut");
            }
        }

        /// <summary>
        /// Monthly rows hold VolumeIN minus VolumeOut here. Summaries add these stored values
        /// instead of recomputing the difference.
        /// </summary>
        [DataMember]
        public double VolumeReduction
        {
            get { return _VolumeReduction; }
            set
            {
                if (_VolumeReduction == value)
                    return;
                _VolumeReduction = value;
                OnPropertyChanged("VolumeReduction");
            }
        }

        /// <summary>
        /// The "g" format shows a short date with a short time.
        /// </summary>
        [DataMember]
        [StringFormat("g")]
        [DisplayName("Peak Flow Date/Time")]
        public DateTime PeakFlowTime
        {
            get { return _PeakFlowTime; }
            set
            {
                if (_PeakFlowTime == value)
                    return;
                _PeakFlowTime = value;
                OnPropertyChanged("PeakFlowTime");
            }
        }
        /// <summary>
        /// Shown with three decimals.
        /// </summary>
        [DataMember]
        [StringFormat("F3")]
        [DisplayName("Peak Flow")]
        public double PeakFlow
        {
            get { return _PeakFlow; }
            set
            {
                if (_PeakFlow == value)
                    return;
                _PeakFlow = value;
                OnPropertyChanged("PeakFlow");
            }
        }

        public void Summarize(IEnumerable<WaterCalculations> data)
        {
            switch (SummarType)
            {
                case WaterQualitySummaryType.SingleStorm:
                    break;
                default:
                    // Each WaterCalculations contributes only its WaterQuality part, and the 99
                    // filter is applied before the summation sees the data.
                    summarizeWaterQuality(data.Select(wbs => wbs.WaterQuality).Where(wbs => wbs.GraphSequence != 99));
                    break;
            }
        }
        protected virtual void summarizeWaterQuality(IEnumerable<WaterQuality> data)
        {
            // An empty input returns before any aggregate, which matters because Max throws on an
            // empty sequence. The record then keeps its earlier values.
            if (data.Count() == 0)
                return;
            // Only TSS, TP and the three volumes are summed. Each aggregate enumerates the input
            // again, so a lazy Select or Where upstream runs once per aggregate.
            this.TSS = data.Sum(wbs => wbs.TSS);
            this.TP = data.Sum(wbs => wbs.TP);

            this.VolumeIN = data.Sum(wbs => wbs.VolumeIN);
            this.VolumeOut = data.Sum(wbs => wbs.VolumeOut);
            this.VolumeReduction = data.Sum(wbs => wbs.VolumeReduction);

            // Ties go to the first matching record: peaks of 2.0, 5.0 and 5.0 take the time of the
            // first 5.0.
            var peakFlow = data.Max(wbs => wbs.PeakFlow);
            var record = data.First(wbs => wbs.PeakFlow == peakFlow);

            this.PeakFlow = record.PeakFlow;
            this.PeakFlowTime = record.PeakFlowTime;
        }
        private int _WaterQualityID, _GraphSequence;

        private double _TN, _TP, _BOD
                    , _TSS, _VolumeIN, _VolumeOut, _VolumeReduction, _PeakFlow;

        private double _TSSAvg, _TPAvg, _TSSOutflow, _TPOutflow, _TSSOverflow, _TPOverflow
                    , _TSSUnderdrainflow, _TPUnderdrainflow, _TSSIN, _TPIN, _TSSAvgIN, _TPAvgIN;

        private DateTime _PeakFlowTime;
    }
}
