/*
 * View model for the game-of-chance dialog. It exposes the manager's game list and one social
 * entry describing a player's name, picture, reward and game. Initialize caches the manager, its
 * social feed and the feed's data. If the data was not available yet, HandleSocialDataUpdated
 * fetches it on the SocialDataUpdated event and raises change notifications for the bound
 * properties. Start initializes the model itself when nothing else has, and OnDestroy removes the
 * event subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

/**
 * Description: GameOfChance dialog view model
 **/
 
 
public class GameOfChanceDialogViewModel : ViewModelBase
{
    private const int REQUIRED_ARGUMENT_COUNT = 0;
	private GameOfChanceManager _gocManager = null;
	private GameOfChanceManager.SocialFeed _socialFeed = null;
	private GameOfChanceManager.SocialFeed.SocialData _socialData = null;
	
	void Start(){
		// Covers the case where no parent view model initialized this dialog, so it initializes
		// itself with no parent or models.
		if (!IsInitialized){
			Initialize(null);	
		}
	}
	
   	/// <summary>
    /// Overridden base Initializer to decode the passed arguments into ViewModel slot data.
    /// </summary>
    /// <param name="parent">A reference to our containing ViewModel.</param>
    /// <param name="models">An array to be populated with the expected objects sent by the ViewModel controling the Dialog in which these ViewModels would be placed.</param>
    public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		_gocManager = GameOfChanceManager.Instance;
		if (_gocManager != null){
			_socialFeed = _gocManager.GetSocialFeed();
			if (_socialFeed != null){
				_socialData = _socialFeed.GetSocialInfo();
			}
		}
		
		// Paired with the removal in Destroy, which OnDestroy calls before the base cleanup.
		GameOfChanceManager.SocialDataUpdated += HandleSocialDataUpdated;
	}
	
	void HandleSocialDataUpdated(){
		// Social data is filled in only once: after _socialData is set, later updates are ignored.
		if (_socialFeed != null && _socialData == null){
			_socialData = _socialFeed.GetSocialInfo();
			// These strings must equal the property names below for bindings to refresh.
			NotifyPropertyChanged("showSocialData");
			NotifyPropertyChanged("getPlayerName");
			NotifyPropertyChanged("getPlayerPic");
			NotifyPropertyChanged("getPlayerRewardItemSprite");
			NotifyPropertyChanged("getPlayerRewardAmount");
			NotifyPropertyChanged("getPlayerGameName");
		}	
	}
	
	private void Destroy(){
		GameOfChanceManager.SocialDataUpdated -= HandleSocialDataUpdated;
	}
	
	protected override void OnDestroy(){
		Destroy();
		base.OnDestroy();
	}
	
	public ProtoGameOfChance[] getGames{
		get{
			if (_gocManager == null){
				return null;
			}
			
			List<ProtoGameOfChance> models = _gocManager.GetGames();
			// Builds a new array on every read.
			return models.ToArray();
		}
	}
	
	public string getPlayerName{
		get{
			if (_socialData == null){
				return string.Empty;
			}

			string playerName = _socialData.GetName();
			if (string.IsNullOrEmpty(playerName)){
				// A missing name falls back to a localized "unknown player" string.
				return ZLoc.T("Dialogs", "UnknownPlayer");
			}
	
			return playerName;
		}
	}
	
	public string getPlayerPic{
		get{
			if (_socialData == null){
				return string.Empty;
			}
			
			return _socialData.GetPicURL();
		}
	}
	
	public string getPlayerRewardItemSprite{
		get{
			if (_socialData == null){
				return string.Empty;
			}
			
			string itemName = _socialData.GetRewardItem();
			if (!string.IsNullOrEmpty(itemName)){
				ProtoInventoryItem rewardItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
				if (rewardItem != null){
					return rewardItem.icon;
				}
			}
			
			return string.Empty;
		}
	} 
	
	public int getPlayerRewardAmount{
		get{
			if (_socialData == null){
				return 0;
			}
			
			return _socialData.GetRewardValue();
		}
	}
	
	public string getPlayerGameName{
		get{
			if (_socialData == null){
				return string.Empty;
			}
			
			return _socialData.GetGameName();
		}
	}
	
	public bool showSocialData{
		get{
			if (_socialData == null){
				return false;
			}
			string socialGameName = _socialData.GetGameName();
			// The social panel is shown only when the entry's game name equals GetItemName of a
			// listed game. An entry for a game not in the current list hides it.
			ProtoGameOfChance[] games = getGames;
			if (games != null){
				for (int i = 0; i < games.Length; i++){
					if (games[i].GetItemName() == socialGameName){
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
