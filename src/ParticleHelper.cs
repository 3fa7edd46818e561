using UnityEngine;

/// <summary>
/// Plays particle effects.
/// </summary>
public static class ParticleHelper
{
    /// <summary>
    /// Shows the effect and plays it.
    /// </summary>
    public static void PlayFx(ParticleSystem fx)
    {
        if (fx == null)
        {
            return;
        }
        fx.gameObject.SetActive(true);
        fx.Play();
    }
}
