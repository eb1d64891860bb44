using UnityEngine;

/// <summary>
/// Easing curves for the card and skill animations; t runs from 0 to 1.
/// </summary>
public static class Ease
{
    // Eases out from 0 to 1, overshooting a little before it settles.
    public static float OverEnd(float t)
    {
        t = Mathf.Clamp01(t) - 1;
        return 1 + 2.70158f * t * t * t + 1.70158f * t * t;
    }

    // A pulse that rises and falls back: 0 at both ends, 1 in the middle.
    public static float Flash(float t)
    {
        return Mathf.Sin(Mathf.Clamp01(t) * Mathf.PI);
    }
}
