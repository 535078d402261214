/*
 * Sways an object like a leaf in wind. Each frame a sine of elapsed time stretches the x scale
 * around its starting size and adds to a running z rotation, which is clamped within 45 degrees of
 * the starting z angle, while x and y angles are set to zero. Wind strength eases toward a random
 * target between 0.2 and 1.5 times the starting value.
 */
using UnityEngine;

public class LeafsAnim : MonoBehaviour 
{
    Vector3 fixAngle;

    float windDirection = 1;

    protected float nextWindPower;

    [SerializeField]
    protected float rotateRange = 30;

    [SerializeField]
    protected float windPower = 0.1f;

    [SerializeField]
    protected float scalePower = 3f;

    float rotation;
    float tmpWindPower;

    void Awake()
    {
        tmpWindPower = windPower;
        nextWindPower = windPower;

        fixAngle = transform.rotation.eulerAngles;

        // A random start phase keeps separate leaves out of step with each other.
        time = UnityEngine.Random.Range(0f, 360f);

        tmpScale = transform.localScale;
    }

    Vector3 tmpScale;

    float time = 0;
	void Update () 
    {
        time += Time.deltaTime;
        float power = Mathf.Sin(time);
        float dx = windPower * power;
        // With scalePower 3 and a sine of -1, an x scale of 1 becomes 1 - 3 = -2, which flips the
        // object.
        Vector3 scale = new Vector3(tmpScale.x + tmpScale.x * power * scalePower, tmpScale.y, tmpScale.z);

        transform.localScale = scale;


        // The integer range excludes 50, so a new wind target is picked with a chance of 1 in 50
        // per frame.
        if (UnityEngine.Random.Range(0, 50) == 0)
        {
            nextWindPower = UnityEngine.Random.Range(tmpWindPower * 0.2f, tmpWindPower * 1.5f);
        }

        windPower = Mathf.Lerp(windPower, nextWindPower, 0.05f);

        rotation += dx * windDirection;

        Vector3 angle = fixAngle;
        angle.z += rotation;
        angle.z = Mathf.Clamp(angle.z, fixAngle.z - 45, fixAngle.z + 45);

        angle.x = angle.y = 0;

        transform.rotation = Quaternion.Euler(angle);
	}
}
