/*
 * Turns a list of control points into a sampled path on a horizontal plane and moves a GameObject
 * along it by a normalized progress value. Setup must run first: it passes the points' x and z
 * coordinates and the target's forward direction to CubicSpline.FitGeometric, stores each returned
 * sample with its position, facing and fraction of total length, and returns that length.
 * UpdateTarget then finds the two samples around a progress value and blends position and rotation
 * between them.
 */
using UnityEngine;
using System.Linq;

public class CubicSplineWalker
{
    /// <summary>
    /// One sample of the fitted path; progress is the sample's distance divided by the total
    /// length, so it rises from 0 at the first sample to 1 at the last.
    /// </summary>
    private class SplinePoint
    {
        public float progress;
        public float distance;
        public Vector3 location;
        public Quaternion rotation;
    }

    private SplinePoint[] splinePoints;

    /// <summary>
    /// Fits a cubic spline to a series of points.
    /// Returns spline distance.
    /// </summary>
    public float Setup(GameObject target, Vector3[] controlPoints, int splineLength = 0)
    {
        if (controlPoints.Length < 2)
            return 0f;

        // By default the path gets four samples per control point, so 5 control points give 20.
        if (splineLength == 0)
            splineLength = controlPoints.Length * 4;

        // compute x and z coordinates of the key points
        Vector3 xdir = target.gameObject.transform.forward;
        float[] controlX = controlPoints.Select(p => p.x).ToArray();
        float[] controlZ = controlPoints.Select(p => p.z).ToArray();

        float[] X, Z;
        CubicSpline.FitGeometric(controlX, controlZ, splineLength, out X, out Z, xdir.x, xdir.z);

        splinePoints = new SplinePoint[X.Length];
        float distance = 0;

        for (int i = 0; i < X.Length; i++)
        {
            var splinePoint = new SplinePoint();
            splinePoints[i] = splinePoint;

            splinePoint.progress = 0f;
            splinePoint.distance = distance;
            splinePoint.rotation = Quaternion.identity;

            // set up position
            splinePoint.location = new Vector3(X[i], controlPoints[0].y, Z[i]);

            if (i < splinePoints.Length - 1)
            {
                var p1 = splinePoints[i].location;
                var p2 = new Vector3(X[i + 1], controlPoints[0].y, Z[i + 1]);
                var dir = (p2 - p1).normalized;
                // Each sample faces the next one, and the last sample copies the facing of the one
                // before it.
                splinePoint.rotation = Quaternion.LookRotation(dir);

                distance += Vector3.Distance(p1, p2);
            } else
            {
                // last point
                splinePoint.rotation = splinePoints[i - 1].rotation;
            }
        }

        // When the path has no length, every progress stays at 0. Example: cumulative distances 0,
        // 2, 5, 10 give progress 0, 0.2, 0.5, 1.
        if (distance > 0f)
        {
            for (int i = 0; i < splinePoints.Length; i++)
            {
                var p = splinePoints[i];
                if (i < splinePoints.Length - 1)
                {
                    p.progress = p.distance / distance;
                }
                else
                {
                    p.progress = 1f;
                }
            }
        }
        return distance;
    }

    public void UpdateTarget(GameObject target, float progress)
    {
        if (splinePoints == null || splinePoints.Length == 0)
            return;

        progress = Mathf.Clamp01(progress);

        int fromIndex = 0;
        SplinePoint fromPoint = splinePoints[fromIndex];

        // Finds the last sample whose progress is not above the requested value. With the example
        // above and a request of 0.35, fromIndex ends at 1 and localProgress is (0.35 - 0.2) / 0.3
        // = 0.5.
        for (int i = 1; i < splinePoints.Length; i++)
        {
            SplinePoint p = splinePoints[i];
            if (progress < p.progress)
                break;

            fromIndex = i;
            fromPoint = p;
        }

        if (fromIndex < splinePoints.Length - 1)
        {
            SplinePoint toPoint = splinePoints[fromIndex + 1];
            float localProgress = Mathf.InverseLerp(fromPoint.progress, toPoint.progress, progress);

            target.transform.position = Vector3.Lerp(fromPoint.location, toPoint.location, localProgress);
            target.transform.rotation = Quaternion.Lerp(fromPoint.rotation, toPoint.rotation, localProgress);
        }
        else
        {
            // last
            target.transform.position = fromPoint.location;
            target.transform.rotation = fromPoint.rotation;
        }
    }

}
