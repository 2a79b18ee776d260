/*
 * Contract for a gifts panel controller: initialising it, setting up request mode, sending social
 * requests and listing the friends to send to.
 */
using System.Collections.Generic;
using UnityEngine;

public interface GiftsPanel3XController 
{
	void Init();
	void SetupRequestMode();
	bool SendSocialRequestType(string socialGiftId, List<Friend> friends, string title, string msg);
	List<Friend> GetFriendsToSend();
}
