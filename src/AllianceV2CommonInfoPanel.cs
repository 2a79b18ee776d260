using UnityEngine;

/// <summary>
/// An alliance's page: its card (banner, name, description, members, stars) and the list of its
/// members, one tile each, which subclasses fill.
/// </summary>
public abstract class AllianceV2CommonInfoPanel : AllianceV2BasePanel
{
	/// <summary>
	/// The members' list: a grid of member tiles.
	/// </summary>
	public class MemberList : MonoBehaviour
	{
		public UIGrid ItemGrid;

		public GameObject CellPrefab;

		/// <summary>
		/// Rebuilds a tile for each member of the panel's alliance (empties it when there is none).
		/// </summary>
		public void Populate()
		{
			NGUITools.DestroyChildren(ItemGrid.transform);
			AllianceV2CommonInfoPanel panel = NGUITools.FindInParents<AllianceV2CommonInfoPanel>(gameObject);
			if (panel == null || panel.ShownAlliance == null || panel.ShownAlliance.Members == null)
			{
				return;
			}
			foreach (AllianceMemberInfo member in panel.ShownAlliance.Members)
			{
				GameObject cell = NGUITools.AddChild(ItemGrid.gameObject, CellPrefab);
				panel.CreateTileForMember(cell, member);
			}
			ItemGrid.gameObject.SetActive(true);
			ItemGrid.Reposition();
		}
	}

	public GameObject AllianceInfoCard;

	public UISprite BannerIcon;

	public UILabel NameLabel;

	public UILabel DescriptionLabel;

	public UILabel MemberCountLabel;

	public UILabel StarsLabel;

	public UILabel LanguageLabel;

	public MemberList PlayerList;

	/// <summary>
	/// The alliance shown.
	/// </summary>
	public AllianceInfo ShownAlliance { get; private set; }

	/// <summary>
	/// Shows the alliance and its members.
	/// </summary>
	public virtual void Populate(AllianceInfo alliance)
	{
		ShownAlliance = alliance;
		if (alliance == null)
		{
			return;
		}
		if (AllianceInfoCard != null)
		{
			AllianceInfoCard.SetActive(true);
		}
		if (BannerIcon != null)
		{
			BannerIcon.SetSprite(alliance.BannerIcon);
		}
		if (NameLabel != null)
		{
			NameLabel.text = alliance.Name;
		}
		if (DescriptionLabel != null)
		{
			DescriptionLabel.text = alliance.Description;
		}
		if (MemberCountLabel != null)
		{
			MemberCountLabel.text = WellezoConvert.ToStringInvariant(alliance.MemberCount) + "/" + WellezoConvert.ToStringInvariant(AllianceManager.MaximumMembersPerAlliance);
		}
		if (StarsLabel != null)
		{
			StarsLabel.text = WellezoConvert.ToStringInvariant(alliance.Stars);
		}
		if (PlayerList != null)
		{
			PlayerList.Populate();
		}
	}

	/// <summary>
	/// Shows the alliance again.
	/// </summary>
	public virtual void Refresh()
	{
		Populate(ShownAlliance);
	}

	/// <summary>
	/// Fills a member's tile.
	/// </summary>
	protected abstract void CreateTileForMember(GameObject cell, AllianceMemberInfo player);
}
