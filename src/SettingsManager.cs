using System.Collections.Generic;

/// <summary>
///  Handles value settings that the user can change via the UI or other options
///  E.g. Sound FX enable, Locale language setting etc.
/// </summary>
public class SettingsManager : UnityEngine.MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
  #region GameObject Callbacks

  public void Awake()
  {
    SVGameManager.Instance.RegisterComponentForUserBlob(this);
  }

  #endregion // GameObject Callbacks

  #region API Callbacks

/// <summary>
/// Sound flags hold mute state, so true means muted.
/// </summary>
public BlobSaveDictionary GetBlobDataToSave()
  {
    SVSoundManager snd = SVSoundManager.Instance;
    ZLocManager loc = ZLocManager.Instance;
    return new BlobSaveDictionary()
    {
      { "fx", snd.GetGroupMute(ProtoSoundGroup.fx) },
      { "music", snd.GetGroupMute(ProtoSoundGroup.music) },
      { "loc", loc.Locale },
    };
  }

  public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
  {
    SVSoundManager snd = SVSoundManager.Instance;
      snd.SetGroupMute(ProtoSoundGroup.fx,
      membersAndValues.GetOrDefault("fx", false));

      // The doober group has no key of its own and follows the fx setting.
      snd.SetGroupMute(ProtoSoundGroup.doober,
      membersAndValues.GetOrDefault("fx", false));

      snd.SetGroupMute(ProtoSoundGroup.music,
      membersAndValues.GetOrDefault("music", false));


    // locale not needed right now b/c we only keep country and language in DM code
  }

  #endregion // API Callbacks
}
