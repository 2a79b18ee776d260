/*
 * Drives the social-gift progress bar of the active theme. Initialize collects each milestone's
 * `socialGiftsNeeded` in list order and takes the largest as `_pointsToReach`. It stores each
 * milestone as a fraction of that maximum, sets the slider to the current gift count over the
 * maximum, and keeps that starting value in `_lastSliderValue`. Start subscribes to
 * `ResourceChanged` and Destroy unsubscribes. A change to the gift item recomputes the slider and
 * notifies the count, next-milestone and slider properties.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemedContentSocial_ProgressViewModel : ViewModelBase
{

     public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        string themeId = ThemedContentManager.GetActiveThemeId();
        if (string.IsNullOrEmpty(themeId))
        {
            return;
        }

        _theme = PelneVexDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId);

        if (_theme == null)
            return;

        int counter = 0;
        // Both arrays are sized to the milestone count, and `counter` fills them in the same
        // order.
        _milestonePoints = new int[_theme.socialGiftLoots.Count];
        _milestoneRatios = new float[_theme.socialGiftLoots.Count];
        foreach(ProtoThemedContentSocialGiftLoots loot in _theme.socialGiftLoots)
        {
            // `_pointsToReach` becomes the largest threshold. Example: milestones 5, 10 and 20
            // give 20, and ratios of 0.25, 0.5 and 1.0 below.
            if (_pointsToReach < loot.socialGiftsNeeded)
                _pointsToReach = loot.socialGiftsNeeded;
            _milestonePoints[counter] = loot.socialGiftsNeeded;
            counter++;
        }

        //calculate ratios based on the max number of points
        for (int i = 0; i < _milestoneRatios.Length; i++)
        {
            // This is float division, so a `_pointsToReach` of 0 gives NaN or infinity instead of
            // throwing.
            _milestoneRatios[i] = (float)_milestonePoints[i] / (float)_pointsToReach;
        }

        //Notify everyone who needs to know about the socialEventId
        NotifyPropertyChanged("getSocialItemId");

        //this will set the slider value
        updateProgressSlider();

        //store the starting value
        _lastSliderValue = _sliderValue;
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
            updateProgressSlider();
            NotifyPropertyChanged("getCurrentEventPoints");
            NotifyPropertyChanged("getPointsToNextMilestone");
            NotifyPropertyChanged("getPointsSlider");
        }
    }

    public void updateProgressSlider()
    {
        // Example: 15 gifts with a maximum of 20 give 0.75. Counts above the largest milestone
        // give a value above 1.
        _sliderValue = (float)getCurrentEventPoints / (float)_pointsToReach;
    }

    public float getLastPointsSlider
    {
        get { return _lastSliderValue; }
    }

    public float getPointsSlider
    {
        get { return this._sliderValue; }
    }

    public int getCurrentEventPointsTotal
    {
        get { return _pointsToReach; }
    }

    /// <summary>
    /// Walks the milestones in stored order and returns the first threshold strictly above the
    /// current count. Past the last one, it stays on the last. Example: with [5, 10, 20], a count
    /// of 10 returns 20 and a count of 25 also returns 20. The walk reads `_milestonePoints[0]`
    /// first, so it needs at least one milestone.
    /// </summary>
    public int getPointsToNextMilestone
    {
        get
        {
            int milestone = 0;

            while (_milestonePoints[milestone] <= getCurrentEventPoints)
            {
                milestone++;
                if (milestone >= _milestonePoints.Length)
                {
                    milestone = _milestonePoints.Length - 1;
                    break;
                }
            }
            return _milestonePoints[milestone];
        }
    }

    public int getCurrentEventPoints
    {
        get
        {
            return InventoryHelper.Currency.GetCount(getSocialItemId);
        }
    }

    public string getSocialItemId
    {
        get
        {
            return _theme.socialGiftItemId;
        }

    }


    /// <summary>
    /// Each int is boxed into an `object` array for the binding layer. `getMilestoneRatios` does
    /// the same with floats.
    /// </summary>
    public object[] getMilestones
    {
        get
        {
            List<object> temp = new List<object>();
            foreach(object o in _milestonePoints)
            {
                temp.Add(o);
            }

            return temp.ToArray();
        }
    }

    
    public object[] getMilestoneRatios
    {
        get
        {
            List<object> temp = new List<object>();
            foreach(float r in _milestoneRatios)
            {
                temp.Add(r);
            }

            return temp.ToArray();
        }
    }

    

    /// <summary>
    /// Threshold per milestone in theme order, parallel to `_milestoneRatios`.
    /// </summary>
    int[] _milestonePoints;
    float[] _milestoneRatios;
    int _pointsToReach;

    private float _sliderValue;
    private float _lastSliderValue;
    
    private ProtoThemedContent _theme;
}
