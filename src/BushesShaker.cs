using UnityEngine;

// A bush beside a chicken: it joins its chicken's bushes and wobbles when the chicken shakes
// it: a rotation that dies away over shakeDuration, as wide as the power.
public class BushesShaker : MonoBehaviour
{
    [SerializeField]
    private CheckenLegs chicken;

    [SerializeField]
    private float maxAngle = 10f;

    [SerializeField]
    private float frequency = 25f;

    [SerializeField]
    private float shakeDuration = 0.8f;

    private float power;
    private float time;
    private Quaternion baseRotation;

    void Start()
    {
        baseRotation = transform.localRotation;
        chicken.bushes[this] = this;
    }

    public void Shake(float power)
    {
        this.power = power;
        time = 0f;
    }

    void Update()
    {
        if (power <= 0f)
            return;

        time += Time.deltaTime;
        if (time >= shakeDuration)
        {
            power = 0f;
            transform.localRotation = baseRotation;
            return;
        }
        float angle = maxAngle * power * (1f - time / shakeDuration);
        transform.localRotation = baseRotation * Quaternion.Euler(0f, 0f, angle * Mathf.Sin(frequency * time));
    }
}
