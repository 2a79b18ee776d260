// Stands in for the Unity engine's AnimatorStateInfo: where an Animator's layer is in its state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int fullPathHash, float normalizedTime, float length)
		{
			this.fullPathHash = fullPathHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public int fullPathHash { get; private set; }

		/// <summary>Time in the state, in whole plays of it (1.5: the second play is half done).</summary>
		public float normalizedTime { get; private set; }

		/// <summary>Length of one play of the state, in seconds.</summary>
		public float length { get; private set; }
	}
}
