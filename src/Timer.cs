using UnityEngine;

/// <summary>
/// Counts game time from its last Reset; with a duration it tells when that time is up.
/// </summary>
public struct Timer
{
    private float elapsed;
    private float duration;
    private bool unscaled;

    public Timer(float duration, bool unscaled = false)
    {
        elapsed = 0;
        this.duration = duration;
        this.unscaled = unscaled;
    }

    public float Elapsed => elapsed;

    public float Duration
    {
        get => duration;
        set => duration = value;
    }

    public float RemainTime => duration - elapsed;

    public bool IsEnd => elapsed >= duration;

    /// <summary>
    /// The share of the duration that has passed, from 0 to 1.
    /// </summary>
    public float NormalizedTime => duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);

    public void Update()
    {
        elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
    }

    public bool Exceed(float seconds)
    {
        return elapsed >= seconds;
    }

    public void Reset()
    {
        elapsed = 0;
    }
}
