using UnityEngine;

// While active, turns the object to face the way it moves: the x scale takes the sign of its
// x movement since the last frame.
public class ScaleToDirection : MonoBehaviour
{
    public bool isActive;

    private float prevX;

    void Start()
    {
        prevX = transform.position.x;
    }

    void LateUpdate()
    {
        float x = transform.position.x;
        if (isActive && x != prevX)
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(x - prevX);
            transform.localScale = scale;
        }
        prevX = x;
    }
}
