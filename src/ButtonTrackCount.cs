/*
 * Records a stat counter with the configured taxonomy fields and amount after the base action,
 * skipping it when Counter or Kingdom is empty.
 */
using UnityEngine;


public class ButtonTrackCount : SVButtonAction
{
	public string Counter;
	public string Kingdom;
	public string Phylum;
	public string ClassValue;
	public string Family;
	public string Genus;
	public int Amount;

	protected override void PerformAction()
	{
		base.PerformAction();

		if(string.IsNullOrEmpty(Counter) || string.IsNullOrEmpty(Kingdom))
		{
			return;
		}

		StatManager.Instance.TrackCount(Counter, Kingdom, Phylum, ClassValue, Family, Genus, Amount);
	}
}
