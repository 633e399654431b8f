namespace Pelbeza
{
    using System;

    /// <summary>
    /// Converts values read from the database, which may be null or DBNull, to plain types. A
    /// missing or unreadable value becomes the type's empty value (0, false, "" or MinDate).
    /// </summary>
    public static class NullHandler
    {
        private static bool IsNull(object value)
        {
            // Any value that is not null is turned into text here, so whitespace-only text such as
            // "  " counts as missing, the same as null and DBNull.
            return value == null || value == DBNull.Value || value.ToString().Trim() == "";
        }

        public static int ToInt32(this object value)
        {
            // The decimal cast truncates toward zero, so "7.9" gives 7 and "-7.9" gives -7. A
            // value beyond the int range throws OverflowException.
            return (int)ToDecimal(value);
        }

        public static short ToInt16(object value)
        {
            return (short)ToDecimal(value);
        }

        /// <summary>
        /// Truncates the same way as ToInt32. A value outside 0 to 255, such as 300 or -1, makes
        /// the decimal cast throw OverflowException.
        /// </summary>
        public static byte ToByte(object value)
        {
            return (byte)ToDecimal(value);
        }

        public static decimal ToDecimal(this object value)
        {
            decimal result;
            if (IsNull(value)) return 0;
            // Booleans become 1 and 0, so ToInt32(true) is 1.
            if (value is bool) return (bool)value ? 1 : 0;
            // Numeric values are converted directly. Strings are left for the parse below, so that
            // separators and signs in text are accepted.
            if (value is IConvertible && !(value is string)) return Convert.ToDecimal(value);
            // NumberStyles.Any with the current culture accepts text such as "1,234.50" or "(12)",
            // giving 1234.50 and -12. Text that fails to parse gives 0.
            return decimal.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, null, out result) ? result : 0;
        }

        public static double ToDouble(object value)
        {
            double result;
            if (IsNull(value)) return 0;
            if (value is IConvertible && !(value is string)) return Convert.ToDouble(value);
            return double.TryParse(value.ToString(), System.Globalization.NumberStyles.Any, null, out result) ? result : 0;
        }

        public static bool ToBool(object value)
        {
            bool result;
            if (IsNull(value)) return false;
            if (value is bool) return (bool)value;
            // bool.TryParse ignores case, so "TRUE" parses. Text such as "1" or "0" falls through
            // to ToDecimal, where any nonzero number is true and unparsable text is false.
            if (bool.TryParse(value.ToString(), out result)) return result;
            return ToDecimal(value) != 0;
        }

        public static DateTime ToDateMin(this object value)
        {
            return ToDate(value, UtilityCode.MinDate);
        }

        public static DateTime ToDateMax(object value)
        {
            return ToDate(value, UtilityCode.MaxDate);
        }

        private static DateTime ToDate(object value, DateTime whenMissing)
        {
            DateTime result;
            if (IsNull(value)) return whenMissing;
            if (value is DateTime) return (DateTime)value;
            // Parsing uses en-US rules, so the month comes before the day whatever the machine's
            // culture. Text that fails to parse gives the fallback date.
            return DateTime.TryParse(value.ToString(), System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out result) ? result : whenMissing;
        }

        public static string MyToString(object value)
        {
            // Unlike IsNull, this keeps blank text as it is instead of turning it into "".
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static string LetterOrDigitsOnly(string value)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Going through MyToString means a null argument gives "" instead of a
            // NullReferenceException from foreach.
            foreach (char c in MyToString(value))
            {
                if (char.IsLetterOrDigit(c)) result.Append(c);
            }
            return result.ToString();
        }
    }
}
