/*
 * A UI Text whose preferred width for layout is clamped between minWidth and maxWidth, where a
 * value within 0.001 of zero means no limit.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Auto width text.
    /// </summary>
    public class MultilineText : UnityEngine.UI.Text
    {
        /// <summary>
        /// The maximum width.
        /// </summary>
        public float maxWidth;

        public float minWidth;

        public override float preferredWidth
        {
            get
            {
                var settings = GetGenerationSettings(Vector2.zero);
                // For example, with maxWidth 300 and minWidth 100, text measuring 420 reports 300
                // and text measuring 60 reports 100; the maximum is checked first.
                var originalW = cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, settings) / pixelsPerUnit;
                if (originalW > maxWidth && !MathUtility.Approximately(maxWidth, 0, 0.001f))
                    return maxWidth;
                if(!MathUtility.Approximately(minWidth, 0, 0.001f) && originalW < minWidth)
                {
                    return minWidth;
                }
                else
                    return originalW;
            }
        }
    }

}
