/*
 * Converts screen touches and the mouse position into scene coordinates and per-finger callbacks.
 * Update tracks up to two fingers in a dictionary keyed by finger id. It calls StartTouch when a
 * finger begins, HoldTouch while it continues, and EndTouch when it ends or is cancelled. Each
 * method stores positions normalised to the 0–1 screen range, then invokes its delegate with the
 * raw pixel position. The ray helpers intersect a camera ray with a plane built in Awake, using
 * Camera.main when no camera is set. SetTapEnable gates all input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;

public class TouchLocalController : MonoBehaviour
{
    public delegate void TouchCallback(ref TapController.TouchData touchData, Vector2 pos);

    private bool isTapEnable;

    [SerializeField]
    private bool isMenuTapAllowed = true;
    [SerializeField]
    private Vector3 planeInNormal = new Vector3(0.0f, 0.0f, -1.0f);
    [SerializeField]
    private Vector3 planeInPoint = Vector3.zero;
    [SerializeField]
    private float planeDistance = 0;
    [SerializeField]
    private Camera myCamera;
    private Plane hPlane;

    public TouchCallback startTouchCallback;
    public TouchCallback holdTouchCallback;
    public TouchCallback endTouchCallback;

    Dictionary<int, TapController.TouchData> touchesList = new Dictionary<int, TapController.TouchData>();

    public bool IsTapEnable { get { return isTapEnable; } }

    void Awake()
    {
        // A zero planeDistance builds the plane through planeInPoint; otherwise it uses the normal
        // with planeDistance as its distance term.
        hPlane = (planeDistance == 0 ?
            new Plane(planeInNormal, planeInPoint) :
    new Plane(planeInNormal, planeDistance));

        isTapEnable = true;
    }

    private Camera GetCamera()
    {
        return myCamera != null ? myCamera : Camera.main;
    }

    public Vector3 GetScreenToSceneCoord(Vector3 screenCoord)
    {
        var ray = GetCamera().ScreenPointToRay(screenCoord);
        float distance = 0;

        if (hPlane.Raycast(ray, out distance))
        {
            Vector3 pnt = ray.GetPoint(distance);
            return pnt;
        }
        else
            return new Vector3(0, 0, 0);
    }

    public Vector3 GetTapOnPlane(Vector2 screenCoord, Vector3 origin, float z)
    {
        var ray = GetCamera().ScreenPointToRay(new Vector3(screenCoord.x, screenCoord.y, 0));
        Vector3 res = new Vector3();

        // origin is passed as the plane normal and z as its distance term; on a miss the result
        // stays the zero vector.
        Plane p = new Plane(origin, z);
        float distance = 0f;
        if (p.Raycast(ray, out distance))
            res = ray.GetPoint(distance);

        return res;
    }

    public Vector3 GetTapOnPlane(float planeZ)
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = planeZ;
        var ray = GetCamera().ScreenPointToRay(mousePos);
        float distance = 0;

        if (hPlane.Raycast(ray, out distance))
        {
            Vector3 pnt = ray.GetPoint(distance);
            return pnt;
        }
        else
            return new Vector3(0, 0, 0);

    }

    public Vector3 GetTapInSceneCoord()
    {
        var ray = GetCamera().ScreenPointToRay(Input.mousePosition);
        float distance = 0;

        if (hPlane.Raycast(ray, out distance))
        {
            Vector3 pnt = ray.GetPoint(distance);
            return pnt;
        }
        else
            return new Vector3(0, 0, 0);
    }

    public GameObject GetTappedGameObject()
    {
        Ray ray3d = GetCamera().ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Tries 3D physics first, then a 2D raycast from the tapped point's world position at the
        // camera's depth.
        if (Physics.Raycast(ray3d, out hit))
            return hit.collider.gameObject;
        else
        {
            Vector3 rayOrigin = GetCamera().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
            RaycastHit2D hit2d = Physics2D.Raycast(rayOrigin, ray3d.direction);
            if (hit2d.collider != null)
                return hit2d.collider.gameObject;
        }

        return null;
    }

    public void SetTapEnable(bool isEnable)
    {
        isTapEnable = isEnable;
        // Tracked touches are dropped without any EndTouch callback.
        touchesList.Clear();
    }

    void Update()
    {
        // Input is processed only when both this component and the global TapController allow
        // taps.
        if (!isTapEnable || !Singleton<TapController>.Instance.IsTapEnable)
            return;

        // With no EventSystem, taps are always allowed. Otherwise the first touch must not be over
        // UI, unless isMenuTapAllowed bypasses the check.
        bool canTap = (EventSystem.current == null ? true : (Input.touches.Length > 0 && !EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)));
        if (isMenuTapAllowed || canTap)
        {
            foreach (Touch touch in Input.touches)
            {
                TapController.TouchData touchData;
                if (touchesList.TryGetValue(touch.fingerId, out touchData))
                {
                    // An ended or cancelled touch is removed and skips HoldTouch through continue.
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        if (touchData.isSwipeDown)
                        {
                            touchesList.Remove(touch.fingerId);
                            EndTouch(ref touchData, touch.position);
                            continue;
                        }

                    if (touchData.isSwipeDown)
                        HoldTouch(ref touchData, touch.position);
                }
                else if (touchesList.Count < 2 && touch.phase == TouchPhase.Began)
                {
                    touchData = new TapController.TouchData();
                    StartTouch(ref touchData, touch.position);
                    touchesList.Add(touch.fingerId, touchData);
                }
            }
        }
    }

    void StartTouch(ref TapController.TouchData touchData, Vector2 pos)
    {
        touchData.isSwipeDown = true;

        touchData.firstSwipePos = pos;
        // For example, a touch at (540, 960) on a 1080x1920 screen becomes (0.5, 0.5).
        touchData.firstSwipePos.x /= Screen.width;
        touchData.firstSwipePos.y /= Screen.height;
        touchData.currentSwipePos = touchData.firstSwipePos;

        if (startTouchCallback != null)
            startTouchCallback(ref touchData, pos);
    }

    void HoldTouch(ref TapController.TouchData touchData, Vector2 pos)
    {
        Vector2 movePos = pos;
        movePos.x /= Screen.width;
        movePos.y /= Screen.height;

        touchData.currentSwipePos = movePos;

        if (holdTouchCallback != null)
            holdTouchCallback(ref touchData, pos);
    }

    void EndTouch(ref TapController.TouchData touchData, Vector2 pos)
    {
        touchData.isSwipeDown = false;

        if (endTouchCallback != null)
            endTouchCallback(ref touchData, pos);
    }

    /// <summary>
    /// Wraps value into [start, end): with -180 to 180, the value 190 gives an offset of 370, minus
    /// 360 gives 10, plus -180 gives -170.
    /// </summary>
    float normalise(float value, float start, float end)
    {
        float width = end - start;
        float offsetValue = value - start;
        return (offsetValue - (Mathf.Floor(offsetValue / width) * width)) + start;
    }

    float NormilizeByCurve(float v, ref AnimationCurve curve)
    {
        // Wraps v into a 360-wide window centred on the curve's last key value; a last key of 90
        // gives [-90, 270).
        float max = curve.keys[curve.length - 1].value;
        return normalise(v, max - 180, max + 180);
    }
}
