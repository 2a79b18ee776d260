/*
 * One context menu entry with a sprite and localized label; its button closes the owning menu,
 * then raises Clicked with this item.
 */
using UnityEngine;
using System;

public class SVContextMenuItem : MonoBehaviour
{
    public SVContextMenu ContextMenu { get; set; }

    public UISprite Sprite;
    public SVLocLabel Label;
    public SVButtonCallDelegate Button;

    public event Action<SVContextMenuItem> Clicked;

    void Start()
    {
        Button.Clicked += Button_Clicked;
    }

    void Button_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        // ContextMenu must be set first, as AddItem does.
        ContextMenu.Close();
        if (Clicked != null)
            Clicked(this);
    }

    public void SetInfo(string icon, string locKey, float iconScale = 1f)
    {
        Sprite.SetSprite(icon);
        // Multiplies the current scale, so repeated SetInfo calls compound it.
        Sprite.transform.localScale *= iconScale;
        Label.LocKey = locKey;
        Label.Localize();
    }
}
