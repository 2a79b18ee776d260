/*
 * Serializable pair of a state name and a clip, searched by AnimationDelegate.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[System.Serializable]
[StructLayout(LayoutKind.Sequential)]
public class AnimationInfo
{
    public string StateName;
    public AnimationClip Animation;

    public AnimationInfo()
    {
    }
}
