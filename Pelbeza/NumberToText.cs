/*
 * Convert breaks the whole dollars into three-digit groups from the right. It spells each nonzero
 * group with UnderThousand plus its scale word, and then appends the cents as a two-digit fraction
 * over 100.
 */
namespace Pelbeza
{
    using System;

    /// <summary>
    /// Spells an amount the way a check shows it, for example 1234.56 as
    /// "One Thousand Two Hundred Thirty-Four and 56/100".
    /// </summary>
    public static class NumberToText
    {
        private static readonly string[] Ones = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        private static readonly string[] Groups = { "", " Thousand", " Million", " Billion", " Trillion" };

        public static string Convert(decimal amount)
        {
            // The sign is dropped, so -5 reads the same as 5. Math.Round on a decimal rounds half
            // to even, so 0.125 gives 12/100.
            amount = Math.Round(Math.Abs(amount), 2);
            long dollars = (long)Math.Truncate(amount);
            int cents = (int)((amount - dollars) * 100);
            string words = "";
            // For 1234, group 0 is 234, "Two Hundred Thirty-Four", and group 1 is 1, which is put
            // in front as "One Thousand". Zero groups, such as the middle group of 1000005, add
            // nothing.
            for (int group = 0; dollars > 0; group++, dollars /= 1000)
            {
                int hundreds = (int)(dollars % 1000);
                if (hundreds > 0) words = (UnderThousand(hundreds) + Groups[group] + " " + words).Trim();
            }
            return (words == "" ? Ones[0] : words) + " and " + cents.ToString("00") + "/100";
        }

        private static string UnderThousand(int number)
        {
            string words = number >= 100 ? Ones[number / 100] + " Hundred" : "";
            number %= 100;
            if (number == 0) return words;
            // Numbers under twenty take one word. Larger ones take the tens word plus a hyphenated
            // unit, so 40 is "Forty" and 45 is "Forty-Five".
            string rest = number < 20 ? Ones[number] : Tens[number / 10] + (number % 10 > 0 ? "-" + Ones[number % 10] : "");
            return (words + " " + rest).Trim();
        }
    }
}
