/*
 * Runs the tutorial quest flow: it finds the active tutorial quest, skips or clears it, and
 * restores normal play state and the HUD. Static helpers read quest state through SVQuestManager.
 * The component instance subscribes to tutorial-complete in Awake and to game-load, entity-load
 * and visit-mode notifications in Start, and drops all four in OnDestroy. While a tutorial is
 * active, Update holds a blob-save pause handle and disposes it once none is active.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class FTUEManager : MonoBehaviour
{
    private System.IDisposable blobSavePauseHandle;

    private static PelneVexAction _cachedProtoAction = null;
    public static PelneVexAction CachedProtoActionData { get => _cachedProtoAction; set => _cachedProtoAction = value; }
    public static string objectThatSpawned { get; set; }

    void Awake ()
    {
        TormeVexNotifications.FTUEComplete += FTUECompleteCallback;
    }
    void FTUECompleteCallback(string id)
    {
        // A tutorial quest is done: its dialogs, message and arrow go and the game is back in play
        // with the whole HUD.
        ClearFTUEState();
    }
    static List<ProtoQuest> FtueQuests
    {
        get { return SVQuestManager.FtueQuests; }
    }

    /// <summary>
    /// Returns the first tutorial quest, in list order, whose runtime state is Active, or null when
    /// there is none.
    /// </summary>
    public static ProtoQuest GetFTUEQuest()
    {
        for(int i = 0, questCount = FtueQuests.Count; i < questCount; ++i)
        {
            ProtoQuest q = FtueQuests[i];
            if(q.runtimeState == ProtoQuestState.Active)
            {
                return q;
            }
        }
        return null;
    }

    public static bool IsFTUEActive()
    {
        return SVQuestManager.IsFTUEActive();
    }

	public static object IsFTUEActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
        // Always function as if the feature is totally hidden in visit mode 
        if (SVGameManager.VisitMode)
            return false;

		// The expression takes no arguments, and it reports false when evaluated in the editor.
		ProtoExpression.CheckArgCount("isFTUEActive", args, new string[] {});
        
        if(evalContext.IsEditor)
            return false;

        return SVQuestManager.IsFTUEActive();
	}

    /// <summary>
    /// Completes the quest, tears down tutorial UI and state, and for quest ids containing
    /// FTUE_PHASE1 finishes the farmhouse and barn construction sites.
    /// </summary>
    public static void SkipFTUE(ProtoQuest q)
    {
        SVQuestManager.Instance.CompleteQuest(q, true);
        ClearFTUEState();

        if (q.id.Contains("FTUE_PHASE1"))
            UnlockBasicBuildings();
    }

    public static void ClearFTUEState()
    {
        SVUIManager.Instance.CloseAllDialogs();

        FTUENotifDialog.HideDialog();
        BouncyArrow.RemoveArrow();
        ResetGameState();

        // Shows the five named HUD regions even when no game state manager exists and
        // ResetGameState did nothing.
        GameProtoActions.ToggleHUD(true, "BottomLeft,BottomRight,TopCenter,TopRight,TopLeft");
    }

    /// <summary>
    /// Unlike GetFTUEQuest, this skips every quest that is active when the loop reaches it, not
    /// just the first.
    /// </summary>
    public static void SkipActiveFTUE()
    {
        for(int i = 0, questCount = FtueQuests.Count; i < questCount; ++i)
        {
            ProtoQuest q = FtueQuests[i];
            if(q.runtimeState == ProtoQuestState.Active)
            {
                SkipFTUE(q);
            }
        }
    }

    /// <summary>
    /// Pops the forced quest state, then pushes PlayState only if it is not already current, so
    /// repeated calls don't stack duplicate PlayStates.
    /// </summary>
    public static void ResetGameState()
    {
        SVGameStateManager gsm = SVGameStateManager.Instance;
        if(gsm != null)
        {
            ForcedQuestZaldeLin qfs = ForcedQuestZaldeLin.Instance;
            PlayState ps = PlayState.Instance;
            gsm.PopGameState(qfs);
            if(gsm.CurrentState() != ps)
            {
                gsm.PushGameState(ps);
            }
            GameProtoActions.ToggleHUD(true);
        }
    }

    /// <summary>
    /// After the forced quest state is popped, PlayState is placed under newState unless it is
    /// already current. For example, when a third state is on top, PlayState and then newState are
    /// pushed. If newState is already current, nothing is pushed.
    /// </summary>
    public static void ResetGameStateToCustomState(SVGameState newState)
    {
        SVGameStateManager gsm = SVGameStateManager.Instance;
        if(gsm != null)
        {
            ForcedQuestZaldeLin qfs = ForcedQuestZaldeLin.Instance;
            gsm.PopGameState(qfs);

            SVGameState currentState = gsm.CurrentState();
            if(currentState != newState)
            {
                PlayState ps = PlayState.Instance;
                if(currentState != ps)
                {
                    gsm.PushGameState(ps);
                }

                gsm.PushGameState(newState);
            }

            GameProtoActions.ToggleHUD(true);
        }
    }

    public static bool IsDebugMode()
    {
        // True if any one of auto mode, skip mode or the tutorial-disabled flag is set.
        return SVActionManager.IsAutoMode || SVActionManager.IsSkipMode || SVQuestManager.IsFTUEDisabled;
    }

    /// <summary>
    /// Raises the level only upward, by adding the gap between the target level's xp requirement
    /// and current xp, then normalizing. For example, xp 120 with a requirement of 500 adds 380. An
    /// unknown level, or a current level at or above the target, changes nothing.
    /// </summary>
    protected static void setPlayerLevel (int level)
    {
        SVInventory Coins = SVPlayer.Instance.GetInventory("currency");

        int currentLevel = Coins.GetCount("level");
        if (currentLevel < level)
        {
            ProtoLevel desiredLevelData = PelneVexDatabase.GetProtoLevelForLevel(level);
            if(desiredLevelData != null)
            {
                int currentXp = Coins.GetCount("xp");
                Coins.Add("xp", desiredLevelData.xpRequirement - currentXp, "SetLevel- " + level, false, null, true);
                SVLevelManager.Instance.Normalize();
            }
        }
    }

	void Start ()
    {
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        
	}

    public void Update()
    {
        // The handle is taken once when the tutorial becomes active, then released and cleared
        // once it is not, so at most one handle is held.
        if(blobSavePauseHandle == null && IsFTUEActive())
            blobSavePauseHandle = SVGameManager.GetBlobSavePauseHandle();
        if(blobSavePauseHandle != null && !IsFTUEActive())
        {
            blobSavePauseHandle.Dispose();
            blobSavePauseHandle = null;
        }
    }

    void OnDestroy()
    {
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        TormeVexNotifications.FTUEComplete -= FTUECompleteCallback;
    }

    private void OnVisitModeChanged(bool visitmode)
    {
        if (visitmode)
        {
            // Entering visit mode unlocks the land expansions tied to the farmhouse and the barn.
            LandExpansionManager.UnlockRelatedExpansions("Farmhouse_01");
            LandExpansionManager.UnlockRelatedExpansions("Barn_01");
        }
    }

    // Instantly activate forced questflow state unless ftue is being skipped
    void OnGameDidLoad()
    {
        if(IsFTUEActive())
        {
            ForcedQuestZaldeLin.activateState();

            SVGuitarPickManager.Instance.SetPicksEnabled(true);
        }
    }

    // Give the objects a chance to be created
    void OnEntitiesLoaded()
    {
        // Buildings are finished automatically only in skip mode or when the tutorial is disabled.
        if(SVActionManager.IsSkipMode || SVQuestManager.IsFTUEDisabled)
        {
            StartCoroutine(DelayedUnlockBasicBuildings());
        }
    }

    IEnumerator DelayedUnlockBasicBuildings()
    {
        yield return new WaitForSeconds(1);

        UnlockBasicBuildings();
    }

    // Unlock the basics of the ftue to let us skip
    public static void UnlockBasicBuildings()
    {
        // Each site is found by its scene object name and skipped if absent. Otherwise its
        // construction site component is told that all stages are complete.
        GameObject farmhouse = GameObject.Find("Construction_Farmhouse_01");
        if (farmhouse != null)
        {
            MultiStageConstructionSite msc = farmhouse.GetComponent<MultiStageConstructionSite>();
            msc.OnAllStagesComplete();
        }
        GameObject barn = GameObject.Find("Construction_Barn_01");
        if (barn != null)
        {
            MultiStageConstructionSite msc = barn.GetComponent<MultiStageConstructionSite>();
            msc.OnAllStagesComplete();
        }
    }
}
