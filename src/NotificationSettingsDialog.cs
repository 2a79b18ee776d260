/*
 * Builds a notification settings list from two parallel inspector arrays. Each name becomes a
 * card, and the entry at the same index is a comma-separated list of notification tier numbers
 * that the card switches together. A row counts as enabled only when all its tiers are enabled,
 * and toggling it writes every tier, requests a user save and records a stat.
 * StatNotifEnabledState reads the same arrays from the dialog prefab to report each row's state
 * without opening the dialog.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class NotificationSettingsDialog : MonoBehaviour
{
    public UIGrid SettingsGrid;
    public NotificationSettingsDialogCard cardPrefab;

    public string[] NotifNames;
    public string[] NotifEnableTiers;
    private int[][] _notifEnableTiers;

    private const string LOC_PREFIX = "NotifSettings_";
	
    public static bool IsEnabled
    {
        get
        {
            // True only for variant 1 of the customization experiment; any other variant, or no
            // manager, gives false.
            if (EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt("tt_ln_customization") == 1)
                return true;
            return false;
        }
    }

    void Start()
    {
        StatManager.Instance.TrackCount("hud_clicks", "custom_notif_dialog", "view", 1);
        _notifEnableTiers = GetTierMap();
        // Card index i is boxed as the card's data and comes back as the argument of ToggleTier.
        for (int i = 0; i < _notifEnableTiers.Length; i++)
        {
            bool enabled = IsIndexEnabled(_notifEnableTiers, i);
            if (cardPrefab != null)
            {
                NotificationSettingsDialogCard instance = Instantiate(cardPrefab) as NotificationSettingsDialogCard;
                instance.Setup(i, LOC_PREFIX + NotifNames[i], enabled);
                instance.OnToggleDelegate = ToggleTier;
                instance.transform.parent = SettingsGrid.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;
            }
        }
        SettingsGrid.Reposition();
    }

    private int[][] GetTierMap()
    {
        // Row count is the shorter array's length, so extra names or tier lists are ignored. For
        // example, the entry 1,3 parses to [1, 3], and 2,x parses to [2, -1].
        int[][] result = new int[Mathf.Min(NotifEnableTiers.Length, NotifNames.Length)][];
        for (int i = 0; i < result.Length; i++)
        {
            string[] tierStrings = NotifEnableTiers[i].Split(',');
            result[i] = new int[tierStrings.Length];
            for (int j = 0; j < tierStrings.Length; j++)
            {
                int temp;
                if (int.TryParse(tierStrings[j], out temp))
                    result[i][j] = temp;
                else
                    result[i][j] = -1;
            }
        }
        return result;
    }

    void OnDestroy()
    {
        StatManager.Instance.TrackCount("hud_clicks", "custom_notif_dialog", "close", 1);
    }

    private static bool IsIndexEnabled(int[][] tierMap, int index)
    {
        // Split always yields at least one piece, so even an empty tier string gives a row of
        // [-1].
        for (int i = 0; i < tierMap[index].Length; i++)
        {
            if (!LocalNotificationManager.IsTierEnabled(tierMap[index][i]))
                return false;
        }
        return true;
    }

    public bool ToggleTier(object data)
    {
        int i = (int)data;
        bool enabled = IsIndexEnabled(_notifEnableTiers, i);
        // Every tier takes the opposite of the combined state, so a partly enabled row, whose
        // combined state is false, becomes fully enabled.
        for (int j = 0; j < _notifEnableTiers[i].Length; j++)
        {
            LocalNotificationManager.SetTierEnabled(_notifEnableTiers[i][j], !enabled);
        }
        SVGameManager.RequestSaveUserBlob();
        StatManager.Instance.TrackCount("hud_clicks", "custom_notif_dialog", !enabled ? "enable" : "disable", NotifNames[i].ToLowerInvariant(), 1);
        // The new state is returned for the card to display.
        return !enabled;
    }
    
    public static void StatNotifEnabledState()
    {
        // Reads the prefab's serialized arrays, so no dialog instance is needed.
        SVDialog prefab = SVUIManager.Instance.GetCustomDialogPrefab<NotificationSettingsDialog>();
        if (prefab != null)
        {
            NotificationSettingsDialog dialog = prefab.GetComponent<NotificationSettingsDialog>();
            if (dialog != null)
            {
                int[][] tierMap = dialog.GetTierMap();
                for (int i = 0; i < tierMap.Length; i++)
                {
                    bool enabled = IsIndexEnabled(tierMap, i);
                    StatManager.Instance.TrackCount("settings", "push_notif", enabled ? "enabled" : "disabled", dialog.NotifNames[i].ToLowerInvariant(), 1);
                }
            }
        }
    }
}
