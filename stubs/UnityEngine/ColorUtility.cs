// Stand-in for UnityEngine's ColorUtility: parses "#RGB", "#RGBA", "#RRGGBB" and "#RRGGBBAA" colours.
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1f, 1f, 1f, 1f);
            // Only the # forms parse in this stub; Unity also accepts colour names such as "red"
            // without a leading #.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                // Short form: each digit is doubled.
                string expanded = "";
                foreach (char digit in hex)
                {
                    expanded += new string(digit, 2);
                }
                hex = expanded;
            }
            if (hex.Length != 6 && hex.Length != 8)
            {
                return false;
            }
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            color = new Color(
                ((value >> 24) & 0xFF) / 255f,
                ((value >> 16) & 0xFF) / 255f,
                ((value >> 8) & 0xFF) / 255f,
                (value & 0xFF) / 255f);
            return true;
        }
    }
}
