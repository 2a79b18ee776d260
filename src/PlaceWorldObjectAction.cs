/*
 * Spawns the prefab of a named proto on the ground, enables all its components and completes; it
 * also completes when the prefab path is empty.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class PlaceWorldObjectAction : PelneVexActionController
{
	public string itemName;
	public int x;
	public int y;

	public PlaceWorldObjectAction(PelneVexAction data) : base(data)
	{
		itemName = data.param1;
		x = GetInt(data.param2);
		y = GetInt(data.param3);
	}

	public override void Start()
	{
		// load the prefab and place it
		ProtoData protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(itemName);
		string prefabPath = (protoData as IProtoPrefab).prefab;
		if (prefabPath != null && prefabPath.Length > 0)
		{
			GameObject itemPrefab = SVAssetManager.Load<GameObject>(prefabPath);
			// Example: an x of 200 on a 1080-pixel-high screen casts from screen point (200, 540).
			Vector3 groundPosition = SVTouchManager.GroundPositionFromScreen(new Vector3(x, Screen.height/2, 0));

			GameObject selectedItem = SVEntitiesManager.CreateEntity(itemPrefab, groundPosition, 1);
			selectedItem.EnableAllComponents();
		}

		_isComplete = true;
	}
}
