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

    float[] eggsTimes = new float[3];
	void Start () {
        rightEye.transform.localScale = Vector3.one;
        leftEye.transform.localScale = Vector3.one;
        lWPoint = lPoints[1];
        rWPoint = rPoints[1];
        Vector3 v3 = new Vector3(rightEye.transform.localPosition.x, rWPoint.x, rWPoint.y);
        rightEye.transform.localPosition = v3;
        v3 = new Vector3(leftEye.transform.localPosition.x, lWPoint.x, lWPoint.y);
        leftEye.transform.localPosition = v3;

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
        Vector3 v3 = new Vector3(rightEye.transform.localPosition.x, rWPoint.x, rWPoint.y);
        rightEye.transform.localPosition = Vector3.Lerp(rightEye.transform.localPosition, v3, 0.1f);
        v3 = new Vector3(leftEye.transform.localPosition.x, lWPoint.x, lWPoint.y);
        leftEye.transform.localPosition = Vector3.Lerp(leftEye.transform.localPosition, v3, 0.1f);

        for (int i = 0; i < eggsTimes.Length; i++)
        {
            eggsTimes[i] -= Time.deltaTime;
            if (eggsTimes[i] <= 0)
            {
                eggsTimes[i] = 0;
            }
        }

        allFlyTime -= Time.deltaTime;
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

        Vector3 lwtlc = leftEye.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(leCenterTr.position);
        Vector3 rwtlc = rightEye.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(reCenterTr.position);
        ClampEye(new Vector3(lwtlc.y, lwtlc.z), leftEye.transform, lEyeArea);
        ClampEye(new Vector3(rwtlc.y, rwtlc.z), rightEye.transform, rEyeArea);
    }

    void ClampEye(Vector2 c, Transform eyeTransform, float cr) {

        Vector2 p = new Vector2(eyeTransform.transform.localPosition.y,  eyeTransform.transform.localPosition.z);
        float r = eyeTransform.localScale.y * 0.045f;

        Vector2 distV = p - c;
        if (distV.magnitude + r > cr) {
            Vector2 distVNormed = distV.normalized;
            Vector2 fp = c + distVNormed * (cr - r);
            eyeTransform.transform.localPosition = new Vector3(eyeTransform.transform.localPosition.x, fp.x, fp.y);
        }
    }

    public void SetWachedPoint(Egg egg)
    {
        if (egg == leftEgg)
        {
            eggsTimes[0] = 2;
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
        bool allZero = false;
        for (int i = 0; i < eggsTimes.Length; i++)
        {
            if (eggsTimes[i] > 0)
            {
                allZero = true;
                break;
            }
        }
        if (!allZero)
        {
            int rInx = Random.Range(0, lcenter.Length);
            if (rInx == lastRndInx)
            {
                rInx = (rInx = rInx + 1) % lcenter.Length;
            }
            last_lWPoint = lcenter[rInx];
            last_rWPoint = rcenter[rInx % rcenter.Length];
            lastRndInx = rInx;
        }

        Invoke("SetIdleWatchPoint", Random.Range(2.5f, 5f));
    }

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
