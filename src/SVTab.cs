using UnityEngine;

/// <summary>
/// Swap two different game objects (activate/deactivate) one on top of the other.
/// </summary>
public class SVTab : MonoBehaviour {

    public GameObject ActiveTab;

    public GameObject InactiveTab;

	private bool _isActive;

	public SVTab() { }

	public event System.Action OnTabSelected;

    private void RaiseSelected()
    {
		if(OnTabSelected != null) {
        	OnTabSelected();
		}
    }

	public event System.Action OnTabDeselected;
	
	private void RaiseDeselected()
	{
		if(OnTabDeselected != null) {
			OnTabDeselected();
		}
	}


	public virtual bool IsActive {
		get { return _isActive;	}
		set {
			
			// Events fire only on a real change, but the visuals are always applied, so setting
			// the same value again still syncs both objects.
			if(_isActive != value) {
				if (value) {
					RaiseSelected();
				}
				else {
					RaiseDeselected();
				}
			}
			_isActive = value;
			
			if (ActiveTab != null) {
				ActiveTab.SetActive(_isActive);
			}
			
			if (InactiveTab != null) {
				InactiveTab.SetActive(! _isActive);
			}
		}
	}
	
	private void OnDestroy()
	{
		// Listeners get a deselect event if the tab is destroyed while active, so nothing keeps
		// pointing to a tab that is gone.
		if(_isActive) { // tab destroyed but active, so it's going to disappear
			RaiseDeselected();
		}
	}

	
	
}
