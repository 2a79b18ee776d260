using UnityEngine;

/// <summary>
/// Utility class for creating cubic Hermite splines. Creates a piecewise cubic 
/// Bezier curve between two endpoints, each with its own position, tangent direction 
/// and tangent magnitude. <see cref="LerpPosition"/> and <see cref="LerpTransform"/> 
/// return points across the curve using normalized position. 
/// 
/// This class supports piecewise linear approximations (PLA) of its internal curve 
/// for calculating the approximate arc length.
/// </summary>
public class HermiteCurve
{
	// Start and end points P0 and P1.
	private Vector3 _p0;
	private Vector3 _p1;

	// Tangent vectors using direction of r and magnitude of m0 / m1, respectively.
	private Vector3 _m0;
	private Vector3 _m1;

	// Start and end rotations r0 and r1.
	private Quaternion _r0;
	private Quaternion _r1;

	// Distance to move for each sub segment of a PLA, in meters.
	private const float LINEAR_DISTANCE_PER_SAMPLE = 25f;

	// Count of samples and size of each sample's interpolation step.
	private int _numArcLengthSamples;
  	private float _arcLengthSampleStep;

	// Piecewise linear approximation.
	private float[] _arcLengthSamples = null;

	// Normalization lookup table.
	private float[] _normalizers;

	// Arc length of this curve using the PLA.
	private float _arcLength = 0f;

	// Whether normalization has been enabled.
	private bool _isNormalized = false;

	// Running caching for an open range into _arcLengthSamples for normalizing lerp operations.
	private int _cachedBucket = 0;
	private float _cachedLowerBound = 0f;

	/// <summary>
	/// Hermite curve constructor using transform position, rotation and scale.
	/// Scale is proxy for tangent magnitude using the x value.
	/// </summary>
	/// <param name='tr0'>Tr0 start transform.</param>
	/// <param name='tr1'>Tr1 end transform.</param>
	public HermiteCurve(Transform tr0, Transform tr1) : this(tr0.position, tr0.rotation, tr0.localScale.x, tr1.position, tr1.rotation, tr1.localScale.x)
	{
	}

	/// <summary>
	/// Hermite curve constructor using position and rotation vectors.
	/// </summary>
	/// <param name='p0'>P0 start position.</param>
	/// <param name='p1'>P1 end position.</param>
	/// <param name='r0'>R0 start rotation.</param>
	/// <param name='magnitude0'>M0 start magnitude.</param>
	/// <param name='r1'>R1 end rotation.</param>
	/// <param name='magnitude1'>M1 end magnitude.</param>
	public HermiteCurve(Vector3 p0, Quaternion r0, float magnitude0, Vector3 p1, Quaternion r1, float magnitude1)
	{
		_p0 = p0;
		// Each tangent points along its rotation's forward axis. Its length is the given
		// magnitude, which the Transform constructor takes from localScale.x.
		_m0 = r0 * Vector3.forward * magnitude0;
		_r0 = r0;

		_p1 = p1;
		_m1 = r1 * Vector3.forward * magnitude1;
		_r1 = r1;
	}

	// Read-only accessors of the class's underlying value.
	public Vector3 P0
	{
		get { return _p0; }
	}

	public Vector3 M0
	{
		get { return _m0; }
	}

	public Quaternion R0
	{
		get { return _r0; }
	}

	public Vector3 P1
	{
		get { return _p1; }
	}

	public Vector3 M1
	{
		get { return _m1; }
	}

	public Quaternion R1
	{
		get { return _r1; }
	}

	/// <summary>
	/// Get the approximate arc length determined from the PLA.
	/// </summary>
	/// <value>The approximate arc length.</value>
	public float ApproximateArcLength
	{
		get
		{
			// A zero length means "not built yet", so a curve whose ends coincide rebuilds on
			// every call.
			if (_arcLength == 0f)
			{
				BuildArcLengthSample();
			}
			return _arcLength;
		}
	}

	/// <summary>
	/// Normalizes the curve after its built, meaning that
	/// successive calls to the LerpX methods whose
	/// argument t is in the range of t E {0, 1} are normalized
	/// to represent uniform distances across the curve.
	/// 
	/// This also means that if the distances between 
	/// control points (e.g. <see cref="_p0"/> and <see cref="_p1"/>) 
	/// are highly discrepant, than the density of points along 
	/// the curve's arc will be higher in regions between
	/// closer control points and lower in regions of wider
	/// spacing.
	/// </summary>
	/// <value>whether or not the distribution of points across 
	/// the curve is uniform with respect to the accuracy of the PLA.</value>
	/// <remarks>This is primarily useful for making consistent progress along
	/// a curve over time (e.g. for lerping objects at a steady rate
	/// across a cutscene).
	/// </remarks>
	public bool IsNormalized
	{
		get { return _isNormalized; }
		set
		{
			_isNormalized = value;
			// Turning normalization on builds the sample tables that Normalize relies on.
			if (_isNormalized && _arcLength == 0f)
			{
				BuildArcLengthSample();
			}
		}
	}

	/// <summary>
	/// Calculate a sample of positions for piecewise linear approximation then using
	/// them to calculate a rough estimate of the curve's arc length.
	/// </summary>
	private void BuildArcLengthSample()
	{
		float euclidDist = Vector3.Distance(_p0, _p1);
		// One sample per 25 m of straight-line distance, and at least one; for example a 60 m gap
		// gives 2 samples with a step of 0.5.
		_numArcLengthSamples = Mathf.Max(1, Mathf.FloorToInt(euclidDist / LINEAR_DISTANCE_PER_SAMPLE));
		_arcLengthSampleStep = 1f / _numArcLengthSamples;
		_arcLength = 0f;

		_arcLengthSamples = new float[_numArcLengthSamples];

		// Initial value is p0 to start the summation.
		float t = 0f;
		Vector3 prevSegment = _p0;
		for (int iSample = 0; iSample < _numArcLengthSamples; ++iSample)
		{
			t += _arcLengthSampleStep;
			Vector3 newSegment = LerpPosition(t);

			// Each entry is the chord length of one equal step in t, and together they sum to the
			// approximate arc length.
			_arcLengthSamples[iSample] = Vector3.Distance(prevSegment, newSegment);
			_arcLength += _arcLengthSamples[iSample];
			prevSegment = newSegment;
		}

		BuildNormalizers();
	}

	private void BuildNormalizers()
	{
		_normalizers = new float[_numArcLengthSamples];
		for (int i = 0; i < _numArcLengthSamples; ++i)
		{
			// Each bucket's share of the total length; the shares sum to 1.
			_normalizers[i] = _arcLengthSamples[i] / _arcLength;
		}
	}

	private float Normalize(float t)
	{
		// Reset cache if reset below bound.
		if (t < _cachedLowerBound)
		{
			_cachedLowerBound = 0f;
			_cachedBucket = 0;
		}

		float offset = t - _cachedLowerBound;
		int bucket = _cachedBucket;

		// Search for proper offset
		for (; bucket < _numArcLengthSamples - 1; ++bucket)
		{
			// Inside of range: break for interpolation
			if (offset < _normalizers[bucket])
			{
				break;
			}

			// Outside of range. Shift offset and keep searching.
			_cachedLowerBound += _normalizers[bucket];
			offset -= _normalizers[bucket];
		}

		_cachedBucket = bucket;

		// Maps the fraction of distance back to curve t. For example, with shares 0.25 and 0.75, a
		// t of 0.5 lands in bucket 1 at 0.25/0.75 of its step, giving 0.5 + 0.333 * 0.5 ≈ 0.667.
		t = _arcLengthSampleStep * bucket;
		t += offset / _normalizers[bucket] * _arcLengthSampleStep;

		return t;
	}
	
	/// <summary>
	/// Position on the curve at the parameter <paramref name="t"/>.
	/// </summary>
	/// <param name='t'>Position in [0, 1].</param>
	public Vector3 LerpPosition(float t)
	{
		// Pre-calculate t^2 and t^3.
		float t2 = t * t;
		float t3 = t2 * t;

		// Calculate polynomial weights.
		float twoT3 = 2f * t3;
    	float threeT2 = 3f * t2;
		// These are the standard cubic Hermite basis functions. At t = 0 only h0 is 1, and at t =
		// 1 only h2 is 1, so the curve starts at P0 and ends at P1.
		float h0 = twoT3 - threeT2 + 1f;
		float h1 = t3 - 2f * t2 + t;
		float h2 = threeT2 - twoT3;
		float h3 = t3 - t2;

		// Find resultant position using the M values as weights.
		Vector3 pos = _p0 * h0 + _m0 * h1 + _p1 * h2 + _m1 * h3;
		return pos;
	}

    /// <param name='t'>Normalized position in [0, 1].</param>
    public Vector3 LerpTangent(float t)
	{
        float t2 = t * t;

        float sixT2 = 6f * t2;
        float threeT2 = 3f * t2;
        // These are the derivatives of the LerpPosition weights, so this tangent is taken at raw
        // t, with no normalization.
        float h0 = sixT2 - 6f * t;
        float h1 = threeT2 - 4f * t + 1f;
        float h2 = 6f * t - sixT2;
        float h3 = threeT2  - 2f * t;

        Vector3 tang = _p0 * h0 + _m0 * h1 + _p1 * h2 + _m1 * h3;
		return tang;
	}

	/// <summary>
	/// Modify the <paramref name="transform"/> by linearly interpolating its position 
	/// and optionally interpolating 
	/// its rotation to follow this curve's direction at the specific 
	/// parameter <paramref name="t"/>.
	/// </summary>
	/// <param name='t'>Normalized position in [0, 1].</param>
	/// <param name='rotationMask'>Value that is 0 on dimension/degree of freedom
	/// that should not be modified (e.g. y (0,1,0) on progressive lerps for 
	/// upright objects.</param> 
	public void LerpTransform(float t, Transform transform, Vector3 rotationMask, bool includeRotation = true)
	{
		// If normalized then adjust.
		if (_isNormalized && t >= 0f && t < 1f)
		{
			t = Normalize(t);
		}

		// Pre-calculate t^2 and t^3.
		float t2 = t * t;
		float t3 = t2 * t;

		// Calculate polynomial weights.
		float twoT3 = 2f * t3;
        float threeT2 = 3f * t2;
		float h0 = twoT3 - threeT2 + 1f;
		float h1 = t3 - 2f * t2 + t;
		float h2 = threeT2 - twoT3;
		float h3 = t3 - t2;

		// Find resultant position using the M values as weights. 
		transform.position = _p0 * h0 + _m0 * h1 + _p1 * h2 + _m1 * h3;

		// If enabled, tangentize the resultant position and orient the transform to face this direction.
		if (includeRotation)
		{
			// Apply first derivative of previously/currently-calculated polynomial to tangentize.
			float sixT2 = 6f * t2;
        	float sixT = 6f * t;
			h0 = sixT2 - sixT;
			h1 = threeT2 - 4f * t + 1f;
			h2 = sixT - sixT2;
			h3 = threeT2  - 2f * t;

			// Set rotation to tangent magnitude and multiple by mask for constrained vector rotations.
			Vector3 rotation = _p0 * h0 + _m0 * h1 + _p1 * h2 + _m1 * h3;
			// The mask zeroes the chosen components before LookRotation; for example (1,0,1) keeps
			// the facing level.
			rotation.Scale(rotationMask);
			transform.rotation = Quaternion.LookRotation(rotation.normalized);
		}
	}
}
