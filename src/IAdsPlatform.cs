/// <summary>
/// Ad platform contract; Init receives the reward-dialog and video-finished delegate types declared
/// on AdsPlatformManager.
/// </summary>
public interface IAdsPlatform
{
	void Init(AdsPlatformManager.ShowRewardDialogDelegate srd, AdsPlatformManager.OnVideoFinishedDelegate ovf);
	void PreCacheAndShowVideoAd(string type);
	bool CanShowVideoAd(string slotId);
	void NotifyCreditGranted();
	void ShowVideoAdPreSetup();
	void Destroy();
	string CurrentSlotId();	
}
