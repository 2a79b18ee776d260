using System.Threading.Tasks;

using UnityEngine;

namespace Wellezo.Core.Tasks
{
	/// <summary>
	/// Unity Task Runner mono behaviour. This things lives in the unity game heirarchy to 
	/// operate ztasks in SKS.
	/// </summary>
	public class UnityTaskRunner : MonoBehaviour
	{
		private static UnityTaskRunner instance = null;

		internal static UnityTaskRunner Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		internal static UnityTaskRunner GetInstance()
		{
			if (instance == null)
			{
				GameObject gameObject = new GameObject("Unity Task Runner");
				// DontDestroyOnLoad is only valid in play mode, where it keeps the runner across
				// scene loads.
				if (Application.isPlaying)
				{
					DontDestroyOnLoad(gameObject);
				}
				// HideAndDontSave keeps the object out of the hierarchy and out of saved scenes.
				gameObject.hideFlags = HideFlags.HideAndDontSave;
				instance = gameObject.AddComponent<UnityTaskRunner>();
			}

			return instance;
		}

		/// <summary>
		/// Clears the shared instance when the runner is destroyed.
		/// </summary>
		void OnDestroy()
		{
			// Clearing this lets GetInstance build a new runner after this one is destroyed.
			instance = null;
		}
	}
}
