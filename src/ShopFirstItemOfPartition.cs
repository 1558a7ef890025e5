/*
 * Marks one shop section and tracks whether its two edge markers lie within horizontal screen
 * bounds. BecameVisible and BecameInVisible each latch their result and skip recomputing until the
 * other check resets the latch. Each writes the public visible flag whenever it does recompute.
 * SetBounds must be called first, since it supplies the bounds and mRect.
 */
using UnityEngine;

public class ShopFirstItemOfPartition : MonoBehaviour
{
    [Header("0 - piatres, 1 - ruby, 2 - lootbox")]
    public int Type;
    public RectTransform
        LeftEdgeMarker
        , RightEdgeMarker;
    public RectTransform mRect;
    public bool isStart;
    
    bool
        becameInvisibleCalled
        ,becameVisibleCalled;

    float screenRightBound, screenLeftBound;

    public bool visible;

    public void SetBounds(float left, float right)
    {
        mRect = GetComponent<RectTransform>();
        screenLeftBound = left;
        screenRightBound = right;
    }

    public bool BecameVisible()
    {
        // Latched: once the section is reported visible it is not re-tested until BecameInVisible
        // sees it leave.
        if (becameVisibleCalled) return false;

        // Visible only when both edges are strictly inside the bounds.
        becameVisibleCalled =
            LeftEdgeMarker.position.x > screenLeftBound
            && RightEdgeMarker.position.x < screenRightBound;

        visible = becameVisibleCalled;
        if (becameVisibleCalled)
            becameInvisibleCalled = false;

        return becameVisibleCalled;
    }
    public bool BecameInVisible()
    {
        if (becameInvisibleCalled) return false;

        // Either edge past a bound counts as out, so a partly shown section is invisible.
        becameInvisibleCalled =
            LeftEdgeMarker.position.x < screenLeftBound
            || RightEdgeMarker.position.x > screenRightBound;

        visible = !becameInvisibleCalled;
        if (becameInvisibleCalled)
            becameVisibleCalled = false;

        return becameInvisibleCalled;
    }
}
