/*
 * Spawns animation prefabs at attach points picked by state, with at most one prefab per attach
 * point. MultiGroup and animPrefabs are parallel to AttachPoints, and Setup sizes them once. A
 * coroutine checks every second and destroys each prefab whose stage controller has reached
 * FarmHideState and whose particles are dead. The check runs while any slot is filled, and
 * disabling or destroying the helper clears every slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureHuntingAnimHelper : MonoBehaviour
{
	public StateObjectPair[] AttachPoints;
	/// <summary>
	/// Group name per slot. It is set only for non-empty names and cleared when the slot is
	/// destroyed.
	/// </summary>
	[HideInInspector] public string[] MultiGroup;

	private GameObject[] animPrefabs;
	private Coroutine checkForFinish;
	private bool _isChecking = false;
	private bool _setup = false;

	private void Start()
	{
		Setup();
	}

	private void OnDestroy()
	{
		DestroyAll();
	}

	private void OnDisable()
	{
		DestroyAll();
	}

	private void Setup()
	{
		// Runs once, from Start or from the first AttachObject call. Resizing AttachPoints later
		// does not resize the slot arrays.
		if (!_setup)
		{
			int lenPriority = AttachPoints.Length;
			MultiGroup = new string[lenPriority];
			animPrefabs = new GameObject[lenPriority];
			_setup = true;
		}
	}

	private IEnumerator CheckAnimation()
	{
		while (true)
		{
			for (int i = 0; i < animPrefabs.Length; i++)
			{
				GameObject go = animPrefabs[i];
				if (go != null)
				{
					// A prefab with neither a stage controller nor a particle system counts as
					// finished and is destroyed on the next pass.
					bool finished = true;
					AnimStageController asc = go.GetComponentInChildren<AnimStageController>();
					if (asc != null)
					{
						if (!(asc.CurrentState is FarmHideState))
						{
							finished = false;
						}
					}

					ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>();
					if (ps != null)
					{
						if (ps.IsAlive(true))
						{
							finished = false;
						}
					}

					if (finished)
					{
						DestroyIndex(i);
					}
				}
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void ToggleCheck(bool active)
	{
		if (active)
		{
			// _isChecking ensures only one coroutine runs and that StopCoroutine gets a started
			// handle.
			if (!_isChecking)
			{
				checkForFinish = StartCoroutine(CheckAnimation());
				_isChecking = true;
			}
		}
		else
		{
			if (_isChecking)
			{
				StopCoroutine(checkForFinish);
				_isChecking = false;
			}
		}
	}

	public void AttachObject(ProtoTreasureHuntAnim data)
	{
		if (data == null)
		{
			return;
		}

		Setup();

		int location = -1;
		// Uses the first attach point whose state matches and whose object exists. With no match,
		// nothing is spawned.
		for (int i = 0; i < AttachPoints.Length; i++)
		{
			StateObjectPair cur = AttachPoints[i];
			if (cur.state == data.attachPoint && cur.gameObject != null)
			{
				location = i;
				break;
			}
		}
		if (location == -1)
		{
			return;
		}


		string prefabPath = data.prefabPath;
		if (!string.IsNullOrEmpty(prefabPath))
		{
			GameObject prefab = (GameObject)Instantiate(SVAssetManager.Load<GameObject>(prefabPath));
			if (prefab != null)
			{
				// Parented with an identity local transform so the prefab sits exactly on the
				// attach point.
				prefab.transform.parent = AttachPoints[location].gameObject.transform;
				prefab.transform.localPosition = Vector3.zero;
				prefab.transform.localScale = Vector3.one;
				prefab.transform.localRotation = Quaternion.identity;

				if(!string.IsNullOrEmpty(data.multiGroup))
				{
					MultiGroup[location] = data.multiGroup;
				}

				animPrefabs[location] = prefab;
				ToggleCheck(true);
			}
		}
	}

	public void DestroyAll()
	{
		if (animPrefabs == null)
		{
			return;
		}

		for (int i = 0; i < animPrefabs.Length; i++)
		{
			if (animPrefabs[i] != null)
			{
				Destroy(animPrefabs[i]);
				MultiGroup[i] = null;
			}
		}
		ToggleCheck(false);
	}

	public void DestroyIndex(int index)
	{
		if (animPrefabs == null)
		{
			return;
		}

		// Clears the given slot and keeps checking only if some other slot still holds a prefab.
		// If the given slot is empty, only the check state is updated.
		bool toggleCheck = false;
		for (int i = 0; i < animPrefabs.Length; i++)
		{
			if (animPrefabs[i] != null)
			{
				if(i == index)
				{
					Destroy(animPrefabs[index]);
					MultiGroup[index] = null;
				}
				else
				{
					toggleCheck = true;
				}
			}
		}
		ToggleCheck(toggleCheck);
	}

	public bool HasAnimation()
	{
		if (animPrefabs == null)
		{
			return false;
		}

		for (int i = 0; i < animPrefabs.Length; i++)
		{
			if (animPrefabs[i] != null)
			{
				// True as soon as any slot holds a prefab.
				return true;
			}
		}
		return false;
	}

	public HashSet<string> GetGroups()
	{
		// The set drops empty entries and repeats, so two slots in one group give a single name.
		HashSet<string> output = new HashSet<string>();
		if (MultiGroup == null)
		{
			return output;
		}

		for(int i = 0; i < MultiGroup.Length; i++)
		{
			string cur = MultiGroup[i];
			if (!string.IsNullOrEmpty(cur))
			{
				output.Add(cur);
			}
		}
		return output;
	}
}
