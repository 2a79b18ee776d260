/*
 * Runs a callback once after the given number of seconds, through a coroutine on this component.
 */
using System;
using System.Collections;
using UnityEngine;

public class SplunkRetryTimer : MonoBehaviour
{
	public void StartTimer(Action callback, int wait)
	{
		StartCoroutine(DoTimer(callback, wait));
	}
	
	private IEnumerator DoTimer(Action callback, int wait)
	{
		yield return new WaitForSeconds(wait);
		callback();
	}
}
