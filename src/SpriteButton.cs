/*
 * Turns a sprite with a 2D collider into a touch button. Update watches only the first touch: a
 * touch that begins over this collider, and not over any UI element, presses it and fires the
 * Pressed trigger. Releasing that touch fires the click event if it ends over the button close to
 * where it began. The button starts disabled and ignores touches until SetEnabled(true) is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class SpriteButton : MonoBehaviour
{
    [System.Serializable]
    public class ButtonClickedEvent : UnityEvent { }

    // Event delegates triggered on click.
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    private Animator mAnimator;
    private Collider2D mCollider;

    [SerializeField] private LayerMask collidLayerMask;

    private bool active;

    private bool objEnabled = false;

    private Vector2 touchStartPositon;

    private Vector2 tmpVector;

    private bool inited = false;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Idempotent, so SetEnabled can run before Awake and still find the animator and collider.
    /// </summary>
    void Init()
    {
        if (inited)
        {
            return;
        }
        mAnimator = GetComponent<Animator>();
        mCollider = GetComponent<Collider2D>();
        inited = true;
    }

    /// <summary>
    /// Disabling turns off the collider and drops any press in progress, so a later release fires
    /// no click.
    /// </summary>
    public void SetEnabled(bool e)
    {
        Init();
        objEnabled = e;
        mCollider.enabled = e;

        if(active && !objEnabled)
        {
            active = false;
        }

        if (!e && mAnimator != null)
        {
            mAnimator.SetTrigger("Disabled");
        }
    }

    /// <summary>
    /// Rejects touches until the main menu's required content is shown. OverlapPoint on the masked
    /// layers returns one collider, and it must be this button's own.
    /// </summary>
    bool CheckTouch(Vector3 pos)
    {
        if (!EscHandlerMainMenu.RequiredStuffShown)
        {
            return false;
        }

        if (IsPointerOverUIObject(pos))
        {
            return false;
        }

        tmpVector = Camera.main.ScreenToWorldPoint(pos);

        var col = Physics2D.OverlapPoint(tmpVector, collidLayerMask);
        return col != null && mCollider.Equals(col);
    }

    /// <summary>
    /// Scratch values shared by all buttons; each UI check still allocates fresh event data and a
    /// new result list.
    /// </summary>
    static PointerEventData tmpEventData;
    static List<RaycastResult> tmpRaycastResult;
    static Touch touch;

    /// <summary>
    /// Any UI raycast hit at the screen point counts as covering the button.
    /// </summary>
    private bool IsPointerOverUIObject(Vector2 pos)
    {
        tmpEventData = new PointerEventData(EventSystem.current);
        tmpEventData.position = pos;
        tmpRaycastResult = new List<RaycastResult>();
        EventSystem.current.RaycastAll(tmpEventData, tmpRaycastResult);
        return tmpRaycastResult.Count > 0;
    }

    void Update()
    {
        if (!objEnabled)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                if (!active)
                {
                    if (CheckTouch(Input.GetTouch(0).position))
                    {
                        touchStartPositon = Input.GetTouch(0).position;
                        active = true;

                        if (mAnimator != null)
                        {
                            mAnimator.SetTrigger("Pressed");
                        }
                    }
                }
            }
            else if((touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) && active)
            {
                active = false;
                // A click needs a release (not a cancel) on the button and at most 24 pixels of
                // drift from where it began, so drags do not count.
                if (touch.phase == TouchPhase.Ended && CheckTouch(touch.position) && Vector2.Distance(touchStartPositon, touch.position) < 24.0f)
                    {
                        m_OnClick.Invoke();
                    }
                }
            }
    }
}
