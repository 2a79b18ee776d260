/*
 * Drives a local position, rotation or scale axis with a sine wave, optionally chained to other
 * controllers by adding or multiplying their waves. Update advances the per-axis time and marks
 * the cached value dirty. LateUpdate, which runs after every Update, computes the value once and
 * writes it to the chosen axes, leaving the other axes untouched.
 */
using System;
using UnityEngine;

public class SineController : MonoBehaviour
{
	public SineController AddReference;
	public SineController MulReference;

	public SineController.ControllerType controllerType = SineController.ControllerType.NONE;
	public Vector2 MinMaxValues;
	public Vector2 MinMaxFrequencyHz;
	public Vector2 MinMaxTimeOffsetSeconds;
	public bool AxisX;
	public bool AxisY;
	public bool AxisZ;
	private float amplitude;
	private Vector3 frequencyHz;
	private Vector3 frequencyLerp;
	private Vector3 time;
	private float valueOffset;
	private bool dirty = true;
	private Vector3 val;

	/// <summary>
	/// The value is cached until the next Update, so reading several axes, or several controllers
	/// reading this one as a reference, computes it once per frame.
	/// </summary>
	private Vector3 Value
	{
		get
		{
			if (!dirty)
			{ return val; }

			dirty = false;

			val.x = valueOffset + amplitude * Mathf.Sin(2.0f * Mathf.PI * time.x * frequencyHz.x);
			val.y = valueOffset + amplitude * Mathf.Sin(2.0f * Mathf.PI * time.y * frequencyHz.y);
			val.z = valueOffset + amplitude * Mathf.Sin(2.0f * Mathf.PI * time.z * frequencyHz.z);

			if (AddReference != null)
			{ val += AddReference.Value; }

			if (MulReference != null)
			{
				val.x *= MulReference.Value.x;
				val.y *= MulReference.Value.y;
				val.z *= MulReference.Value.z;
			}

			return val;
		}
	}

	private void Start()
	{
		time.x = UnityEngine.Random.Range(MinMaxTimeOffsetSeconds.x, MinMaxTimeOffsetSeconds.y);
		time.y = UnityEngine.Random.Range(MinMaxTimeOffsetSeconds.x, MinMaxTimeOffsetSeconds.y);
		time.z = UnityEngine.Random.Range(MinMaxTimeOffsetSeconds.x, MinMaxTimeOffsetSeconds.y);

		// Each axis gets a fixed random point between the frequency limits, so the axes drift
		// apart while edits to the limits still apply every frame.
		frequencyLerp.x = UnityEngine.Random.Range(0.0f, 1.0f);
		frequencyLerp.y = UnityEngine.Random.Range(0.0f, 1.0f);
		frequencyLerp.z = UnityEngine.Random.Range(0.0f, 1.0f);
	}

	private void Update()
	{
		frequencyHz.x = Mathf.Lerp(MinMaxFrequencyHz.x, MinMaxFrequencyHz.y, frequencyLerp.x);
		frequencyHz.y = Mathf.Lerp(MinMaxFrequencyHz.x, MinMaxFrequencyHz.y, frequencyLerp.y);
		frequencyHz.z = Mathf.Lerp(MinMaxFrequencyHz.x, MinMaxFrequencyHz.y, frequencyLerp.z);

		// Values swing between the two limits: for example, 2 and 6 give an offset of 4 and an
		// amplitude of 2.
		valueOffset = (MinMaxValues.y + MinMaxValues.x)*0.5f;
		amplitude = (MinMaxValues.y - MinMaxValues.x)*0.5f;

		time += (Vector3.one*Time.deltaTime);

		// Time is wrapped to one period to keep it small; at 2 Hz the period is 0.5 seconds, so
		// 0.7 becomes 0.2. A zero frequency skips the wrap.
		if (frequencyHz.x > 0.0f)
		{
			float loopTime = 1.0f/frequencyHz.x;
			while(time.x > loopTime)
			{ time.x -= loopTime; }
		}

		if (frequencyHz.y > 0.0f)
		{
			float loopTime = 1.0f/frequencyHz.y;
			while(time.y > loopTime)
			{ time.y -= loopTime; }
		}

		if (frequencyHz.z > 0.0f)
		{
			float loopTime = 1.0f/frequencyHz.z;
			while(time.z > loopTime)
			{ time.z -= loopTime; }
		}

		dirty = true;
	}

	private void LateUpdate()
	{
		Vector3 val;

		switch(controllerType)
		{
		case SineController.ControllerType.TRANSLATION:	val = transform.localPosition; break;
		case SineController.ControllerType.ROTATION:	val = transform.localEulerAngles; break;
		case SineController.ControllerType.SCALE:		val = transform.localScale; break;
		default:										return;
		}

		if (AxisX)
		{ val.x = Value.x; }

		if (AxisY)
		{ val.y = Value.y; }

		if (AxisZ)
		{ val.z = Value.z; }

		switch(controllerType)
		{
		case SineController.ControllerType.TRANSLATION:	transform.localPosition = val; break;
		case SineController.ControllerType.ROTATION:	transform.localEulerAngles = val; break;
		case SineController.ControllerType.SCALE:		transform.localScale = val; break;
		}
	}

	public enum ControllerType
	{
		TRANSLATION,
		ROTATION,
		SCALE,
		NONE
	}
}
