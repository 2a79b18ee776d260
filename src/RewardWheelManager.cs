using UnityEngine;

/// <summary>
/// The watch-to-earn reward wheel: opens the wheel of the quest or of the game board, and spins
/// the open wheel, choosing the slot (1 to 12) it stops on. The wheel is on when the runtime
/// settings turn it on.
/// </summary>
public class RewardWheelManager : MonoBehaviour
{
	public const int SLOT_COUNT = 12;
	const string kFeatureKey = "W2E_Reward_Wheel_Enabled";
	const string kQuestWheelDialog = "WatchToEarnWheel_Quest";
	const string kGameBoardWheelDialog = "WatchToEarnWheel_GameBoard";

	/// <summary>
	/// One wheel: its slot (as the ads know it) and the slot it last stopped on.
	/// </summary>
	public class GameWheel
	{
		public readonly string SlotId;
		public int PlacementLastSlotWon { get; set; }

		public GameWheel(string slotId)
		{
			SlotId = slotId;
		}
	}

	public static RewardWheelManager Instance { get; private set; }

	public static bool FEATURE_ON
	{
		get { return Instance != null && SVZRuntime.GetOrDefault(kFeatureKey, false); }
	}

	public GameWheel CurrentGameWheel { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void OpenQuestWheelDialog()
	{
		OpenWheel(AdsPlatformManager.QUEST_SLOT_ID, kQuestWheelDialog);
	}

	public void OpenGameBoardWheelDialog()
	{
		OpenWheel(AdsPlatformManager.GAMEBOARD_SLOT_ID, kGameBoardWheelDialog);
	}

	private void OpenWheel(string slotId, string dialogName)
	{
		CurrentGameWheel = new GameWheel(slotId);
		SVUIManager.Instance.OpenDialogByName(dialogName);
	}

	/// <summary>
	/// Chooses the slot the open wheel stops on.
	/// </summary>
	public void SpinCurrentGameWheel()
	{
		if (CurrentGameWheel == null)
		{
			CurrentGameWheel = new GameWheel(AdsPlatformManager.QUEST_SLOT_ID);
		}
		CurrentGameWheel.PlacementLastSlotWon = Random.Range(1, SLOT_COUNT + 1);
	}
}
