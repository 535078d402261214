using UnityEngine;

// The loading screen's crawler: once started it crawls to the right over crawlDistance and
// starts again from where it began; speedUpFactor speeds it up.
public class Worm : MonoBehaviour
{
    public float speedUpFactor = 1f;

    [SerializeField]
    private float speed = 0.5f;

    [SerializeField]
    private float crawlDistance = 6f;

    private bool isCrawling;
    private Vector3 startPos;

    void Awake()
    {
        startPos = transform.position;
    }

    public void StartAction()
    {
        isCrawling = true;
    }

    void Update()
    {
        if (!isCrawling)
            return;

        Vector3 pos = transform.position;
        pos.x += speed * speedUpFactor * Time.deltaTime;
        if (pos.x > startPos.x + crawlDistance)
            pos.x = startPos.x;
        transform.position = pos;
    }
}
