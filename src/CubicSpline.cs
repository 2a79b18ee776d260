using System;
using System.Collections.Generic;

/// <summary>
/// Cubic spline fitting for paths on the ground.
/// </summary>
public static class CubicSpline
{
	/// <summary>
	/// Fits a curve through the points (x[i], z[i]) parameterized by the distance between them
	/// (chord length), leaving the first point in the direction (firstDx, firstDz) (none when
	/// zero) and ending straight, and samples it at n points evenly spaced along the parameter,
	/// from the first point to the last. Points repeating the one before them are skipped.
	/// </summary>
	public static void FitGeometric(float[] x, float[] z, int n, out float[] xs, out float[] zs, float firstDx = 0f, float firstDz = 0f)
	{
		List<double> px = new List<double>();
		List<double> pz = new List<double>();
		for (int i = 0; i < x.Length && i < z.Length; i++)
		{
			if (px.Count == 0 || px[px.Count - 1] != x[i] || pz[pz.Count - 1] != z[i])
			{
				px.Add(x[i]);
				pz.Add(z[i]);
			}
		}

		n = Math.Max(n, 2);
		xs = new float[n];
		zs = new float[n];
		if (px.Count < 2)
		{
			for (int i = 0; i < n; i++)
			{
				xs[i] = px.Count > 0 ? (float)px[0] : 0f;
				zs[i] = pz.Count > 0 ? (float)pz[0] : 0f;
			}
			return;
		}

		int count = px.Count;
		double[] t = new double[count];
		for (int i = 1; i < count; i++)
		{
			double dx = px[i] - px[i - 1];
			double dz = pz[i] - pz[i - 1];
			t[i] = t[i - 1] + Math.Sqrt(dx * dx + dz * dz);
		}

		double length = Math.Sqrt((double)firstDx * firstDx + (double)firstDz * firstDz);
		bool clamped = length > 0.0;
		double[] mx = SecondDerivatives(t, px, clamped, clamped ? firstDx / length : 0.0);
		double[] mz = SecondDerivatives(t, pz, clamped, clamped ? firstDz / length : 0.0);

		double total = t[count - 1];
		int segment = 0;
		for (int i = 0; i < n; i++)
		{
			double s = total * i / (n - 1);
			while (segment < count - 2 && s > t[segment + 1])
			{
				segment++;
			}
			xs[i] = (float)Evaluate(t, px, mx, segment, s);
			zs[i] = (float)Evaluate(t, pz, mz, segment, s);
		}
	}

	/// <summary>
	/// The second derivatives at the knots: a given first slope at the start (or none), none at
	/// the end. Solved as a tridiagonal system.
	/// </summary>
	private static double[] SecondDerivatives(double[] t, List<double> y, bool clamped, double startSlope)
	{
		int count = y.Count;
		double[] a = new double[count];
		double[] b = new double[count];
		double[] c = new double[count];
		double[] d = new double[count];

		double h0 = t[1] - t[0];
		if (clamped)
		{
			b[0] = 2.0 * h0;
			c[0] = h0;
			d[0] = 6.0 * ((y[1] - y[0]) / h0 - startSlope);
		}
		else
		{
			b[0] = 1.0;
		}
		for (int i = 1; i < count - 1; i++)
		{
			double hPrev = t[i] - t[i - 1];
			double h = t[i + 1] - t[i];
			a[i] = hPrev;
			b[i] = 2.0 * (hPrev + h);
			c[i] = h;
			d[i] = 6.0 * ((y[i + 1] - y[i]) / h - (y[i] - y[i - 1]) / hPrev);
		}
		b[count - 1] = 1.0;

		for (int i = 1; i < count; i++)
		{
			double w = a[i] / b[i - 1];
			b[i] -= w * c[i - 1];
			d[i] -= w * d[i - 1];
		}
		double[] m = new double[count];
		m[count - 1] = d[count - 1] / b[count - 1];
		for (int i = count - 2; i >= 0; i--)
		{
			m[i] = (d[i] - c[i] * m[i + 1]) / b[i];
		}
		return m;
	}

	private static double Evaluate(double[] t, List<double> y, double[] m, int i, double s)
	{
		double h = t[i + 1] - t[i];
		double left = t[i + 1] - s;
		double right = s - t[i];
		return m[i] * left * left * left / (6.0 * h)
			+ m[i + 1] * right * right * right / (6.0 * h)
			+ (y[i] / h - m[i] * h / 6.0) * left
			+ (y[i + 1] / h - m[i + 1] * h / 6.0) * right;
	}
}
