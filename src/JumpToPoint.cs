/*
 * Moves an Animal between jump points held by the JumpPoints singleton, following Bezier curves.
 * StartAction picks a curve chained from the current point, moves its locks onto the start and end
 * points, and schedules JumpBegin. After JumpBegin fires, Update moves the object along the curve
 * over jumpDuration seconds and calls EndAction at the end. EndAction snaps the object to the
 * destination and keeps a lock on that point alone. Locks are blockedCount increments on points
 * and, when useNeghbors is set, on their neighbours, each later undone by a matching decrement.
 * While idle, Update starts the next jump when the current point's count is zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JumpToPoint : AdditionalAction
{
    [SerializeField]
    protected JumpPoints.AllowedDirection _allowedDirection;

    public JumpPoints.AllowedDirection allowedDirection
    {
        get
        {
            return _allowedDirection;
        }
    }


    [SerializeField]
    protected JumpKeyPoint jumpTo;

    [SerializeField]
    protected float time;

    protected int pointIndex;

    protected bool isJumpInverted;

    protected BezierCurve runCurve;

    protected Animal animal;

    protected bool isJumpBegin;

    protected Quaternion qToTmp;
    /// <summary>
    /// Euler (0, 90, 0) pose that Update blends toward during a jump and back from while idle.
    /// </summary>
    protected Quaternion qZeroTmp = Quaternion.Euler(new Vector3(0f, 90f, 0f));
    protected float jumpDuration = 0.6f;
    protected float rotateTime;
    protected Vector3 tmpScale;
    protected float dstScale = 1;
    protected float nextDstScale = 1;

    protected int prevIndex = -1;

    protected bool isTryToShowUp;
    /// <summary>
    /// Points whose blockedCount this component has raised; StartAction and EndAction empty and
    /// refill it.
    /// </summary>
    protected LinkedList<JumpKeyPoint> lockedPoints = new LinkedList<JumpKeyPoint>();

    void Start()
    {
        tmpScale = transform.localScale;
        dstScale = Mathf.Sign(transform.localScale.z);
        animal = GetComponent<Animal>();
        pointIndex = Singleton<JumpPoints>.Instance.GetRndCloseJumpPoint();
        jumpTo = Singleton<JumpPoints>.Instance.GetjumpPoint(pointIndex);

        EndAction();

        if (jumpTo != null)
        {
            Vector3 tmp = transform.position;
            tmp.z = jumpTo.zShift;

            transform.position = tmp;
        }
    }


    public override void StartAction()
    {
        // If the action is busy or the animal is not idle, no jump starts. An off-screen point
        // still calls EndAction, which schedules another try through ShowOutOfScreenAction.
        if (startAction || !animal.IsIdleRunning())
        {
            if (jumpTo.IsOutOfScreen)
            {
                EndAction();
            }

            return;
        }

        isTryToShowUp = false;

        base.StartAction();
        time = 0;
        isJumpBegin = false;
        rotateTime = 0;

        int jumpToPointIndex = pointIndex;

        if (jumpTo.IsOutOfScreen)
        {
            jumpTo = Singleton<JumpPoints>.Instance.GetRndOtherOutOfScreenJumpKey(jumpTo);
            pointIndex = Singleton<JumpPoints>.Instance.GetJumpPointIndex(jumpTo);
            jumpToPointIndex = pointIndex;
        }

        // The neighbour counts this component holds are removed during the curve lookup and
        // restored right after it.
        SetNeghborsBlocking(-1);
        Vector2 jumpCurveID = Singleton<JumpPoints>.Instance.GetChainedRndJumpCurveID(pointIndex, prevIndex, allowedDirection);
        SetNeghborsBlocking(1);

        // The curve ID holds a pair of point indices, and the end that is not the current point is
        // the destination. From point 3, ID (3,7) leads to 7 and ID (5,3) leads to 5.
        if ((int)jumpCurveID.x == pointIndex)
        {
            jumpToPointIndex = (int)jumpCurveID.y;
        }
        else
        {
            jumpToPointIndex = (int)jumpCurveID.x;
        }

        // When this is true, Update samples the curve at 1 - t, so the walk runs from the curve's
        // end toward its start.
        isJumpInverted = pointIndex <= jumpToPointIndex;


        runCurve = Singleton<JumpPoints>.Instance.GetJumpCurve(jumpCurveID);
        if (runCurve != null)
        {
            // Old locks are released before the list is replaced with the start and end points of
            // this jump, which are then locked along with their neighbours.
            foreach (JumpKeyPoint lockedPoint in lockedPoints)
            {
                lockedPoint.blockedCount--;
            }
            SetNeghborsBlocking(-1);

            lockedPoints.Clear();

            prevIndex = pointIndex;
            pointIndex = jumpToPointIndex;
            var jumpFrom = jumpTo;
            jumpTo = Singleton<JumpPoints>.Instance.GetjumpPoint(pointIndex);
            // Facing is +1 when the destination is at or left of the start and -1 when it is to
            // the right; Update eases the z scale toward it.
            nextDstScale = (jumpFrom.transform.position.x >= jumpTo.transform.position.x) ? 1 : -1;

            lockedPoints.AddLast(jumpFrom);
            lockedPoints.AddLast(jumpTo);

            foreach (JumpKeyPoint lockedPoint in lockedPoints)
            {
                lockedPoint.blockedCount++;
            }
            SetNeghborsBlocking(1);
        }
        else
        {
            // With no curve, the action ends at once and the animal stays on its point.
            isTryToShowUp = true;
            EndAction();
            animal.StopAudio();
        }

        animal.ActiveAnimChangeBlocker();

        // Until JumpBegin runs 1/6 s later, Update only blends rotation and does not move along
        // the curve.
        Invoke("JumpBegin", 1f / 6f);
    }

    void JumpBegin()
    {
        isJumpBegin = true;
    }

    /// <summary>
    /// Adds the value to every neighbour of every locked point. A neighbour shared by two locked
    /// points receives it twice. Does nothing unless useNeghbors is set.
    /// </summary>
    public void SetNeghborsBlocking(int addBlockCount)
    {
        if (!Singleton<JumpPoints>.Instance.useNeghbors) return;

        foreach (JumpKeyPoint lockedPoint in lockedPoints)
        {
            foreach (JumpKeyPoint neighb in lockedPoint.neigbors)
            {
                neighb.blockedCount += addBlockCount;
            }
        }
    }

    public override void EndAction()
    {
        base.EndAction();

        Vector3 tmp = jumpTo.transform.position;
        tmp.z = transform.position.z;
        transform.position = tmp;

        Vector3 euler = transform.rotation.eulerAngles;
        // The point's z tilt becomes the x angle of the resting pose; a point tilted 30 degrees
        // gives an x of 330.
        euler.x = 360f - jumpTo.transform.rotation.eulerAngles.z;
        qToTmp = Quaternion.Euler(euler);
       
        foreach (JumpKeyPoint lockedPoint in lockedPoints)
        {
            lockedPoint.blockedCount--;
        }
        SetNeghborsBlocking(-1);


        lockedPoints.Clear();
        lockedPoints.AddLast(jumpTo);

        foreach (JumpKeyPoint lockedPoint in lockedPoints)
        {
            lockedPoint.blockedCount++;
        }
        SetNeghborsBlocking(1);

        // For an off-screen point, the animal idles and asks for another action 0.3 s later.
        if (jumpTo.IsOutOfScreen)
        {
            animal.RunAnimation("Idle");
            Invoke("ShowOutOfScreenAction", 0.3f);
        }
    }

    void ShowOutOfScreenAction()
    {
        animal.StartAction();
    }

    void Update()
    {
        if (startAction)
        {
            if (isJumpBegin)
            {
                time += Time.deltaTime;

                if (runCurve != null)
                {

                    // t is the fraction of the 0.6 s jump, so 0.3 s gives 0.5. On the last frame t
                    // can go past 1 before EndAction runs.
                    float t = time / jumpDuration;
                    Vector3 nextPlace = runCurve.GetPoint((isJumpInverted) ? (1f - t) : t);

                    if (jumpTo != null)
                    {
                        Vector3 tmp = transform.position;
                        // Depth eases 15% per frame toward the destination's zShift, while x and y
                        // follow the curve directly.
                        tmp.z = Mathf.Lerp(tmp.z, jumpTo.zShift, 0.15f);
                        transform.position = tmp;
                    }

                    nextPlace.z = transform.position.z;
                    transform.position = nextPlace;

                    // The facing eases 30% per frame and snaps once it is within 0.1 of the
                    // target. Going from 1 to -1, the first frame gives 0.4.
                    if (nextDstScale != dstScale)
                    {
                        dstScale = Mathf.Lerp(dstScale, nextDstScale, 0.3f);
                        if (Mathf.Abs(dstScale - nextDstScale) < 0.1f)
                        {
                            dstScale = nextDstScale;
                        }

                        transform.localScale = new Vector3(
                            tmpScale.x,
                            tmpScale.y, 
                            dstScale * Mathf.Abs(tmpScale.z)
                         );
                    }
                }
                else
                {
                    EndAction();
                }

                if (time >= jumpDuration)
                {
                    EndAction();
                }
            }
            // rotateTime grows by 10 per second, and Quaternion.Lerp clamps at 1, so the blend
            // finishes in 0.1 s. Only StartAction resets rotateTime, so after a jump the idle
            // blend is already complete.
            rotateTime += Time.deltaTime * 10;
            transform.rotation = Quaternion.Lerp(qToTmp, qZeroTmp, rotateTime);
        }
        else
        {
            rotateTime += Time.deltaTime * 10;
            transform.rotation = Quaternion.Lerp(qZeroTmp, qToTmp, rotateTime);

            // Begins the next jump once nothing holds a count on the current point.
            if (jumpTo != null && jumpTo.blockedCount == 0)
            {
                StartAction();
            }
        }
    }
}
