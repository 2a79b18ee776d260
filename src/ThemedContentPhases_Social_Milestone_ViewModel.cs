/*
 * Reports whether one social-gift milestone of the active theme has been reached. Initialize takes
 * the element's list position from `models[1]` and copies that milestone's `socialGiftsNeeded`
 * threshold. `isComplete` compares the player's count of the theme's social gift item against the
 * threshold. A `ResourceChanged` subscription, added in Start and removed in Destroy, re-notifies
 * `isComplete` whenever that item changes.
 */
using System;

public class ThemedContentPhases_Social_Milestone_ViewModel : ViewModelBase
{
    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // `models[1]` must be a boxed int. With fewer than two models, `index` and
        // `pointsRequired` stay at 0.
        if (models.Length < 2)
        {
            return;
        }

        //this model represents the list element at this position
        index = (int)models[1];

        string themeId = ThemedContentManager.GetActiveThemeId();
        if (string.IsNullOrEmpty(themeId))
        {
            return;
        }

        _theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);

        if (_theme == null)
            return;

        // The counter walks the milestones in list order. If `index` is past the end,
        // `pointsRequired` stays 0, so any count of 0 or more reads as complete.
        int counter = 0;
        foreach(ProtoThemedContentSocialGiftLoots loot in _theme.socialGiftLoots)
        {
            if (counter == index)
            {
                pointsRequired = loot.socialGiftsNeeded;
                break;
            }
            counter++;
        }
    }

    public void Start()
    {
        TormeVexNotifications.ResourceChanged += OnResourceChanged;
    }

    public void Destroy()
    {
        TormeVexNotifications.ResourceChanged -= OnResourceChanged;
    }

    private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (itemName.Equals(_theme.socialGiftItemId))
        {
            NotifyPropertyChanged("isComplete");
        }
    }

    public bool isComplete
    {
        get
        {
            int currency = InventoryHelper.Currency.GetCount(_theme.socialGiftItemId);
            return currency >= pointsRequired;
        }
    }

    private ProtoThemedContent _theme;
    private int index;
    private int pointsRequired;
}
