using System;
using System.Globalization;

namespace Dravetix.Data
{
    /// <summary>
    /// Writes large numbers short: 1234567 as "1.23M".
    /// </summary>
    public static class GoldNumberJsonConverter
    {
        private static readonly string[] suffixes = { "K", "M", "B", "T" };

        /// <summary>
        /// Below unit the number is written whole (truncated); from unit on it is divided by 1000
        /// until under 1000 and written with at most two decimals and a suffix (K, M, B, T, then
        /// aa, ab...). Example: (123456, 100000) gives "123.45K", (99999, 100000) gives "99999".
        /// </summary>
        public static string ConvertNumberToString(double value, double unit)
        {
            if (Math.Abs(value) < unit || Math.Abs(value) < 1000)
            {
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }

            int index = -1;
            while (Math.Abs(value) >= 1000)
            {
                value /= 1000;
                index++;
            }
            double shown = Math.Truncate(value * 100) / 100;
            return shown.ToString("0.##", CultureInfo.InvariantCulture) + Suffix(index);
        }

        private static string Suffix(int index)
        {
            if (index < suffixes.Length)
            {
                return suffixes[index];
            }
            int letters = index - suffixes.Length;
            return string.Concat((char)('a' + letters / 26 % 26), (char)('a' + letters % 26));
        }
    }
}
