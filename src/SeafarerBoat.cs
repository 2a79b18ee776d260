/*
 * Drives a boat that animates out and back in, notifying static OnBoatAnim listeners each time a
 * move starts. While a move plays, the front wake shows. OnAnimationComplete then shows the back
 * wake and enables the collider only when the boat is in. Instance points at the latest started
 * boat and is cleared on destroy.
 */
using UnityEngine;

public class SeafarerBoat : MonoBehaviour
{
	public delegate void SeafarerBoatAnimHandler(bool boatLeaving);

	public static SeafarerBoat Instance;

	public bool IsOut;

	public GameObject WakeFront;

	public GameObject WakeBack;

	public static event SeafarerBoatAnimHandler OnBoatAnim;

	public static void SeafarerBoatAnimStarted(bool boatLeaving)
	{
		if (SeafarerBoat.OnBoatAnim != null)
		{
			SeafarerBoat.OnBoatAnim(boatLeaving);
		}
	}

	private void Start()
	{
		Instance = this;

		WakeFront.SetActive(false);

		_renderer = GetComponent<Renderer>();
		_anim = GetComponent<Animation>();

		_collider = GetComponent<Collider>();
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void Update()
	{
		// These values go to the shared material, so every renderer using that material gets the
		// same fade and push each frame.
		_renderer.sharedMaterial.SetFloat("_ZPush", 128f);

		_renderer.sharedMaterial.SetVector("_Tint", new Vector4(1.0f, 1.0f, 1.0f, Fade));
	}

	public void PlayOutAnimation()
	{
		// The first call always plays, so the initial state can be set even when IsOut already
		// matches.
		if (IsOut && !_first)
		{ return; }

		_anim.Play("boat_out");
		SeafarerBoatAnimStarted(true);
		IsOut = true;
		_first = false;
		WakeFront.SetActive(true);
		WakeBack.SetActive(false);
		if (_collider != null)
		{ _collider.enabled = false; }
	}

	public void PlayInAnimation()
	{
		if (!IsOut && !_first)
		{ return; }

		_anim.Play("boat_in");
		SeafarerBoatAnimStarted(false);
		IsOut = false;
		_first = false;
		WakeFront.SetActive(true);
		WakeBack.SetActive(false);
		if (_collider != null)
		{ _collider.enabled = false; }
	}

	public void FinishAnim()
	{
		foreach (AnimationState state in _anim)
		{ state.normalizedTime = 1.0f; }
	}

	public void OnAnimationComplete()
	{
		WakeFront.SetActive(false);
		WakeBack.SetActive(!IsOut);

		if (_collider != null)
		{ _collider.enabled = !IsOut; }
	}

	public float Fade = 1.0f;

	private bool _first = true;
	private Renderer _renderer;
	private Animation _anim;
	private Collider _collider;
}
