/*
 * Decides when to show a mid-level reward dialog as XP grows within a level, and picks or rolls
 * its rewards. Each dialog proto has an XP requirement. TryShowDialog finds the highest
 * requirement above lastThresh and at or below current XP, then queues a dialog through
 * DialogManager. Closing that dialog moves lastThresh up to the requirement. lastThresh is saved
 * in the user blob; lastQueuedThresh lives only in memory.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MidLevelManager : MonoBehaviour, IUserBlobCallbacks2 {
	public static MidLevelManager Instance; // assigned in constructor
	private int lastThresh = 0;
	private int lastQueuedThresh = 0;

	/// <summary>
	/// Only an exact MidLevelManager instance sets Instance, so a subclass instance leaves it
	/// unchanged.
	/// </summary>
	public MidLevelManager () {
		// hack because MonoBehaviours are hard
		if( GetType() == typeof(MidLevelManager) ) {
			Instance = this;
		}
	}

	public void Awake() {
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	void Start() {
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	void OnDestroy() {
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
	}

	/// <summary>
	/// Shows the rewards without rolling them. The tuning setting picks the table: 2 uses
	/// lootTableId2, 3 uses lootTableId3, and any other value uses lootTableId. Null data gives an
	/// empty dictionary.
	/// </summary>
	static public Dictionary<string,int> PeekRewards(ProtoCustomMidLevelDialog data) {
		if (data == null) {			
			return new Dictionary<string,int> ();
		}
		switch ((int)PelneVexDatabase.GetSetting ("MidLevelEncouragementTuning")) {
			case 2:
				return LootTableManager.Instance.PeekDoobers (data.lootTableId2);
			case 3:
				return LootTableManager.Instance.PeekDoobers (data.lootTableId3);
			default:
				return LootTableManager.Instance.PeekDoobers (data.lootTableId);
		}	
	}

	static public Dictionary<string,int> RollRewards(ProtoCustomMidLevelDialog data) {
		if (data == null) {
			return new Dictionary<string,int> ();
		}
		switch ((int)PelneVexDatabase.GetSetting ("MidLevelEncouragementTuning")) {
		case 2:
			return LootTableManager.Instance.RollDoobers (data.lootTableId2);
		case 3:
			return LootTableManager.Instance.RollDoobers (data.lootTableId3);
		default:
			return LootTableManager.Instance.RollDoobers (data.lootTableId);
		}	
	}

	/// <summary>
	/// Returns the proto with the smallest requirement strictly above xp, or null. For requirements
	/// 100, 250 and 400 with xp 250, it returns 400.
	/// </summary>
	static public ProtoCustomMidLevelDialog FindNextProtoData(int xp) {
		ProtoCustomMidLevelDialog bestProtoData = null;
		Dictionary<string, ProtoCustomMidLevelDialog> protos = PelneVexDatabase.GetDataByType<ProtoCustomMidLevelDialog> (true);
		foreach( KeyValuePair<string,ProtoCustomMidLevelDialog> p in protos ) {
			ProtoCustomMidLevelDialog proto = p.Value;
			if( xp < proto.xpRequirement ) {
				if( bestProtoData == null || bestProtoData.xpRequirement > proto.xpRequirement ) {
					bestProtoData = proto;
				}
			}
		}
		return bestProtoData;
	}

	/// <summary>
	/// Returns the proto with the largest requirement in (xpMin, xpMax]. Raising xpMin on each
	/// match makes the result independent of dictionary order. For the range (99, 300] with
	/// requirements 100, 250 and 400, it returns 250.
	/// </summary>
	ProtoCustomMidLevelDialog FindProtoDataForXpRange(int xpMin, int xpMax) {
		ProtoCustomMidLevelDialog bestProtoData = null;
		Dictionary<string, ProtoCustomMidLevelDialog> protos = PelneVexDatabase.GetDataByType<ProtoCustomMidLevelDialog> (true);
		foreach( KeyValuePair<string,ProtoCustomMidLevelDialog> p in protos ) {
			ProtoCustomMidLevelDialog proto = p.Value;
			if( xpMin < proto.xpRequirement && proto.xpRequirement <= xpMax ) {
				xpMin = proto.xpRequirement;
				bestProtoData = proto;
			}
		}
		return bestProtoData;
	}

	public void OnGameDidLoad() {
		TryShowDialog();
	}

	public void ResetLastThresh() {
		int xp = SVLevelManager.Instance.XP;
		// Ranges exclude their lower bound, so xp - 1 lets a requirement equal to the current XP
		// still count.
		this.lastThresh = xp - 1; // assign a new lastThresh
	}

	/// <summary>
	/// A level-up only moves the threshold. Otherwise, only a positive gain triggers a check, using
	/// the level at the XP held before the gain.
	/// </summary>
	public void CheckMidLevelUp(bool levelup, int amount, int delta) {
		if (levelup) {
			lastThresh = amount - 1; // exclude level-up at endLine
		} else {
			if( delta <= 0 ) {
				return;
			}
			int currentLevel = PelneVexDatabase.GetProtoLevelForXp( amount - delta ).level;
			TryShowDialog(currentLevel);
		}
	}

	private void TryShowDialog(int currentLevel = 0) {
		if ( SVLevelManager.Instance.IsMaxLevel() ) {
			return;
		}
		if (SVGameManager.VisitMode) {
			return;
		}
		var inventory = InventoryHelper.Currency;
		if (inventory == null) {
			return;
		}
		int currentXp = inventory.GetCount("xp");

		// Zero means unset, for example after restoring a missing key. Then only a requirement
		// exactly equal to the current XP qualifies.
		if (this.lastThresh <= 0) {
			this.lastThresh = currentXp - 1; // assign a new lastThresh
		}
		var proto = FindProtoDataForXpRange( this.lastThresh, currentXp); 
		if ( proto == null ) {
			return;
		}

		// After queueing, this holds the queued requirement, so a repeat call finds nothing new
		// until XP passes a further requirement.
		if (this.lastQueuedThresh <= 0) {
			this.lastQueuedThresh = this.lastThresh;
		}

		var queuedProto = FindProtoDataForXpRange( this.lastQueuedThresh, currentXp ); 
		if ( queuedProto == null ) {
			return; // nothing queued then.
		}

		if (currentLevel == 0) {
			currentLevel = inventory.GetCount("level");
		}

		if (!FTUEManager.IsFTUEActive()) {
			SVUIManager.Instance.CloseAllDialogs();
		}

		// Setting this before Add keeps a second call from queueing the same proto again.
		this.lastQueuedThresh = proto.xpRequirement; // has to be assigned ASAP before de-queue deferral
		// The second delegate lets the entry run only outside the FTUE. The first delegate
		// rechecks XP and level, since both may change while the entry waits.
		DialogManager.Instance.Add(() => {
			if (inventory == null) {
				return;
			}
			currentXp = inventory.GetCount("xp");
			int levelAtDequeueTime = inventory.GetCount("level");
			if (levelAtDequeueTime != currentLevel) {
				this.lastThresh = currentXp-1;
				return; // obsolete, will be covered by LevelMgr
			}

			// This search runs again from lastThresh, so the dialog shows the highest requirement
			// reached by dequeue time.
			proto = FindProtoDataForXpRange( this.lastThresh, currentXp ); 
			if (proto == null) {
				return;
			}			

			var dialog = SVUIManager.Instance.OpenCustomDialog<MidLevelDialog>();
			if (dialog == null) {
				return;
			}
			dialog.Setup( proto, () => {
				this.lastThresh = proto.xpRequirement;
			});
		}, () => {
			return !FTUEManager.IsFTUEActive();
		});
	}

	public BlobSaveDictionary GetBlobDataToSave() {
		return new BlobSaveDictionary{{"lastThresh", this.lastThresh}};
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict) {
		// A missing key restores 0, which TryShowDialog treats as unset.
		this.lastThresh = dict.GetOrDefault("lastThresh", 0);
	}
}
