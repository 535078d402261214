/*
 * Treats the inherited control points as a straight-line path walked at a constant speed. Start
 * turns each point into world space and adds up time as segment length divided by speed. It stores
 * each point's time in pointSort and fills x and y AnimationCurves with the same times. GetPoint
 * takes a time on that scale, not 0..1, and interpolates between the two points around it. The
 * total is left in time, which MoveToPoints uses as its walk duration. isStarted stops the build
 * from running twice, so ForceStart can build the path before Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineCurve : BezierCurve
{
    public float time
    {
        get;
        protected set;
    }

    [SerializeField]
    AnimationCurve xCurve;

    [SerializeField]
    AnimationCurve yCurve;

    bool isStarted = false;

    public float speed = 0.01f;

    private class PosInfo
    {
        public Vector3 pos;
        public float time;

        public PosInfo(float time, Vector3 pos)
        {
            this.pos = pos;
            this.time = time;
        }
    }

    List<PosInfo> pointSort = new List<PosInfo>();

    void Start()
    {
        if (isStarted)
        {
            return;
        }
        isStarted = true;


        xCurve = new AnimationCurve();
        yCurve = new AnimationCurve();

        time = 0;
        Vector3 prevP = transform.TransformPoint(points[0]);
        // pointSort keeps local positions, which GetPoint transforms; the AnimationCurves store
        // world positions.
        pointSort.Add(new PosInfo(time, points[0]));
        xCurve.AddKey(time, prevP.x);
        yCurve.AddKey(time, prevP.y);

        for (int i = 1; i < points.Length; i++)
        {
            Vector3 prev = prevP;
            prevP = transform.TransformPoint(points[i]);
            float dist = (prevP - prev).magnitude;
            // Two points 2 units apart at speed 0.01 add 200 to the time.
            time += dist / speed;
            xCurve.AddKey(time, prevP.x);
            yCurve.AddKey(time, prevP.y);

            pointSort.Add(new PosInfo(time, points[i]));
        }

    }

    public  void ForceStart()
    {
        Start();
    }

    public int CurveCount
    {
        get
        {
            // Integer division, so 7 points give 2 and 6 points give 1.
            return (points.Length - 1) / 3;
        }
    }

    public override Vector3 GetPoint(float t)
    {
        Vector3 prev, next;

        prev = new Vector3();
        next = new Vector3();
        float prevT = 0;
        float nextT = 0;

        // prev becomes the last point whose time is at or before t, and next the first point after
        // it. A negative t stops at point 0 with both times 0.
        for (int i = 0; i < pointSort.Count; i++)
        {
            var point = pointSort[i];
            if (point.time > t)
            {
                next = point.pos;
                nextT = point.time;
                break;
            }

            prev = point.pos;
            prevT = point.time;
        }

        float delta = (nextT - prevT);
        // This case returns the point reached directly, for example the first point when t is
        // below zero.
        if (delta == 0){
            t = 0;
        
            return transform.TransformPoint(next);
        }
        else
        {
            // With prevT 100, nextT 200 and t 150, the blend factor is 0.5.
            t = (t - prevT) / (nextT - prevT);

            return Vector3.Lerp(
                transform.TransformPoint(prev),
                transform.TransformPoint(next),
                t
                );
        }


    }


    public override Vector3 GetVelocity(float t)
    {
        // A forward difference over 0.01 of the curve time; z is always 0.
        return new Vector3(xCurve.Evaluate(t + 0.01f) - xCurve.Evaluate(t), yCurve.Evaluate(t + 0.01f) - yCurve.Evaluate(t), 0) / 0.01f;
    }
}
