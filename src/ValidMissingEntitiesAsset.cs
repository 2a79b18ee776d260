/*
 * A ScriptableObject asset that stores one serialized list of strings, validMissingEntities.
 */
using System.Collections.Generic;
using UnityEngine;

public class ValidMissingEntitiesAsset : ScriptableObject 
{
	public List<string> validMissingEntities;
}
