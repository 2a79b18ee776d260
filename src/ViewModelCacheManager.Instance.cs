/*
 * Declares a MonoBehaviour with a public static Instance field that starts null and is never
 * assigned within this class.
 */
using UnityEngine;


public class ViewModelCacheManager : MonoBehaviour
{
	// Hold instance
	public static ViewModelCacheManager Instance = null;
}
