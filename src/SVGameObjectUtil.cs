using UnityEngine;
using System.Collections.Generic;
using System;

public class SVGameObjectUtil
{
	/// <summary>
	/// Recursively search all children components for a given component.
	/// </summary>
	/// <typeparam name="T">Component type.</typeparam>
	/// <param name="obj">Gameobject to search.</param>
	/// <returns>The first component found. Any subsequent components aren't returned. null if nothing found.</returns>
	public static T GetComponentInChildren<T> (GameObject obj) where T : Component
	{
		return GetComponentInChildren(typeof(T), obj) as T;
	}

	/// <summary>
	/// Recursively search all children components for a given component.
	/// </summary>
	/// <param name="componentType">Component.</param>
	/// <param name="obj">Gameobject to search.</param>
	/// <returns>The first component found. Any subsequent component occurrences aren't returned. null if nothing found.</returns>
	public static Component GetComponentInChildren (Type componentType, GameObject obj)
	{
		// Checks the object itself first, so a component on the root wins over any child.
		Component component = obj.GetComponent(componentType);
		if (component == null) {
			// Search is depth-first: each child and its whole subtree are checked before the next
			// sibling, so the result is the first match in that order.
			foreach (Transform childTransform in obj.transform) {
				component = childTransform.gameObject.GetComponent(componentType);
				if (component == null) {
					component = GetComponentInChildren(componentType, childTransform.gameObject);
					if (component != null) {
						break;
					}
				} else {
					break;
				}
			}
		}
		
		return component;
	}

	/// <summary>
	/// Adds all components of a given type within a transform's children gameobjects to a results list. This cannot guarantee a correct order of components.
	/// </summary>
	/// <param name="transform">Transform.</param>
	/// <param name="result">Result list.</param>
	/// <typeparam name="T">Component type.</typeparam>
	public static void GetComponentsInChildren<T> (Transform transform, ref List<T> result) where T : Component
	{
		// Components on this object are added before any of its children, giving a depth-first,
		// parent-first order.
		T[] components = transform.gameObject.GetComponents<T>();
		if (components != null) {
			foreach (T component in components) {
				// Appends to the caller's list without clearing it, so results from earlier calls
				// stay in front.
				result.Add(component);
			}
		}

		foreach (Transform childTransform in transform) {
			GetComponentsInChildren<T>(childTransform, ref result);
		}
	}

	/// <summary>
	/// Gets all components in a gameobject's hierarchy. These components can still have a different order. Only use these if the hierarchy order doesn't matter.
	/// </summary>
	/// <returns>The all components.</returns>
	/// <param name="gameObject">Game object.</param>
	/// <typeparam name="T">Component type.</typeparam>
	public static T[] GetAllComponents<T> (GameObject gameObject) where T : Component
	{
		List<T> result = new List<T>();
		GetComponentsInChildren<T>(gameObject.transform, ref result);
		return result.ToArray();
	}

	/// <summary>
	/// Gets the first child transform by name. Useful for prefabs that need to pull back transform references i.e. part of an animation etc.
	/// </summary>
	/// <returns>The child transform by name.</returns>
	/// <param name="transform">Transform.</param>
	/// <param name="name">Name of transform to search lower in the hierarchy.</param>
	public static Transform GetChildTransformByName (Transform transform, string name)
	{
		// The root transform itself is never compared; only descendants can match.
		foreach (Transform childTransform in transform) {
			if (name == childTransform.name) {
				return childTransform;
			} else {
				// Descends into a non-matching child before trying its later siblings.
				Transform result = GetChildTransformByName(childTransform, name);
				if (result != null) {
					return result;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Gets the child transforms by name. Includes the root transform if it matches the search name.
	/// </summary>
	/// <returns>The child transforms by name.</returns>
	/// <param name="transform">Transform.</param>
	/// <param name="name">Name of transform to search lower in the hierarchy (exact match).</param>
	/// <param name="transforms">List to return results.</param>
	public static void GetTransformsByName (Transform transform, string name, ref List<Transform> transforms) {
		// Appends without clearing; a transform is only visited once, so no duplicates come from
		// one call.
		if (name == transform.name) {
			transforms.Add(transform);
		}

		foreach (Transform childTransform in transform) {
			GetTransformsByName(childTransform, name, ref transforms);
		}
	}

	public static void GetTransformsByNamePrefix (Transform transform, string namePrefix, ref List<Transform> transforms) {
		// StartsWith here uses the current culture's comparison; an empty prefix matches every
		// transform.
		if (transform.name.StartsWith(namePrefix)) {
			transforms.Add(transform);
		}
		
		foreach (Transform childTransform in transform) {
			GetTransformsByNamePrefix(childTransform, namePrefix, ref transforms);
		}
	}

	/// <summary>
	/// Enables / disables all Renderer components in a transform.
	/// </summary>
	/// <param name="transform">Transform.</param>
	/// <param name="visible">Whether to enable / disable the renderer.</param>
	public static void SetVisible (Transform transform, bool visible)
	{
		List<Renderer> renderers = new List<Renderer>();
		// Includes renderers on the root as well as every descendant, inactive objects included.
		GetComponentsInChildren<Renderer>(transform, ref renderers);
		for (int i = 0; i < renderers.Count; i++) {
			renderers[i].enabled = visible;
		}
	}

	public static void SetAllLayers (Transform transform, int layer)
	{
		List<Transform> transforms = new List<Transform>();
		// Every object has exactly one Transform, so this collects the root and each descendant
		// once.
		GetComponentsInChildren<Transform>(transform, ref transforms);
		for (int i = 0; i < transforms.Count; i++) {
			transforms[i].gameObject.layer = layer;
		}
	}
}
