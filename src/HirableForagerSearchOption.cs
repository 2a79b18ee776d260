/// <summary>
/// Plain holder for an item name, a quantity and whether that option is selected.
/// </summary>
public class HirableForagerSearchOption
{
  public int Quantity;
  public bool Selected;
  public string ItemName;

  public HirableForagerSearchOption(int inQuantity, bool inSelected, string inItemName) {
    Quantity = inQuantity;
    Selected = inSelected;
    ItemName = inItemName;
  }
}
