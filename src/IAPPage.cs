/// <summary>
/// One page of the purchase dialog: the packages of its currency, which the dialog can make
/// unbuyable while a purchase runs.
/// </summary>
public class IAPPage : IAPPanel
{
	void Start()
	{
		RebuildIAPProductsPanel();
	}

	public void EnablePurchase()
	{
		EnableInAppPurchase();
	}

	public void DisablePurchase()
	{
		DisableInAppPurchase();
	}
}
