using System.Collections.Generic;

/// <summary>
/// A stack of gained prize boxes of one kind (version 2 boxes) and the prizes they gave. More boxes
/// of the kind join the stack until its dialog opens it.
/// </summary>
public class PrizeBoxV2Info
{
	/// <summary>
	/// Another box joined the stack.
	/// </summary>
	public event System.Action OnPrizeBoxV2Stacked;

	public PrizeBoxV2Info(ProtoPrizeBox prizeBox)
	{
		PrizeBox = prizeBox;
		Prizes = new List<KeyValuePair<string, int>>();
	}

	public ProtoPrizeBox PrizeBox { get; private set; }

	/// <summary>
	/// Every prize of the stacked boxes, in the order they were rolled.
	/// </summary>
	public List<KeyValuePair<string, int>> Prizes { get; private set; }

	public int StackCount { get; private set; }

	/// <summary>
	/// Set once the dialog starts revealing the prizes; an open stack takes no more boxes.
	/// </summary>
	public bool IsOpen { get; set; }

	public void AddBox(List<KeyValuePair<string, int>> prizes)
	{
		StackCount++;
		Prizes.AddRange(prizes);
		if (OnPrizeBoxV2Stacked != null)
		{
			OnPrizeBoxV2Stacked();
		}
	}
}
