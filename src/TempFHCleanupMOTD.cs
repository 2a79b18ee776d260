using UnityEngine;

/// <summary>
/// On the card of the MOTD that tells a temporary farmhand has left: shows which farmhand it was.
/// </summary>
public class TempFHCleanupMOTD : MonoBehaviour
{
	public UILabel NameLabel;

	public UISprite Icon;

	private string _heroId;

	/// <summary>
	/// The proto id of the farmhand that left.
	/// </summary>
	public string HeroId
	{
		get { return _heroId; }
	}

	public void Setup(string heroId)
	{
		_heroId = heroId;
		ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(heroId);
		if (data == null)
		{
			return;
		}
		if (NameLabel != null)
		{
			NameLabel.text = data.GetItemName();
		}
		IProtoItem item = data as IProtoItem;
		if (Icon != null && item != null)
		{
			Icon.spriteName = item.icon;
		}
	}
}
