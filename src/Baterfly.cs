/*
 * Drives a butterfly that appears at a screen edge, wanders with a sine bobbing, and either lands
 * on a randomly chosen level perch point or flies off screen. PickFirstTarget chooses a perch when
 * the level has any and schedules ComputeDstPoint after a random delay; that method places the
 * butterfly at an edge and starts flight. While startAction is set, Update moves currentPoint
 * toward toPoint, then decelerates and calls EndAction, which either lands or picks a new target.
 * A tap calls StartAction, which makes a landed butterfly rise and leave.
 */
using UnityEngine;

public class Baterfly : AdditionalAction
{
    private BaterflyPoint baterflyPoint = null;

    private float flyUpDownPeriod = 0f;
    protected Vector3 currentPoint = new Vector3();

    [SerializeField]
    protected Vector3 toPoint;
    private Quaternion qToTmp = new Quaternion();

    [SerializeField]
    private bool isMoving = true;
    [SerializeField]
    private float maxSpeed = 0.01f;
    protected float speed = 0f;
    private float flySpeed = 0.1f;

    protected float flyUpDownSize = 0.05f;

    protected bool isLanding = false;
    [SerializeField]
    protected Animator myAnimator = null;

    [SerializeField]
    protected Vector2 rndNextFlyUpRange = new Vector2(0.025f, 0.075f);
    protected float rndNextFlyUpSize = 0.05f;
    [SerializeField]
    protected Vector2 rndShowUpDelay = new Vector2(1f, 3f);
    [SerializeField]
    protected Vector2 rndFlyAwayDelay = new Vector2(5f, 7f);

    /// <summary>
    /// True while heading to or sitting on a perch; Update then keeps toPoint on the perch's live
    /// position.
    /// </summary>
    private bool isToBaterPoint = false;
    private Animal animal;

    private ScaleToDirection scaleToDirect;
    [SerializeField]
    private bool canTapWhileFly = true;

    [SerializeField]
    private float outOfScreenPoint = 9f;
    private float inOnScreenPoint = 3.1f;
    private int tiks;

    void Awake()
    {
        scaleToDirect = GetComponent<ScaleToDirection>();

        animal = GetComponent<Animal>();
        // When taps are not allowed during flight, the collider stays off until a landing
        // re-enables it.
        if (!canTapWhileFly)
            animal.DisableCollider();
    }

    void Start()
    {
        // A coin flip picks the left or right edge, just inside the screen at ±inOnScreenPoint.
        currentPoint.x = Random.Range(-1f, 1f) > 0 ? inOnScreenPoint : -inOnScreenPoint;
        currentPoint.y = Random.Range(-0.8f, 0.8f);
        currentPoint.z = (Singleton<GameController>.Instance.level.buterflyPoints.Count > 0) ?
            transform.position.z :
            Singleton<GameController>.Instance.level.BaterflyZ;

        PickFirstTarget();

        transform.position = toPoint = currentPoint;
        Vector3 localScale = transform.localScale;
        // A zero y scale hides the butterfly; Update grows it back by 0.1 per frame, reaching 1
        // after 10 frames.
        localScale.y = 0f;
        transform.localScale = localScale;
    }

    void PickFirstTarget()
    {
        isToBaterPoint = false;
        if (Singleton<GameController>.Instance.level.buterflyPoints.Count > 0)
        {
            baterflyPoint = Singleton<GameController>.Instance.level.buterflyPoints[Random.Range(0, Singleton<GameController>.Instance.level.buterflyPoints.Count)];
        }

        Invoke("ComputeDstPoint", Random.Range(rndShowUpDelay.x, rndShowUpDelay.y));
    }

    public override void StartAction()
    {
        // With taps disallowed during flight, a repeated StartAction while flying is ignored.
        if (startAction && !canTapWhileFly)
            return;

        // Cancels any pending ComputeDstPoint or scheduled fly-away so that neither fires
        // mid-flight.
        CancelInvoke();

        // A landed butterfly rises and leaves; otherwise the flight is redirected to a random
        // off-screen edge and height.
        if (isLanding)
        {
            MoveFromScreen();
            isLanding = false;
        }
        else
        {
            toPoint.x = Random.Range(-1f, 1f) > 0 ? outOfScreenPoint : -outOfScreenPoint;
            toPoint.y = Random.Range(Singleton<GameController>.Instance.level.buterflyLimmits.x, Singleton<GameController>.Instance.level.buterflyLimmits.y);
            toPoint.z = transform.position.z;

            isToBaterPoint = false;

            isMoving = true;
        }

        base.StartAction();

        if (!canTapWhileFly)
            animal.DisableCollider();
    }

    public override void EndAction()
    {
        base.EndAction();

        // After ending far off screen (beyond 8 units with the default 9), the butterfly is hidden
        // again by a zero y scale.
        if (Mathf.Abs(currentPoint.x) > outOfScreenPoint - 1)
        {
            Vector3 localScale = transform.localScale;
            localScale.y = 0f;
            transform.localScale = localScale;
        }

        currentPoint = toPoint;
        transform.position = currentPoint;

        // On arriving at a perch, it plays the landing animation, schedules StartAction after
        // rndFlyAwayDelay to fly off, and enables tapping.
        if (baterflyPoint != null && isToBaterPoint)
        {
            Invoke("StartAction", Random.Range(rndFlyAwayDelay.x, rndFlyAwayDelay.y));

            myAnimator.SetTrigger("Land");
            isLanding = true;
            animal.EnableCollider();
        }
        else
            PickFirstTarget();
    }

    void ComputeDstPoint()
    {
        // Skipped if the butterfly is already flying, for example after a tap.
        if (startAction)
            return;

        currentPoint.x = Random.Range(-1f, 1f) > 0 ? inOnScreenPoint : -inOnScreenPoint;
        currentPoint.y = Random.Range(Singleton<GameController>.Instance.level.buterflyLimmits.x, Singleton<GameController>.Instance.level.buterflyLimmits.y);
        currentPoint.z = transform.position.z;

        transform.position = toPoint = currentPoint;

        // The started flag is still false here, so StartAction always proceeds; the off-screen
        // target it picks is replaced below.
        StartAction();

        if (baterflyPoint != null)
        {
            isToBaterPoint = true;
            toPoint = baterflyPoint.transform.TransformPoint(Vector3.zero);
            currentPoint.z = toPoint.z;
            
            transform.position = toPoint;
        }
        else
        {
            isToBaterPoint = false;
            // With no perch, the butterfly crosses to the opposite edge.
            toPoint.x = currentPoint.x < 0 ? outOfScreenPoint : -outOfScreenPoint;
            toPoint.y = Random.Range(Singleton<GameController>.Instance.level.buterflyLimmits.x, Singleton<GameController>.Instance.level.buterflyLimmits.y);
        }
        isMoving = true;
    }

    public void MoveFromScreen()
    {
        myAnimator.SetTrigger("Rise");

        toPoint.x = Random.Range(-1f, 1f) > 0 ? outOfScreenPoint : -outOfScreenPoint;
        toPoint.y = Random.Range(Singleton<GameController>.Instance.level.buterflyLimmits.x, Singleton<GameController>.Instance.level.buterflyLimmits.y);
        toPoint.z = transform.position.z;

        isToBaterPoint = false;

        isMoving = true;
    }

    void Update()
    {
        if (isToBaterPoint && baterflyPoint != null)
            toPoint = baterflyPoint.transform.position;

        if (startAction)
        {
            scaleToDirect.isActive = true;

            Vector3 localScale = transform.localScale;

            localScale.y += 0.1f;
            if (localScale.y > 1f)
                localScale.y = 1f;

            transform.localScale = localScale;

            flyUpDownPeriod += flySpeed * Time.deltaTime;

            // Every 120 frames a new bobbing amplitude target is picked, and the current amplitude
            // eases toward it by 1% per frame.
            if (++tiks % 120 == 0) 
                rndNextFlyUpSize = Random.Range(rndNextFlyUpRange.x, rndNextFlyUpRange.y);

            flyUpDownSize = Mathf.Lerp(flyUpDownSize, rndNextFlyUpSize, 0.01f);

            // The x bob runs at 0.75 of the y frequency, tracing a looping path. The offset is
            // applied only to the transform, so currentPoint remains the un-bobbed track.
            float dy = flyUpDownSize * Mathf.Sin(flyUpDownPeriod);
            float dx = flyUpDownSize * Mathf.Sin(flyUpDownPeriod * 0.75f);
            Vector3 newPos = currentPoint;
            newPos.y += dy;
            newPos.x += dx;
            transform.position = newPos;

            Vector3 direct = toPoint - transform.position;
            direct.Normalize();

            if (isMoving)
            {
                isLanding = false;
                speed = Mathf.Lerp(speed, maxSpeed, 0.1f);
                // Speed eases 10% per frame toward maxSpeed, and the step is frame-rate scaled:
                // 0.01 units per frame at 60 fps.
                currentPoint += direct * speed * Time.deltaTime * 60;
            }
            else
            {
                // On arrival, currentPoint closes 30% of the gap each frame and speed decays 25%
                // per frame; EndAction runs once speed drops below 1% of maxSpeed.
                currentPoint = Vector3.Lerp(currentPoint, toPoint, 0.3f);
                speed = Mathf.Lerp(speed, 0, 0.25f);
                if (speed < maxSpeed * 0.01f)
                    EndAction();
            }
            currentPoint.z = transform.position.z;

            Vector2 distanceVector = toPoint - currentPoint;
            // Travel stops on overshoot (target behind the direction of travel) or within 0.055
            // units; distanceVector is a Vector2, so depth is ignored.
            if (Vector3.Dot(direct, toPoint - currentPoint) < 0f || distanceVector.magnitude < 0.055f)
                if (isMoving)
                    isMoving = false;

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, 0.2f);
        }
        else if (isToBaterPoint && baterflyPoint != null)
        {
            // While perched, it follows the perch, turns to the perch angle with direction scaling
            // off, and flies away once the perch's linked animal leaves idle.
            transform.position = toPoint;
            scaleToDirect.isActive = false;
            Quaternion qToTmp = Quaternion.Euler(new Vector3(0f, 0f, baterflyPoint.angle));
            transform.rotation = Quaternion.Slerp(transform.rotation, qToTmp, 0.2f);

            if(baterflyPoint.scaredAnimal != null && !baterflyPoint.scaredAnimal.IsIdleRunning())
                StartAction();
        }
    }
}
