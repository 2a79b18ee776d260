/*
 * View model for the buy-treats dialog of one habitat; its Treats list of feed ids drives the
 * cells, and closing it returns to the habitat.
 */
using System.Linq;
using UnityEngine;

public class CritterBuyTreatsDialog : ViewModelBase
{
	[System.NonSerialized] public ProtoCritterHabitat habitat;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if ((models.Length < 1) || !(models[0] is ProtoCritterHabitat) || models[0] == null)
		{
			return;
		}

		habitat = models[0] as ProtoCritterHabitat;

		var dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDelegate = OnClose;
		}

		StatManager.Instance.TrackCount("hud_clicks", "dialog", "critters_feed_OOR", "buy_button", 1);
	}

	public string[] Treats
	{
		get { return habitat.feeds.Keys.ToArray();  }
	}

	public void OnClose()
	{
		// A synthetic tap takes the same path as a player touch, so interaction mode is entered
		// again unless visit mode is on.
		CritterHabitat habitatInWorld = CritterHabitat.GetById(habitat.id);
		var touchController = habitatInWorld.GetComponent<CritterHabitatTouchController>();
		touchController.OnTouch(new SVTapEvent(null));
	}
}
