/*
 * Moves its object along `lineCurve`, reversing direction on each start. `time` advances at
 * `speed` units per second of curve parameter. A negative x scale mirrors the sprite while
 * reversed. When the action ends, the object holds its last point and eases its rotation back to
 * identity.
 */
using UnityEngine;

public class MouseBigSon : AdditionalAction
{
    [SerializeField]
    private LineCurve lineCurve;
    [SerializeField]
    private float speed = 50;
    private Animal animal;
    protected float time = 0;
    protected bool isCurveInverted = false;
    protected Quaternion qZeroTmp = Quaternion.Euler(new Vector3(0, 90, 0));
    protected Quaternion qToTmp;
    private Vector3 prev_np;
    private Vector3 headStartScale;
    protected float jumpDuration = 1f / 1.2f * 1f;
    private Vector3 current_np;
    Vector3 prevUp;

    void Start()
    {
        // Expects an Animal on the same object. It is used for Action1 and Idle.
        animal = GetComponent<Animal>();

        lineCurve.ForceStart();
        current_np = lineCurve.GetPoint(0);
        current_np.z = transform.position.z;
        transform.position = current_np;
    }

    public override void StartAction()
    {
        // A start cancels any pending delayed StartAction call, so it cannot run a second time.
        CancelInvoke("StartAction");
        base.StartAction();
        animal.RunAnimation("Action1");
        isCurveInverted = !isCurveInverted;
        // A restart mid-run mirrors the elapsed time so the position stays continuous. Example:
        // curve time 10, time 3 becomes 7, and the reversed parameter 10 − 7 = 3 is the same
        // point.
        if (time != 0) {
            time = Mathf.Abs(lineCurve.time - time);
        }
    }

    public override void EndAction()
    {
        base.EndAction();
        time = 0;
        animal.RunAnimation("Idle");
    }

    void Update()
    {
        if (startAction)
        {
            time += Time.deltaTime * speed;
            transform.localScale = new Vector3(isCurveInverted ? -1 : 1, 1, 1);
            if (time >= lineCurve.time)
            {
                EndAction();
            }

            current_np = lineCurve.GetPoint(isCurveInverted ? lineCurve.time - time : time);
            // The look-ahead point is 0.1 × `speed` ahead along the travel direction. The heading
            // uses the direction from the previous frame's point to it.
            Vector3 next_np = lineCurve.GetPoint(isCurveInverted ? lineCurve.time - (time + 0.1f * speed) : time + 0.1f * speed);
            current_np.z = transform.position.z;
            // Position and rotation follow their targets with fixed per-frame blends (0.3 and 0.2)
            // to smooth the motion.
            transform.position = Vector3.Lerp(transform.position, current_np, 0.3f);
            Vector3 dir = next_np - prev_np;
            // 180° is subtracted while mirrored, then the modulo maps the angle into 0–360.
            // Example: −30° becomes 330°.
            float rot = (!isCurveInverted ? 0 : -180) + Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            rot = (rot + 360.0f) % 360.0f;
            qToTmp = Quaternion.Euler(new Vector3(0, 0, rot));
            transform.rotation = Quaternion.Slerp(transform.rotation, qToTmp, 0.2f);
            prev_np = current_np;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position,  current_np, 0.3f);
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, 0.3f);
        }
    }
}
