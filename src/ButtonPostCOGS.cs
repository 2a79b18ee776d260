/*
 * A Facebook story post button, shown only while a Facebook object id is set, the player is
 * Facebook-authenticated and posting is allowed. Each click is tracked first, and then the story
 * is posted if the device is online or a toaster is shown if not.
 */
using UnityEngine;

public class ButtonPostCOGS : SVButtonAction
{
    public string FBObjectID;
    public string TrackID;

    private void Start()
    {
        UpdateVisibility();
    }

    public void UpdateVisibility ()
    {
        bool visible = (FBObjectID != string.Empty) &&
                       SocialManager.IsFacebookAuthenticated &&
                       FacebookStoryManager.Instance.PostAllowed();
        gameObject.SetActive(visible);
    }

    protected override void PerformAction()
    {
        StatManager.Instance.TrackCount("game_actions", TrackID, "social_actions", "click", "facebook", 1);
        base.PerformAction();

        if(!NetStatus.IsOnline())
        {
            ToasterHelper.ShowMDSToaster(5f);
        }
        else
        {
            FacebookStoryManager.Instance.PostStory(FBObjectID, null);
        }
    }
}
