/*
 * Walks an Animal between move points held by the JumpPoints singleton along LineCurve paths, with
 * the same point-locking scheme as JumpToPoint. StartAction picks a chained move curve and retries
 * when it would lead straight back to the previous point. It locks the start and end points, takes
 * jumpDuration from the curve's total time, and schedules JumpBegin, which starts the Walk
 * animation. Update samples the curve with elapsed seconds and turns the x scale and z tilt toward
 * the direction of motion. It calls EndAction when time reaches jumpDuration, and EndAction snaps
 * the animal to the point, keeps a lock on that point alone, and plays Idle. OnDisable sets the
 * counts on held points and their neighbours to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveToPoints : AdditionalAction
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
    public JumpKeyPoint jumpTo;

    [SerializeField]
    protected float time;

    protected int pointIndex;

    protected bool isJumpInverted;

    protected BezierCurve runCurve;

    protected Animal animal;

    protected bool isJumpBegin;


    [SerializeField]
    protected float zOffset = -0.5f;

    protected Quaternion qToTmp;
    protected Quaternion qZeroTmp = Quaternion.Euler(new Vector3(0f, 90f, 0f));
    protected float jumpDuration = 5f / 6f;
    protected float rotateTime;
    protected Vector3 tmpScale;
    protected float dstScale = 1;

    protected int prevIndex = -1;
    protected bool isTryToShowUp;
    /// <summary>
    /// Points whose blockedCount this component has raised; StartAction and EndAction replace their
    /// contents.
    /// </summary>
    protected LinkedList<JumpKeyPoint> lockedPoints = new LinkedList<JumpKeyPoint>();
    Animator anim;
    void Start()
    {
        tmpScale = transform.localScale;
        dstScale = Mathf.Sign(transform.localScale.x);
        animal = GetComponent<Animal>();
        pointIndex = Singleton<JumpPoints>.Instance.GetRndCloseMovePoint();
        jumpTo = Singleton<JumpPoints>.Instance.GetmovePoint(pointIndex);

        EndAction();

        anim = animal.GetComponent<Animator>();
        if (anim == null)
        {
            anim = animal.GetComponentInChildren<Animator>();
        }

        if (jumpTo != null)
        {
            Vector3 tmp = transform.position;
            tmp.z = jumpTo.zShift + zOffset;

            transform.position = tmp;
        }

        lastIndex = pointIndex;
    }

    /// <summary>
    /// Sets counts to zero instead of subtracting, which also clears counts added from elsewhere on
    /// these points.
    /// </summary>
    void OnDisable()
    {
        foreach (var lockedPoint in lockedPoints)
        {
            lockedPoint.blockedCount = 0;
            foreach (var neighb in lockedPoint.neigbors)
            {
                neighb.blockedCount = 0;
            }
        }
    }

    int lastIndex = -1;
    public override void StartAction()
    {
        // isTryToShowUp lets the retry from ShowOutOfScreenAction pass even when the animal is not
        // in its IdleRun state.
        if (!isTryToShowUp && (startAction || animal.GetLastID() != (int)Animal.StateType.IdleRun))
        {
            return;
        }

        isTryToShowUp = false;

        base.StartAction();
        time = 0;
        isJumpBegin = false;
        rotateTime = 0;

        int jumpToPointIndex = pointIndex;

        // An off-screen animal first moves to another off-screen point and starts from there.
        if (jumpTo.IsOutOfScreen)
        {
            jumpTo = Singleton<JumpPoints>.Instance.GetRndOtherOutOfScreenMoveKey(jumpTo);
            pointIndex = Singleton<JumpPoints>.Instance.GetMovePointIndex(jumpTo);
            jumpToPointIndex = pointIndex;
        }



        Vector2 jumpCurveID = Vector3.zero;

        // The first pass always picks a curve. Passes 2 and 3 pick again only while the
        // destination equals lastIndex, the point left on the previous move. The last pick is kept
        // even if it still leads back.
        for (int i = 0; i < 3; i++)
        {
            if (lastIndex == jumpToPointIndex || i == 0)
            {
                SetNeghborsBlocking(-1);
                jumpCurveID = Singleton<JumpPoints>.Instance.GetChainedRndMoveCurveID(pointIndex, prevIndex, allowedDirection);
                SetNeghborsBlocking(1);

                if ((int)jumpCurveID.x == pointIndex)
                {
                    jumpToPointIndex = (int)jumpCurveID.y;
                }
                else
                {
                    jumpToPointIndex = (int)jumpCurveID.x;
                }

                isJumpInverted = pointIndex <= jumpToPointIndex;
            }
        }
        // The current point becomes lastIndex before pointIndex moves to the destination below.
        lastIndex = pointIndex;


        runCurve = Singleton<JumpPoints>.Instance.GetMoveCurve(jumpCurveID);
        if (runCurve != null)
        {
            foreach (JumpKeyPoint lockedPoint in lockedPoints)
            {
                lockedPoint.blockedCount--;
            }
            SetNeghborsBlocking(-1);

            lockedPoints.Clear();

            prevIndex = pointIndex;
            pointIndex = jumpToPointIndex;
            var jumpFrom = jumpTo;
            jumpTo = Singleton<JumpPoints>.Instance.GetmovePoint(pointIndex);

            // Move curves are cast to LineCurve, and the path's total time becomes the walk length
            // in seconds.
            jumpDuration = ((LineCurve)runCurve).time;

            lockedPoints.AddLast(jumpFrom);
            lockedPoints.AddLast(jumpTo);

            foreach (JumpKeyPoint lockedPoint in lockedPoints)
            {
                lockedPoint.blockedCount++;
            }
            SetNeghborsBlocking(1);
        }
        else if (jumpTo.IsOutOfScreen)
        {
            isTryToShowUp = true;
            EndAction();
            animal.StopAudio();
        }

        animal.ActiveAnimChangeBlocker();

        Invoke("JumpBegin", 1f / 6f);
    }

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

    void JumpBegin()
    {
        isJumpBegin = true;

        // The Walk trigger is set only if Walk is not already playing, and the other triggers are
        // cleared first.
        if (!animal.isAnimRunning("Walk"))
        {
            animal.ClearAllTrigers();
            anim.SetTrigger("Walk");
        }
    }

    public override void EndAction()
    {
        base.EndAction();

        Vector3 tmp = jumpTo.transform.position;
        tmp.z = transform.position.z;
        transform.position = tmp;


        // The point's z angle is folded into -90..90 the same way as the travel direction in
        // Update, so a point at 200 degrees gives a tilt of 20.
        float angle = jumpTo.transform.rotation.eulerAngles.z;
        angle = (angle + 360) % 360;
        if (angle >= 90 && angle <= 270)
        {
            angle -= 180;
        }

        qToTmp = Quaternion.Euler(new Vector3(0, 0, angle));

        rotateTime = 0;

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

        // Off-screen points schedule ShowOutOfScreenAction, which starts walking again 0.3 s
        // later.
        if (jumpTo.IsOutOfScreen)
        {
            Invoke("ShowOutOfScreenAction", 0.3f);
        }

        animal.RunAnimation("Idle");
    }

    void ShowOutOfScreenAction()
    {
        animal.RunAnimation("Walk");
        StartAction();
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

                    float t = (time);
                    // When inverted, the curve is walked from its end, so with jumpDuration 300
                    // and 100 s elapsed it samples time 200.
                    Vector3 nextPlace = runCurve.GetPoint((isJumpInverted) ? (jumpDuration - t) : t);

                    if (jumpTo != null)
                    {
                        Vector3 tmp = transform.position;
                        tmp.z = Mathf.Lerp(tmp.z, jumpTo.zShift + zOffset, 0.15f);
                        transform.position = tmp;
                    }

                    nextPlace.z = transform.position.z;

                    Vector3 diff = nextPlace - transform.position;

                    // Motion to the right targets -1 and anything else targets +1. The x scale
                    // eases 30% per frame and snaps within 0.1.
                    int toSide = (diff.x > 0) ? (-1) : 1;
                    if (toSide != dstScale)
                    {
                        dstScale = Mathf.Lerp(dstScale, toSide, 0.3f);

                        if (Mathf.Abs(dstScale - toSide) < 0.1f)
                        {
                            dstScale = toSide;
                        }

                        transform.localScale = new Vector3(
                            dstScale * Mathf.Abs(tmpScale.x),
                            tmpScale.y,
                            tmpScale.z);
                    }

                    transform.position = nextPlace;


                    // The travel direction in degrees is folded into -90..90. Moving left (180)
                    // gives 0, up-left (135) gives -45, and straight up (90) gives -90.
                    float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                    angle = (angle + 360) % 360;
                    if (angle >= 90 && angle <= 270)
                    {
                        angle -= 180;
                    }



                    qToTmp = Quaternion.Euler(new Vector3(0, 0, angle));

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
            rotateTime += Time.deltaTime * 10;
            // Rotation moves 20% of the way to qToTmp each frame, whether walking or idle.
            transform.rotation = Quaternion.Slerp(transform.rotation, qToTmp, 0.2f);
        }
        else
        {
            rotateTime += Time.deltaTime * 10;
            transform.rotation = Quaternion.Slerp(transform.rotation, qToTmp, 0.2f);
        }
    }
}
