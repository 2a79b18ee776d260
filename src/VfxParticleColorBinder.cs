/*
 * Sets the particle start color from a view-model state property, matching its string value
 * against the configured state-color pairs.
 */
using UnityEngine;
using System.ComponentModel;

public class VfxParticleColorBinder : UIBinderBase 
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string stateProperty;

    private ParticleSystem pSystem;

	[System.Serializable]
	public struct StateColorPair
	{
		public string state;
		public Color color;
	};
	
	public StateColorPair[] propColors;

    /// <summary>
    /// Without a ParticleSystem, base.Start is skipped, so this binder does none of its base setup.
    /// </summary>
    protected override void Start()
    {
        pSystem = GetComponent<ParticleSystem>();
        if (pSystem == null)
        {
            return;
        }

        base.Start();
    }
	
	/// <summary>
	/// Rebinds only when the watched state property changes.
	/// </summary>
	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if(e == null) return;
		if(e.PropertyName == stateProperty)
		{
			OnBind();
		}
	}
	
	protected override void OnBind()
	{
        if (pSystem == null)
        {
            return;
        }
        if (hostViewModel == null)
        {
            return;
        }

		object objState = Invoke(hostViewModel, stateProperty);
		if(objState == null)
        {
            return;
        }
		
		string bindState = objState.ToString();
		
		// The first matching pair wins. A state with no match leaves the current color unchanged.
		foreach(StateColorPair c in propColors)
		{
			if(c.state.Equals(bindState) )
			{
                pSystem.startColor = c.color;
			    break;
			}
		}
	}
	
}
