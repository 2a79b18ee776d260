/*
 * Shows or hides its own GameObject according to an expression stored in the game setting named by
 * `GameSettingsExpressionName`. It rechecks on every 3-second periodic update, every quest event
 * and every trading sale, subscribing in Start and unsubscribing in `OnDestroy`. The subscriptions
 * stay in place while the object is inactive, so a later check can switch it back on.
 */
using UnityEngine;

public class ToggleActiveByExpression : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckExpression;
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.TradingSellItem += HandleTradingSellItem;
        _expression = PelneVexDatabase.GetSetting(GameSettingsExpressionName).expressionValue;
        CheckExpression();
    }

    void HandleTradingSellItem(string itemId, int amount, bool allianceOnly)
    {
        CheckExpression();
    }

    void OnDestroy()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckExpression;
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        SVGameNotifications.TradingSellItem -= HandleTradingSellItem;
    }

    void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        CheckExpression();
    }
        
    public void CheckExpression()
    {
        // The setting is read again on every check, so a changed expression takes effect at the
        // next event.
        _expression = PelneVexDatabase.GetSetting(GameSettingsExpressionName).expressionValue;
        if (_expression != null)
        {
            // If evaluation falls back to its default, the result is false, which hides the object
            // unless `NegateExpression` is set.
            bool result = _expression.EvaluateOrDefault(false);
            result = NegateExpression ? !result : result;
            gameObject.SetActive(result);
        }
        else 
        {
            // A missing expression hides the object whatever `NegateExpression` says.
            gameObject.SetActive(false);
        }
    }

    public string GameSettingsExpressionName;
    public bool NegateExpression;

    private ProtoExpression _expression;
}
