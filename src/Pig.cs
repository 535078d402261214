/*
 * Runs a bubble-like particle stream and lets taps pop one bubble per frame. The tap can come from
 * its own touch callback or from StartAction. An unpopped tap plays one of three animations
 * without repeating the previous one. Emission stops whenever neither Action1 nor Action1Freeze is
 * playing, and `SpawnParticle` turns it back on.
 */
using UnityEngine;

public class Pig : Animal
{
    [SerializeField]
    private ParticleSystem ps;
    [SerializeField]
    private MyParticleSystem myParticleSystem;
    [SerializeField]
    private ParticleSystem blowParticles;
    [SerializeField]
    private TouchLocalController touchLocalController;

    private bool isAlreadyTapped;

    float emmitTime;
    [SerializeField]
    private bool emmitParticle = true;
    float emmitRate = 1f;
    [SerializeField]
    private Vector2 emmitRateRange;

    void Start()
    {
        // Touch starts also try to pop a bubble. `isAlreadyTapped` makes only the first attempt in
        // a frame count.
        touchLocalController.startTouchCallback = new TouchLocalController.TouchCallback(startTouchCallback);
        DisableParticle();
        emmitRate = myParticleSystem.spawnPeriod;
        myParticleSystem.blowParticle = blowParticles;
    }

    int prev_rnd = -1;
    public override bool StartAction()
    {
        bool result = false;
        // A popped bubble consumes the tap: no animation is started and the result is false.
        if (BlowUpParticle())
        {

        }
        else if (isAnimRunning("Action1Freeze"))
        {
            RunAnimation("Action1End");
        }
        else
        {
            result = true;
            int rnd = Random.Range(0, 3);
            // Example: previous 1, roll 1 steps to 2. Previous 2, roll 2 wraps to 0.
            if (rnd == prev_rnd)
            {
                rnd = (rnd + 1) % 3;
            }
            prev_rnd = rnd;
            if (rnd == 0)
            {
                RunAnimation("Action1");
            }
            else if (rnd == 1)
            {
                RunAnimation("Action2");
            }
            else
            {
                RunAnimation("Action3");
            }
            if (!IsIdleRunning())
            {
                myAnimator.SetTrigger("Idle");
            }
        }
        // When `GetLastID` is 1, the frozen state is ended after 8 s if it is still running. Any
        // other ID cancels that pending stop.
        if (GetLastID() == 1)
        {
            Invoke("StopBubbleSpawningAnim", 8.0f);
        }
        else
        {
            CancelInvoke("StopBubbleSpawningAnim");
        }
        return result;
    }

    void RunDirtParticle()
    {
        ps.gameObject.SetActive(true);
        ps.Play();
    }

    void StopBubbleSpawningAnim()
    {
        if (isAnimRunning("Action1Freeze"))
        {
            RunAnimation("Action1End");
        }
    }

    public void startTouchCallback(ref TapController.TouchData touchData, Vector2 pos)
    {
        BlowUpParticle();
    }

    private bool BlowUpParticle()
    {
        if (isAlreadyTapped)
        {
            return false;
        }
        isAlreadyTapped = true;

        bool result = false;
        Vector2 cPointerPos = touchLocalController.GetTapInSceneCoord();

        foreach (Particle p in myParticleSystem.particles)
        {
            Vector2 pPos = p.transform.position;
            if (p.lifeTime > 0)
            {
                // Only the first live particle within 0.35 scene units of the tap is popped.
                if ((cPointerPos - pPos).magnitude < 0.35f)
                {
                    p.lifeTime = 0;
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    void Update()
    {
        if (emmitParticle)
        {
            // Checked each frame, so emission ends on the first frame where neither animation
            // runs.
            if(!isAnimRunning("Action1") && !isAnimRunning("Action1Freeze")){
                DisableParticle();
            }
            emmitTime += Time.deltaTime;
            if (emmitTime >= emmitRate)
            {
                emmitRate = myParticleSystem.spawnPeriod + Random.Range(emmitRateRange.x, emmitRateRange.y);
                // Example: interval 1 with 1.05 s elapsed, next interval 1.2, leaves `emmitTime`
                // at 0.15.
                emmitTime = emmitRate - emmitTime;
                myParticleSystem.SpawnParticle(myParticleSystem.transform.position, new Vector2(0, 1));
            }
        }
    }

    void LateUpdate()
    {
        // Clearing the flag here allows one new pop attempt in the next frame.
        isAlreadyTapped = false;
    }

    public void SpawnParticle()
    {
        emmitParticle = true;
    }

    void DisableParticle()
    {
        emmitParticle = false;
    }
}
