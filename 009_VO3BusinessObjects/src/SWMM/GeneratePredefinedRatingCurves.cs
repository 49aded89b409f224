/*
 * Builds the predefined rating curves from two spreadsheet resources that sit next to the
 * executable: one for grade curves and one for sag curves. Both methods read the first sheet and
 * skip its first row. They walk the remaining rows in order, start a new curve whenever the key
 * columns change, and otherwise append a head/outflow point to the current curve. The rows of one
 * curve must therefore be contiguous in the sheet. Any failure is logged and the curves finished
 * so far are returned, so callers may receive a partial or empty collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;

using Excel;

using ThirdParty.Logger;
using System.Windows.Forms;
using VO3.BusinessObjects.SWMM.Curves;

namespace VO3.BusinessObjects.SWMM
{
    public static class GeneratePredefinedRatingCurves
    {
        /// <summary>
        /// Populates the predefined rating curves.
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<PredefinedRatingCurve> PopulatePredefinedRatingCurves()
        {
            // These sentinels never match a real row, so the first data row always opens a curve.
            // A sheet value of -1 for the multiplier, or a blank type, also forces a new curve on
            // the following row.
            string prevCombination = string.Empty;
            decimal prevSlope = decimal.MinValue;
            int prevMult = -1;
            ObservableCollection<PredefinedRatingCurve> collection = new ObservableCollection<PredefinedRatingCurve>();
            PredefinedRatingCurve rc = null;
            try
            {
                //Set the stream to the stage excel file so it can be parsed for data.
                using (FileStream stream = File.Open(Application.StartupPath + "\\Resources\\grade.xls", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = excelReader.AsDataSet().Tables[0];

                    // The loop starts at 1, so the sheet's first row is never read as data.
                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        // A curve is keyed by type (column 1, trimmed), multiplier (column 2) and
                        // slope (column 3), and any change closes the current curve. For example,
                        // the rows (A,1,0.5), (A,1,0.5), (A,2,0.5) yield "A - 1 - 0.5" with two
                        // points and "A - 2 - 0.5" with one.
                        if (string.IsNullOrEmpty(prevCombination) || prevCombination != dr[1].ToString().Trim() || prevSlope == decimal.MinValue || prevSlope != Convert.ToDecimal(dr[3]) || prevMult == - 1 || prevMult != Convert.ToInt32(dr[2]))
                        {
                            prevCombination = dr[1].ToString().Trim();
                            prevMult = Convert.ToInt32(dr[2]);
                            prevSlope = Convert.ToDecimal(dr[3]);
                            // A curve is added only when the next one starts, which is why the
                            // last curve needs the separate add after the loop.
                            if (rc != null) collection.Add(rc);
                            rc = new PredefinedRatingCurve();
                            rc.Type = prevCombination;
                            rc.Multiplier = prevMult;
                            rc.Slope = prevSlope;
                            rc.Name = prevCombination + " - " + prevMult + " - " + prevSlope;
                        }

                        // Column 5 holds head and column 6 holds outflow; column 4 is not read. A
                        // non-numeric cell throws and ends the whole parse.
                        rc.Collection.Add(new RatingCurveEntry { Head = Convert.ToDouble(dr[5]), Outflow = Convert.ToDouble(dr[6]) });
                    }
                    // Adds the last open curve; rc is null only when the sheet has no data rows.
                    if (rc != null) collection.Add(rc);

                    //close the reader and stream
                    stream.Close();
                    excelReader.Close();
                }
            }
            catch (Exception ex)
            {
                // A curve that was still being built when the exception occurred is not added to
                // the result.
                Logger.Log.Debug(ex);
            }
            return collection;
        }

        /// <summary>
        /// Populates the predefined sag curves.
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<PredefinedSagRatingCurve> PopulatePredefinedSagCurves()
        {
            string prevCombination = string.Empty;
            int prevMult = -1;
            ObservableCollection<PredefinedSagRatingCurve> collection = new ObservableCollection<PredefinedSagRatingCurve>();
            PredefinedSagRatingCurve rc = null;
            try
            {
                //Set the stream to the stage excel file so it can be parsed for data.
                using (FileStream stream = File.Open(Application.StartupPath + "\\Resources\\sag.xls", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                    DataTable dt = excelReader.AsDataSet().Tables[0];

                    for (int i = 1; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];

                        // Sag curves are keyed only by type (column 1) and multiplier (column 2),
                        // so the name has two parts, for example "A - 2".
                        if (string.IsNullOrEmpty(prevCombination) || prevCombination != dr[1].ToString().Trim() || prevMult == -1 || prevMult != Convert.ToInt32(dr[2]))
                        {
                            prevCombination = dr[1].ToString().Trim();
                            prevMult = Convert.ToInt32(dr[2]);
                            if (rc != null) collection.Add(rc);
                            rc = new PredefinedSagRatingCurve();
                            rc.Type = prevCombination;
                            rc.Multiplier = prevMult;
                            rc.Name = prevCombination + " - " + prevMult;
                        }

                        // For sag curves, head is read from column 3 and outflow from column 4.
                        rc.Collection.Add(new RatingCurveEntry { Head = Convert.ToDouble(dr[3]), Outflow = Convert.ToDouble(dr[4]) });
                    }
                    if (rc != null) collection.Add(rc);

                    //close the reader and stream
                    stream.Close();
                    excelReader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            return collection;
        }
    }
}
