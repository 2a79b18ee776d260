using UnityEngine;

public partial class ZTween
{
	/// <summary>
	/// Tweens run one after another: each starts when the one before it ends.
	/// </summary>
	public interface Sequence : SequenceGroupInterface
	{
		/// <summary>
		/// ScaleTo with the wait before this step named startTime and the end callback named
		/// onComplete.
		/// </summary>
		void ScaleTo(GameObject go, Vector3 to, float time, Ease ease, float startTime, OnTweenEnd onComplete)
		{
			ScaleTo(go, to, time, ease, startTime, onComplete, null);
		}
	}
}
