using UnityEngine;

// A chain of cubic Bezier segments: with 3n+1 points, n segments, each sharing its end point
// with the next. The points are local; GetPoint and GetVelocity answer in world space over 0..1.
public class BezierCurve : MonoBehaviour
{
    public Vector3[] points;

    public virtual Vector3 GetPoint(float t)
    {
        int i = Segment(ref t);
        float u = 1f - t;
        return transform.TransformPoint(
            u * u * u * points[i] +
            3f * u * u * t * points[i + 1] +
            3f * u * t * t * points[i + 2] +
            t * t * t * points[i + 3]);
    }

    public virtual Vector3 GetVelocity(float t)
    {
        int i = Segment(ref t);
        float u = 1f - t;
        Vector3 d =
            3f * u * u * (points[i + 1] - points[i]) +
            6f * u * t * (points[i + 2] - points[i + 1]) +
            3f * t * t * (points[i + 3] - points[i + 2]);
        return transform.TransformPoint(d) - transform.position;
    }

    public Vector3 GetKeyFrameInScreenCoord(int i)
    {
        return transform.TransformPoint(points[i]);
    }

    public void SetKeyFrameFromScreenCoord(int i, Vector3 worldPos)
    {
        points[i] = transform.InverseTransformPoint(worldPos);
    }

    // Turns t over the whole curve into the index of the segment's first point and t within it.
    int Segment(ref float t)
    {
        int count = (points.Length - 1) / 3;
        if (t >= 1f)
        {
            t = 1f;
            return (count - 1) * 3;
        }
        t = Mathf.Clamp01(t) * count;
        int i = (int)t;
        t -= i;
        return i * 3;
    }
}
