using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lends a farmhand (helping hand) to the alliance member who asked for one: a cell for each
/// farmhand; sending one posts it to the alliance's notification conversation for that member,
/// counts the donation and closes the dialog.
/// </summary>
public class HelpingHandDialog : MonoBehaviour
{
	/// <summary>
	/// The chat action of a lent farmhand; its payload is "heroId,memberId".
	/// </summary>
	public const string LendHeroAction = "lendHero";

	public HelpingHandDonateCell cellPrefab;

	public UIGrid grid;

	/// <summary>
	/// The member who asked for help.
	/// </summary>
	public string RequesterId;

	/// <summary>
	/// Shows a cell for each farmhand the player can lend.
	/// </summary>
	private void Start()
	{
		if (grid == null || cellPrefab == null)
		{
			return;
		}
		Dictionary<string, ProtoHero> heroes = PelneVexDatabase.GetDataByType<ProtoHero>();
		if (heroes == null)
		{
			return;
		}
		foreach (ProtoHero hero in heroes.Values)
		{
			if (hero.heroType == HeroType.Hero)
			{
				GameObject cell = NGUITools.AddChild(grid.gameObject, cellPrefab.gameObject);
				cell.GetComponent<HelpingHandDonateCell>().Setup(this, hero, true);
			}
		}
		grid.Reposition();
	}

	/// <summary>
	/// Lends the farmhand to the member who asked.
	/// </summary>
	public void SendFarmHand(string heroId)
	{
		AllianceChatMessage message = new AllianceChatMessage(LendHeroAction);
		message.Payload = heroId + "," + RequesterId;
		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, message, delegate(string error)
		{
			if (error == null)
			{
				AllianceManager.RaiseAllianceLendHero(RequesterId);
			}
		});
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
