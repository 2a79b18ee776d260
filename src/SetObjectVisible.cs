/*
 * Shows or hides a named game object, or only listed children of it, and logs each change.
 * Market_Stand_01 is special-cased to act on the seafarer boat instead of the found object. If the
 * target cannot be resolved, it logs an error and Start returns without completing.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class SetObjectVisible : PelneVexActionController
{
    public string gameObjectName;
    public string subObjectNames;
    public bool visible;

    public SetObjectVisible(PelneVexAction data) : base(data)
    {
        gameObjectName = data.param1;
        subObjectNames = data.param2;
        visible = GetBool(data.param3);
    }

    public override void Start()
    {
        GameObject myObj = GameActionUtils.FindObjectByName(gameObjectName);

        // JIRA GS-8421: Special rules for GO Market_Stand_01, the boat object is used instead
        if (gameObjectName == "Market_Stand_01")
        {
            myObj = SeafarerManager.Boat;
        }

        if (myObj != null)
        {
            if (string.IsNullOrEmpty(subObjectNames))
            {
                GameProtoActions.Log("SetObjectVisible - object: " + myObj.FullyQualifiedName() + ", visible: " + visible);
                myObj.SetActive(visible);
            }
            else
            {
                // Spaces are removed before splitting, so "Roof, Door" gives Roof and Door. Each
                // name is a path for Transform.Find under the object, and names that match nothing
                // are skipped silently.
                string[] subObjectNameArray = subObjectNames.Replace(" ", string.Empty).Split(',');
                foreach (string subObjectName in subObjectNameArray)
                {
                    Transform subObject = myObj.transform.Find(subObjectName);
                    if (subObject != null)
                    {
                        subObject.gameObject.SetActive(visible);
                        GameProtoActions.Log("SetObjectVisible - object: " + subObject.gameObject.FullyQualifiedName() + ", visible: " + visible);
                    }
                }
            }
        }
        else
        {
            GameProtoActions.LogError("Cannot find object: " + gameObjectName);
            return;
        }

        _isComplete = true;
    }
}
