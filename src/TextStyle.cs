using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A look shared by texts, kept as an asset and applied to a Text.
/// </summary>
public class TextStyle : ScriptableObject
{
    public Color color = Color.white;

    public void ApplyStyle(Text text)
    {
        text.color = color;
    }
}
