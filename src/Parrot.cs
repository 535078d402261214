/*
 * Moves both eyes toward gaze targets stored as y/z pairs and keeps each eye inside a circle
 * around its centre transform. Tapping an egg points the gaze at entries 0–2 of `lPoints` and
 * `rPoints` and starts a 2 s timer for that egg. If all three timers are running at once, the eyes
 * grow 2.5× for `bigEyePeriod`, look halfway toward entry 3, and Action1 plus its sound play once.
 * When no egg is being watched, a self-rescheduling call picks a random idle gaze.
 */
using UnityEngine;

public class Parrot : Animal
{
    [SerializeField]
    private GameObject rightEye;
    [SerializeField]
    private Vector2[] rPoints;
    [SerializeField]
    private GameObject leftEye;
    [SerializeField]
    private Vector2[] lPoints;
    [SerializeField]
    private Egg leftEgg;
    [SerializeField]
    private Egg centerEgg;
    [SerializeField]
    private Egg rightEgg;
    [SerializeField]
    private float bigEyePeriod = 2f;
    private Vector2 lWPoint;
    /// <summary>
    /// The current targets are rebuilt from the last targets every frame in Update.
    /// </summary>
    private Vector2 rWPoint;
    [SerializeField]
    private Transform leCenterTr;
    [SerializeField]
    private Transform reCenterTr;
    [SerializeField]
    private Vector2[] lcenter;
    [SerializeField]
    private Vector2[] rcenter;
    private Vector2 last_lWPoint;
    private Vector2 last_rWPoint;
    public float lEyeArea = 0.15f;
    public float rEyeArea = 0.25f;
    [SerializeField]
    private ParticleSystem[] fethersPS;

    private float allFlyTime = 0;
    bool extazyReact;

    Vector3 scaleM = new Vector3(2.5f, 2.5f, 2.5f);

    /// <summary>
    /// One countdown per egg in left, centre, right order. A value above zero means that egg is
    /// being watched.
    /// </summary>
    float[] eggsTimes = new float[3];
	void Start () {
        rightEye.transform.localScale = Vector3.one;
        leftEye.transform.localScale = Vector3.one;
        // Start reads index 1 and Update reads index 3, so both point arrays need at least four
        // entries.
        lWPoint = lPoints[1];
        rWPoint = rPoints[1];
        // Local x is left unchanged; a 2D point maps onto the eye's local y and z.
        Vector3 eyeTarget = new Vector3(rightEye.transform.localPosition.x, rWPoint.x, rWPoint.y);
        rightEye.transform.localPosition = eyeTarget;
        eyeTarget = new Vector3(leftEye.transform.localPosition.x, lWPoint.x, lWPoint.y);
        leftEye.transform.localPosition = eyeTarget;

        // The first call starts a loop that reschedules itself every 2.5–5 s for the lifetime of
        // the parrot.
        Invoke("SetIdleWatchPoint", 3.0f);
	}

    int lastRndInx = -1;
    public override bool StartAction()
    {
        return base.StartAction();
    }

    public void RunPS()
    {
        foreach (var ps in fethersPS)
        {
            ps.Play();
        }
    }
	
	void Update () {
        Vector3 eyeTarget = new Vector3(rightEye.transform.localPosition.x, rWPoint.x, rWPoint.y);
        rightEye.transform.localPosition = Vector3.Lerp(rightEye.transform.localPosition, eyeTarget, 0.1f);
        eyeTarget = new Vector3(leftEye.transform.localPosition.x, lWPoint.x, lWPoint.y);
        leftEye.transform.localPosition = Vector3.Lerp(leftEye.transform.localPosition, eyeTarget, 0.1f);

        for (int i = 0; i < eggsTimes.Length; i++)
        {
            eggsTimes[i] -= Time.deltaTime;
            if (eggsTimes[i] <= 0)
            {
                eggsTimes[i] = 0;
            }
        }

        allFlyTime -= Time.deltaTime;
        // Example: last target (0,0) and point 3 at (0.1,0.2) give a target of (0.05,0.1) while
        // the big-eye timer runs.
        if (allFlyTime > 0)
        {
            lWPoint = (last_lWPoint + lPoints[3]) / 2;
            rWPoint = (last_rWPoint + rPoints[3]) / 2;
            rightEye.transform.localScale = Vector3.Lerp(rightEye.transform.localScale, scaleM, 0.1f);
            leftEye.transform.localScale = Vector3.Lerp(leftEye.transform.localScale, scaleM, 0.1f);
        }
        else
        {
            lWPoint = last_lWPoint;
            rWPoint = last_rWPoint;
            rightEye.transform.localScale = Vector3.Lerp(rightEye.transform.localScale, Vector3.one, 0.1f);
            leftEye.transform.localScale = Vector3.Lerp(leftEye.transform.localScale, Vector3.one, 0.1f);
        }

        // Centre transforms are moved into each eye parent's local space, and their y and z form
        // the 2D centre.
        Vector3 leftCenter = leftEye.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(leCenterTr.position);
        Vector3 rightCenter = rightEye.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(reCenterTr.position);
        ClampEye(new Vector3(leftCenter.y, leftCenter.z), leftEye.transform, lEyeArea);
        ClampEye(new Vector3(rightCenter.y, rightCenter.z), rightEye.transform, rEyeArea);
    }

    void ClampEye(Vector2 center, Transform eyeTransform, float areaRadius) {

        Vector2 eyePos = new Vector2(eyeTransform.localPosition.y,  eyeTransform.localPosition.z);
        // The eye's own radius grows with its scale, for example 0.1125 at the big-eye scale of
        // 2.5.
        float eyeRadius = eyeTransform.localScale.y * 0.045f;

        Vector2 distV = eyePos - center;
        // Example: area 0.15, eye radius 0.045, distance 0.12 gives 0.165 > 0.15, so the eye is
        // moved to 0.105 from the centre in the same direction.
        if (distV.magnitude + eyeRadius > areaRadius) {
            Vector2 distVNormed = distV.normalized;
            Vector2 clampedPos = center + distVNormed * (areaRadius - eyeRadius);
            eyeTransform.localPosition = new Vector3(eyeTransform.localPosition.x, clampedPos.x, clampedPos.y);
        }
    }

    public void SetWachedPoint(Egg egg)
    {
        if (egg == leftEgg)
        {
            eggsTimes[0] = 2;
            // Setting both the current and last targets makes the gaze switch right away and hold
            // after Update's reassignment.
            last_lWPoint = lWPoint = lPoints[0];
            last_rWPoint = rWPoint = rPoints[0];
        }
        else if (egg == centerEgg)
        {
            eggsTimes[1] = 2;
            last_lWPoint = lWPoint = lPoints[1];
            last_rWPoint = rWPoint = rPoints[1];
        }
        else if (egg == rightEgg)
        {
            eggsTimes[2] = 2;
            last_lWPoint = lWPoint = lPoints[2];
            last_rWPoint = rWPoint = rPoints[2];
        }

        ExtazyCheck();
    }

    void SetIdleWatchPoint()
    {
        bool anyWatched = false;
        for (int i = 0; i < eggsTimes.Length; i++)
        {
            if (eggsTimes[i] > 0)
            {
                anyWatched = true;
                break;
            }
        }
        if (!anyWatched)
        {
            // The idle gaze avoids repeating the previous index. `rcenter` is indexed modulo its
            // length in case it is shorter.
            int rInx = Random.Range(0, lcenter.Length);
            if (rInx == lastRndInx)
            {
                rInx = (rInx + 1) % lcenter.Length;
            }
            last_lWPoint = lcenter[rInx];
            last_rWPoint = rcenter[rInx % rcenter.Length];
            lastRndInx = rInx;
        }

        Invoke("SetIdleWatchPoint", Random.Range(2.5f, 5f));
    }

    /// <summary>
    /// Called only from egg taps. It zeroes expired timers and checks whether all three are still
    /// running.
    /// </summary>
    void ExtazyCheck()
    {
        bool allNonZero = true;
        for (int i = 0; i < eggsTimes.Length; i++)
        {
            if (eggsTimes[i] <= 0f)
            {
                eggsTimes[i] = 0;
                allNonZero = false;
            }
        }

        if (allNonZero)
        {
            // Every qualifying tap restarts the big-eye period. The animation and sound only fire
            // again after a check finds some timer expired.
            allFlyTime = bigEyePeriod;
            if (!extazyReact)
            {
                extazyReact = true;
                RunAnimation("Action1");
                PlayAudio("Action2");
            }
        }
        else
        {
            extazyReact = false;
        }
    }
}
