using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

/// <summary>
/// One reward cell in the level-up toast: icon sprite plus localized amount label.
/// </summary>
public class XpToasterCell : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Label;

    public void Setup(string icon, int amount)
    {
        if (Icon != null)
        {
            UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(icon, null);
            // Captures the inspector scale before MakePixelPerfect overwrites it, so the intended
            // size can be restored.
            Vector3 iconScale = Icon.transform.localScale;

            if(atlas != null)
            {
                Icon.atlas = atlas;
                Icon.spriteName = icon;
                //This is like, MakeSmaller, because we may have resized the icon in the inspector in the future
                Icon.MakePixelPerfect();
                
                //The following image-resizing section makes it pixel perfect and scales it up to whatever it was in the inspector
                //Scaling this way is necessary prevent texture filtering artifacts
                if (Icon.transform.localScale.x > Icon.transform.localScale.y)
                {
                    iconScale.y = iconScale.x * Icon.transform.localScale.y / Icon.transform.localScale.x;
                }
                else
                {
                    iconScale.x = iconScale.y * Icon.transform.localScale.x / Icon.transform.localScale.y;
                }

                Icon.transform.localScale = iconScale;
            }
        }

        if (Label != null)
        {
            Label.text = ZLoc.T2("Dialogs", "XpToaster_CellLabel", new object[] { "amount", amount });
        }
    }
}
