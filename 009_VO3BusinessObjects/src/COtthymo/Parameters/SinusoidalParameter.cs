/*
 * Models a seasonal parameter as a sine wave between a minimum and a maximum, with the minimum at
 * a chosen month position and the pattern repeating every 12 months. GetValue evaluates one date.
 * Days supplies a shared 366-day calendar, and YearlyValues maps GetValue over it. Subclasses
 * supply only Name and Unit. Setters raise a change for Summary because it is built from ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRENO;
using System.Runtime.Serialization;

namespace VO3.BusinessObjects.COtthymo.Parameters
{
  [DataContract]
  public abstract class SinusoidalParameter : VALRENOObject
  {
    [DataMember]
    private double _min;
    [DataMember]
    private double _max;

    [DataMember]
    private int _minMonth = 12;

    public SinusoidalParameter(double min, double max, int minMonth)
      : base()
    {
      // Reversed bounds are swapped: (5, 2, 1) stores min 2 and max 5. The Min and Max setters do
      // no such ordering.
      _min = Math.Min(min, max);
      _max = Math.Max(min, max);
      _minMonth = minMonth;
    }

    public double Min
    {
      get
      {
        return _min;
      }
      set
      {
        SetModified(this, "Min", _min, value);
        _min = value;
        OnPropertyChanged("Min");
        OnPropertyChanged("Summary");
      }
    }
    public double Max
    {
      get
      {
        return _max;
      }
      set
      {
        SetModified(this, "Max", _max, value);
        _max = value;
        OnPropertyChanged("Max");
        OnPropertyChanged("Summary");
      }

    }
    public int MinMonth
    {
      get
      {
        return _minMonth;
      }
      set
      {
        SetModified(this, "MinMonth", _minMonth, value);
        _minMonth = value;
        OnPropertyChanged("MinMonth");
        OnPropertyChanged("Summary");
      }
    }

    public string Summary
    {
      get
      {
        return this.ToString();
      }
    }

    /// <summary>
    /// The cache is static, so every instance of every subclass shares one array. It is built on
    /// first access.
    /// </summary>
    private static double[] _days = null;
    public double[] Days
    {
      get
      {
        if (_days == null)
        {
          List<double> days = new List<double>();
          // Starting the day before 2000-01-01 makes the first AddDays land on January 1. Because
          // 2000 is a leap year, the 366 steps end on December 31.
          DateTime day = new DateTime(1999, 12, 31);
          for (int i = 1; i <= 366; i++)
          {
            day = day.AddDays(1);
            days.Add(day.ToOADate());
          }
          _days = days.ToArray();
        }
        return _days;
      }
    }

    public double[] YearlyValues
    {
      get
      {
        List<double> values = new List<double>();
        foreach (double day in this.Days)
        {
          DateTime dateTime = DateTime.FromOADate(day);
          values.Add(GetValue(dateTime));
        }
        return values.ToArray();
      }
    }

    public double GetValue(DateTime day)
    {
      // Equal bounds give a flat value and skip the trigonometry.
      if (_min == _max)
        return _min;
      // This is a fractional month position. January 15, 2000 gives 1 + 15/31 ≈ 1.48, and the last
      // day of a month gives that month plus 1.
      double convertDay = day.Month + Convert.ToDouble(day.Day) / Convert.ToDouble(DateTime.DaysInMonth(day.Year, day.Month));
      // The sine is -1 when the position equals _minMonth, giving _min, and +1 six months away,
      // giving _max. With minMonth 12, min 0 and max 10, November 30 (position 12) gives 0, and
      // May 31 (position 6) gives 10.
      return (_max - _min) / 2 * Math.Sin((((convertDay - _minMonth)) / 6 - .5) * Math.PI) + (_min + _max) / 2;
    }

    public override string ToString()
    {
      // Two decimals for the bounds, then the month, separated by commas, for example
      // "0.00,10.00,12".
      return string.Format("{0:F2},{1:F2},{2}", Min, Max, MinMonth);
    }

    /// <summary>
    /// Name and Unit are the only members that subclasses must provide.
    /// </summary>
    public abstract string Name { get; }
    public abstract string Unit { get; }
  }
}
