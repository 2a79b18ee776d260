using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.Core.UnityUtil
{
	/// <summary>
	/// GameObject helper utility methods.
	/// </summary>
	public static class GameObjectUtil
	{
		/// <summary>
		/// <para>Performs an action on every GameObject from parent and recursively into all children GameObjects.
		/// </para>
		/// </summary>
		public static void RecurseGameObjects (GameObject gameObject, System.Action<GameObject> action)
		{
			// The parent is visited before its children, depth first.
			action(gameObject);
			// A Transform enumerates only its direct children, so the recursion reaches deeper
			// levels.
			foreach(var child in gameObject.transform) {
				RecurseGameObjects((child as Transform).gameObject, action);
			}
		}
		
		/// <summary>
		/// Appends to the caller's list and never clears it, so results pile up across calls. The
		/// list must not be null.
		/// </summary>
		public static void GetComponentsInChildren<T>(Transform transform, ref List<T> result) where T : Component
		{
			// Includes components on the starting transform itself, then on every child depth
			// first.
			var components = transform.gameObject.GetComponents<T>();
			if(components != null) {
				foreach(T component in components) {
					result.Add(component);
				}
			}
			
			foreach(Transform child in transform)
			{
				GetComponentsInChildren(child, ref result);
			}
		}
	}
}
