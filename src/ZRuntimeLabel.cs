/*
 * Shows the runtime value for ZRuntimeKey in Label, refreshed every frame, or an empty string when
 * none exists; a missing label or empty key does nothing.
 */
using UnityEngine;

public class ZRuntimeLabel : MonoBehaviour
{
    public UILabel Label;
    public string ZRuntimeKey;

    void Start()
    {
        UpdateLabel();
    }

    void Update()
    {
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (Label == null)
            return;

        if (string.IsNullOrEmpty(ZRuntimeKey))
            return;

        var value = SVZRuntime.GetOrDefault(ZRuntimeKey, string.Empty);

        Label.text = value;
    }
}
