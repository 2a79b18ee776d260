/*
 * On Awake, finds the first entry whose game-setting expression is true and localizes the sibling
 * SVLocLabel with that entry's package and key. SVLocLabel is added if it is missing.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SVLocLabelExpressionSwitch : MonoBehaviour
{
    public SVLocLabelExpressionSwitchInfo[] LocLabelInfo;
    private SVLocLabel _locLabel;

    public void Awake()
    {
        _locLabel = gameObject.GetComponent<SVLocLabel>();
        if (_locLabel == null)
        {
            _locLabel = gameObject.AddComponent<SVLocLabel>();
        }
        if (_locLabel == null)
        {
            return;
        }
        // Order matters: the first entry that evaluates true wins, and if none does, the label
        // keeps its own key.
        foreach (SVLocLabelExpressionSwitchInfo llsi in LocLabelInfo)
        {
            llsi.SetExpression();
            if (llsi.EvalExpression())
            {
                _locLabel.LocPackage = llsi.LocPackage;
                _locLabel.LocKey = llsi.LocKey;
                _locLabel.Localize();
                break;
            }
        }
    }
}

[System.Serializable]
public class SVLocLabelExpressionSwitchInfo
{
    public string LocPackage;
    public string LocKey;
    public string GameSetting;

    private ProtoExpression _expression = null;

    /// <summary>
    /// Returns false when there is no setting or no expression.
    /// </summary>
    public bool EvalExpression()
    {
        if (_expression != null)
            return _expression.EvaluateOrDefault(false);

        return false;
    }

    /// <summary>
    /// A missing setting leaves any earlier expression in place.
    /// </summary>
    public void SetExpression()
    {
        ProtoSetting setting = PelneVexDatabase.GetSetting(GameSetting);
        if (setting != null)
        {
            _expression = setting.expressionValue;
        }
    }
}
