/// <summary>
/// Crafting dialog contract covering ingredient checks, forced buyout, arrow placement, fly-off
/// text, slot grow and shrink, and the recipe animation.
/// </summary>
public interface ICraftingDialog
{
	bool CheckAllIngredients();
	void ForceShowBuyout();
	void OnIngredientPress(bool pressed);
	void PlaceArrow(float y);
	void SpawnFullFlyOffText();
	void SpawnSlotsFullFlyOffText();
	void OnStartCraftingAnimationComplete();
	void GrowNextSlot();
	void ShrinkNextSlot();
	void StartRecipeAnimation(string item);
}
