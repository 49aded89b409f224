/*
 * Reads a binary monthly summary written by a continuous simulation and turns one model element's
 * block of it into monthly water balance and water quality rows. The constructor checks the file
 * by comparing its first and last Int32. It then reads the header once and keeps the start month,
 * month count and per-element block size in fields. GetMonthlyWaterBalance reopens the file, jumps
 * to the block chosen by the glyph's RunSequence and decodes one 31-value record per month. It
 * depends on the constructor having succeeded, which HasResult reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.COtthymo
{
    public class ContinuousOtthymoMonthlySummaryReader
    {
        #region member variables

        /// <summary>
        /// Stays empty unless the leading and trailing marks match, and is set in the same pass
        /// that sets _hasResult.
        /// </summary>
        private string _binaryOutputFile = "";
        /// <summary>
        /// -1 means the header has not been read. _recordSize is the byte length of one element's
        /// block: months times 31 values times 4 bytes.
        /// </summary>
        private int _numberOfMonth = -1, _timeInterval = -1, _recordSize = -1;
        private DateTime _startMonth;
        private bool _hasResult;
        #endregion

        #region properties
        public bool HasResult { get { return _hasResult; } }
        #endregion

        public ContinuousOtthymoMonthlySummaryReader(string binarySummaryFile)
        {
            // A missing file leaves HasResult false and every field at its default instead of
            // throwing.
            if (!File.Exists(binarySummaryFile)) return;

            // FileShare.ReadWrite allows the open even while another handle has the file open for
            // writing.
            using (var binaryReader = new BinaryReader(new FileStream(binarySummaryFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // A file still empty or shorter than the two marks has no result yet.
                if (binaryReader.BaseStream.Length < 2 * BYTE_SIZE) return;
                var firstInt32 = binaryReader.ReadInt32();
                // Seeking -4 from the end lands on the final Int32, so the two reads compare the
                // leading and trailing marks, and a file whose tail differs is rejected.
                binaryReader.BaseStream.Seek(-BYTE_SIZE, SeekOrigin.End);
                var lastInt32 = binaryReader.ReadInt32();
                //if the first and last Int32 byte are not the same, then the file is not valid
                if (firstInt32 != lastInt32)
                {
                    binaryReader.Close();
                    return;
                }

                _binaryOutputFile = binarySummaryFile;

                //skip the first Int32
                binaryReader.BaseStream.Seek(BYTE_SIZE, SeekOrigin.Begin);
                //skip Version and Revision
                binaryReader.ReadInt32();
                binaryReader.ReadInt32();
                // Year and then month follow the skipped version pair. The day is fixed to 1 so
                // that AddMonths later steps from month start to month start. Out-of-range values
                // make the DateTime constructor throw.
                _startMonth = new DateTime(binaryReader.ReadInt32(), binaryReader.ReadInt32(), 1);
                _numberOfMonth = binaryReader.ReadInt32();
                // Example: 12 months gives 12 × 31 × 4 = 1488 bytes per element.
                _recordSize = _numberOfMonth * RECORD_SIZE * BYTE_SIZE;
                _timeInterval = binaryReader.ReadInt32();
                _hasResult = true;
                binaryReader.Close();
            }
        }

        /// <summary>
        /// HEADER_LENGTH reads BYTE_SIZE during static initialization, which runs in textual order,
        /// so BYTE_SIZE must stay declared above it.
        /// </summary>
        private static int BYTE_SIZE = 4;
        /// <summary>
        /// Seven Int32 values: the leading mark, version, revision, start year, start month, month
        /// count and time interval, 28 bytes in all.
        /// </summary>
        private static int HEADER_LENGTH = 7 * BYTE_SIZE;
        /// <summary>
        /// Floats per month: 15 water balance values, 14 water quality values, then the peak day
        /// and peak hour, matching the reads in GetMonthlyWaterBalance.
        /// </summary>
        private static int RECORD_SIZE = 31;

        public static string DEFAULT_NAME = "summary.out";

        /// <summary>
        /// Call only when HasResult is true; otherwise _binaryOutputFile is empty and opening it
        /// fails.
        /// </summary>
        public IEnumerable<WaterCalculations> GetMonthlyWaterBalance(Glyph glyph)
        {
            var monthlyWaterCalc = new List<WaterCalculations>();
            double area = 0;
            //if model have area properties then add it to WaterCalculations
            var property = glyph.GetType().GetProperty("Area");
            if (property != null)
                area = Convert.ToDouble(property.GetValue(glyph, null));

            using (var binaryReader = new BinaryReader(new FileStream(_binaryOutputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // RunSequence is 1-based. Example: with 12 months, RunSequence 3 gives an offset
                // of 28 + 2 × 1488 = 3004.
                var offset = HEADER_LENGTH + (glyph.RunSequence - 1) * _recordSize;
                binaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);

                var currMonth = _startMonth;

                for (int i = 0; i < _numberOfMonth; i++)
                {
                    // Object initializers assign in written order, so the order of these
                    // properties, and of the quality ones below, must match the order of values in
                    // each record.
                    var waterBalance = new WaterBalanceMonthly
                    {
                        Month = currMonth.Month,
                        Area = area,
                        Precipitation = binaryReader.ReadSingle(),
                        Rainfall = binaryReader.ReadSingle(),
                        Snowfall = binaryReader.ReadSingle(),
                        SnowMelt = binaryReader.ReadSingle(),
                        ET = binaryReader.ReadSingle(),
                        Infiltration = binaryReader.ReadSingle(),
                        GWI = binaryReader.ReadSingle(),
                        Runoff = binaryReader.ReadSingle(),
                        PeakFlow = binaryReader.ReadSingle(),
                        LIDInflow = binaryReader.ReadSingle(),
                        LIDInfiltration = binaryReader.ReadSingle(),
                        LIDET = binaryReader.ReadSingle(),
                        LIDOutflow = binaryReader.ReadSingle(),
                        LIDOverflow = binaryReader.ReadSingle(),
                        LIDUnderdrainflow = binaryReader.ReadSingle()
                    };

                    var waterQuality = new WaterQualityMonthly
                    {
                        TSS = binaryReader.ReadSingle(),
                        TP = binaryReader.ReadSingle(),

                        TSSAvg = binaryReader.ReadSingle(),
                        TPAvg = binaryReader.ReadSingle(),

                        TSSOutflow = binaryReader.ReadSingle(),
                        TPOutflow = binaryReader.ReadSingle(),
                        TSSOverflow = binaryReader.ReadSingle(),
                        TPOverflow = binaryReader.ReadSingle(),
                        TSSUnderdrainflow = binaryReader.ReadSingle(),
                        TPUnderdrainflow = binaryReader.ReadSingle(),
                        TSSIN = binaryReader.ReadSingle(),
                        TPIN = binaryReader.ReadSingle(),
                        TSSAvgIN = binaryReader.ReadSingle(),
                        TPAvgIN = binaryReader.ReadSingle()
                    };
                    // Convert.ToInt32 rounds the stored float to the nearest integer. A day of 0
                    // is taken as the 1st, and a day past the month's end makes the DateTime
                    // constructor throw.
                    var peakDay = Convert.ToInt32(binaryReader.ReadSingle());

                    waterBalance.PeakFlowTime = new DateTime(currMonth.Year, currMonth.Month, peakDay == 0 ? 1 : peakDay);
                    // The next float is an hour offset, possibly fractional, added to midnight of
                    // the peak day. It must be read after the day to keep record order.
                    waterBalance.PeakFlowTime = waterBalance.PeakFlowTime.AddHours(binaryReader.ReadSingle());
                    currMonth = currMonth.AddMonths(1);

                    waterQuality.VolumeIN = waterBalance.LIDInflow;
                    // Example: inflow 10, outflow 4, overflow 1 and underdrain 2 give VolumeOut 7
                    // and VolumeReduction 3.
                    waterQuality.VolumeOut = waterBalance.LIDOutflow + waterBalance.LIDOverflow + waterBalance.LIDUnderdrainflow;
				    waterQuality.VolumeReduction = waterBalance.LIDInflow - waterQuality.VolumeOut;
                
                    // The month and peak are copied so that the quality row alone carries the
                    // period and the peak that the summaries aggregate.
                    waterQuality.Month = waterBalance.Month;
                    waterQuality.PeakFlow = waterBalance.PeakFlow;
                    waterQuality.PeakFlowTime = waterBalance.PeakFlowTime;
                
                    monthlyWaterCalc.Add(new WaterCalculations { WaterBalance = waterBalance, WaterQuality = waterQuality });

                }

                binaryReader.Close();
            }
            return monthlyWaterCalc;
        }
    }
}
