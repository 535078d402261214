/// <summary>
/// Moves the duck back and forth along x between the two `moveRange` bounds and keeps its
/// `waveSpot` on the water under it. Each tap adds a boost that decays over time. Most taps run the
/// base action, but a tap while heading left near the left bound plays Action2 instead. When
/// `GetLastID` returns 3, timed calls make the crocodile play Action2 and run away. While that run
/// is pending, the duck is held at the left bound rather than bouncing.
/// </summary>
public class Duck : Animal
{
    [UnityEngine.SerializeField]
    private Crocodile crocodile;
    [UnityEngine.SerializeField]
    public Water2D.WaveSpot waveSpot;
    [UnityEngine.SerializeField]
    private bool freezeWaveOnMove = true;
    [UnityEngine.SerializeField]
    private float scaredDst = 0.5f;
    [UnityEngine.SerializeField]
    private float saveDst = 1.1f;
    [UnityEngine.SerializeField]
    public float moveDirect = 1f;
    [UnityEngine.SerializeField]
    private FishPool fishPool;
    [UnityEngine.SerializeField]
    private UnityEngine.Vector2 moveRange = new UnityEngine.Vector2(0.39f, 1.57f);
    [UnityEngine.SerializeField]
    public Water2D water2D; 

    private float prevX;
    private float speedUp;
    private float nextSpeedUp;
    private bool isCroooRun = false;
    [UnityEngine.SerializeField]
    private float maxSpeedUp = 0.5f;
    [UnityEngine.SerializeField]
    private float speedUpCallDown = 0.025f;
    private bool isDelayedCrooRun = true;

    private void Start()
    {
        water2D.AddSpot(waveSpot);
        prevX = transform.position.x;
    }

    public override bool StartAction()
    {
        bool result = false;

        // Each call adds a third of `maxSpeedUp` (0.5/3 ≈ 0.167 by default). Update decays
        // `nextSpeedUp` back toward zero, and `speedUp` eases toward it.
        nextSpeedUp += maxSpeedUp / 3;

        if (moveDirect <= 0)
        {
            // Only while moving left and within 0.6 units of the left bound, with no crocodile run
            // pending, does the tap play Action2 instead of the base action.
            if (UnityEngine.Mathf.Abs(transform.position.x - moveRange.x) < 0.6f && !isCroooRun && isDelayedCrooRun)
            {
                result = true;
                RunAnimation("Action2");
                isCroooRun = true;
            }
            else
            {
                CancelInvoke("delayedRun");
                result = base.StartAction();
            }
        }
        else
        {
            CancelInvoke("delayedRun");
            result = base.StartAction();
        }

        // Fish within `scaredDst` of the duck are scared, with `saveDst * 3` passed as the second
        // distance.
        fishPool.TryToScaredOtherFishes(GetColliderObjectPos(), scaredDst, saveDst * 3);

        // The three timers are staggered: the crocodile reacts at 0.36 s, `isDelayedCrooRun` is
        // set again at 2.5 s and once more at 10 s. Until then `isCroooRun` stays true, which
        // stops the left-bound bounce in Update.
        if(GetLastID() == 3)
        {
            isDelayedCrooRun = false;
            isCroooRun = true;
            crocodile.isBlockAnimByRunAway = true;
            CancelInvoke("delayedRun3");
            Invoke("delayedRun", 0.36f);
            Invoke("delayedRun2", 2.5f);
            Invoke("delayedRun3", 10.0f);
        } else
        {
            isCroooRun = false;
        }

        return result;
    }


    private void delayedRun2()
    {
        isDelayedCrooRun = true;
    }

    private void delayedRun3()
    {
        isDelayedCrooRun = true;
    }

    private void delayedRun()
    {
        // The guard stops a second delayed call from restarting a crocodile Action2 that is
        // already playing.
        if (!crocodile.isAnimRunning("Action2"))
        {
            crocodile.RunAnimation("Action2");
            crocodile.RunAway();
        }
    }

    public void SkareFish(Fish fish)
    {
        fish.TryToScaredFish(GetColliderObjectPos(), -1f, saveDst);
    }

    public void Update()
    {
        // Both lerps are per frame. With `speedUpCallDown` 0.025, the pending boost loses 2.5% of
        // its value each frame.
        speedUp = UnityEngine.Mathf.Lerp(speedUp, nextSpeedUp, 0.1f);
        nextSpeedUp = UnityEngine.Mathf.Lerp(nextSpeedUp, 0, speedUpCallDown);
        float curX = transform.position.x;
        float dif = UnityEngine.Mathf.Abs(curX - prevX);
        if (freezeWaveOnMove)
        {
            // Any x change since the last frame puts the wave spot in its moving state.
            if (dif > 0)
            {
                waveSpot.ToMoveState();
            }
            else
            {
                waveSpot.ToUnMoveState();
            }
        }

        waveSpot.source = water2D.GetSourse(GetColliderObjectPos());
        prevX = transform.position.x;
        UnityEngine.Vector3 pos = transform.position;
        
        // The step is the direction times (frame time plus boost), clamped to the range. Example:
        // x 1.5, direction 1, deltaTime 0.02, boost 0.1 gives 1.62, which clamps to 1.57 and
        // reverses the direction.
        float x = UnityEngine.Mathf.Clamp(transform.position.x + moveDirect * (UnityEngine.Time.deltaTime + speedUp), moveRange.x, moveRange.y);
        if (x >= moveRange.y)
        {
            moveDirect = -moveDirect;
        }
        // The pending crocodile state is cleared only once both flags are set again and the idle
        // animation is running.
        if (isCroooRun && isDelayedCrooRun)
        {
            if (IsIdleRunning())
            {
                isCroooRun = false;
                isDelayedCrooRun = false;
            }
        } 
        // While `isCroooRun` is true the direction stays negative, so the clamp parks the duck at
        // `moveRange.x`.
        if (!isCroooRun && x <= moveRange.x)
        {
            moveDirect = UnityEngine.Mathf.Abs(moveDirect);
        }
        transform.position = new UnityEngine.Vector3(x, pos.y, pos.z);
    }
}
