/*
 * Destroys the object most recently made by SpawnTemporaryPrefab. That object's name is the value
 * in the shared FTUEManager.objectThatSpawned string, and each spawn adds "__STP::" to the front
 * of that string. Nested spawns are therefore undone in reverse order, one prefix per run. If the
 * string does not start with the prefix, or no object has that name, the string is left as it is.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class DespawnTemporaryPrefab : PelneVexActionController
{
    const string prefix = "__STP::";

    public DespawnTemporaryPrefab(PelneVexAction data) : base(data) {}

    public override void Start()
    {
        string s = FTUEManager.objectThatSpawned;
        if(s != null && s.Length >= prefix.Length && s.Substring(0, prefix.Length) == prefix)
        {
            GameObject go = GameActionUtils.FindObjectByName(s);
            if(go != null)
            {
                Object.Destroy(go);

                // Trim off the front prefix
                if(s.Length == prefix.Length)
                {
                    FTUEManager.objectThatSpawned = string.Empty;
                }
                else
                {
                    // Example: "__STP::__STP::" becomes "__STP::", which is the name of the
                    // earlier spawn. A further run finds a string exactly as long as the prefix
                    // and clears it to empty.
                    FTUEManager.objectThatSpawned = s.Substring(prefix.Length);
                }
            }
        }
                    
        _isComplete = true;
    }
}
