/*
 * Supplies display values for one friend's profile image to bound views, all read from the Friend
 * given to Initialize. Without a Friend, the getters return 0, an empty string or false. The club
 * icon can arrive late. A read with a guild id but no banner starts a cached server lookup and
 * returns empty. The callback then stores the alliance and raises a change notification, so the
 * view reads the property again.
 */
using UnityEngine;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;

public class FriendProfileImageViewModel : ViewModelBase
{
    private Friend _friendModel = null;
    private AllianceInfo _allianceData = null;

    public FriendProfileImageViewModel() : base() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // Only a single Friend model is accepted; with any other models _friendModel stays null.
        if (models.Length != 1 || !(models[0] is Friend))
        {
            return;
        }

        _friendModel = models[0] as Friend;
    }

    public int getLevel
    {
        get { return _friendModel != null ? _friendModel.Level : 0; }
    }

    public string getAvatarURL
    {
        get {

            // The local player's own entry takes its picture from the social manager rather than
            // the friends list; PlayerID must parse as a long.
            if (_friendModel != null && long.Parse(_friendModel.PlayerID) == SVGameManager.PlayerID)
            {
                //load from socialmanager
                return SocialManager.Instance != null ? SocialManager.Instance.PictureURL : string.Empty;
            }

            //load from friends list
            return _friendModel != null ? _friendModel.Picture : string.Empty; 
        }
    }

    public bool isFriend
    {
        get {
            return _friendModel != null ? _friendModel.isFriend : false;
        	}
    }

    public string getClubIcon
    {
        get {

            if (_allianceData == null && _friendModel != null && !string.IsNullOrEmpty(_friendModel.GuildId))
            {
                if (!string.IsNullOrEmpty(_friendModel.GuildBanner))
                {
                    return _friendModel.GuildBanner;
                }

                AllianceInfo.GetInfoFromServerCached(_friendModel.GuildId, delegate(AllianceInfo info)
                {
                    // Skips the update when the view model has been destroyed before the lookup
                    // answers.
                    if (this == null)
                    {
                        return;
                    }

                    if (info != null)
                    {
                        _allianceData = info;
                        NotifyPropertyChanged("getClubIcon");
                    }
                });
			}
			else if (_allianceData != null){
				return _allianceData.BannerIcon;
			}

            return string.Empty;
        }
    }

    public bool showSpecialPurchaseIcon
    {
        get {
            return _friendModel.ShowSpecialPurchaseIcon;
        }
    }
}
