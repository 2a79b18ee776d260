/*
 * Shows a list of slide objects one after another between the base class's in and out transitions,
 * starting each slide's audio as the slide appears. With a FadeGroup, each slide fades in from a
 * cover, holds for its duration and fades back out, and a click cannot skip it. Without one, each
 * slide waits for its duration or a click, and a slide not marked auto-continue shows
 * ContinueObject until clicked. At the end the sequence hides every slide, raises Finished and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

public class FirstTimeIntroSlideSequence : FirstTimeIntroSequence
{
	public GameObject[] IntroObjects;
	public float[] IntroDurations;
	public bool[] IntroAutoContinue;
	public GameObject ContinueObject;
	public FadeGroup fg;

	protected override void Awake()
	{
		// With a FadeGroup, all slides start hidden and Start reveals them one at a time.
		if(fg != null)
		{
			foreach(GameObject g in IntroObjects)
			{
				g.SetActive(false);
			}	
		}
		base.Awake();
	}

	private IEnumerator Start()
	{
		// start up the first portion of the transition in
		yield return StartCoroutine(TransitionIn());

		float _alpha = 1;
		if(fg != null)
			fg.Alpha = _alpha;

		// Only slides that have both an object and a duration are shown.
		int count = Mathf.Min( IntroObjects.Length, IntroDurations.Length );

		float fadeSeconds = fg != null ? 0.5f : 0;
		GameObject current = null;
		for(int i = 0; i < count; i++)
		{
			// lets deactivate the previous object
			if(current != null)
			{
				if(fg != null)
				{
					current.SetActive(false);
				}
				else
				{
					// Without a FadeGroup the previous slide stays active, and its Animation, if
					// it has one, plays instead.
					Animation a = current.GetComponent<Animation>();
					if(a != null)
						a.Play();
				}
			}

			current = IntroObjects[i];
			if(current != null)
				current.SetActive(true);

			yield return StartCoroutine(StartAudioForIndex(i));

			if(fg != null)
			{
				// Steps of 0.035 per frame take about 29 frames each way. The value is then set to
				// exactly 0 or 1 because the last step overshoots.
				while(fg.Alpha > 0)
				{
					_alpha -= 0.035f;
					fg.Alpha = _alpha;
					yield return new WaitForEndOfFrame();
				}
				_alpha = 0;
				// Half a second is taken off the slide's duration when fading.
				yield return new WaitForSeconds(IntroDurations[i] - 0.5f);
				while(fg.Alpha < 1)
				{
					_alpha += 0.035f;
					fg.Alpha = _alpha;
					yield return new WaitForEndOfFrame();
				}
				_alpha = 1;
			}
			else
			{
				// wait until we are cancelled or until the duration is over
				yield return StartCoroutine(CancellableWaitForSeconds.Wait(IntroDurations[i], "FirstTimeIntroSequence"));
				// IntroAutoContinue needs an entry for every slide shown in this mode.
				if(!_cancelled && !IntroAutoContinue[i])
				{
					ContinueObject.SetActive(true);
					while(!_cancelled)
					{
						yield return new WaitForEndOfFrame();
					}
					ContinueObject.SetActive(false);
				}
				// Reset so that a click on this slide does not also skip the next one.
				_cancelled = false;
			}


			if(i < count - 1)
			{
				yield return new WaitForSeconds(fadeSeconds);
			}
		}

		// begin the second portion of the transition out
		yield return StartCoroutine(TransitionOut());

		foreach(GameObject g in IntroObjects)
		{
			g.SetActive(false);
		}

		if(Finished != null)
			Finished();

		Destroy(gameObject);
	}
}
