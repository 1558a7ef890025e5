/*
 * Turns a short tap on this object's 2D collider into selecting the tab at slotIndex, with a click
 * sound. Update follows only the first touch. A Began touch over the collider arms the tap and
 * records where it started. An Ended or Canceled touch that is still over the collider and has
 * moved less than 24 screen pixels then fires Trigger. Touches that start over UI elements are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShipWeaponClick : MonoBehaviour
{
    [SerializeField]
    private int slotIndex;
    [SerializeField]
    private HarborScript harbor;
    [SerializeField]
    private TabView tabView;
    Collider2D mCollider;

    /// <summary>
    /// Set when a tap begins on this collider. Cleared on the next end or cancel, whether or not
    /// the tap fires.
    /// </summary>
    bool active = false;
    Vector2 touchStartPosition;

    void Awake()
    {
        mCollider = GetComponent<Collider2D>();
    }

    void Update()
    {
        // Touches the EventSystem reports as over a UI object are skipped entirely, so a UI panel
        // on top blocks the tap.
        if (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            return;

        if (Input.touchCount > 0)
        {
            //run this code on touch began
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                //if this touch is not already used
                if (!active)
                {
                    if (CheckTouch(Input.GetTouch(0).position))
                    {
                        touchStartPosition = Input.GetTouch(0).position;
                        active = true;
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (active)
                {
                    active = false;
                    //if this touch is in the right place
                    if (CheckTouch(Input.GetTouch(0).position))
                    {
                        // Rejects drags. A touch from (100,100) to (110,120) moves about 22.4 px
                        // and still fires. One from (100,100) to (130,100) moves 30 px and is
                        // ignored.
                        if (Vector2.Distance(touchStartPosition, Input.GetTouch(0).position) < 24f)
                        {
                            Trigger();
                        }
                    }
                }
            }
        }
    }

    void Trigger()
    {
        tabView.ActivateTabByIdx(slotIndex);
        SPStudios.Tools.Singletons.Get<SfxManager>().PlayButtonClick();
    }

    bool CheckTouch(Vector3 pos)
    {   // check if passed position is over this collider
        // Only x and y of the converted world point are used for the 2D overlap test.
        Vector3 w = Camera.main.ScreenToWorldPoint(pos);
        Vector2 p = new Vector2(w.x, w.y);
        Collider2D col = Physics2D.OverlapPoint(p);

        // OverlapPoint yields a single collider, so the check passes only when that collider is
        // this object's own.
        return (col != null && mCollider.Equals(col));
    }
}
