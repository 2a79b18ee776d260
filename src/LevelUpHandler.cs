/*
 * Delegate passing the level manager and the ProtoLevel for a level-up.
 */
using UnityEngine;


public delegate void LevelUpHandler(SVLevelManager levelManager, ProtoLevel protoLevel);
