/*
 * Loads a Friend's picture into the MaskedProfilePicture on the same object, reading the Friend
 * from the view-model property named by stateProperty and rebinding when that property changes.
 * Each bind clears the old picture, starts the load, shows a default icon and sets a background.
 */
using UnityEngine;
using System;
using System.ComponentModel;

public class ProfilePictureBinder : UIBinderBase {
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public String stateProperty;  // this is the name of the binder property we're going to bind to
	public bool overrideCustomAvatar = false;

	private MaskedProfilePicture _target;

	override protected void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == stateProperty)
		{
			OnBind();
		}
	}

	override protected void OnBind()
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}

		if (_target == null)
			_target = GetComponent<MaskedProfilePicture>();

		Friend friend = GetPropertyValue<Friend>(stateProperty, -1);

		if (friend != null && _target != null)
		{
			_target.CleanupLoadedPicture();

			// overrideCustomAvatar only changes how the load treats the picture; the background
			// sprite below still follows the friend's own custom-avatar flag.
			bool customAvatar = friend.IsUsingCustomAvatar() && overrideCustomAvatar == false;
			string fallback = friend.GetMappedDefaultPictureIcon();

			_target.StartLoadPicture(friend.Picture, customAvatar);
			_target.ShowDefault(fallback);
			if (friend.IsUsingCustomAvatar())
			{
				_target.SetBackgroundSprite("avatar_bg_01");
			}
			else
			{
				_target.SetBackgroundSprite(null);
			}
		}
	}
}
