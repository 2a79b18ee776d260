using UnityEngine;

public partial class ZTween
{
	/// <summary>
	/// Tweens run one after another: each starts when the one before it ends.
	/// </summary>
	public interface Sequence : SequenceGroupInterface
	{
	}
}
