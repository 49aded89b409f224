using System;
using System.Windows.Controls;
using System.Globalization;

namespace VALRENO.Common.Validators
{
    /// <summary>
    /// Validation rule for numerical value x in range (a, b).
    /// </summary>
    public class NumericRangeValidator : ValidationRule
    {
        private double _minimum;
        private double _maximum;

        /// <summary>
        /// Ignore empty value.
        /// </summary>
        private bool _ignoreEmpty;

        /// <summary>
        /// Constructs a new NumericRangeValidator object.
        /// </summary>
        /// <param name="minimum">Minimum value, set to double.MinValue to represent no minimum.</param>
        /// <param name="maximum">Maximum value, set to double.MaxValue to represent no maximum.</param>
        /// <param name="ignoreEmpty">Ignore empty value. Default to true.</param>
        public NumericRangeValidator(double minimum, double maximum, bool ignoreEmpty = true)
        {
            _minimum = minimum;
            _maximum = maximum;
            _ignoreEmpty = ignoreEmpty;
        }

        /// <summary>
        /// Return validation result.
        /// </summary>
        /// <param name="value">Value to be validate.</param>
        /// <param name="cultureInfo">Culture info of the value to be validate.</param>
        /// <returns>Validation result</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The message is chosen up front: bounds left at double.MinValue or double.MaxValue
            // drop out of it, and a full range keeps the min/max wording.
            ValidationResult result = new ValidationResult(false, string.Format(Properties.Resources.ENUMERATIONEDITOR_E_MINMAX, _minimum, _maximum));

            if (_maximum.Equals(Double.MaxValue) && _minimum != Double.MinValue)
                result = new ValidationResult(false, string.Format(Properties.Resources.ENUMERATIONEDITOR_E_MIN, _minimum));
            else if (_minimum == Double.MinValue && _maximum != Double.MaxValue)
                result = new ValidationResult(false, string.Format(Properties.Resources.ENUMERATIONEDITOR_E_MAX, _maximum));

            try
            {
                // if empty and empty is ignored, return true
                if (value.ToString() == String.Empty && _ignoreEmpty) return ValidationResult.ValidResult;

                double n;
                // NumberStyles.Any accepts thousands separators, currency symbols, parentheses and
                // exponents; in en-US "(1,000)" parses as -1000. Both bounds are inclusive, so
                // with 0 and 10, "10" passes and "10.01" fails. "NaN" parses but fails both
                // comparisons.
                if (Double.TryParse(value.ToString(), NumberStyles.Any, cultureInfo, out n) &&
                    n >= this._minimum && n <= this._maximum)
                {
                    result = ValidationResult.ValidResult;
                }

            }
            catch (Exception)
            {
                return result;
            }

            return result;
        }
    }
}
