using UnityEngine;

public class OpenPurchaseCollectionButton : MonoBehaviour 
{
    public string IsActiveKey;

    public void Awake()
    {
        // Unsubscribed in OnDestroy so the static event does not keep this destroyed button alive.
        SVLevelManager.LevelUp += new LevelUpHandler(OnLevelUp);
    }

    public void OnDestroy()
    {
        SVLevelManager.LevelUp -= new LevelUpHandler(OnLevelUp);
    }

    public void Start()
    {
        UpdateButton();
    }

    public void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
    {
        UpdateButton();
    }

    public void UpdateButton()
    {
        // We are using a proto expression here, as we want to support custom expressions set on bono day -- like if your on a plane first_time_login_age_in_seconds < 0 would never be true, when it is on a plane
        ProtoExpression showButtonExpression = (ProtoExpression)PelneVexDatabase.GetSetting(IsActiveKey);
        // An expression that fails to evaluate hides the button.
        bool showButton = showButtonExpression.EvaluateOrDefault(false);
        this.gameObject.SetActive(showButton);
    }

    public void OnButtonClick()
    {
        MotdMainDialog.OpenCustomMotd(MotdCardType.BonoCollection);
    }
}
