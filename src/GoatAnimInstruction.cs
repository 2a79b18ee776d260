/*
 * Holds serializable settings for one animation entry: a name, leader and grass flags, time,
 * offset and rotation bounds, and an optional prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class GoatAnimInstruction
{
    public string animName;

    public bool onlyForLeader;

    public bool isCuttingGrass = false;

    public float secondsMin;
    public float secondsMax;
    public float yOffset;
    public float minYRotation = 0;
    public float maxYRotation = 0;
    
    public GameObject particleSpawnerPrefab = null;
}
