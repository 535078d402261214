/*
 * Keeps an object at its local origin and gives it a short knock when JerkUp is called. JerkUp
 * sets a linear push away from the hooked position plus a random spin, both scaled down as hits
 * accumulate. Update decays both by areaDensity each frame and eases position and rotation back to
 * identity. Hits are ignored for the first beginFreezeDelay seconds after Awake, and OnEnable
 * resets the impulse and hit weight.
 */
using UnityEngine;

public class BuildedPuzzleHolder : MonoBehaviour
{
    bool isFreeze;
    Vector3 jerk;
    float angularV;

    [SerializeField]
    float jerkPower = 3f;

    [SerializeField]
    float angularJerkPower = 25f;

    [SerializeField]
    float areaDensity = 0.9f;

    float beginFreezeDelay = 3f;

    void Awake()
    {
        isFreeze = true;
        Invoke("UnFreeze", beginFreezeDelay);

    }

    void UnFreeze()
    {
        isFreeze = false;
    }

    void OnEnable()
    {
        jerk = Vector3.zero;
        angularV = 0;
        weight = 1f;

        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    float weight = 1f;
    void Update()
    {
        jerk = jerk * areaDensity;
        transform.localPosition += jerk * Time.deltaTime;
        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, 0.15f);

        angularV = angularV * areaDensity;
        transform.Rotate(new Vector3(0, 0, angularV));
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, 0.15f);
    }

    internal void JerkUp(Vector3 hookedPos, int sceneID, float power = 1)
    {
        if (isFreeze) return;

        weight++;

        int total = Singleton<PlayerInfo>.Instance.PuzzlesForLevel(sceneID);
        // A level with no puzzles counts as one, so the division below cannot be by zero.
        if (total == 0)
        {
            total = 1;
        }
        // The first hit raises weight to 2, so with total 5 the scale is 0.1 + 3/5 = 0.7. Once
        // weight reaches total, the scale stays at the 0.1 floor.
        float normWeight = 0.1f + Mathf.Max(0f, total - weight) / (total);

        Vector2 direction = ((Vector2)hookedPos).normalized;
        jerk = new Vector3(-jerkPower * direction.x, -jerkPower * direction.y, 0) * power;
        jerk *= normWeight;
        angularV = UnityEngine.Random.Range(-1f, 1f) * angularJerkPower;
        angularV *= normWeight;
    }

}
