/*
 * Holds one rainfall or temperature series as DataValues and converts it to and from fixed-column
 * text files. The static ParseRainfallAsAES and ParseRainfallAsHEC methods read a file into a
 * given ClimateData, setting Format, the blank-character prefixes and the values. The Export
 * methods write DataValues back out, taking the path from the argument or from a save dialog.
 * Exports pad LeadingBlankCharacters and, for AES, MiddleBlankCharacters, so those must be set
 * first, as a parse does. AES values, and HEC temperature values, are multiplied by 10 on export
 * and divided by 10 on parse, so a round trip keeps one decimal place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Controls.WpfPropertyGrid;
using System.Windows.Forms;

using VO3.BusinessObjects.Properties;

using EL = ThirdParty.Logger;

namespace VO3.BusinessObjects.Qualhymo
{
    /// <summary>
    /// DataContractSerializer works through the [DataMember] fields below, not through the
    /// properties.
    /// </summary>
    [DataContract]
    public class ClimateData : InputFile
    {
        #region Public Read Only

        #endregion
        #region Private Read Only

        #endregion

        #region Private

        /// <summary>
        /// Set by the constructor; it chooses the export dialog titles and, in ExportHECFile, the
        /// ×10 temperature scaling.
        /// </summary>
        [DataMember]
        private InputFileType _type;
        /// <summary>
        /// Set by the parse methods; ExportAESFile reads it to choose the values per row and the
        /// digit width.
        /// </summary>
        [DataMember]
        private InputFileFormat _format;
        /// <summary>
        /// Prefix copied from the start of the first parsed line: 8 characters for most AES
        /// formats, 7 for AESHourly_HLY and 2 for HEC.
        /// </summary>
        [DataMember]
        private String _leadingBlankCharacters;
        /// <summary>
        /// The three characters after the date in AES lines; the HEC parse leaves it as it was.
        /// </summary>
        [DataMember]
        private String _middleBlankCharacters;
        /// <summary>
        /// Days that ParseRainfallAsAES found absent between two dated lines; each of them also
        /// gets zero values in DataValues.
        /// </summary>
        [DataMember]
        private List<DateTime> _daysWithMissingData;

        #endregion

        #region Public

        [DisplayName("Type")]
        [Description("File Type")]
        [ReadOnly(true)]
        [PropertyOrder(2)]
        public InputFileType Type
        {
            get
            {
                return _type;
            }
            // Unlike the blank-character setters, this neither calls SetModified nor calls
            // OnPropertyChanged.
            set
            {
                _type = value;
            }
        }

        [DisplayName("Format")]
        [Description("File format")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public InputFileFormat Format
        {
            get
            {
                return _format;
            }
            // The parse methods assign Format directly, with no change tracking.
            set
            {
                _format = value;
            }
        }

        [DisplayName("Leading Chars")]
        [Description("The first 8 leading blank values for AES, or 2 leading characters for HEC, if entered")]
        [ReadOnly(true)]
        [PropertyOrder(4)]
        public String LeadingBlankCharacters
        {
            get
            {
                return _leadingBlankCharacters;
            }
            set
            {
                // Called before the assignment so that it receives the old value.
                SetModified(_leadingBlankCharacters, value);
                _leadingBlankCharacters = value;
                OnPropertyChanged("LeadingBlankCharacters");
            }
        }

        [DisplayName("Mid Chars")]
        [Description("The middle 3 blank values for AES, if entered")]
        [ReadOnly(true)]
        [PropertyOrder(5)]
        public String MiddleBlankCharacters
        {
            get
            {
                return _middleBlankCharacters;
            }
            set
            {
                SetModified(_middleBlankCharacters, value);
                _middleBlankCharacters = value;
                OnPropertyChanged("MiddleBlankCharacters");
            }
        }

        /// <summary>
        /// Hidden from the property grid; ParseRainfallAsAES replaces the list when a parse
        /// succeeds.
        /// </summary>
        [Browsable(false)]
        public List<DateTime> DaysWithMissingData
        {
            get
            {
                return _daysWithMissingData;
            }
            set
            {
                _daysWithMissingData = value;
            }
        }
        #endregion

        #region Events

        #endregion

        #region Constructor

        /// <summary>
        /// Format and the blank-character strings stay unset until a parse fills them.
        /// </summary>
        public ClimateData(string name, InputFileType type)
            : base(name, string.Empty, null)
        {
            this._type = type;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the inherited Name so that any display calling ToString shows it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Writes 24 values per line, so it expects hourly values in day order. Each line holds the
        /// 2-character prefix, the yymmdd date of the row's last value, and then the values.
        /// Temperature values are multiplied by 10 to match the divisor in ParseRainfallAsHEC;
        /// rainfall values are written as they are.
        /// </summary>
        public void ExportHECFile(String filepath = null)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string xType = string.Empty;
            int count;
            DateTime dateTime;
            List<DataValue> dataValues = DataValues;
            DataValue dataValue;
            int iCount = 0;
            String sHEC;
            String sData = string.Empty;
            // PadLeft only widens: an empty prefix becomes two spaces, but a longer string is kept
            // whole and shifts every column after it.
            String sLeadingCharacters = LeadingBlankCharacters.PadLeft(2);
            int multiplier = 1;


            // Only Rainfall gets the rainfall title; every other type gets the temperature title.
            saveFileDialog.Title = _type == InputFileType.Rainfall ?
                Resources.INPUTFILE_RAINFALL_EXPORTHEC : Resources.INPUTFILE_TEMPERATURE_EXPORTHEC;
            saveFileDialog.Filter = "All Files (*.*)|*.*";

            // A non-empty filepath short-circuits the ||, so no dialog appears; otherwise nothing
            // is written unless the user confirms the dialog.
            if (!String.IsNullOrEmpty(filepath) || saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                if (Type == InputFileType.Temperature)
                {
                    multiplier = 10;
                }

                // StreamWriter creates or overwrites the file, and the using block closes it even
                // if a write throws.
                using (StreamWriter sw = new StreamWriter(filepath ?? saveFileDialog.FileName))
                {
                    for (count = 0; count < dataValues.Count; count++)
                    {
                        dataValue = dataValues[count];

                        // Every value is padded to the 3 characters that ParseRainfallAsHEC reads.
                        // With the 8-character date prefix this gives 2 + 6 + 24*3 = 80 characters.
                        if (iCount == 23)
                        {
                            // The date comes from the 24th value of the row. Substring(2) keeps
                            // the last two digits of a four-digit year, so 2005-03-07 gives
                            // 050307.
                            dateTime = Convert.ToDateTime(dataValue.DateTime);
                            sHEC = ((dateTime.Year).ToString()).Substring(2) +
                                        ((dateTime.Month).ToString()).PadLeft(2, '0') +
                                        ((dateTime.Day).ToString()).PadLeft(2, '0');

                            // Example: a temperature of 2.5 becomes 25 and is written as ' 25'; a
                            // rainfall of 4 is written as '  4'.
                            sData += ((dataValue.Value * multiplier).ToString()).PadLeft(3);

                            sw.WriteLine(sLeadingCharacters + sHEC + sData);
                            sData = string.Empty;

                            iCount = 0;
                        }
                        else
                        {
                            sData += ((dataValue.Value * multiplier).ToString()).PadLeft(3);
                            iCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes lines in the layout ParseRainfallAsAES reads: an 8-character prefix, yymmdd, 3
        /// middle characters, then one row of zero-padded values, each multiplied by 10. Format
        /// sets the row length and the digit width. The date written is that of the row's last
        /// value.
        /// </summary>
        public void ExportAESFile(String filepath = null)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string xType = string.Empty;
            int count;
            DateTime dateTime;
            List<DataValue> dataValues = DataValues;
            DataValue dataValue;
            int iCount = 0;

            int iUnitSize = 0;
            int iLimit = 0;
            int iFormat = 0;
            string sAES;
            String sPositive;
            String sNegative;
            String sData = string.Empty;
            // Padding both prefixes to their column widths of 8 and 3 puts the date at column 8
            // and the values at column 17, where the parse looks for them.
            String sLeadingCharacters = (LeadingBlankCharacters).PadLeft(8);
            String sMiddleCharacters = (MiddleBlankCharacters).PadLeft(3);

            saveFileDialog.Title = _type == InputFileType.Rainfall ?
                Resources.INPUTFILE_RAINFALL_EXPORTAES : Resources.INPUTFILE_TEMPERATURE_EXPORTAES;
            saveFileDialog.Filter = "All Files (*.*)|*.*";

            if (!string.IsNullOrEmpty(filepath) || saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // iLimit is the number of values per row minus one, because a row closes when
                // iCount reaches it; iFormat is the digit width. Example: AES10Min gives 144
                // values of 4 digits on each line.
                switch (Format)
                {
                    case InputFileFormat.AES5Min:
                        iLimit = 287;
                        iFormat = 3;
                        break;

                    case InputFileFormat.AES10Min:
                        iLimit = 143;
                        iFormat = 4;
                        break;

                    case InputFileFormat.AES20Min:
                        iLimit = 71;
                        iFormat = 4;
                        break;

                    // AESHourly_HLY is written in the plain hourly layout, with a two-digit year
                    // and 4-digit fields.
                    case InputFileFormat.AESHourly:
                    case InputFileFormat.AESHourly_HLY:
                        iLimit = 23;
                        iFormat = 4;
                        break;

                    // With iLimit at 0, every value closes its own line, giving one value per day.
                    case InputFileFormat.AESDaily:
                        iLimit = 0;
                        iFormat = 6;
                        break;
                }

                // These are custom numeric formats made of zeros. Positive values get iFormat
                // digits and negative values one fewer, so the minus sign keeps the field width.
                // Example with iFormat 4: 12.5 × 10 = 125 gives '0125', -2.3 × 10 gives '-023',
                // and any fraction left after scaling is rounded away by the format.
                sNegative = "".PadRight((iFormat - 1), '0');
                sPositive = "".PadRight(iFormat, '0');

                using (StreamWriter sw = new StreamWriter(filepath ?? saveFileDialog.FileName))
                {
                    for (count = 0; count < dataValues.Count; count++)
                    {
                        dataValue = dataValues[count];

                        // Rows are closed by counting values, not by reading dates, so DataValues
                        // must hold whole days in order.
                        if (iLimit == iCount)
                        {
                            dateTime = Convert.ToDateTime(dataValue.DateTime);
                            sAES = ((dateTime.Year).ToString()).Substring(2) +
                                        ((dateTime.Month).ToString()).PadLeft(2, '0') +
                                        ((dateTime.Day).ToString()).PadLeft(2, '0');

                            sData += (dataValue.Value * 10).ToString(dataValue.Value >= 0 ? sPositive : sNegative);

                            sw.WriteLine(sLeadingCharacters + sAES + sMiddleCharacters + sData);
                            sData = string.Empty;

                            iCount = 0;
                        }
                        else
                        {
                            sData += (dataValue.Value * 10).ToString(dataValue.Value >= 0 ? sPositive : sNegative);
                            iCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes 6 values per line, each unscaled and right-aligned in 10 characters. Each line
        /// starts with an 8-character prefix, the yymmdd date of the line's last value, a space and
        /// a line number. The dialog title is the temperature one whatever _type is.
        /// </summary>
        public void ExportWSCHourlyFile(String filepath = null)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string xType = string.Empty;
            int count;
            DateTime dateTime;
            int iCount = 0;
            int iDigit = 1;
            List<DataValue> dataValues = DataValues;
            DataValue dataValue;
            String sWSC;
            String sData = string.Empty;
            // Padding the prefix to 8 puts the date at column 8.
            String sLeadingCharacters = LeadingBlankCharacters.PadLeft(8);

            saveFileDialog.Title = Resources.INPUTFILE_TEMPERATURE_EXPORTWSCHOURLY;
            saveFileDialog.Filter = "All Files (*.*)|*.*";

            if (!string.IsNullOrEmpty(filepath) || saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter sw = new StreamWriter(filepath ?? saveFileDialog.FileName))
                {
                    for (count = 0; count < dataValues.Count; count++)
                    {
                        dataValue = dataValues[count];

                        // iCount 5 means this value is the sixth one on the line.
                        if (iCount == 5)
                        {
                            if (iDigit == 5)
                            {
                                iDigit = 1;
                            }

                            dateTime = Convert.ToDateTime(dataValue.DateTime);
                            sWSC = ((dateTime.Year).ToString()).Substring(2) +
                                        ((dateTime.Month).ToString()).PadLeft(2, '0') +
                                        ((dateTime.Day).ToString()).PadLeft(2, '0');

                            // Values are written unscaled, in their default ToString form.
                            sData += dataValue.Value.ToString().PadLeft(10);

                            sw.WriteLine(sLeadingCharacters + sWSC + " " + iDigit++ + sData);
                            sData = string.Empty;

                            iCount = 0;
                        }
                        else
                        {
                            sData += dataValue.Value.ToString().PadLeft(10);
                            iCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one value per day and three lines per month. The first two lines close after 10
        /// values and the third closes on the month's last day. Each value takes 6 characters,
        /// right-aligned in 5 and followed by a space. Each line starts with a 9-character prefix
        /// and the yymm of the value that closes it, and a month's first line also carries the
        /// number of days in that month. Example with values from 1 February 2021: the lines hold
        /// days 1-10 plus '28', then days 11-20, then days 21-28.
        /// </summary>
        public void ExportWSCDailyFile(String filepath = null)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string xType = string.Empty;
            int count;
            DateTime dateTime;
            int iCount = 0;
            int iDays = 0;
            int iSubCount = 0;
            List<DataValue> dataValues = DataValues;
            DataValue dataValue;
            String sWSC;
            String sData = string.Empty;
            String sLeadingCharacters = LeadingBlankCharacters.PadLeft(9);

            saveFileDialog.Title = Resources.INPUTFILE_TEMPERATURE_EXPORTWSCDAILY;
            saveFileDialog.Filter = "All Files (*.*)|*.*";

            if (!string.IsNullOrEmpty(filepath) || saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (StreamWriter sw = new StreamWriter(filepath ?? saveFileDialog.FileName))
                {
                    for (count = 0; count < dataValues.Count; count++)
                    {
                        dataValue = dataValues[count];
                        dateTime = Convert.ToDateTime(dataValue.DateTime);

                        // && binds tighter than ||, so this reads (iCount > 8 && iSubCount != 2)
                        // || day == iDays. iCount counts the values already buffered, so 9
                        // buffered plus this one make 10. On the third line only the last-day test
                        // can close it. iDays starts at 0, which no day matches.
                        if (iCount > 8 && iSubCount != 2 || dateTime.Day == iDays)
                        {
                            sWSC = ((dateTime.Year).ToString()).Substring(2) +
                                        ((dateTime.Month).ToString()).PadLeft(2, '0');
                            sData += dataValue.Value.ToString().PadLeft(5).PadRight(6);

                            // iSubCount tracks which of the month's three lines is closing; case 0
                            // also sets iDays for the third line's last-day test.
                            switch (iSubCount)
                            {
                                case 0:
                                    iDays = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
                                    sData += iDays.ToString().PadLeft(6);
                                    iSubCount++;
                                    break;

                                case 1:
                                    iSubCount++;
                                    break;

                                case 2:
                                    iSubCount = 0;
                                    break;
                            }

                            // sWSC is padded to 5 and sData to 60, the width of ten 6-character
                            // values. Lines that carry the day count or 11 values come out longer,
                            // because PadRight never truncates.
                            sw.WriteLine(sLeadingCharacters + sWSC.PadRight(5) + sData.PadRight(60));
                            sData = string.Empty;
                            iCount = 0;
                        }
                        else
                        {
                            sData += dataValue.Value.ToString().PadLeft(5).PadRight(6);
                            iCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads an AES file into climateData. The first line's length sets Format, the values per
        /// day, the field width and the time step, and each line yields one day of values divided
        /// by 10. Days absent between two lines get zero values and are listed in
        /// DaysWithMissingData. An empty file returns false. An exception is logged and returns
        /// false with DataValues unchanged, though Format and the blank characters may already be
        /// set.
        /// </summary>
        public static bool ParseRainfallAsAES(ClimateData climateData, String fileName)
        {
            TextReader sr = null;
            bool bRetVal = false;
            string sText = string.Empty;
            List<DataValue> dataValues = new List<DataValue>();
            List<DateTime> daysWithMissingData = new List<DateTime>();
            DataValue dataValue;
            DateTime dateTime;
            DateTime dateTimeAES = DateTime.MaxValue;
            int iC1;
            int iY = 1900;
            int iM;
            int iD;
            int iPerDay = 0;
            int iPerDataValue = 0;
            int iTimeStep = 0;

            try
            {
                sr = new StreamReader(fileName);

                sText = sr.ReadLine();

                if (sText != null)
                {
                    // Only the first line is measured, so every later line is read with the same
                    // offsets.
                    climateData.Format = DetermineAESTimeStep(out iPerDay, out iPerDataValue, out iTimeStep, sText.Length);

                    // AESHourly_HLY lines carry a four-digit year at columns 7-10, so their prefix
                    // is 7 characters and their middle block starts at 15. The other formats keep
                    // a two-digit year at columns 8-9.
                    if (climateData.Format == InputFileFormat.AESHourly_HLY)
                    {
                        climateData.LeadingBlankCharacters = sText.Substring(0, 7);
                        climateData.MiddleBlankCharacters = sText.Substring(15, 3);
                    }
                    else
                    {
                        climateData.LeadingBlankCharacters = sText.Substring(0, 8);
                        climateData.MiddleBlankCharacters = sText.Substring(14, 3);
                    }

                    do
                    {
                        if (climateData.Format == InputFileFormat.AESHourly_HLY)
                        {
                            iC1 = Convert.ToInt32(sText.Substring(7, 4));
                            iM = Convert.ToInt32(sText.Substring(11, 2));
                            iD = Convert.ToInt32(sText.Substring(13, 2));
                        }
                        else
                        {
                            iC1 = Convert.ToInt32(sText.Substring(8, 2));
                            iM = Convert.ToInt32(sText.Substring(10, 2));
                            iD = Convert.ToInt32(sText.Substring(12, 2));

                            // Two-digit years above 50 map to the 1900s and the rest to the 2000s:
                            // 98 becomes 1998 and 07 becomes 2007.
                            if (iC1 > 50)
                            {
                                iY = 1900;
                            }
                            else
                            {
                                iY = 2000;
                            }

                            iC1 += iY;
                        }

                        // An impossible date throws here and ends the whole parse with false.
                        dateTime = new DateTime(iC1, iM, iD);

                        // DateTime.MaxValue marks that no line has been read yet.
                        if (dateTimeAES == DateTime.MaxValue)
                        {
                            dateTimeAES = dateTime;
                        }
                        else if (dateTimeAES.AddDays(1) < dateTime)
                        {
                            // Each pass steps one day forward, and the loop ends with dateTimeAES
                            // equal to the current line's date. Example: after 2020-01-03, a line
                            // for 2020-01-06 adds 01-04 and 01-05 as missing days, each with
                            // iPerDay zero values.
                            while ((dateTimeAES = dateTimeAES.AddDays(1)) < dateTime)
                            {
                                /* Add missing day to the missing days list */
                                daysWithMissingData.Add(dateTimeAES);

                                for (int missingAddedDataPointNum = 0; missingAddedDataPointNum < iPerDay; missingAddedDataPointNum++)
                                {

                                    dataValues.Add(new DataValue
                                    {
                                        DateTime = dateTimeAES.AddMinutes(iTimeStep * missingAddedDataPointNum),
                                        Value = 0
                                    });
                                }
                            }
                        }
                        else
                        {
                            // A line for the next day, the same day or an earlier day only moves
                            // the marker. Its values are still appended, so repeated or
                            // out-of-order days are kept as read.
                            dateTimeAES = dateTime;
                        }

                        for (int iC4 = 0; iC4 < iPerDay; iC4++)
                        {
                            try
                            {
                                // Value iC4 falls iC4 × iTimeStep minutes after midnight: for
                                // AES10Min, iC4 13 gives 130 minutes, which is 02:10.
                                dateTime = new DateTime(iC1, iM, iD, iC4 * iTimeStep / 60, iC4 * iTimeStep % 60, 0);
                                dataValue = new DataValue();
                                dataValue.DateTime = dateTime;

                                // Check if value is missing, then provide 0 value
                                if (climateData.Format == InputFileFormat.AESHourly_HLY)
                                {
                                    // HLY fields are 7 characters wide and start at column 18;
                                    // only the first 6 characters of each are read. A blank field
                                    // becomes 0 instead of throwing.
                                    string value = sText.Substring(18 + (iC4 * iPerDataValue), iPerDataValue - 1);
                                    if (string.IsNullOrWhiteSpace(value))
                                    {
                                        dataValue.Value = 0;
                                    }
                                    else
                                    {
                                        dataValue.Value = Convert.ToSingle(value) / 10;
                                    }
                                }
                                else
                                {
                                    // Other formats read the whole field starting at column 17;
                                    // for example, '0125' becomes 12.5.
                                    dataValue.Value = Convert.ToSingle(sText.Substring(17 + iC4 * iPerDataValue, iPerDataValue)) / 10;
                                }

                                dataValues.Add(dataValue);
                            }
                            catch (Exception ex)
                            {
                                // A field that fails to read or convert is logged and skipped
                                // alone. The day keeps its other values at their own times,
                                // because each time comes from iC4.
                                EL.Logger.Log.Debug(ex);
                            }
                        }

                        sText = sr.ReadLine();
                    } while (sText != null);

                    // The new lists are assigned only here, after the last line, so a failure
                    // leaves the previous DataValues in place.
                    climateData.DataValues = dataValues;
                    climateData.DaysWithMissingData = daysWithMissingData;
                    bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                EL.Logger.Log.Debug(ex);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// A file whose first line is shorter than 80 characters is rejected. Only the first line
        /// is length-checked, so a shorter later line throws. That exception ends the parse with
        /// false and leaves climateData unchanged.
        /// </summary>
        public static bool ParseRainfallAsHEC(ClimateData climateData, string fileName, bool isTemperature)
        {
            TextReader sr = null;
            bool bRetVal = false;
            string sText = string.Empty;
            DateTime dateTime;
            List<DataValue> dataValues = new List<DataValue>();
            DataValue dataValue;
            int iCentury = 1900;
            int iYear;
            int iMonth;
            int iDay;
            int iDivisor = 1;

            try
            {
                sr = new StreamReader(fileName);

                sText = sr.ReadLine();

                if (sText != null && sText.Length >= 80)
                {
                    climateData.LeadingBlankCharacters = sText.Substring(0, 2);

                    // The divisor 10 for temperature undoes the ×10 that ExportHECFile applies;
                    // rainfall is read as written.
                    if (isTemperature)
                    {
                        iDivisor = 10;
                    }

                    do
                    {
                        iYear = Convert.ToInt32(sText.Substring(2, 2));
                        iMonth = Convert.ToInt32(sText.Substring(4, 2));
                        iDay = Convert.ToInt32(sText.Substring(6, 2));
                        // HEC years take the same two-digit pivot as AES: 51 to 99 map to the
                        // 1900s and 00 to 50 map to the 2000s, so 05 becomes 2005.
                        iCentury = iYear > 50 ? 1900 : 2000;

                        for (int iC4 = 0; iC4 < 24; iC4++)
                        {
                            // This reads 24 hourly values of 3 characters each, starting at column
                            // 8. That uses columns 8 to 79, which the layout check requires as
                            // 80 characters.
                            dateTime = new DateTime(iYear + iCentury, iMonth, iDay, iC4, 0, 0);
                            dataValue = new DataValue();
                            dataValue.DateTime = dateTime;
                            // Example: the field '123' becomes 12.3 for temperature and 123 for
                            // rainfall.
                            dataValue.Value = Convert.ToSingle(sText.Substring(8 + iC4 * 3, 3)) / iDivisor;
                            dataValues.Add(dataValue);
                        }

                        sText = sr.ReadLine();
                    } while (sText != null);

                    // Format becomes HEC only after the whole file is read. DaysWithMissingData is
                    // not touched, and gaps between days are not filled.
                    climateData.Format = InputFileFormat.HEC;
                    climateData.DataValues = dataValues;
                    bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                EL.Logger.Log.Debug(ex);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Picks the format from a line's length, testing the largest threshold first. Each
        /// threshold is the header plus one day of fields: 17 + 288×3 = 881, 17 + 144×4 = 593, 17 +
        /// 72×4 = 305, 18 + 24×7 = 186 for HLY, and 17 + 24×4 = 113. Anything shorter is read as
        /// daily, which is 17 + 6 = 23. A line that falls between two thresholds gets the lower
        /// format, so 600 characters gives AES10Min.
        /// </summary>
        private static InputFileFormat DetermineAESTimeStep(out int dataPerRow, out int bytesPerValue, out int timeStep, int rowLength)
        {
            InputFileFormat iRes;

            if (rowLength >= 881)
            {
                iRes = InputFileFormat.AES5Min;
                dataPerRow = 288;
                bytesPerValue = 3;
                timeStep = 5;
            }
            else if (rowLength >= 593)
            {
                iRes = InputFileFormat.AES10Min;
                dataPerRow = 144;
                bytesPerValue = 4;
                timeStep = 10;
            }
            else if (rowLength >= 305)
            {
                iRes = InputFileFormat.AES20Min;
                dataPerRow = 72;
                bytesPerValue = 4;
                timeStep = 20;
            }
            else if (rowLength >= 186)
            {
                iRes = InputFileFormat.AESHourly_HLY;
                dataPerRow = 24;
                bytesPerValue = 7;
                timeStep = 60;
            }
            else if (rowLength >= 113)
            {
                iRes = InputFileFormat.AESHourly;
                dataPerRow = 24;
                bytesPerValue = 4;
                timeStep = 60;
            }
            else
            {
                iRes = InputFileFormat.AESDaily;
                dataPerRow = 1;
                bytesPerValue = 6;
                timeStep = 1440;
            }

            return iRes;
        }
        #endregion
    }
}
