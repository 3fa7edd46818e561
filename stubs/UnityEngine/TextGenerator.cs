// Stand-in for UnityEngine's TextGenerator: measures text by a plain estimate (half the font size a character); no font is read.
using System;

namespace UnityEngine
{
    public sealed class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longestLine = 0;
            foreach (string line in (str ?? "").Split('\n'))
            {
                longestLine = Math.Max(longestLine, line.Length);
            }
            return longestLine * settings.fontSize * 0.5f;
        }
    }
}
