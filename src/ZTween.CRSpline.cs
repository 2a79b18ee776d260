using UnityEngine;

public partial class ZTween
{
	/// <summary>
	/// A Catmull-Rom spline through pts[1] .. pts[n-2]; pts[0] and pts[n-1] are control points
	/// that only shape the ends. Interp(0) is pts[1], Interp(1) is pts[n-2].
	/// </summary>
	public class CRSpline
	{
		public Vector3[] pts;

		public CRSpline(params Vector3[] pts)
		{
			this.pts = pts;
		}

		/// <summary>
		/// The point at t (0 to 1) along the spline; the sections between the points get equal
		/// shares of t.
		/// </summary>
		public Vector3 Interp(float t)
		{
			int numSections = pts.Length - 3;
			int currPt = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
			float u = t * (float)numSections - (float)currPt;

			Vector3 a = pts[currPt];
			Vector3 b = pts[currPt + 1];
			Vector3 c = pts[currPt + 2];
			Vector3 d = pts[currPt + 3];

			return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
				+ (2f * a - 5f * b + 4f * c - d) * (u * u)
				+ (-a + c) * u
				+ 2f * b);
		}
	}
}
