/*
 * A context menu that starts hidden, grows as items are added, and is placed beside a button when
 * shown. AddItem creates an item under the grid, resizes the background sprite and moves
 * LowerExtent to the new bottom edge; Show then measures the menu from LeftExtent and LowerExtent
 * to anchor it. Without a given anchor, Show finds the nearest SVContextMenuBounds ancestor and
 * picks the corner closest to the button. Closing, from the close button or an item, destroys the
 * whole menu object.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SVContextMenu : MonoBehaviour
{
    public SVButtonCallDelegate CloseButton;
    public Transform LeftExtent;
    public Transform LowerExtent;
    public GameObject Background;
    public UIGrid Grid;
    public GameObject ContextMenuItemPrefab;

    public float BorderSize;

    /// <summary>
    /// Kept in add order; the count drives the size, and an empty list makes Show close the menu.
    /// </summary>
    protected List<SVContextMenuItem> Items = new List<SVContextMenuItem>();

    protected virtual void Awake()
    {
        // Hidden until Show; CloseButton must be assigned or Awake fails.
        gameObject.SetActive(false);
        CloseButton.Clicked += CloseButton_Clicked;
    }

    void CloseButton_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
        // Unity defers Destroy to the end of the frame, so OnClosed still runs on a live object.
        OnClosed();
    }

    protected virtual void OnClosed() { }


    /// <summary>
    /// Creates a menu item with the given icon and label under the grid
    /// and resizes the background to fit all items.
    /// </summary>
    public SVContextMenuItem AddItem(string icon, string locKey, float iconScale=1f)
    {
        SVContextMenuItem item = NGUITools.AddChild(Grid.gameObject, ContextMenuItemPrefab).GetComponent<SVContextMenuItem>();
        item.ContextMenu = this;

        Items.Add(item);
        item.SetInfo(icon, locKey, iconScale);

        // Example: BorderSize 10, cellHeight 40, cellWidth 100, maxPerLine 4, six items: height
        // 260 is capped to 180, plates ceil(6/4)=2, width 220.
        float height = BorderSize * 2f + Items.Count * Grid.cellHeight;
        float width = BorderSize * 2f + Grid.cellWidth;
        // maxPerLine 0 means one unbounded column, so width stays one cell.
        if (Grid.maxPerLine > 0)
        {
            float maxHeight = BorderSize * 2f + Grid.maxPerLine * Grid.cellHeight;
            if (height > maxHeight)
                height = maxHeight;

            int numPlates = Mathf.CeilToInt(Items.Count / (float)Grid.maxPerLine);
            width = BorderSize * 2f + Grid.cellWidth * numPlates;
        }

        UISprite sprite = Background.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.width = Mathf.FloorToInt(width) ;
            sprite.height = Mathf.FloorToInt(height) ;
        }

        Vector3 pos = transform.localPosition;
        Vector3 extPos = LowerExtent.localPosition;
        // Marks the menu's bottom so Show can measure height from it.
        extPos.y = pos.y - height;
        LowerExtent.localPosition = extPos;

        return item;
    }

    [Flags]
    public enum AnchorPosition
    {
        /// <summary>
        /// Refers to TopLeft declared below, which C# enums allow.
        /// </summary>
        Default = TopLeft,
        Invalid = 0x0,
        Top = 0x1,
        Bottom = 0x2,
        Left = 0x4,
        Right = 0x8,

        /// <summary>
        /// Setting both opposite bits means centered on that axis.
        /// </summary>
        Middle = Top | Bottom,
        Center = Left | Right,

        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,

        TopCenter = Top | Left | Right,
        BottomCenter = Bottom | Left | Right,
        MiddleLeft = Top | Bottom | Left,
        MiddleRight = Top | Bottom | Right,

        MiddleCenter = Top | Bottom | Left | Right,

        VerticalMask = Top | Bottom,
        HorizontalMask = Left | Right,
    }

    public void Show(Transform buttonTransform, AnchorPosition? anchorPosition)
    {
        if (Items.Count == 0)
        {
            Close();
            return;
        }

        Vector3 pos = base.transform.position;
        pos.x = buttonTransform.position.x;
        pos.y = buttonTransform.position.y;

        if (!anchorPosition.HasValue)
        {
            SVContextMenuBounds boundary = null;
            // Walks up from the menu itself and stops at the first bounds component.
            for (var t = transform; t != null; t = t.parent)
            {
                if (null != (boundary = t.GetComponent<SVContextMenuBounds>()))
                    break;
            }
            if (boundary != null)
            {
                Vector3 buttonPos = buttonTransform.position;
                float horizLeftDelta   = Mathf.Abs(boundary.UpperLeftLimit.position.x - buttonPos.x);
                float horizRightDelta  = Mathf.Abs(boundary.LowerRightLimit.position.x - buttonPos.x);
                float vertTopDelta     = Mathf.Abs(boundary.UpperLeftLimit.position.y - buttonPos.y);
                float vertBottomDelta  = Mathf.Abs(boundary.LowerRightLimit.position.y - buttonPos.y);

                int newHorizontalLoc;
                // Picks the nearer side: a button 50 from the left limit and 300 from the right
                // gives Left; ties go to Right, and likewise to Bottom.
                if (horizLeftDelta < horizRightDelta)
                    newHorizontalLoc = (int)AnchorPosition.Left;
                else
                    newHorizontalLoc = (int)AnchorPosition.Right;

                int newVerticalLoc;
                if (vertTopDelta < vertBottomDelta)
                    newVerticalLoc = (int)AnchorPosition.Top;
                else
                    newVerticalLoc = (int)AnchorPosition.Bottom;

                anchorPosition = (AnchorPosition)(newHorizontalLoc | newVerticalLoc);
            }
            else
            {
                anchorPosition = AnchorPosition.Default;
                Debug.Log("show workshop context menu with default anchor position");
            }
        }

        float width  = this.transform.position.x - this.LeftExtent.position.x;
        float height = this.transform.position.y - this.LowerExtent.position.y;
        // Top keeps the origin at the button; Bottom raises it by the full height and Middle by
        // half.
        switch (anchorPosition.Value & AnchorPosition.Middle)
        {
            case AnchorPosition.Middle: pos.y += height / 2; break;
            case AnchorPosition.Bottom: pos.y += height; break;
        }
        // Right keeps the origin at the button; Left shifts it by the full width and Center by
        // half.
        switch (anchorPosition.Value & AnchorPosition.Center)
        {
            case AnchorPosition.Left:   pos.x += width ; break;
            case AnchorPosition.Center: pos.x += width / 2 ; break;
        }
 
        base.transform.position = pos;
        base.gameObject.SetActive(true);
    }
}
