// Stand-in for the engine's number formatting in ToString (not public in the engine): fixed decimals, no "-0.0".
using System.Globalization;

namespace UnityEngine
{
    internal static class FloatText
    {
        /// <summary>The number with that many decimals, invariant culture; a value that rounds to zero prints without a sign.</summary>
        internal static string Fixed(float value, int decimals)
        {
            string text = value.ToString("F" + decimals, CultureInfo.InvariantCulture);
            if (text[0] == '-' && text.Trim('-', '0', '.').Length == 0)
            {
                return text.Substring(1);
            }
            return text;
        }
    }
}
