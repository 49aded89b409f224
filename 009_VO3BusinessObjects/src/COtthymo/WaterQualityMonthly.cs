/*
 * Defines the yearly and monthly water quality summary rows. Each adds a period number to the
 * shared WaterQuality fields and overrides the summary kind and the label shown for its period.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.COtthymo
{
    [DataContract]
    public class WaterQualityYearly : WaterQuality
    {
        [DataMember]
        public Int32 Year { get; set; }

        public override WaterQualitySummaryType SummarType
        {
            get
            {
                return WaterQualitySummaryType.Year;
            }
        }

        public override string PeriodName
        {
            get
            {
                // A Year of -1 marks the average row across years.
                if (Year != -1)
                    return Year.ToString();
                else
                    return "Avg";
            }
        }
    }

    [DataContract]
    public class WaterQualityMonthly : WaterQuality
    {
        [DataMember]
        public Int32 Month { get; set; }

        public override WaterQualitySummaryType SummarType
        {
            get
            {
                return WaterQualitySummaryType.Month;
            }
        }

        public override string PeriodName
        {
            get
            {
                // -1 and -2 mark the average and total rows. Months 1 to 12 become the current
                // culture's abbreviated month name, so 3 gives "Mar" under an English culture. Any
                // other value gets an empty label.
                if (Month == -1)
                    return "Avg";
                else if (Month == -2)
                    return "Total";
                else if (Month >= 1 && Month <= 12)
                    return DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(Month);
                else
                    return string.Empty;
            }
        }
    }
}
