/*
 * Toggle that shows ActiveGroup or InactiveGroup according to its current state.
 */
using UnityEngine;

public class CheckBoxController : MonoBehaviour
{
    public GameObject ActiveGroup;
    public GameObject InactiveGroup;
    public bool DefaultActive;
    
    public bool IsActive
    {
        get
        {
            return _isActive;
        }
    }
    
    private bool _isActive;
    
    public void Start()
    {
        // Inverts DefaultActive so the toggle below lands on it and syncs both groups; with
        // DefaultActive true the state goes false, then true.
        _isActive = !DefaultActive;
        ToggleActive();
    }
    
    public void ToggleActive()
    {
        _isActive = !_isActive;
        ActiveGroup.SetActive(_isActive);
        InactiveGroup.SetActive(!_isActive);
    }
}
