/*
 * Builds a grid with one cell per known language and ticks the current locale. A cell click passes
 * the language name and code to onPick and then destroys the picker. A click on the picker itself
 * only closes it.
 */
using UnityEngine;

public class LanguagePicker : MonoBehaviour
{
    public delegate void LanguagePickHandler(string languageName, string languageCode);
    public LanguagePickHandler onPick;

    public LanguagePickerCell cellPrefab;
    public UIGrid grid;

    void Start()
    {
        int ticker = 0;
        // Keys of the translation table are locale codes and values are display names.
        foreach (var pair in ZLocManager._languageLocaleTranslation)
        {
            string locale = pair.Key;
            string name = pair.Value;
            LanguagePickerCell cell = NGUITools.AddChild(grid.gameObject, cellPrefab.gameObject).GetComponent<LanguagePickerCell>();
            cell.Setup(name, locale);
            cell.onPick += OnLanguageCellClick;
            // Zero-padded names keep a name-sorted grid in the table's order: "0009" sorts before
            // "0010", whereas "9" would sort after "10".
            cell.name = string.Format("{0:0000}", ticker++);
            // Checkbox is read right after AddChild, so it relies on the cell's Awake having
            // cached its UIToggle. Only the cell matching the current locale starts ticked.
            cell.Checkbox.startsActive = ZLocManager.Instance.Locale == locale;
            cell.Checkbox.value = ZLocManager.Instance.Locale == locale;
        }
    }

    void OnLanguageCellClick(string languageName, string languageCode)
    {
        if (onPick != null)
        {
            onPick(languageName, languageCode);
        }
        // The picker destroys itself after reporting, so each picker delivers at most one pick.
        Object.Destroy(gameObject);
    }

    void OnClick()
    {
        Object.Destroy(gameObject);
    }
}
