/*
 * Asks for a two-way choice: the red button sets Choice true and the green sets it false, and both
 * close the dialog. Closed fires from OnDestroy so listeners can read Choice there; closing any
 * other way leaves it false.
 */
using System;
using UnityEngine;

public class Farm2CloudSyncCautionDialog : MonoBehaviour 
{
	public SVLocLabel TitleText;
	public SVLocLabel HelpText;
	public SVLocLabel RedButtonText;
	public SVButtonCallDelegate RedButton;
	public SVLocLabel GreenButtonText;
	public SVButtonCallDelegate GreenButton;

	public bool Choice { get; private set; }

	public event Action Closed;

	void Awake()
	{
		RedButton.Clicked += (a) => 
		{
			Choice = true;
			SVUIManager.Instance.CloseDialog(gameObject, false);
		};

		GreenButton.Clicked += (a) => 
		{
			Choice = false;
			SVUIManager.Instance.CloseDialog(gameObject, false);
		};
	}

	void OnDestroy()
	{
		if (Closed != null)
		{
			Closed();
		}
	}
}
