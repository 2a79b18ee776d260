/*
 * One row in the language picker. It keeps its language name and code, shows the name on its
 * label, and reports both through onPick when clicked.
 */
using UnityEngine;

public class LanguagePickerCell : MonoBehaviour
{
    public delegate void PickHandler(string languageName, string languageCode);
    public PickHandler onPick;

    public string languageCode;
    public string languageName;

    public UILabel label;
    
    private UIToggle _checkbox;
    public UIToggle Checkbox
    {
        get
        {
            return _checkbox;
        }
    }

    void Awake()
    {
        // The toggle must be on the same object; Checkbox returns null otherwise.
        _checkbox = GetComponent<UIToggle>();
    }

    public void Setup(string languageName, string languageCode)
    {
        this.languageName = languageName;
        this.languageCode = languageCode;
        if (label != null)
        {
            label.text = languageName;
        }
    }

    private void OnClick()
    {
        if (onPick != null)
        {
            onPick(languageName, languageCode);
        }
    }
}
