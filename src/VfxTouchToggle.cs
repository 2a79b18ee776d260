using UnityEngine;
using System.Collections.Generic;

public class VfxTouchToggle : SVTouchBehavior, IUserBlobCallbacks2
{
	public GameObject[] gameObjects; //the gameobjects to toggle through, typically mesh layers, with one active at a time

	//the current selection
	private int _gameObjectIndex;
	private MeshFilter _meshFilter;

	public void Awake()
	{
		// register with SVGameManager to load/save local editor config with the map state
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		// Shows index 0 until saved data is restored.
		UpdateToggle ();
	}

	//maintains the current selection
	private void UpdateToggle()
	{
		for(int i=0; i<gameObjects.Length; i++)
		{
			if(gameObjects[i] != null)
				gameObjects[i].SetActive(i == _gameObjectIndex);
		}
	}

	// handle touch gesture on the object
	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture is SVTapEvent) {
			// Taps cycle and wrap, so with three objects 0→1→2→0.
			_gameObjectIndex++;

			if(_gameObjectIndex >= gameObjects.Length)
			{
				_gameObjectIndex = 0;
			}

			UpdateToggle ();
			// Persist after every change.
			SVGameManager.RequestSaveUserBlob();
			return true;
		}

		return false;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary d = new BlobSaveDictionary();
		// Key must match the one read in RestoreFromBlobData.
		d["gameObjectIndex"] = _gameObjectIndex;
		return d;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// The restored index is used as is, and an index outside the array leaves every object
		// inactive.
		_gameObjectIndex = membersAndValues.GetOrDefault("gameObjectIndex", _gameObjectIndex);
		UpdateToggle(); 
	}
}
