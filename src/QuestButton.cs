/*
 * Animates the quest HUD button when a quest that is visible and shown in the UI reports progress.
 * Unfinished quests play the progress animation. Finished ones run a three-step banner sequence on
 * the scheduler: play the clip forward, hold it for CompleteShowDuration, then play it in reverse
 * and hide it. Start caches both Animation components and subscribes to quest events. OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class QuestButton : MonoBehaviour
{
    public float CompleteShowDuration;

    public GameObject CompleteBanner;
    private Animation _CompleteBannerAnimation;

    public GameObject ProgressContainer;
    private Animation _ProgressContainerAnimation;

    public QuestButton()
    {
        // Sets the default hold time of 3 seconds shown after the banner clip finishes.
        CompleteShowDuration = 3.0f;
    }

    public void Start()
    {
        _CompleteBannerAnimation = CompleteBanner.GetComponent<Animation>();
        _ProgressContainerAnimation = ProgressContainer.GetComponent<Animation>();

        CompleteBanner.SetActive(false);

        TormeVexNotifications.QuestEvent += OnQuestEvent;
    }

    void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
    }

    private void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        switch (eventType)
        {
            case SVQuestEventType.PROGRESS:
                ProtoQuest quest = SVQuestManager.Instance.GetQuest(questId);
                // Events for missing or hidden quests, or for quests whose showInUI evaluates to
                // false, are ignored. showInUI counts as true when it can't be evaluated.
                if (quest == null || !quest.visible || !ProtoExpressionExtensions.EvaluateOrDefault(quest.showInUI, true) )
                {
                    return;
                }

                if ( quest.AreTasksComplete() )
                {
                    PlayCompleteFlow();
                }
                else
                {
                    _ProgressContainerAnimation.Play();
                }
                break;
        }
    }

    public void PlayCompleteFlow()
    {
        CompleteBanner.SetActive(true);

        _CompleteBannerAnimation.Play();
        float clipSeconds = _CompleteBannerAnimation.clip.length;

        Scheduler s = SchedulerManager.Instance.Scheduler();
        // Each step schedules the next one in milliseconds. With a 0.8 s clip and a 3 s hold, the
        // callbacks fire at 800 ms, then 3000 ms, then 800 ms, so the banner hides about 4.6 s
        // after the flow starts.
        s.OneTimeCallbackRelative((long)(clipSeconds*1000), OnCompleteAnimationComplete);
    }

    public void OnCompleteAnimationComplete()
    {
        Scheduler s = SchedulerManager.Instance.Scheduler();
        s.OneTimeCallbackRelative((long)(CompleteShowDuration*1000), OnCompleteShowComplete);
    }

    public void OnCompleteShowComplete()
    {
        // Negative speed plays the same clip backwards, so the banner retracts along the path it
        // opened on.
        _CompleteBannerAnimation[_CompleteBannerAnimation.clip.name].speed = -1;
        _CompleteBannerAnimation.Play();
        float clipSeconds = _CompleteBannerAnimation.clip.length;

        Scheduler s = SchedulerManager.Instance.Scheduler();
        s.OneTimeCallbackRelative((long)(clipSeconds*1000), OnReverseCompleteAnimationComplete);
    }

    public void OnReverseCompleteAnimationComplete()
    {
        // Speed is restored to 1 so the next PlayCompleteFlow plays forward again.
        _CompleteBannerAnimation[_CompleteBannerAnimation.clip.name].speed = 1;
        CompleteBanner.SetActive(false);
    }
}
