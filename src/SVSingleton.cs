/*
 * Finds the first scene component of type T once, then caches it per type.
 */
using UnityEngine;

public class SVSingleton<T> where T : Component
{
    static T _instance;

    public static T Get()
    {
        if (_instance == null)
        {
            _instance = GameObject.FindObjectOfType<T>();
        }

        return _instance;
    }
}
