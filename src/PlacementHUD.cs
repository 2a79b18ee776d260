using UnityEngine;

/// <summary>
/// The buttons shown over an entity being placed: confirm, cancel, and (where allowed) sell and
/// store. It follows the entity (SVUIFollowTarget) and hands each button to the placement
/// controller.
/// </summary>
public class PlacementHUD : MonoBehaviour
{
	public UIButton ConfirmButton;
	public UIButton CancelButton;
	public UIButton SellButton;
	public UIButton StoreButton;

	private EntityPlacementController _controller;
	private bool _sellEnabled;
	private bool _storeEnabled;

	/// <summary>
	/// Opens the HUD from the controller's prefab with a sell button when selling is allowed, or
	/// the move-only one otherwise; the store button shows only when storing is allowed.
	/// </summary>
	public static PlacementHUD Create(EntityPlacementController controller, bool sellEnabled, bool storeEnabled)
	{
		GameObject prefab = sellEnabled ? controller.MoveSell_PlacementHUDPrefab : controller.MoveOnly_PlacementHUDPrefab;
		PlacementHUD hud = SVUIManager.Instance.CreateUIElement<PlacementHUD>(prefab);
		hud.Setup(controller, sellEnabled, storeEnabled);
		return hud;
	}

	private void Setup(EntityPlacementController controller, bool sellEnabled, bool storeEnabled)
	{
		_controller = controller;
		_sellEnabled = sellEnabled;
		_storeEnabled = storeEnabled;
		Listen(ConfirmButton, OnConfirm);
		Listen(CancelButton, OnCancel);
		Listen(SellButton, OnSell);
		Listen(StoreButton, OnStore);
		if (SellButton != null)
		{
			SellButton.gameObject.SetActive(sellEnabled);
		}
		if (StoreButton != null)
		{
			StoreButton.gameObject.SetActive(storeEnabled);
		}
	}

	private static void Listen(UIButton button, UIEventListener.VoidDelegate handler)
	{
		if (button != null)
		{
			UIEventListener.Get(button.gameObject).onClick = handler;
		}
	}

	/// <summary>
	/// True when the HUD was made with this set of buttons.
	/// </summary>
	public bool CheckEnabled(bool sellEnabled, bool storeEnabled)
	{
		return _sellEnabled == sellEnabled && _storeEnabled == storeEnabled;
	}

	/// <summary>
	/// Confirming is offered only where the entity may stand.
	/// </summary>
	public void SetCanConfirm(bool canConfirm)
	{
		if (ConfirmButton != null)
		{
			ConfirmButton.isEnabled = canConfirm;
		}
	}

	private void OnConfirm(GameObject go)
	{
		_controller.PlacementDone(true);
	}

	private void OnCancel(GameObject go)
	{
		_controller.PlacementDone(false);
	}

	private void OnSell(GameObject go)
	{
		_controller.Sell();
	}

	private void OnStore(GameObject go)
	{
		_controller.Store();
	}
}
