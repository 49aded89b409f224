using System;
using System.Runtime.Serialization;
using VO3.BusinessObjects.Interfaces;
using System.ComponentModel.DataAnnotations.Schema;

namespace VO3.BusinessObjects {
  /// <summary>
  /// This class is responsible for storing individual data value in a 
  /// data serialized class for Time-Series Data in the Scenario.
  /// </summary>
  /// 
  [DataContract(Name = "DataValue", Namespace = "VO3.BusinessObjects")]
  public class DataValue : IDateTimeValue {
    /// <summary>
    /// Datetime for the data
    /// </summary>
    [DataMember]
    public DateTime DateTime { get; set; }

    /// <summary>
    /// Value for the data
    /// </summary>
    [DataMember]
    public double Value { get; set; }

    /// <summary>
    /// Minus one marks a value not yet computed; it is filled in once and then never recomputed,
    /// even if DateTime changes later.
    /// </summary>
    private int _datetime_minute = -1;

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context) {
      _datetime_minute = -1;
    }

    /// <summary>
    /// export datetimeInt for easier LINQ query
    /// </summary>
    [NotMapped]
    public int DateTime_uint {
      // Minutes since 1 January of year 1, for example 0001-01-02 00:00 gives 1440; dates in year
      // 1 stay -1.
      get {
        //check to make sure it's populated;
        getDateTimeInt();
        return _datetime_minute;
      }
      // Assignments are ignored so that the value stays derived.
      set {
        //setting this is not possible. Only get value
      }
    }

    /// <summary>
    /// calculte DateTime int easily with LINQ for easier LINQ query
    /// </summary>
    private void getDateTimeInt() {
      if (_datetime_minute == -1) {
        if (DateTime.Year != 1)
          _datetime_minute = (int)(DateTime.Subtract(new DateTime(1, 1, 1))).TotalMinutes;
      }

    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public DataValue() { }

    /// <summary>
    /// Constructor with date time and value
    /// </summary>

    public DataValue(DateTime dateTime, double value) {
      DateTime = dateTime;
      Value = value;
    }

    [NotMapped]
    public double Value1 {
      get { return Value; }
    }

    [NotMapped]
    public double Value2 {
      get { return Value; }
    }

    [NotMapped]
    public double Amount {
      get { return Value; }
      // Writes are ignored; Amount always mirrors Value.
      set {  }
    }
  }
}
