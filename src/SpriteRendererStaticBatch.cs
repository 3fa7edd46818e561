using UnityEngine;

/// <summary>
/// Marks a group of sprite renderers that are drawn as one batch. Nothing is drawn here, and its
/// users only hold it, so it carries nothing.
/// </summary>
public class SpriteRendererStaticBatch : MonoBehaviour
{
}
