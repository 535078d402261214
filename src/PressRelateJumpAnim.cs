/*
 * Bounces an object vertically. MakeShake starts a run lasting shakeDuration in which y equals
 * baseH plus shakePower times jumpCurve at the elapsed time. Outside a run, y eases 20% per frame
 * back to baseH, the height recorded in Start. Calling MakeShake during a run restarts it with the
 * new power.
 */
using UnityEngine;

public class PressRelateJumpAnim : AdditionalAction
{
    bool isShaking;
    float shakeTime;

    float baseH;
    float shakePower;

    [SerializeField]
    AnimationCurve jumpCurve;

    [SerializeField]
    float shakeDuration = 0.2f;

    void Start()
    {
        baseH = transform.position.y;
    }

    /// <summary>
    /// shakes the specified shake power.
    /// </summary>
    /// <param name="shakePower">Shake power.</param>
    public void MakeShake(float shakePower)
    {
        shakeTime = 0;
        this.shakePower = shakePower;
        isShaking = true;
    }

    void Update()
    {

        if (isShaking)
        {
            shakeTime += Time.deltaTime;
            if (shakeTime >= shakeDuration)
            {
                // Clamping makes the final frame sample the curve exactly at shakeDuration before
                // the run stops.
                shakeTime = shakeDuration;
                isShaking = false;
            }

            float h = baseH + shakePower * jumpCurve.Evaluate(shakeTime);

            Vector3 pos = transform.position;
            pos.y = h;
            transform.position = pos;
        }
        else
        {
            Vector3 pos = transform.position;
            pos.y = Mathf.Lerp(pos.y, baseH, 0.2f);
            transform.position = pos;
        }
    }
}
