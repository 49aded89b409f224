/*
 * Pairs a settable timestamp and value with two read-only secondary values, Value1 and Value2.
 */
using System;

namespace VO3.BusinessObjects.Interfaces
{
    public interface IDateTimeValue
    {
        DateTime DateTime { get; set; }
        double Value { get; set; }
        double Value1 { get; }   
        double Value2 { get; }
    }
}
