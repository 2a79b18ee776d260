/*
 * On click, adds one FlagName item to the player's flags inventory, doing nothing if the player or
 * that inventory is missing.
 */
using UnityEngine;

public class ButtonSetFlag : MonoBehaviour 
{
    public string FlagName;

	private void OnClick()
    {
        SVPlayer player = SVPlayer.Instance;
        if(player == null)
        {
            return;
        }

        SVInventory flags = player.GetInventory("flags");
        if(flags == null)
        {
            return;
        }

        flags.Add(FlagName, 1, "ButtonSetFlag");
    }
}
