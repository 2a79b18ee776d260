/*
 * Fills a locked-feature view model. The expansion overload passes the expansion's custom icon and
 * unlock level to the hero overload. That overload shows the object, sets the head icon prefab
 * only when a hero id is given, and formats the level into the description.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class GenericLockedPanelComingSoon : ViewModelBase {
	private ProtoLandExpansion _expansion;
	
	public AttachAndAnimate headIconAttachAndAnimate;
	
	private string _lockedDescription;
	
	public void Setup(ProtoLandExpansion expansion, string descriptionId = null) {
		_expansion = expansion;
		Setup(_expansion.customIcon, descriptionId, expansion.unlockLevel);
	}

	public void Setup(string heroId, string descriptionId = null, int unlockLevel = 0) {
		gameObject.SetActive(true);
		if (headIconAttachAndAnimate != null && !string.IsNullOrEmpty(heroId)) {
			ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroId);
			headIconAttachAndAnimate.PrefabPath = hero.visualHeadUI;
		}
		_lockedDescription = ZLoc.T2("Dialogs", descriptionId, "level", unlockLevel);
		// Runs after the description is stored, so bound views read the new LockedDescription.
		NotifyAllPropertiesChanged();
	}

	
	
	public string LockedDescription {
		get { return _lockedDescription; }
	}
}
