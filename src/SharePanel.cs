/*
 * Resolves the folder under Unity's persistent data path used for share images, and opens the
 * Android share sheet for a saved image. The public methods forward to private implementations.
 * The share call builds an android.content.Intent through Unity's Java bridge and starts it from
 * the current Unity activity.
 */
using UnityEngine;
using System;
using System.IO;

public static class SharePanel
{
  private const string externalStorageFolderName = "CityMobileExternalStorage";

  /// <summary>
  /// Both getters return the same folder, persistentDataPath combined with
  /// CityMobileExternalStorage; nothing here creates it.
  /// </summary>
  public static string GetShareImagePath()
  {
    return _GetExternalStoragePath();
  }

  public static string GetExternalStoragePath()
  {
    return _GetExternalStoragePath();
  }

  public static void ShareImageAndTextAndLink(string imagePath, string genericText, string twitterText, string callbackKey)
  {
    _ShareImageAndTextAndLink(imagePath, genericText, twitterText, callbackKey);
  }

  private static string _GetExternalStoragePath()
  {
    string imagePath = System.IO.Path.Combine (UnityEngine.Application.persistentDataPath, externalStorageFolderName);
    return imagePath;
  }

  // Android
  private static void _ShareImageAndTextAndLink(string imagePath, string genericText, string twitterText, string callbackKey)
  {
    AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
    AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
    intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
    
    AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
    AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), genericText);
    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "");
    intentObject.Call<AndroidJavaObject>("setType", "image/*");
    
    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
    // Launching needs the running Unity activity, which is read from UnityPlayer.currentActivity.
    currentActivity.Call("startActivity", intentObject);
  }

}
