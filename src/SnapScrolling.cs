/*
 * Drives a horizontal carousel that snaps its content to the nearest item and scales items by
 * distance. InitScroll records each item's negated local position as the content offset that
 * centres it. FixedUpdate then picks the nearest item, fires the selection event when it changes,
 * and eases the content onto it unless a drag is on or the scroll is fast. Scrolling sets the drag
 * state, and SetScrollingEnabled gates the ScrollRect with the tutorial flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class SnapScrolling : MonoBehaviour
{
    public List<InventoryUIItem> pans;
    [Header("Controllers")]
    [SerializeField, Range(1, 1000)] private int panOffset;
    [SerializeField, Range(0f, 20f)] private float snapSpeed;
    [SerializeField, Range(0, 10)] private float scaleOffset;
    [SerializeField, Range(1f, 20f)] private float scaleSpeed;
    [Header("Other Objects")]
    [SerializeField] private ScrollRect scrollRect;

    Vector2[] pansPos;
    Vector2[] pansScale;
    RectTransform contentRect;
    Vector2 contentVector;
    int selectedPanID, i;
    bool isScrolling, inited;

    /// <summary>
    /// Static temporaries shared by all instances; each holds a value only within one FixedUpdate.
    /// </summary>
    static float nearestPos, distance, scale, scrollVelocity;
    public static bool inactiveForTutor;

    int lastSelectedIdx = -1;
    
    [Serializable]
    public class SelectionChangedEvent : UnityEvent
    {
    }

    [FormerlySerializedAs("onSelectionChanged")]
    [SerializeField]
    private SelectionChangedEvent m_OnSelectionChanged = new SelectionChangedEvent();

    void Awake()
    {
        contentRect = GetComponent<RectTransform>();
        // Replaces the inspector list with an empty one, so items must be added and InitScroll
        // called afterwards.
        pans = new List<InventoryUIItem>();
    }

    public void InitScroll()
    {
        pansPos = new Vector2[pans.Count];
        pansScale = new Vector2[pans.Count];

        for (int i = 0; i < pans.Count; i++)
        {
            // Negated because content at anchoredPosition -x brings an item at local x to the
            // content origin; an item at 600 gives target -600.
            pansPos[i] = -pans[i].transform.localPosition;
            pansScale[i] = pans[i].transform.localScale;
        }

        lastSelectedIdx = -1;
        // Nothing runs while there is no item, as FixedUpdate reads pansPos[0].
        inited = pans.Count > 0;
    }

    void FixedUpdate()
    {
        if (!inited) return;

        // && binds tighter than ||, so inertia is cut when the content is at or beyond either end
        // item and no drag is on.
        if (contentRect.anchoredPosition.x >= pansPos[0].x && !isScrolling || contentRect.anchoredPosition.x <= pansPos[pansPos.Length - 1].x && !isScrolling)
        {
            scrollRect.inertia = false;
        }

        nearestPos = float.MaxValue;
        for (i = 0; i < pans.Count; i++)
        {
            distance = Mathf.Abs(contentRect.anchoredPosition.x - pansPos[i].x);
            if (distance < nearestPos)
            {
                nearestPos = distance;
                selectedPanID = i;
            }
            // Scale is scaleOffset * panOffset / distance, clamped to 0.5..1. With panOffset 500
            // and scaleOffset 1, distance 1000 gives 0.5 and distance 250 clamps to 1. Zero
            // distance gives infinity, which also clamps to 1.
            scale = Mathf.Clamp(1 / (distance / panOffset) * scaleOffset, 0.5f, 1f);
            // The +0.3 makes targets 0.8..1.3. t = scaleSpeed * fixedDeltaTime (e.g. 5 * 0.02 =
            // 0.1) moves part of the way each step.
            pansScale[i].x = Mathf.SmoothStep(pans[i].transform.localScale.x, scale + 0.3f, scaleSpeed * Time.fixedDeltaTime);
            pansScale[i].y = Mathf.SmoothStep(pans[i].transform.localScale.y, scale + 0.3f, scaleSpeed * Time.fixedDeltaTime);
            pans[i].transform.localScale = pansScale[i];
        }
        if (selectedPanID != lastSelectedIdx)
        {
            lastSelectedIdx = selectedPanID;
            // Fires once per change. Because InitScroll resets lastSelectedIdx to -1, the first
            // step after it always fires.
            m_OnSelectionChanged.Invoke();
        }
        scrollVelocity = Mathf.Abs(scrollRect.velocity.x);
        // Below 400 units/s of horizontal velocity, with no drag, inertia is turned off.
        if (scrollVelocity < 400 && !isScrolling) scrollRect.inertia = false;

        // Snapping waits while dragging or scrolling fast. Only x of contentVector is written, so
        // y takes contentVector.y, which is never set and stays 0.
        if (isScrolling || scrollVelocity > 400) return;
        contentVector.x = Mathf.SmoothStep(contentRect.anchoredPosition.x, pansPos[selectedPanID].x, snapSpeed * Time.fixedDeltaTime);
        contentRect.anchoredPosition = contentVector;
    }
    public void Scrolling(bool scroll)
    {
        isScrolling = scroll;
        if (scroll)
        {
            // Inertia is switched on when a drag starts so a flick can coast.
            scrollRect.inertia = true;
        }
    }
    public void SetScrollingEnabled(bool e)
    {
        // The tutorial flag overrides e: while inactiveForTutor is set, the ScrollRect stays off.
        scrollRect.enabled = e && !inactiveForTutor;
    }
}
