/*
 * Reports the player's level to the server through "UserData.setLevel" once a Facebook session
 * exists. Level-ups report straight away. After the game loads, a coroutine checks every ten
 * seconds until Facebook is authenticated and then reports the current level. currentLevel holds
 * the last level the server accepted, so repeats of that level are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;


public class XPromoHooks : MonoBehaviour
{
	private string currentLevel = null;
	
	private void Awake()
	{
		SVLevelManager.LevelUp += OnLevelUp;
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}
	
	private void OnDestroy()
	{
		SVLevelManager.LevelUp -= OnLevelUp;
	}
	
	private void OnGameDidLoad()
	{
		StartCoroutine(WaitForFacebookConnect());
	}
	
	private void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		SetLevel(WellezoConvert.ToStringInvariant(protoLevel.level));
	}
	
	IEnumerator WaitForFacebookConnect()
	{
		while (!SocialManager.IsFacebookAuthenticated)
		{
			// No timeout, so polling lasts as long as the coroutine keeps running.
			yield return new WaitForSeconds(10.0f);
		}
		
		SVLevelManager manager = SVLevelManager.Instance;
		if (manager != null)
		{
			SetLevel(WellezoConvert.ToStringInvariant(manager.Level));
		}
	}
	
	private void SetLevel(string level)
	{
		if (level == null)
		{
			return;
		}
		
		// currentLevel changes only on a successful response, so a failed call does not block a
		// later retry with the same level.
		if ((currentLevel!= null) && (currentLevel == level))
		{
			return;
		}
		
		if (!SocialManager.IsFacebookAuthenticated)
		{
			return;
		}
		
		if((WellezoUsersessionManager.Singleton == null) || (WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook) == null))
		{
			return;
		}
		
		Dictionary<string, object> p = new Dictionary<string, object>();
		p.Add("snid", (int)WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook).SnId);
		p.Add("zid", WellezoConvert.ToStringInvariant(WellezoUsersessionManager.Singleton.GetSession(ZDKSNID.Facebook).Zid));
		p.Add("appId", WellezoConstants.AppId);
		p.Add("level", level);
		
		DapiClientV2.Singleton.CallImmediate("UserData.setLevel", p, (response) =>
		{
			if (response.Error)
			{
				return;
			}
			
			// Two calls with the same level made before the first response arrives will both be
			// sent.
			currentLevel = level;
		});
	}
}
