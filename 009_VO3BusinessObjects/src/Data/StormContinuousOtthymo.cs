/*
 * Storm whose values come from its stored time series. It provides an x/y extraction that includes
 * the whole end day, and a Clone that copies the stored series under a fresh Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VALRENO;
using ThirdParty.Logger;
using VO3.BusinessObjects.COtthymo;
using VO3.BusinessObjects.Interfaces;

namespace VO3.BusinessObjects.Data
{
    public class StormContinuousOtthymo : Storm
    {
        public StormContinuousOtthymo()
        {
            // Parameterless construction names the storm Storm; the named constructor leaves
            // naming to the base.
            Name = "Storm";
        }

        public StormContinuousOtthymo(string name, string description = "") : base(name, description)
        {
        }

        public override IEnumerable<IDateTimeValue> GetDataValues()
        {
            return GetTimeSeries();
        }

        public override void GetDataValuesXY(System.DateTime startingTime, System.DateTime endingTime, out double[] x, out double[] y)
        {
            x = y = null;
            // The upper bound is endingTime plus one day, exclusive, so with endingTime at
            // midnight every value of that day is kept.
            var StormValues = GetDataValues().Where(d => d.DateTime >= startingTime && d.DateTime < endingTime.AddDays(1));
            if (StormValues == null)
                return;

            x = new double[StormValues.Count()];
            y = new double[StormValues.Count()];
            int i = 0;
            foreach (var item in StormValues)
            {
                x[i] = item.DateTime.ToOADate();
                y[i] = item.Value;
                i++;
            }
        }

        public override VALRENOObject Clone()
        {
            // The series is read from the original before cloning. The clone then gets a new Id,
            // saves that series, and gains -Copy on its name, so Rain A becomes Rain A-Copy.
            var Storm = this.MonitoredStormTimeSeries;
            var clone = base.Clone() as StormContinuousOtthymo;
            clone.Id = System.Guid.NewGuid();
            clone.SaveTimeSeries(Storm, false);
            clone.Name = clone.Name + "-Copy";
            return clone;
        }
    }
}
