/*
 * Holds a coin total, an item count and themed content taken from the first three models at
 * initialization, and exposes them as read-only properties for binding, plus an icon name and a
 * localized message drawn from the themed content. Closing sprays coin doobers from the centre of
 * the screen.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ItemsCleanedUpViewModel : ViewModelBase
{
  private int _totalCoinValue = 0;
  private int _itemCount = 0;
  public GameObject dooberSource;

  public ProtoThemedContent _themedContent;

  public override void Initialize(ViewModelBase parent, params object[] models)
  {
    base.Initialize(parent, models);

    // Models must arrive in this order: coin total, item count, themed content; the casts throw if
    // a model has another type or fewer than three are passed.
    _totalCoinValue = (int)models[0];
    _itemCount = (int)models[1];
    _themedContent = (ProtoThemedContent)models[2];
  }

  public int getItemCount
  {
    get
    {
      return _itemCount;
    }
  }

  public int getTotalCoinValue
  {
    get
    {
      return _totalCoinValue;
    }
  }

  public string getTotalCoinValueText
  {
    get
    {
      return _totalCoinValue.ToString();
    }
  }

  public bool isCoinValuePositive
  {
    get
    {
      return _totalCoinValue > 0;
    }
  }

  public string getIconName
  {
    get
    {
      if (_themedContent != null)
      {
        return _themedContent.iconName;
      }

      return null;
    }
  }

  public string getMessageText
  {
    get
    {
      if (_themedContent != null)
      {
        // A total of exactly zero appends "_NoReward" to the key, so a key "X" is looked up as
        // "X_NoReward"; negative totals keep the plain key.
        string locKey = _themedContent.eventOverLocKey + (_totalCoinValue == 0 ? "_NoReward" : string.Empty);
        return ZLoc.T2("Dialogs", locKey);
      }

      return null;
    }
  }

  public void OnClose()
  {
    // give the player some coins if there were some coins
    Vector3 dooberLocation = SVUIManager.Instance.GetWorldPositionForScreenAnchor(UIScreenAnchor.Center);
    // Integer division gives the score value, so a total of 20 passes 3; the call is made whatever
    // the total, including zero.
    SVUIManager.Instance.SprayUIDoobersForResource((string)PelneVexDatabase.GetSetting("SoftCostCurrency"), _totalCoinValue, _totalCoinValue / 6, dooberLocation, 0f, false, 0, new Color(), true, true);
  }

}
