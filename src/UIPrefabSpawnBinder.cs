using System;
using UnityEngine;

/// <summary>
/// Spawns, as its child, the prefab the view model's bound property names (or the set prefab
/// when nothing is bound), replacing the one spawned before, and announces each spawn.
/// </summary>
public class UIPrefabSpawnBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	/// <summary>
	/// The prefab spawned when no property is bound.
	/// </summary>
	public GameObject prefab;

	/// <summary>
	/// The spawned object, null before the first spawn.
	/// </summary>
	public GameObject spawnInstance { get; private set; }

	public event Action OnSpawned;

	private string _spawnedPath;

	protected override void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{
		GameObject toSpawn = prefab;
		string path = null;
		if (!string.IsNullOrEmpty(bindProperty))
		{
			path = Invoke(hostViewModel, bindProperty) as string;
			if (string.IsNullOrEmpty(path))
			{
				return;
			}
			if (path == _spawnedPath && spawnInstance != null)
			{
				return;
			}
			toSpawn = SVAssetManager.Load<GameObject>(path);
		}
		if (toSpawn == null)
		{
			return;
		}
		if (spawnInstance != null)
		{
			Destroy(spawnInstance);
		}
		spawnInstance = NGUITools.AddChild(gameObject, toSpawn);
		_spawnedPath = path;
		if (OnSpawned != null)
		{
			OnSpawned();
		}
	}
}
