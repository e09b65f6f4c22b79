using UnityEngine;

/// <summary>
/// A curve asset for Lua.
/// </summary>
public class DSAnimationCurve : ScriptableObject
{
    public AnimationCurve animationCurve;
}
