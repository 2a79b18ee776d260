/*
 * Shows or hides an alert badge on its own GameObject, as a number in a label or as a plain on/off
 * indicator, based on what SVAlertManager reports for the configured key. The AlertType picks the
 * lookup: ID gives a yes/no toggle, Category sums counts over _key plus each AdditionalKeys entry,
 * ClassName gives a count, and Manual leaves the badge to outside calls. AutoUpdate recomputes on
 * Awake, Start, OnEnable, each manager update broadcast and each change of Key. Deselecting the
 * linked tab hides the badge and, for ID and Category, removes the matching alerts from the
 * manager.
 */
using System;
using UnityEngine;

/// <summary>
/// This is notification system that is tied to the loc object.
/// </summary>
public class SVAlertBadge : MonoBehaviour
{
    public event Action OnClearNotif;

    public enum AlertType
    {
        Manual,
        ID,
        Category,
        ClassName,
    }

    //=========================inspector variables
    public AlertType type;    
    [SerializeField]
    private string _key;    
    /// <summary>
    /// Extra categories summed into the count and cleared along with _key; only read for Category.
    /// </summary>
    public string[] AdditionalKeys;    
    public UILabel counterLabel;
    public GameObject binaryIndicator;
    public SVTab clearWhenDeselectedTab;
    //=========================inspector variables

    // If we raise the clear notif event, then the manager handles the clearing of notifs itself
    private void RaiseClearNotif()
    {
        if (OnClearNotif != null)
            OnClearNotif();
    }

    public string Key
    {
        get { return _key; }
        set 
        { 
            _key = value;
            // Refreshes at once, so a badge given a new key at run time stops showing the old
            // key's state.
            AutoUpdate();
        }
    }

    void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so a hidden badge still hears updates and can
        // turn itself back on.
        TormeVexNotifications.AlertManagerUpdate += OnAlertManagerUpdate;

        if (clearWhenDeselectedTab != null)
            clearWhenDeselectedTab.OnTabDeselected += ClearNotifs;

		AutoUpdate();
    }

    void Start()
    {
        AutoUpdate();
    }

    void OnDestroy()
    {
        TormeVexNotifications.AlertManagerUpdate -= OnAlertManagerUpdate;

        if (clearWhenDeselectedTab != null)
            clearWhenDeselectedTab.OnTabDeselected -= ClearNotifs;
    }

    void OnEnable()
    {
        AutoUpdate();
    }

    void OnAlertManagerUpdate()
    {
        AutoUpdate();
    }    

    void ClearNotifs()
    {
        // A zero count deactivates the badge before the source alerts are cleared.
        UpdateNumAlerts(0);

        switch (type)
        {
            case AlertType.Manual:
                RaiseClearNotif();
                break;
            case AlertType.ID:
                SVAlertManager.RemoveAlertById(_key);
                break;
            case AlertType.Category:
                SVAlertManager.RemoveAlertsByCategory(_key);
                if (AdditionalKeys != null && AdditionalKeys.Length > 0)
                {
                    foreach (var key in AdditionalKeys)
                    {
                        SVAlertManager.RemoveAlertsByCategory(key);
                    }
                }
                    break;
            case AlertType.ClassName:
                // ClassName badges are only hidden; nothing is removed from the manager.
                break;
        }        
    }

    /// <summary>
    /// Count mode: shows the number and hides the binary indicator; 0 hides the badge, 3 shows "3".
    /// </summary>
    public void UpdateNumAlerts(int numAlerts)
    {
        UpdateLabel(numAlerts.ToStringInvariant ());

        if (binaryIndicator != null)
        {
            binaryIndicator.SetActive(false);
        }
        
        gameObject.SetActive(numAlerts > 0);
    }
    
    public void UpdateToggleAlert(bool active)
    {
        // Toggle mode hides the counter label and shows the indicator; false hides the whole
        // badge.
        if (active)
        {
            if (!gameObject.activeInHierarchy)
                gameObject.SetActive(true);

            if (counterLabel != null)
            {
                counterLabel.gameObject.SetActive(false);
            }

            if (binaryIndicator != null)
            {
                binaryIndicator.SetActive(active);
            }
        }
        else
        {
            if (gameObject.activeInHierarchy)
                gameObject.SetActive(false);
        }
    }

    void UpdateLabel(string text)
    {
        if (counterLabel != null)
        {
            counterLabel.gameObject.SetActive(true);
            counterLabel.text = text;
        }
    }

    private void AutoUpdate()
    {
        switch (type)
        {
            case AlertType.Manual:
                break;

            case AlertType.ID:
                UpdateToggleAlert(SVAlertManager.AlertExistsForId(_key));
                break;

            case AlertType.Category:
                // Example: _key with 2 alerts plus AdditionalKeys categories with 1 and 0 shows 3.
                int numAlerts = SVAlertManager.NumAlertsForCategory(_key);
                if (AdditionalKeys != null && AdditionalKeys.Length > 0)
                {
                    for (int i = 0; i < AdditionalKeys.Length; ++i)
                    {
                        numAlerts += SVAlertManager.NumAlertsForCategory(AdditionalKeys[i]);
                    }
                }
                    
                UpdateNumAlerts(numAlerts);
                break;

            case AlertType.ClassName:
                UpdateNumAlerts(SVAlertManager.NumAlertsForClassName(_key));
                break;
        }
    }
}
