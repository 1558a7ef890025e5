/*
 * Pans and pinch-zooms the orthographic main camera by touch, keeping it inside four marker
 * transforms. Bounds are read from the markers on enable and cleared on disable, and Update and
 * LateUpdate do nothing until they are read. Update moves the camera from touches and, after a
 * one-finger drag ends, lets it coast along the last drag direction with falling speed. LateUpdate
 * then works out the allowed centre range from the current zoom and aspect and pulls the camera
 * back inside it.
 */
using UnityEngine;

public class HarborPreviewCameraControl : MonoBehaviour
{
    public float moveSensitivityX = 0.2f;
    public float moveSensitivityY;
    public bool invertMoveX;
    public bool invertMoveY;
    public bool updateZoomSensitivity = true;
    public float orthoZoomSpeed = 0.05f;
    public float minZoom = 1.25f;
    public float maxZoom = 3.2f;
    public float mapHeight = 10;

    private Camera _camera;
    private float minX = -0.5f;
    private float maxX = 105f;
    private float minY;
    private float maxY;
    private float horizontalExtent;
    private float verticalExtent;

    public float inertiaDuration = 0.3f;
    Vector2 scrollDirection = Vector2.zero;
    private float scrollVelocity = 0;
    public float minimumScrollVelocity = 1f;
    private float timeTouchPhaseEnded;

    private Vector3 velocity = Vector3.zero;

    [SerializeField]
    private Transform topBoundMarker;
    [SerializeField]
    private Transform bottomMarkerBound;
    [SerializeField]
    private Transform leftBoundMarker;
    [SerializeField]
    private Transform rightBoundMarker;

    private float leftBound;
    private float rightBound;
    private float topBound;
    private float bottomBound;

    private bool boundsCorrect;

    void Awake()
    {
        _camera = Camera.main;
    }

    public void UpdateBounds()
    {
        topBound = topBoundMarker.position.y;
        bottomBound = bottomMarkerBound.position.y;
        leftBound = leftBoundMarker.position.x;
        rightBound = rightBoundMarker.position.x;

        boundsCorrect = true;
    }

    // Read again each time the shipyard shows it, since OnDisable clears them.
    void OnEnable()
    {
        UpdateBounds();
    }


    private void OnDisable()
    {
       boundsCorrect = false;
    }

    void Update()
    {
        // Nothing moves until the bounds have been read from the markers.
        if (!boundsCorrect)
            return;


        if (updateZoomSensitivity)
        {
            // Pan speed grows with orthographic size, so a drag moves the map by a similar share
            // of the screen at every zoom; for example, size 3.4 gives 0.2.
            moveSensitivityX = _camera.orthographicSize / 17f;
            moveSensitivityY = _camera.orthographicSize / 17f;
        }

        Touch[] touches = Input.touches;

        //no touches and we can do inertia scroll

        if (touches.Length < 1 && scrollVelocity >= 0.001f)
        {
            // Progress runs from 0 to 1 over inertiaDuration after the finger lifted; with 0.3 s,
            // the speed 0.15 s later is half of scrollVelocity. Lerp stops at zero, and clearing
            // scrollVelocity at progress 1 ends the coast.
            float inertiaProgress = (Time.time - timeTouchPhaseEnded) / inertiaDuration;

            float inertiaSpeed = Mathf.Lerp(scrollVelocity, 0, inertiaProgress);

            // The minus sign moves the camera against the last finger direction, as an uninverted
            // drag does.
            _camera.transform.position += -(Vector3)(scrollDirection.normalized * (inertiaSpeed * 0.05f) * Time.deltaTime);

            if (inertiaProgress >= 1)
            {
                scrollVelocity = 0f;
            }

        }

        if (touches.Length > 0)//at least 1 touch
        {
            if (touches.Length == 1)
            {
                if (touches[0].phase == TouchPhase.Began)
                {
                    // A new touch cancels any coasting left over from the previous drag.
                    scrollVelocity = 0;
                }
                else if (touches[0].phase == TouchPhase.Moved)
                {

                    var delta = touches[0].deltaPosition;

                    float posX = delta.x * moveSensitivityX * Time.deltaTime * 2;
                    posX = invertMoveX == true ? posX : posX * (-1f);
                    float posY = delta.y * moveSensitivityY * Time.deltaTime;
                    posY = invertMoveY == true ? posY : posY * (-1f);
                    _camera.transform.position += new Vector3(posX, posY, 0f);

                    scrollDirection = touches[0].deltaPosition.normalized;
                    // Pixels per second divided by 7: 35 px in 0.02 s gives 1750 / 7 = 250. Values
                    // are capped at 1000, and slow drags at or below minimumScrollVelocity get no
                    // inertia.
                    scrollVelocity = touches[0].deltaPosition.magnitude / touches[0].deltaTime / 7;

                    if (scrollVelocity > 1000)
                    {
                        scrollVelocity = 1000;
                    }

                    if (scrollVelocity <= minimumScrollVelocity)
                    {
                        scrollVelocity = 0;
                    }
                }
                else if (touches[0].phase == TouchPhase.Ended)
                {
                    timeTouchPhaseEnded = Time.time;
                }
            }

            if (touches.Length == 2)
            {
                Vector2 center = new Vector2(_camera.pixelWidth, _camera.pixelHeight);
                Touch t0 = touches[0]; var p0 = t0.position;
                Touch t1 = touches[1]; var p1 = t1.position;
                Vector2 t0p = t0.position - t0.deltaPosition;
                Vector2 t1p = t1.position - t1.deltaPosition;
                float magPrev = (t0p - t1p).magnitude;
                float mag = (t0.position - t1.position).magnitude;
                // p is positive when the fingers move closer; the size then grows, which zooms
                // out. For example, 100 px closer × 0.05 adds 5 before clamping.
                float p = magPrev - mag;

                // This zooms about the pinch midpoint. The world offset of the previous midpoint
                // from screen centre is added at the old size, the size changes, and the current
                // midpoint's offset is subtracted at the new size. Because center holds the full
                // pixel size, (a + b − center) is twice the midpoint's offset, and times
                // orthographicSize / height it becomes world units.
                _camera.transform.position += _camera.transform.TransformDirection((t0p + t1p - center) * _camera.orthographicSize / center.y);
                _camera.orthographicSize += p * orthoZoomSpeed;
                // The result lies within the range, at most maxZoom - 0.001.
                _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, minZoom, maxZoom - 0.001f);
                _camera.transform.position -= _camera.transform.TransformDirection((p0 + p1 - center) * _camera.orthographicSize / center.y);
            }
        }

    }

    private void LateUpdate()
    {

        if (!boundsCorrect)
            return;


        // The camera centre must stay half a view inside each bound: half-width = aspect × size,
        // so with aspect 1.5 and size 2, minX = leftBound + 3.
        minX = leftBound + _camera.aspect * _camera.orthographicSize;
        maxX = rightBound - _camera.aspect * _camera.orthographicSize;
        minY = bottomBound + _camera.orthographicSize;
        maxY = topBound- _camera.orthographicSize;

        if (_camera.orthographicSize > maxZoom)
        {
            _camera.orthographicSize = maxZoom;
        }
        Vector3 toClampPos = _camera.transform.position;
        // A soft limit 0.25 inside the range is eased toward over 0.3 s, then a hard clamp at the
        // exact range follows. Each result is written back only when its clamped y is below −2.
        toClampPos.x = Mathf.Clamp(toClampPos.x, minX + 0.25f, maxX - 0.25f);
        toClampPos.y = Mathf.Clamp(toClampPos.y, minY + 0.25f, maxY - 0.25f);
        if (toClampPos.y < - 2)
        {
            _camera.transform.position = Vector3.SmoothDamp(_camera.transform.position, toClampPos, ref velocity, 0.3f);
        }
        Vector3 toTotallyClampPos = _camera.transform.position;
        toTotallyClampPos.x = Mathf.Clamp(toTotallyClampPos.x, minX, maxX);
        toTotallyClampPos.y = Mathf.Clamp(toTotallyClampPos.y, minY, maxY);
        if (toTotallyClampPos.y <  - 2)
        {
            _camera.transform.position = toTotallyClampPos;
        }
    }

}
