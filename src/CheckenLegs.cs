/*
 * A tap here starts only the additional actions, with no animation. RunRelative shakes every
 * registered bush with the current hold power and makes each chick that can be hit play Action3.
 * EndStep picks a new target a small random step left or right inside the rndCenter/rndRange box,
 * reversing after five steps or at the box edges. Update then walks toward that target at a fixed
 * speed until it is close or maxMoveDuration runs out. The related-animation checks are switched
 * off by overrides that always return true.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckenLegs : Animal
{
    [SerializeField]
    private Vector3 rndCenter;
    [SerializeField]
    private Vector3 rndRange;
    [SerializeField]
    private float speed = 0.6f;
    [SerializeField]
    private float maxMoveDuration = 0.5f;

    private Vector3 moveTo;
    private float time;

    private bool isMoveEnable;
        
    [SerializeField]
    private float xMaxShift = 0.1f;
    /// <summary>
    /// steps counts the moves left in the current direction; direct is +1 or -1.
    /// </summary>
    int steps = 5;
    int direct = 1;

    [SerializeField]
    private ChickenChild[] chickens;

    public Dictionary<BushesShaker, BushesShaker> bushes = new Dictionary<BushesShaker,BushesShaker>();

    [SerializeField]
    PressHoldAnim pressHold;

    public override bool StartAction()
    {
        foreach (var action in additionalActions)
            action.StartAction();
        return true;
    }

    void RunRelative()
    {

        foreach (var bush in bushes)
        {
            bush.Value.Shake(pressHold.holdPower);
        }

        foreach (var chicken in chickens)
        {
            // Chicks with canBeHit false are skipped.
            var runed = !chicken.canBeHit;
            if (runed)
                continue;

            var jumper = chicken.GetComponent<PressRelateJumpAnim>();
            if (jumper != null)
                jumper.MakeShake(pressHold.holdPower);

            chicken.RunAnimation("Action3");
            // Queues Idle right after Action3 unless the chick is already in or heading to idle.
            if (!chicken.IsIdleRunning())
            {
                var animator = chicken.GetComponent<Animator>();
                animator.SetTrigger("Idle");
            }

        }
    }

    protected override bool RelatedRun(string animName)
    {
        return true;
    }

    protected override bool IsCanRelatedRun(string animName)
    {
        return true;
    }

    void EndStep()
    {
        moveTo = transform.position;
        if (moveTo.x > rndCenter.x + rndRange.x / 2)
        {
            steps = 5;
            direct = -1;
        }

        if (moveTo.x < rndCenter.x - rndRange.x / 2)
        {
            steps = 5;
            direct = 1;
        }
        
        steps--;
        if (steps == 0)
        {
            steps = 5;
            direct = -direct;
        }
        // The step size lies between half and all of xMaxShift, with its sign taken from direct;
        // for example, xMaxShift 0.1 with direct -1 gives a shift in [-0.1, -0.05].
        moveTo.x += direct >= 0 ? UnityEngine.Random.Range(xMaxShift * 0.5f, xMaxShift) : UnityEngine.Random.Range(-xMaxShift, -xMaxShift * 0.5f);
        moveTo.y = rndCenter.y + UnityEngine.Random.Range(-rndRange.y / 2, rndRange.y / 2);
        time = 0f;
        isMoveEnable = true;
    }


    void Update()
    {
        if (!isMoveEnable)
            return;

        time += Time.deltaTime;
        var direction = moveTo - transform.position;
        direction.Normalize();
        var newPos = transform.position + speed * direction * Time.deltaTime;
        newPos.z = transform.position.z;
        transform.position = newPos;

        // Stops once the remaining distance is under two frames of travel, so the walk ends before
        // stepping past the target.
        if ((moveTo - transform.position).magnitude < speed * 2 * Time.deltaTime)
            isMoveEnable = false;

        if (time >= maxMoveDuration)
            isMoveEnable = false;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireCube(rndCenter, rndRange);
    }
}
