/*
 * Keeps a static registry of live targets, registered in Start and removed on destroy unless
 * created while SVGameManager.VisitMode was set, and offers lookups by id or by item name. New
 * targets are inserted at the front, so the item lookup returns the newest match while the id
 * lookup returns the last one in the list, the oldest.
 */
using UnityEngine;
using System.Collections.Generic;

public class SVDooberTarget : MonoBehaviour {
	
	public static List<SVDooberTarget> targetsList = new List<SVDooberTarget>(0);	

    public string id = string.Empty;

    private bool createdForVisitMode = false;

	void Awake () {
        createdForVisitMode = SVGameManager.VisitMode;
	}

    void Start()
    {

        if (createdForVisitMode == false)
        {
            SVDooberTarget.targetsList.Insert(0, this);
        }

    }
	
	void OnDestroy() {

        if (createdForVisitMode == false && SVDooberTarget.targetsList.Contains(this))
        {
            SVDooberTarget.targetsList.Remove(this);
        }

	}

    /// <summary>
    /// The base version accepts every item, so a plain target is matched at the first entry it
    /// holds.
    /// </summary>
    protected virtual bool IsTargetForItem (string itemName) {
        return true;
    }

    static public GameObject GetDooberTargetForTargetId(string targetName)
    {
        GameObject retVal = null;
        foreach (SVDooberTarget target in SVDooberTarget.targetsList)
        {
            if (target.id.Equals(targetName))
            {
                retVal = target.gameObject;
            }
        }
        return retVal;
    }

	static public GameObject GetDooberTargetForItem (string itemName) {
		foreach (SVDooberTarget dooberTarget in targetsList) {
			if (dooberTarget.IsTargetForItem(itemName)) {
				return dooberTarget.gameObject;
			}
		}
		return null;
	}
	
}
