/*
 * Binds a card and keeps its parent as recommended content, or null for other parents.
 */
using System;
using UnityEngine;

public class SocialCenterCodeCard : SocialCenterBaseCard
{
	[NonSerialized]
	public SocialCenterRecommendedContent dialog;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		dialog = (parent as SocialCenterRecommendedContent);
	}
}
