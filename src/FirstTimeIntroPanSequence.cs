/*
 * Runs the intro as a sequence of steps, one per pan target. Each step optionally tweens
 * PanningObject to a target and shows that step's EnableOnPanObjects entry with delayed chat audio
 * once the pan ends. It plays the step's audio, waits for the pan, waits IntroDurations, and then
 * may wait on a continue button. After the last step it transitions out, raises Finished and
 * destroys the object.
 */
using UnityEngine;
using System.Collections;

public class FirstTimeIntroPanSequence : FirstTimeIntroSequence
{
	public GameObject PanningObject;
	public ZTween.Ease PanEasing;
	public GameObject[] PanToObjects;
	public GameObject ChatTextAudio;
	public float[] ChatAudioDelay;
	public GameObject[] EnableOnPanObjects;
	public float[] IntroDurations;
	public float[] PanDurations;
	public bool[] IntroAutoContinue;

	public GameObject ContinueObject;

	private AudioSource TextingAudioSource;
	
	private IEnumerator Start()
	{
		yield return StartCoroutine(TransitionIn());
				
		// The step count is the shortest of the four arrays, so every index used below stays in
		// range. For example, lengths 3, 3, 2, 3 give two steps.
		int count = Mathf.Min(
			PanToObjects.Length,
			IntroDurations.Length,
			PanDurations.Length,
			IntroAutoContinue.Length);
		
		GameObject enabledOnPanObject = null;
		TextingAudioSource = ChatTextAudio != null ? ChatTextAudio.GetComponent<AudioSource>() : null;
		for (int i = 0; i < count; ++i)
		{
			bool panComplete = true;
			// Runs when a pan ends, or at once when there is no pan. It marks the pan done and
			// shows the step's object, playing chat audio only when that object exists.
			ZTween.OnTweenEnd onComplete = delegate(object parameters) 
			{
				panComplete = true;
				if (EnableOnPanObjects.Length > i && EnableOnPanObjects[i] != null)
				{
					enabledOnPanObject = EnableOnPanObjects[i];
					enabledOnPanObject.SetActive(true);
					
					if (panComplete && ChatTextAudio != null && TextingAudioSource != null)
					{
						PlaySlot(TextingAudioSource, false, 1f, TextingAudioSource.clip, ChatAudioDelay[i]);
					}
				}
			};

			ZTween.Sequence tween = null;
			if (PanToObjects[i] != null && PanDurations[i] > 0.0f)
			{
				// panComplete stays false until the tween calls onComplete, which holds the loop
				// below.
				panComplete = false;
				tween = ZTween.CreateSequence(true);
				tween.MoveTo(PanningObject, PanToObjects[i].transform.position, PanDurations[i], PanEasing, 0.0f, onComplete);
				tween.Start();
			}
			else
			{
				onComplete(null);
			}
			
			yield return StartCoroutine(StartAudioForIndex(i));
			
			while (!panComplete)
			{
				// A cancel during the pan resets the tween, snaps to the target and clears
				// _cancelled. The cancel therefore skips only the pan, and the intro wait and
				// continue check still follow.
				if (_cancelled && tween != null)
				{
					tween.Reset();
					PanningObject.transform.position = PanToObjects[i].transform.position;
					_cancelled = false;
					onComplete(null);
					break;
				}
	
				yield return null;
			}
			
			yield return StartCoroutine(CancellableWaitForSeconds.Wait(IntroDurations[i], "FirstTimeIntroSequence"));			

			if (!_cancelled && !IntroAutoContinue[i])
			{
				//Show "CONTINUE" Button
				ContinueObject.SetActive(true);
				while (!_cancelled)
				{
					yield return new WaitForEndOfFrame();
				}
				ContinueObject.SetActive(false);
			}
			// Clearing the flag keeps a cancel from this step from carrying into the next step.
			_cancelled = false;
			
			if (enabledOnPanObject != null)
			{
				enabledOnPanObject.SetActive(false);
				enabledOnPanObject = null;
				yield return null;
			}
		}		
		
		yield return StartCoroutine(TransitionOut());
		
		if (Finished != null)
		{
			Finished();
		}
		
		Destroy(gameObject);
	}
}
