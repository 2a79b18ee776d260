/*
 * Pairs an NGUI input field with a label. It exposes the password mode and the text as properties,
 * and relabels through a localized key.
 */
using UnityEngine;

public class LabelledTextBox : MonoBehaviour
{
    public UILabel Label;
    public SVLocLabel LocLabel;
    public UIInput Input;

    public bool IsPassword
    {
        get
        {
            return Input.inputType == UIInput.InputType.Password;
        }
        // True sets Password and false always sets Standard, so any other input type is replaced
        // when this is set to false.
        set
        {
            if (value)
            {
                Input.inputType = UIInput.InputType.Password;
            }
            else
            {
                Input.inputType = UIInput.InputType.Standard;
            }
        }
    }

    public string Text
    {
        get
        {
            return Input.value;
        }
        set
        {
            Input.value = value;
        }
    }

    public void SetLocLabel(string package, string locKey, params object[] replacements)
    {
        // The package and key must be set before Localize so the replacements are applied to the
        // new key.
        LocLabel.LocPackage = package;
        LocLabel.LocKey = locKey;
        LocLabel.Localize(replacements);
    }
}
