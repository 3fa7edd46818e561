using UnityEngine;

/// <summary>
/// Marks a string field (or string array) whose values are tag names, so the inspector offers the
/// tags to choose from.
/// </summary>
public class TagAttribute : PropertyAttribute
{
}
