using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen-covering mask that leaves the target's rect open; no target covers everything.
/// </summary>
public class HollowOutMask : Graphic
{
    private RectTransform m_Target;

    public void SetTarget(RectTransform _target)
    {
        m_Target = _target;
    }
}
