/*
 * Plays happy, sad or win animations on request. A win also starts a particle stream that lasts
 * ten seconds. The spawn interval grows during the last three seconds before `winTime`. Taps can
 * pop one live particle per frame through `BlowUpParticle`.
 */
using UnityEngine;

public class FindCardAnimal : Animal
{
    [SerializeField]
    private MyParticleSystem myParticleSystem;
    bool emmitParticle;
    float emmitTime;
    [SerializeField]
    private ParticleSystem blowParticles;
    float emmitRate = 0.15f;
    [SerializeField]
    private Vector2 emmitRateRange;
	// Use this for initialization
    void Start()
	{
        myParticleSystem.blowParticle = blowParticles;
	}

    public override bool StartAction()
    {
        return true;
    }

    public void HappyAnim()
    {
        RunAnimation("Action2");
        if (!IsIdleRunning())
        {
            // Setting the Idle trigger when idle isn't the running state makes the animator return
            // to idle after the action.
            myAnimator.SetTrigger("Idle");
        }
    }

    public void SadAnim()
    {
        RunAnimation("Action3");
        if (!IsIdleRunning())
        {
            myAnimator.SetTrigger("Idle");
        }
    }

    private float winTime;
    public void WinAnim(float winTime){
        this.winTime = winTime;
        RunAnimation("Action1");
        if (!IsIdleRunning())
        {
            myAnimator.SetTrigger("Idle");
        }
        // Resetting `ttime` and cancelling any pending stop makes a repeated win restart the full
        // ten-second emission window.
        ttime = 0f;
        emmitParticle = true;
        CancelInvoke("CancelParticle");
        Invoke("CancelParticle", 10);
    }

    private void CancelParticle()
    {
        emmitParticle = false;
        foreach (Particle p in myParticleSystem.particles)
        {
            // Live particles are not removed. Each gets a short random 0.5–1 s lifetime, so they
            // fade out on their own.
            p.lifeTime = Random.Range(0.5f, 1f);
        }
    }


    float ttime;
    void Update()
    {
        if (emmitParticle)
        {
            emmitTime += Time.deltaTime;

            ttime += Time.deltaTime;
            float emmitRate2 = emmitRate;
            // `k` is the number of seconds past (`winTime` − 3). Example: `winTime` 5 and `ttime`
            // 4 give k = 2, so the interval becomes `emmitRate` + 0.3.
            float k = (ttime - (winTime - 3));
            if (k > 0)
            {
                emmitRate2 += k * 0.15f;
            }

            if (emmitTime >= emmitRate2)
            {
                emmitRate = myParticleSystem.spawnPeriod + Random.Range(emmitRateRange.x, emmitRateRange.y);
                // Subtracting the interval, rather than zeroing, carries leftover time into the
                // next spawn.
                emmitTime -= emmitRate2;
                // Spawns sit between 1 unit left and 0.3 units right of the system and move
                // straight up.
                myParticleSystem.SpawnParticle(myParticleSystem.transform.position + new Vector3(Random.Range(-1.0f, 0.3f), 0, 0), new Vector2(0, 1));
            }
        }
    }

    bool isAlreadyTapped = false;
    public bool BlowUpParticle(TouchLocalController touchLocalController)
    {
        // The flag is cleared in LateUpdate, so only one pop can happen per frame.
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
                // The first live particle within 0.35 scene units of the tap is killed, and the
                // search stops there.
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

    void LateUpdate()
    {
        isAlreadyTapped = false;
    }
}
