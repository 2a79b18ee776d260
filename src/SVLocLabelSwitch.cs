/*
 * Maps named states to localization package and key pairs. SetState applies the first entry
 * matching the state, records the state and localizes again with the given replacements. An
 * unknown state, or a call before Awake has found the label, changes nothing.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SVLocLabelSwitch : MonoBehaviour
{
    public SVLocLabelSwitchInfo[] LocLabelInfo;
    private SVLocLabel _locLabel;
    private string _currentState;

    public string CurrentState()
    {
        return _currentState;
    }

    public void Awake()
    {
        _locLabel = gameObject.GetComponent<SVLocLabel>();
        if(_locLabel == null)
        {
            _locLabel = gameObject.AddComponent<SVLocLabel>();
        }
    }
    
    public void SetState(string state, params object[] replacements)
    {
        if(_locLabel == null)
        {
            return;
        }
        foreach(SVLocLabelSwitchInfo llsi in LocLabelInfo)
        {            
            if(state == llsi.State)
            {
                _currentState = state;
                _locLabel.LocPackage = llsi.LocPackage;
                _locLabel.LocKey = llsi.LocKey;
                _locLabel.Localize(replacements);
                break;
            }
        }
    }
}

[System.Serializable]
public class SVLocLabelSwitchInfo
{
    public string LocPackage;
    public string LocKey;
    public string State;
}
