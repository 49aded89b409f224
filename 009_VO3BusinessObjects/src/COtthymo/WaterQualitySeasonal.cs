/*
 * A seasonal water quality summary row. The constructor stores the season, keeps only the input
 * rows whose peak falls in that season's months and hands them to the base summation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VALRENO;
using VO3.BusinessObjects.Data;

namespace VO3.BusinessObjects.COtthymo
{
    [DataContract]
    public class WaterQualitySeasonal : WaterQuality
    {
        [DataMember]
        public WaterQualitySeasonType Season { get; set; }

        public override WaterQualitySummaryType SummarType
        {
            get
            {
                return WaterQualitySummaryType.Season;
            }
        }

        public override string PeriodName
        {
            get
            {
                return ResourceEnumConverter.ConvertToString(Season);
            }
        }

        /// <summary>
        /// Winter runs from 12 to 2, so its end comes before its start. An unlisted season keeps 1
        /// and 1.
        /// </summary>
        private void getSeasonMonth(out int startMonth, out int endMonth)
        {
            startMonth = 1; endMonth = 1;
            switch (Season)
            {
                case WaterQualitySeasonType.Spring:
                    startMonth = 3;
                    endMonth = 5;
                    break;
                case WaterQualitySeasonType.Summer:
                    startMonth = 6;
                    endMonth = 8;
                    break;
                case WaterQualitySeasonType.Fall:
                    startMonth = 9;
                    endMonth = 11;
                    break;
                case WaterQualitySeasonType.Winter:
                    startMonth = 12;
                    endMonth = 2;
                    break;
            }
        }

        private void summarizeWaterQuality(IEnumerable<WaterQuality> data)
        {
            int startMonth = 0, endMonth = 0;
            getSeasonMonth(out startMonth, out endMonth);
            // Months come from PeakFlowTime, not from a Month field. Example for winter: month 1
            // passes since 1 <= 2, while month 6 fails both tests. With the fallback of 1 and 1,
            // the wrapped test accepts every month.
            var newData = data.Where(wbs =>
            {
                //invert logic where month is in different year
                if (endMonth <= startMonth)
                    return wbs.PeakFlowTime.Month >= startMonth || wbs.PeakFlowTime.Month <= endMonth;
                else
                    return wbs.PeakFlowTime.Month >= startMonth && wbs.PeakFlowTime.Month <= endMonth;
            });
            base.summarizeWaterQuality(newData);
        }


        public WaterQualitySeasonal(WaterQualitySeasonType season, IEnumerable<WaterQuality> data)
        {
            // Season must be set first, because getSeasonMonth reads it.
            Season = season;
            summarizeWaterQuality(data);
        }

        /// <summary>
        /// Leaves Season and every value at their defaults; no filtering or summing runs.
        /// </summary>
        public WaterQualitySeasonal()
        {
        }
    }
}
