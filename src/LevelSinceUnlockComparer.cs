/*
 * Orders item ids by the unlock level of the items they name, looked up through the item manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSinceUnlockComparer : IComparer <string> {
	public LevelSinceUnlockComparer () {

	}

	public int Compare(string itemId1, string itemId2) {
		ItemManager itemManager = ItemManager.Instance;
		ProtoInventoryItem item1 = itemManager.GetItem(itemId1);
		ProtoInventoryItem item2 = itemManager.GetItem(itemId2);
		// Item2 minus item1 puts higher unlock levels first: levels 10 and 3 give 3 - 10 = -7, so
		// the level-10 item sorts first.
		return item2.levelUnlock - item1.levelUnlock;
	}
} // LevelSinceUnlockComparer
