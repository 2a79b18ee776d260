/*
 * Plays the gameboard intro as a single coroutine. It transitions in, pans the camera, and plays
 * the first audio clip. It then shows a continue button until an automatic timeout and fades the
 * overlay out. Last, it transitions out, raises Finished and destroys itself. A cancel during the
 * first wait skips the continue button.
 */
using UnityEngine;
using System.Collections;

public class FirstTimeIntroGameboardOverlay : FirstTimeIntroSequence 
{
	public Vector3 CameraPanFromLocation;
	public Vector3 CameraPanToLocation;
	public float PanDurationSeconds;
	public float FadeDurationSeconds;
	public float ShowArrowAfterSeconds;
	public float AutoClickAfterSeconds;

	public FadeGroup GroupToFade;
	public GameObject ContinueObject;
	
	private IEnumerator Start()
	{		
		yield return StartCoroutine(TransitionIn());
		
		SVRtsCameraController.Instance.SetPosition(CameraPanFromLocation);
		// ManualMove takes the offset between the two points, so the pan begins at the position
		// set on the line above.
		SVRtsCameraController.ManualMove(CameraPanToLocation - CameraPanFromLocation, PanDurationSeconds);
		yield return StartCoroutine(StartAudioForIndex(0));
		yield return StartCoroutine(CancellableWaitForSeconds.Wait(ShowArrowAfterSeconds, "FirstTimeIntroSequence"));
		
		//Show "CONTINUE" Button
		if (!_cancelled)
		{
			ContinueObject.SetActive(true);			
			// The wait is measured from when the arrow appears. With ShowArrowAfterSeconds 3 and
			// AutoClickAfterSeconds 8, the button stays up for 5 seconds.
			yield return StartCoroutine(CancellableWaitForSeconds.Wait(AutoClickAfterSeconds - ShowArrowAfterSeconds, "FirstTimeIntroSequence"));
			ContinueObject.SetActive(false);
		}
		
		CleanupAudio(FadeDurationSeconds);
		
		float t = 0.0f;
		// t rises by the frame's share of FadeDurationSeconds, so alpha drops from 1 to 0 over
		// that many seconds.
		while (t < 1.0f)
		{
			t += Time.deltaTime / FadeDurationSeconds;
			GroupToFade.Alpha = 1.0f - t;
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine(TransitionOut());
		
		if (Finished != null)
		{
			Finished();
		}
		
		Destroy(gameObject);
	}
}
