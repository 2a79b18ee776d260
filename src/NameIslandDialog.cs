/*
 * Lets the player rename their farm. Start fills the input with the current farm name and selects
 * it, and SetNameButtonClicked writes the text back to the social manager and closes the host
 * dialog.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class NameIslandDialog : ViewModelBase
{
	
	public const string PREFAB_NAME = "NameIsland";
	
	public UIInput nameInput;	
	public UIButton setButton;
	
	void Start()
	{
		// use this to make the default buttons behave as expected
		Initialize(null, null);
		
		//Update content from model
		SocialManager sm = SocialManager.Instance;
		string farmName = sm.FarmName;
		nameInput.value = farmName;
		
		nameInput.isSelected = true;//so farmer can bring up keyboard
	}
	
	private void ChooseDefaultName(string islandName)
	{
		if (string.IsNullOrEmpty(islandName) && nameInput != null)
		{
			int defaultNameCount = 1;
			while (ZLoc.Exists("App", "Default_Farm_Name_" + defaultNameCount))
			{
				defaultNameCount++;
			}
			// Random.Range with ints excludes its maximum. If keys 1 to 3 exist, the loop stops at
			// 4 and an index from 1 to 3 is picked.
			int defaultIndex = Random.Range(1, defaultNameCount);
			nameInput.defaultText = ZLoc.T("App", "Default_Farm_Name_" + defaultIndex);
		}
	}
	
	public void SetNameButtonClicked()
	{
		SocialManager sm = SocialManager.Instance;
		sm.FarmName = nameInput.value;
		
		var dialog = GetComponent<SVDialog>();
		dialog.CloseDialog();
	}

}
