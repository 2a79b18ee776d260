using UnityEngine;

public partial class ZTween
{
	/// <summary>
	/// Tweens run side by side: all start together and the group ends when the last one ends.
	/// </summary>
	public interface Group : SequenceGroupInterface
	{
	}
}
