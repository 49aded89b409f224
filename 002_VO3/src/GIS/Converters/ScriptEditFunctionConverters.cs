/*
 * Supplies fixed lists of function call templates for a script editor, grouped by category. The
 * Functions property builds a dictionary on first access with three lists, keyed by the ToString()
 * forms of FunctionTypes.Number, String and Date. Convert returns the list for the bound category
 * name and, unlike the neighbouring converters, catches nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using VO3.GIS.Calculation;

namespace VO3.GIS.Converters
{
    /// <summary>
    /// This converter converts a function type name to its list of strings (functions)
    /// </summary>
    public class ScriptEditFunctionConverters : IValueConverter
    {
        /// <summary>
        /// The backing field is public and static, so every instance and any other code share one
        /// dictionary; setting it to null makes the next Functions read build a fresh one.
        /// </summary>
        public static Dictionary<string, List<string>> _functions;

        public static Dictionary<string, List<string>> Functions
        {
            get
            {
                // The dictionary is built lazily on first read, and every call returns the same
                // list instances, so a caller that changes one list changes it for all readers.
                if (_functions == null)
                {
                    _functions = new Dictionary<string, List<string>>();
                    // Entries that start with a dot are method templates to append to a value and
                    // the rest are qualified calls; in this notation, square brackets enclose
                    // optional arguments, as in math.log(x[, base]).
                    _functions.Add(FunctionTypes.Number.ToString(), new List<string>() { ".conjugate()", ".denominator()", ".imag()", ".numerator()", ".real()", ".as_integer_ratio()", ".fromhex()", ".is_integer()", "math.ceil(x)", "math.copysign(x, y)", "math.fabs(x)", "math.factorial(x)", "math.floor(x)", "math.fmod(x, y)", "math.frexp(x)", "math.fsum(iterable)", "math.isinf(x)", "math.isnan(x)", "math.ldexp(x, i)", "math.modf(x)", "math.trunc(x)", "math.exp(x)", "math.expm1(x)", "math.log(x[, base])", "math.log1p(x)", "math.log10(x)", "math.pow(x, y)", "math.sqrt(x)", "math.acos(x)", "math.asin(x)", "math.atan(x)", "math.atan2(y, x)", "math.cos(x)", "math.hypot(x, y)", "math.sin(x)", "math.tan(x)", "math.degrees(x)", "math.radians(x)", "math.acosh(x)", "math.asinh(x)", "math.atanh(x)", "math.cosh(x)", "math.sinh(x)", "math.tanh(x)", "math.erf(x)", "math.erfc(x)", "math.gamma(x)", "math.lgamma(x)" });
                    _functions.Add(FunctionTypes.String.ToString(), new List<string>() { ".capitalize()", ".center(width[, fillchar])", ".count(sub[, start[, end]])", ".decode([encoding[, errors]])", ".encode([encoding[,errors]])", ".endswith(suffix[, start[, end]])", ".expandtabs([tabsize])", ".find(sub[, start[, end]])", ".index(sub[, start[, end]])", ".isalnum()", ".isalpha()", ".isdigit()", ".islower()", ".isspace()", ".istitle()", ".isupper()", ".join(seq)", ".ljust(width[, fillchar])", ".lower()", ".lstrip([chars])", ".partition(sep)", ".replace(old, new[, count])", ".rfind(sub [,start [,end]])", ".rindex(sub[, start[, end]])", ".rjust(width[, fillchar])", ".rpartition(sep)", ".rsplit([sep [,maxsplit]])", ".rstrip([chars])", ".split([sep [,maxsplit]])", ".splitlines([keepends])", ".startswith(prefix[, start[, end]])", ".strip([chars])", ".swapcase()", ".title()", ".translate(table[, deletechars])", ".upper()", ".zfill(width)" });
                    _functions.Add(FunctionTypes.Date.ToString(), new List<string>() { "date.today()", "date.fromtimestamp(timestamp)", "date.fromordinal(ordinal)", ".replace(year,month,day)", "date.toordinal()", "date.weekday()", "date.isoweekday()", "date.isocalendar()", "date.isoformat()", "date.__str__()", "date.ctime()", "date.strftime(format)", "datetime.today()", "datetime.now([tz])", "datetime.utcnow()", "datetime.fromtimestamp(timestamp[, tz])", "datetime.utcfromtimestamp(timestamp)", "datetime.fromordinal(ordinal)", "datetime.combine(date, time)", "datetime.strptime(date_string, format)", ".date()", ".time()", ".timetz()", ".replace([year[, month[, day[, hour[, minute[, second[, microsecond[, tzinfo]]]]]]]])", ".astimezone(tz)", ".utcoffset()", ".dst()", ".tzname()", ".timetuple()", ".utctimetuple()", ".toordinal()", ".weekday()", ".isoweekday()", ".isocalendar()", ".isoformat([sep])", ".__str__()", ".ctime()", ".strftime(format)" });
                }
                return _functions;
            }
        }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws NullReferenceException, and a name other than the three keys
            // throws KeyNotFoundException, including one that differs only in letter case.
            return Functions[value.ToString()];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
