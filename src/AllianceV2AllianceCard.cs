/*
 * Shows one alliance in a list and reports taps: Setup stores the alliance and a callback, and a
 * tap hands the card itself, with that stored alliance, to the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// An alliance in a list: its banner, name, members and stars; tapping it calls back.
/// </summary>
public class AllianceV2AllianceCard : MonoBehaviour
{
	public UISprite BannerIcon;

	public UILabel NameLabel;

	public UILabel MemberCountLabel;

	public UILabel StarsLabel;

	public AllianceInfo AllianceInfo { get; private set; }

	private Action<AllianceV2AllianceCard> _clicked;

	public void Setup(AllianceInfo alliance, Action<AllianceV2AllianceCard> clicked)
	{
		// These are stored before the null check. A null alliance still clears AllianceInfo and
		// replaces the callback, but the labels keep their earlier text.
		AllianceInfo = alliance;
		_clicked = clicked;
		if (alliance == null)
		{
			return;
		}
		if (BannerIcon != null)
		{
			BannerIcon.SetSprite(alliance.BannerIcon);
		}
		if (NameLabel != null)
		{
			NameLabel.text = alliance.Name;
		}
		if (MemberCountLabel != null)
		{
			MemberCountLabel.text = WellezoConvert.ToStringInvariant(alliance.MemberCount) + "/" + WellezoConvert.ToStringInvariant(AllianceManager.MaximumMembersPerAlliance);
		}
		if (StarsLabel != null)
		{
			StarsLabel.text = WellezoConvert.ToStringInvariant(alliance.Stars);
		}
	}

	private void OnClick()
	{
		if (_clicked != null)
		{
			_clicked(this);
		}
	}
}
