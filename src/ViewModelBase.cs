using System;
using System.Collections;
using System.Collections.Generic;

using System.Reflection;
using System.Linq; // required for Arrays

using UnityEngine;

using System.ComponentModel;

//Observable will get details though reflection and check value of each property every second - can be slow
public struct ObservableProperty
{
	public PropertyInfo propInfo;
	public ObserveFrequency freq;
	
	public object lastValue;
	public bool alwaysNew;
	
	public ObservableProperty(PropertyInfo _propInfo, ObserveFrequency _freq, bool inAlwaysNew) { 
		propInfo = _propInfo; 
		freq = _freq;
		lastValue= null;
		alwaysNew = inAlwaysNew;
	}
	
}
[AttributeUsage(
 AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, 
 AllowMultiple = false)]
public class Observe : Attribute
{
	public ObserveFrequency frequency;
	public bool alwaysNew;
	
	public Observe(ObserveFrequency freq)
	{
		frequency = freq;
	}
	
	public Observe(ObserveFrequency freq, bool inAlwaysNew)
	{
		frequency = freq;
		alwaysNew = inAlwaysNew;
	}
}
	
public class ViewModelBase : MonoBehaviour, INotifyPropertyChanged
{
	protected ViewModelBase _parent;
	//each view model should have a list of observed properties - get this through reflection
	protected List<ObservableProperty> observedProperties;

	protected bool observersActive;
	
	private int _observerGeneration;
	
	private bool _hasFrameObservers;
	private bool _hasSecondObservers;
	private bool _hasMinuteObservers;
	
	private bool _observingEnabled = true;
	/// <summary>
	/// Setting this to true restarts observers, and setting it to false stops them after their
	/// current wait.
	/// </summary>
	protected bool observingEnabled
	{
		get 
		{
			return _observingEnabled;
		}
		set 
		{
			_observingEnabled = value;
			UpdateObservingEnabled();
		}
	}
		
	public bool IsInitialized { get; private set; }

	virtual public void Initialize(ViewModelBase parent = null, params object[] models)
	{
		// Unity's equality reports a destroyed object as null, so this stops a call on a destroyed
		// component.
		if(null == this)
		{
			return;
		}
		
		_parent = parent;
		
		// Reflection runs only on the first call; later calls keep the list and the frequency
		// flags.
		if(null == observedProperties)
		{
			observedProperties = new List<ObservableProperty>();
			PropertyInfo[] props = GetType().GetProperties();
			//go through all properties - get any that have the Observe attribute
			foreach(PropertyInfo pi in props)
			{
				object[] attribs = pi.GetCustomAttributes(false);
				foreach(var o in attribs)
				{
					if(o is Observe)
					{
						Observe observeAttrib = o as Observe;
						ObserveFrequency freq = observeAttrib.frequency;
						
						switch(freq)
						{
							case ObserveFrequency.Frame:
								_hasFrameObservers = true;
								break;
							case ObserveFrequency.Second:
								_hasSecondObservers = true;
								break;
							case ObserveFrequency.Minute:
								_hasMinuteObservers = true;
							break;
						}
						
						observedProperties.Add(new ObservableProperty(pi, freq, observeAttrib.alwaysNew));
					}
				}
			}
		}

		IsInitialized = true;
		
		//If active in scene then start the observers. If we get enabled or setactive true after initialization we will get called in those functions
		if(enabled && gameObject.activeInHierarchy)
		{
			TryStartObservers();
		}
	}

	virtual public void UpdateModels(params object[] models)
	{
	}
	
	//clean up events - child classes should call this
	virtual protected void OnDestroy()
	{
		// Stops observer loops before OnDestroyed listeners run.
		observersActive = false;
		
		if(null != OnDestroyed)
		{
			OnDestroyed();
		}
	}

	virtual public void OnDisable()
	{
		observersActive = false;
	}
	
	void OnEnable()
	{
		TryStartObservers();
	}
	
	void UpdateObservingEnabled()
	{
		if(observingEnabled)
		{
			TryStartObservers();
		}
		else
		{
			observersActive = false;
		}
	}
	
	void TryStartObservers()
	{
		//If we're not active and we have some sort of observed properties start to observe
		if(!observersActive && observingEnabled && null != observedProperties && observedProperties.Count > 0)
		{
			// Set before starting coroutines so a second call while active does not start
			// duplicate loops.
			observersActive = true;
			++_observerGeneration;

			if(_hasFrameObservers)
			{
				StartCoroutine(Observer(0.1f, ObserveFrequency.Frame));
			}
			if(_hasSecondObservers)
			{
				StartCoroutine(Observer(0.99f, ObserveFrequency.Second));
			}
			if(_hasMinuteObservers)
			{
				StartCoroutine(Observer(60f, ObserveFrequency.Minute));
			}
		}	
	}
	
	public event PropertyChangedEventHandler PropertyChanged;
	public void NotifyPropertyChanged(string propertyName)
	{
		if(null != PropertyChanged)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
	
	/// <summary>
	/// The notification is still sent after the delay even if the property changes back meanwhile;
	/// the coroutine is tied to this component.
	/// </summary>
	public void NotifyPropertyChanged(string propertyName, float delay)
	{
		StartCoroutine(NotifyAfterDelay(propertyName, delay));
	}

	IEnumerator NotifyAfterDelay(string propertyName, float delay)
	{
		yield return new WaitForSeconds(delay);
		NotifyPropertyChanged(propertyName);
	}
	
	//updates all the properties - really only for debugging
	public void NotifyAllPropertiesChanged()
	{
		PropertyInfo[] props = GetType().GetProperties();
		foreach(PropertyInfo pi in props)
		{
			NotifyPropertyChanged(pi.Name);
		}
	}

	//Observe the specified functions listed in observedProperties.
	IEnumerator Observer(float frequencyInSeconds, ObserveFrequency propFreq)
	{
		// Clearing observersActive ends the loop only after the current wait finishes and the
		// check comes round again.
		int generation = _observerGeneration;
		while(observersActive && generation == _observerGeneration)
		{			
			yield return new WaitForSeconds(frequencyInSeconds);

			if(generation != _observerGeneration)
				yield break;

			// A null list skips the pass but keeps the loop waiting.
			if(null == observedProperties)
				continue;
			
			for(int i=0; i<observedProperties.Count; ++i)
			{
				ObservableProperty prop = observedProperties[i];
				if(prop.freq != propFreq)
					continue;
				
				//call Common Instance GetProperty Info before fast invoke
				MethodInfo method = ViewModelCacheManager.Instance.GetPropertyInfo(this, prop.propInfo.Name);
								
				//CALL THE PROPERTY - MIGHT BE SLOW
				object newValue = DelegateSupport.FastInvoke(method, this, new object[0]);
				
				// alwaysNew skips comparison, so the property is notified on every pass of its
				// frequency.
				bool valueChanged = prop.alwaysNew;
				if(!valueChanged)
				{
					//Check for null.. if newValue is null and oldValue is not (or vice versa) then we recompute
		          	if((prop.lastValue == null && newValue != null)
						|| (prop.lastValue != null && newValue == null)
					)
					{
						valueChanged = true;
					}
					
					//figure out if last value and new value are different - if so, NotifyPropChanged and update lastValue	
					//special case for arrays we need to be call intersect and see if count changed
					if(prop.lastValue != null 
						&& prop.lastValue is System.Object[] 
						&& newValue is System.Object[]
					)
					{
						System.Object[] oldArray = prop.lastValue as System.Object[];
						System.Object[] newArray = newValue as System.Object[];

						if(oldArray.Length != newArray.Length)
						{
							valueChanged = true;
						}
						else
						{
							// Arrays of equal length count as unchanged when every new element
							// also appears in the old one, so {a,b} then {b,a} gives an intersect
							// count of 2 against 2 and raises no notification.
							valueChanged = ((oldArray.Intersect(newArray)).Count() != newArray.Count());
						}
					}
					else if(prop.lastValue != null)
					{
						// Reached only when both values are non-null and not both object arrays; a
						// null newValue was already flagged above and is not passed to Equals.
						valueChanged = !prop.lastValue.Equals(newValue);
					}
				}
				
				if(valueChanged)
				{
					NotifyPropertyChanged(prop.propInfo.Name);
					prop.lastValue = newValue;
					// ObservableProperty is a struct, so prop is a copy; writing it back is what
					// keeps lastValue for the next pass.
					observedProperties[i] = prop;
				}

				// Yields once per property in the list, including skipped ones of other
				// frequencies, so one pass over 10 properties takes at least 10 frames beyond the
				// wait.
				yield return null; //yield null to avoid hitching by spreading the checks over frames
			}
		}
	}
	
	public event Action OnDestroyed;
	
	protected void Log(string message)
	{
	}
	
	protected void LogError(string message)
	{
	}
	
}
