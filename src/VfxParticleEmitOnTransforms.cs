using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
/// <summary>
/// Used for screensplashes. This script makes the particle system emit bursts of particles
/// on the specified points, with the option to find an enhance the list of points based
/// on substrings found in child objects in the hierachy
/// Typical use would instantiate a prefab with the particle system component onto a unit,
/// then using the search object (usually a child) to define specific points that are
/// interesting for the splash.
/// </summary>
public class VfxParticleEmitOnTransforms : MonoBehaviour 
{
	public enum EmissionType
	{
		OnAllEachDuration,
		RandomByRate
	};

	//the root transform which will be searched for the tagged substrings
	public Transform searchRoot;
	//the tags that are searched for in children
	public string[] searchSubstrings;
	//how to emit on the points
	public EmissionType emission = EmissionType.OnAllEachDuration;
	
	
	private ParticleSystem _pSystem;
	private List<Transform> emitTransforms;
	
	void OnEnable () 
	{
		_pSystem = GetComponent<ParticleSystem>();
		if(_pSystem == null) return;
		if(searchRoot == null) return;
		if(emitTransforms == null) emitTransforms = new List<Transform>();
		
		// The list is reused across enables and cleared so points are not added twice.
		emitTransforms.Clear();
		EmitSearch(searchRoot);

		// Stop any loop left from a previous enable before a new one may start.
		StopAllCoroutines();
		
		if(_pSystem.loop == false)
		{
			foreach(Transform emitTransform in emitTransforms)
			{
				if(emitTransform != null)
					EmitOnPoint(emitTransform.position);
			}
		}
		else
		{
			StartCoroutine(EmitLoop());
		}
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
	
	private IEnumerator EmitLoop()
	{	
		while(true)
		{
			// One particle on every point, then wait one full system duration.
			if( emission == EmissionType.OnAllEachDuration)
			{
				foreach(Transform emitTransform in emitTransforms)
				{
					if(emitTransform != null)
						EmitOnPoint(emitTransform.position);
				}
				yield return new WaitForSeconds(_pSystem.duration);
			}
			else
			{
				
				float rate = _pSystem.emission.rate.constantMax; //particles per second
				
				// For example, rate 20 waits 0.05 s between passes. Rate 0 waits 10000 s.
				float delay = rate == 0.0f ? 10000.0f : 1.0f/rate; // seconds between particle
				float fracEmitCount = Time.deltaTime*rate;
				
				int emitCount = 1;
				
				// With deltaTime 0.1 and rate 23, fracEmitCount is 2.3, which emits 2 with a 30%
				// chance of a third. At or below 1, exactly one is emitted.
				if(fracEmitCount > 1.0f)
				{
					emitCount = (int)Mathf.Floor(fracEmitCount);
					
					if(Random.value < fracEmitCount-emitCount)
					{
						emitCount++;
					}
				}
				
				for(int i=0; i<emitCount; i++)
				{
					// Upper bound is exclusive. Any stored point can be picked repeatedly.
					int index = Random.Range(0, emitTransforms.Count);
					Transform emitTransform = emitTransforms[index];
					
					if(emitTransform != null)
						EmitOnPoint(emitTransform.position);
				}
				
				yield return new WaitForSeconds(delay);
			}
		}
	}
	
	/// <summary>
	/// Depth-first, and the root itself is not tested. A child is added once even when several
	/// substrings match.
	/// </summary>
	private void EmitSearch(Transform parent)
	{
		foreach(Transform child in parent)
		{
			//match found based on substring
			for(int i=0; i<searchSubstrings.Length; i++)
			{
				if(child.gameObject.name.Contains(searchSubstrings[i]))
				{
					emitTransforms.Add(child);
					break;
				}
			}
			//continue searching children
			if(child.childCount > 0)
			{
				EmitSearch(child);
			}
		}
	}
	
	private void EmitOnPoint(Vector3 position)
	{
		ParticleSystem.EmitParams pParams = new ParticleSystem.EmitParams();
		// Local simulation space expects positions relative to the system's transform, so world
		// points are converted.
		if(_pSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
		{
			pParams.position = _pSystem.transform.InverseTransformPoint(position);
		}
		else
		{
			pParams.position = position;
		}
		_pSystem.Emit(pParams, 1);
	}
}
