/*
 * Sets its UILabel from a localization package and key, with optional replacements. When the
 * locale changes, it localizes again with the last replacements and refits any sibling fit
 * component, so a label sized for a different string length is fitted again.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

[RequireComponent(typeof(UILabel))]
public class SVLocLabel : MonoBehaviour
{
    public string LocPackage = "Dialogs";
    public string LocKey = string.Empty;
    protected object[] replacements;
    
    private UILabel _label;

    /// <summary>
    /// Localizes only if the localization system already exists, but it subscribes to locale
    /// changes either way. Subclasses can fill replacements before this runs.
    /// </summary>
    public void Awake()
    {
        if (ZLoc.instance != null)
        {
            _label = GetComponent<UILabel>();
            Localize(replacements);
        }
        ZLocManager.LocaleChanged += OnLocaleChanged;
    }

    public void OnDestroy()
    {
        ZLocManager.LocaleChanged -= OnLocaleChanged;
    }

    void OnLocaleChanged()
    {
        Localize(replacements);
        //need to force a the sub label fit to force a refit or we will get funning text if the label previously
        //has been used to fit with a different string length
        SVLabelFloatFit floatFit = GetComponent<SVLabelFloatFit>();
        if (floatFit != null)
        {
            floatFit.refresh();
            floatFit.lastProcessedText = floatFit.label.processedText;
        }

        SVLabelFit labelFit = GetComponent<SVLabelFit>();
        if (labelFit != null)
        {
            labelFit.refresh();
        }
    }
    
    /// <summary>
    /// A single Dictionary argument goes to the named-key form, and anything else goes positionally
    /// to T2. The argument array is stored, so calling Localize() with no arguments leaves an empty
    /// array for later locale changes.
    /// </summary>
    public void Localize(params object[] replacements)
    {
        if(_label == null)
        {
            _label = GetComponent<UILabel>();
        }
        
        this.replacements = replacements;
        string locKeyOverride = GetLocKey();

        if (replacements != null && replacements.Length == 1 && replacements[0] is Dictionary<string, object>)
        {
            _label.text = ZLoc.T(LocPackage, locKeyOverride, replacements[0] as Dictionary<string, object>);
        }
        else
        {
            _label.text = ZLoc.T2(LocPackage, locKeyOverride, replacements);
        }
    }

    /// <summary>
    /// Subclasses can override this to supply a key other than LocKey.
    /// </summary>
    public virtual string GetLocKey()
    {
        return LocKey;
    }

    public string GetCurrentText()
    {
        return _label.text;
    }
}
