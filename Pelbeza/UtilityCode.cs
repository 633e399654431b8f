namespace Pelbeza
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Media;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// String, date, money and settings helpers shared by the data-access and business layers.
    /// </summary>
    public static class UtilityCode
    {
        /// <summary>
        /// The date that stands for "no date". It is the earliest date a SQL Server datetime column
        /// holds comfortably, so it can be sent as a parameter.
        /// </summary>
        public static readonly DateTime MinDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// The date that stands for "no end date", the last day a datetime column holds.
        /// </summary>
        public static readonly DateTime MaxDate = new DateTime(9999, 12, 31);

        private static int _sequentialNumber;

        public class DecimalValueAndText
        {
            public DecimalValueAndText(decimal value, string text)
            {
                Value = value;
                Text = text;
            }

            public decimal Value { get; set; }

            public string Text { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// The connection string of the Sk1 database: the connectionString app setting, the same one
        /// that daBase reads.
        /// </summary>
        public static string GetConnectionString()
        {
            return ConfigurationManager.AppSettings["connectionString"];
        }

        public static string Left(string text, int length)
        {
            text = text ?? "";
            return text.Length <= length ? text : text.Substring(0, length);
        }

        public static string Right(string text, int length)
        {
            text = text ?? "";
            return text.Length <= length ? text : text.Substring(text.Length - length);
        }

        /// <summary>
        /// Pads on the left to length, cutting a longer text to length, so list columns line up.
        /// </summary>
        public static string MyPadLeft(string text, int length)
        {
            return Left(text, length).PadLeft(length);
        }

        public static string MyPadRight(string text, int length)
        {
            return Left(text, length).PadRight(length);
        }

        public static string GetFixedLengthString(string text, int length)
        {
            return MyPadRight(text, length);
        }

        public static string Indent(int spaces)
        {
            return new string(' ', spaces);
        }

        public static string RemoveCommasFromString(string text)
        {
            return (text ?? "").Replace(",", "");
        }

        public static string RemoveParenthesesFromString(string text)
        {
            return (text ?? "").Replace("(", "").Replace(")", "");
        }

        public static string RemoveApostrophesFromString(string text)
        {
            return (text ?? "").Replace("'", "");
        }

        public static string JustNumbers(string text)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (char.IsDigit(c)) digits.Append(c);
            }
            return digits.ToString();
        }

        /// <summary>
        /// Shows ten digits as (999) 999-9999 and seven as 999-9999; other text is returned as it is.
        /// </summary>
        public static string FormatPhoneNumber(string phone)
        {
            string digits = JustNumbers(phone);
            if (digits.Length == 10) return "(" + digits.Substring(0, 3) + ") " + digits.Substring(3, 3) + "-" + digits.Substring(6);
            if (digits.Length == 7) return digits.Substring(0, 3) + "-" + digits.Substring(3);
            return phone;
        }

        /// <summary>
        /// Encrypts text with AES under a key derived from the key argument, as Base64.
        /// </summary>
        public static string EncryptString(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                    crypto.Write(plain, 0, plain.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Reverses EncryptString with the same key. An empty value stays empty.
        /// </summary>
        public static string DecryptString(string text, string key)
        {
            if (string.IsNullOrEmpty(text)) return "";
            using (Aes aes = CreateAes(key))
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    byte[] cipher = Convert.FromBase64String(text);
                    crypto.Write(cipher, 0, cipher.Length);
                }
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes("Pelbeza.UtilityCode"), 1000))
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
            }
            return aes;
        }

        /// <summary>
        /// The fiscal year is the calendar year: the end of the last one is December 31 of the
        /// year before the date.
        /// </summary>
        public static DateTime GetEndOfLastFiscalYear(DateTime date)
        {
            return new DateTime(date.Year - 1, 12, 31);
        }

        public static DateTime GetBegOfThisFiscalYear(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime OneMonthAfter(DateTime date)
        {
            return date.AddMonths(1);
        }

        public static double GetDaysBetweenDates(DateTime startDate, DateTime endDate)
        {
            return (endDate.Date - startDate.Date).TotalDays;
        }

        /// <summary>
        /// Present value of an annuity of one per period over the term at the periodic rate, when
        /// the first payment falls factor periods after the loan date (whole periods plus the odd
        /// days as a fraction of a period, as blDeal works it out). As in blDeal.GetEffectiveRate,
        /// whole periods are discounted at compound interest and odd days at simple interest, so a
        /// factor of 1 gives the ordinary annuity; a factor of 0 counts as 1.
        /// </summary>
        public static double GetPresentValue(double periodicRate, double term, double factor)
        {
            if (periodicRate == 0) return term;
            if (factor == 0) factor = 1;
            double wholePeriods = Math.Floor(factor);
            double presentValue = (1 - Math.Pow(1 + periodicRate, -term)) / periodicRate;
            return presentValue * Math.Pow(1 + periodicRate, 1 - wholePeriods) / (1 + periodicRate * (factor - wholePeriods));
        }

        /// <summary>
        /// The next number of a sequence kept for the life of the program.
        /// </summary>
        public static int GetSequentialNumber()
        {
            return System.Threading.Interlocked.Increment(ref _sequentialNumber);
        }

        public static void BeepNoData()
        {
            SystemSounds.Asterisk.Play();
        }

        public static void BeepWarning()
        {
            SystemSounds.Exclamation.Play();
        }

        public static void BeepRecordDeleted()
        {
            SystemSounds.Beep.Play();
        }
    }
}
