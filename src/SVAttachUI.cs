/*
 * Spawns a UI prefab at Start that follows this object, or Target, through SVUIFollowTarget, and
 * destroys it with this component. The instance is parented to the camera NGUI finds for the
 * prefab's layer; SetShow toggles it.
 */
using UnityEngine;

public class SVAttachUI : MonoBehaviour 
{	
	public float MaxScale = 3.0f;	

	public GameObject UIPrefab;
	public float UIOffsetX;
	public float UIOffsetY;
    public Transform Target;

    private GameObject _ui;

	// Use this for initialization
	void Start () 
    {
        _ui = CreateUI();
	}

    private void OnDestroy()
    {
        if (_ui != null)
        {
            Destroy(_ui);
            _ui = null;
        }
    }

    private GameObject CreateUI()
    {
        GameObject go = GameObject.Instantiate(UIPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        SVUIFollowTarget ft = go.GetComponent<SVUIFollowTarget>();

        // Adds the follower when the prefab lacks one, then copies the offsets and scale cap onto
        // it.
        if (ft == null)
            ft = go.AddComponent<SVUIFollowTarget>();

        if (ft != null)
        {
            // Falls back to this object's own transform when no Target is set.
            ft.Target = (Target != null) ? Target : gameObject.transform;
            ft.UIOffsetX = UIOffsetX;
            ft.UIOffsetY = UIOffsetY;
            ft.MaxScale = MaxScale;
        }
        go.transform.parent = NGUITools.FindCameraForLayer(go.layer).transform;

        return go;
    }

    public void SetShow(bool show)
    {
        if(_ui)
            _ui.SetActive(show);
    }
}
