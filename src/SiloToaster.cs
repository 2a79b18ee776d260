/*
 * Chooses what the silo storage toaster shows from player level and silo status. It shows either a
 * teaser with the unlock level, a build button that opens the market, or a capacity meter. The
 * meter also offers an upgrade button when storage is full.
 */
using UnityEngine;
using Wellezo.Core.Util;

public class SiloToaster : StorageToaster 
{
	public GameObject MeterGroup;
	public GameObject UpgradeGroup;
	public GameObject TeaserGroup;
	public GameObject BuildGroup;
	public SVButtonCallDelegate UpgradeButton;
	public SVButtonCallDelegate BuildButton;
	public UILabel TeaserLabel;

	protected override void Start()
	{
		MeterGroup.SetActive(false);

		if(SVLevelManager.Instance.Level >= SiloManager.SiloUnlockLevel())
		{
			if(SiloManager.Instance.isSiloPlaced())
			{
				MeterGroup.SetActive(true);

				_locKey = "Silo_ToasterTotal";

				if(!SiloManager.Instance.isSiloBuilt())
				{
					// A placed but unbuilt silo holds nothing, so the meter starts and ends at
					// zero.
					_startValue = _targetValue = 0;
				}
				else
				{
					// When no range is set yet, both ends take the current silo item count.
					if(_startValue == 0 && _targetValue == 0)
					{
						_startValue = _targetValue = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Silo);
					}

					if(_targetValue >= FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo) && null != UpgradeGroup)
					{
						UpgradeGroup.SetActive(true);
						// Each button handler clears itself after one use; the upgrade handler
						// also hides its group.
						UpgradeButton.OnActivateMethod = (SVButtonCallDelegate d) =>
						{
							SVUIManager.Instance.OpenDialogByName("Silo-New");
							SVGameNotifications.RaiseOpenStorageUI(FarmStorageType.Silo);
							UpgradeButton.OnActivateMethod = null;
							UpgradeGroup.SetActive(false);
						};
					}
				}

				base.Start();
			} 
			else
			{
				BuildGroup.SetActive(true);
				BuildButton.OnActivateMethod = (SVButtonCallDelegate d) =>
				{
					// In visit mode the build button opens nothing but still unhooks itself.
					if(!SVGameManager.VisitMode)
					{
						Market.OpenDialog("Silo_01");
					}
					BuildButton.OnActivateMethod = null;
				};
			}
		}
		else
		{
			TeaserGroup.SetActive(true);
			TeaserLabel.text = Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Silo_Toaster_Teaser", new object[] { "level", SiloManager.SiloUnlockLevel() });
		}
	}

	protected override int GetLimit()
	{
		return (null != FarmStorageManager.Instance) ? FarmStorageManager.Instance.CurrentItemLimit(FarmStorageType.Silo) : 0;
	}

	public override void Setup(int start, int end)
	{
		base.Setup(start, end);
	}
}
