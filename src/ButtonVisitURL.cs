/*
 * On click, looks up a URL under a runtime config key and opens it, first closing the given dialog
 * once a key is found.
 */
using UnityEngine;

public class ButtonVisitURL : MonoBehaviour
{
    public GameObject DialogToClose;
    public string ZRuntimeKey;
    public string ZRuntimeKeyPhones;

    void Start()
    {
        if (string.IsNullOrEmpty(ZRuntimeKey))
        {
            return;
        }
    }

    void OnClick()
    {
        // Tablets always use ZRuntimeKey; phones use ZRuntimeKeyPhones when it is set and
        // otherwise fall back to ZRuntimeKey.
        string key = SVUIHelper.IsTablet || string.IsNullOrEmpty(ZRuntimeKeyPhones) ? ZRuntimeKey : ZRuntimeKeyPhones;

        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        if (DialogToClose != null)
        {
            SVUIManager.Instance.CloseDialog(DialogToClose);
        }

        string url = SVZRuntime.GetOrDefault(key, string.Empty);

        if(!string.IsNullOrEmpty(url))
        {
            GameSettingsDialog.VisitUrl(url);
        }
    }
}
