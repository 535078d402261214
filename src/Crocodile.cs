/*
 * Controls a crocodile floating in 2D water. Each frame, Update eases its height toward waveH plus
 * a random jitter, tells its wave spot whether it moved and which water source lies under its
 * collider, and, while emitting, spawns particles at a randomised period, stopping emission once
 * Action0 is no longer playing. A touch pops at most one live particle within 0.35 units of the
 * tap. Taps run the base animation and scare nearby fish, and animation id 2 makes the duck react
 * after a delay. RunAway slides it to endX, and StopRunning then places it back at a random spot.
 */
using UnityEngine;

public class Crocodile : Animal {

    [SerializeField]
    private ParticleSystem blowParticles;
    [SerializeField]
    private MyParticleSystem myParticleSystem;
    [SerializeField]
    private TouchLocalController touchLocalController;
    [SerializeField]
    private Duck duck;

    [SerializeField]
    private bool freezeWaveOnMove = true;

    [SerializeField]
    private float scaredDst = 0.5f;

    [SerializeField]
    private float saveDst = 1.1f;

    [SerializeField]
    private float delayDuckBackScared = 0.5f;

    [SerializeField]
    private bool emmitParticle = true;

    [SerializeField]
    private float waveH = -0.73f;
    private float waveFluctuation = 0.1f; 
    private float nextWaveFluctuation = 0.1f;
    private float endX= -4.6f;
    private float t1 = 1.45f;
    private float emmitRate = 1f;

    [SerializeField]
    private Vector2 emmitRateRange = new Vector2();

    [SerializeField]
    public Water2D.WaveSpot waveSpot;
    [SerializeField]
    public Water2D water2D;

    private float prevX;
    private bool isRunAway = false;
    private float runAwayTime;
    private float startX;
    public bool isBlockAnimByRunAway = false;

    [SerializeField]
    private FishPool fishPool;
    
    void Start () 
    {
        water2D.AddSpot(waveSpot);
        prevX = transform.position.x;
        // Touches inside the local touch area pop particles through BlowUpParticle.
        touchLocalController.startTouchCallback = startTouchCallback;
        DisableParticle();

        // The first spawn waits one plain spawnPeriod; later periods are randomised in Update.
        emmitRate = myParticleSystem.spawnPeriod;
        myParticleSystem.blowParticle = blowParticles;
	}

    public void startTouchCallback(ref TapController.TouchData touchData, Vector2 pos)
    {
        BlowUpParticle();
    }

    float emmitTime;
    private bool isAlreadyTapped;

    bool BlowUpParticle()
    {
        // The flag is set even when nothing pops and is cleared in LateUpdate, so several touches
        // in one frame pop at most one particle.
        if (isAlreadyTapped)
            return false;

        isAlreadyTapped = true;
        var res = false;
        var p = (Vector2)touchLocalController.GetTapInSceneCoord();

        for (var i = 0; i < myParticleSystem.particles.Count; ++i)
        {
            var pt = myParticleSystem.particles[i];
            var pp = (Vector2)pt.transform.position;

            // Only live particles count, and setting lifeTime to 0 pops the first one found near
            // the tap.
            if (pt.lifeTime > 0)
            {
                if ((p - pp).magnitude < 0.35f)
                {
                    pt.lifeTime = 0;
                    res = true;
                    break;
                }
            }
        }

        return res;
    }

    public void RunAway()
    {
        // Taps are refused at once, the slide starts after 0.5 seconds, and the block lifts after
        // 3.5 seconds; a repeat call restarts the unblock timer.
        isBlockAnimByRunAway = true;
        CancelInvoke("delayedRunAway2");
        Invoke("delayedRunAway", 0.5f);
        Invoke("delayedRunAway2", 3.5f);
    }

    void delayedRunAway()
    {
        startX = transform.position.x;
        runAwayTime = 0;
        isRunAway = true;
    }

    void delayedRunAway2()
    {
        isBlockAnimByRunAway = false;
    }

    void StopRunning()
    {
        isBlockAnimByRunAway = false;
        isRunAway = false;
        // Drops the crocodile back at a random x between -2 and -1.35, keeping its depth.
        transform.position = new Vector3(Random.Range (-2f, -1.35f), -3.1f, transform.position.z);
    }

    public override bool StartAction()
    {
        bool result = false;

		if (isBlockAnimByRunAway == true)
			return false;

        result = base.StartAction();

        // Fish are scared within twice scaredDst and kept away up to three times saveDst around
        // the collider.
        fishPool.TryToScaredOtherFishes(GetColliderObjectPos(), scaredDst * 2f, saveDst * 3f, true);

        // Each tap cancels a pending duck reaction, and only animation id 2 schedules a new one.
        CancelInvoke("DelayedAction3");
        if (GetLastID() == 2)
        {
            Invoke("DelayedAction3", delayDuckBackScared);
        }
        return result;
    }

    void DelayedAction3()
    {
        // The duck's movement direction decides whether it plays Action1 or Action3.
        if (duck.moveDirect < 0)
        {
            duck.RunAnimation("Action1"); 
        }
        else
        {
            duck.RunAnimation("Action3");
        }
    }

    public void SkareFish(Fish fish)
    {
        fish.TryToScaredFish(GetColliderObjectPos(), -1f, saveDst, false);
    }
	
	// Update is called once per frame
	public void Update () 
    {

        if (emmitParticle)
        {
            if (!isAnimRunning("Action0"))
            {
                DisableParticle();
            }
            emmitTime += Time.deltaTime;
            // Subtracting keeps the overshoot. With spawnPeriod 1 and emmitRateRange (0, 0.5), the
            // next wait is between 1 and 1.5 seconds.
            if (emmitTime >= emmitRate)
            {
                emmitTime -= emmitRate;
                emmitRate = myParticleSystem.spawnPeriod + Random.Range(emmitRateRange.x, emmitRateRange.y);
                myParticleSystem.SpawnParticle(myParticleSystem.transform.position, new Vector2(0, 1));
            }   
        }
        
        
        nextWaveFluctuation = Random.Range(-0.1f, 0.1f);
        // Both lerps smooth the random jitter, so the height drifts gently rather than jumping
        // each frame.
        waveFluctuation = Mathf.Lerp(waveFluctuation, nextWaveFluctuation, 0.1f);
        var p = transform.position;
        p.y = Mathf.Lerp(transform.position.y, waveH + waveFluctuation, 0.05f);
        transform.position = p;

        var scrX = transform.position.x;
        var dx = Mathf.Abs(scrX - prevX);

        if (freezeWaveOnMove)
        {
            // Any horizontal change since the last frame counts as moving.
            if (dx > 0) { waveSpot.ToMoveState(); }
            else { waveSpot.ToUnMoveState(); }
        }
        waveSpot.source = water2D.GetSourse(GetColliderObjectPos());

        prevX = transform.position.x;

        if (isRunAway)
        {
            runAwayTime += Time.deltaTime;
            // The slide is linear over time; halfway through the run, x is halfway from startX to
            // endX, and StopRunning fires once t reaches 1.
            var t = Mathf.Clamp01(runAwayTime / t1);
            var x = Mathf.Lerp(startX, endX, t);
            transform.position = new Vector3(x, transform.position.y, transform.position.z);

            if (t >= 1)
            {
                StopRunning();
            }
        }
        
	}

    void LateUpdate()
    {
        isAlreadyTapped = false;
    }
    

    public void SpawnParticle()
    {
        emmitParticle = true;
    }

    public void DisableParticle()
    {
        emmitParticle = false;
    }
}
