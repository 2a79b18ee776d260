using UnityEngine;
using System.Timers;

public class SpeechBubbleViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	/// <summary>
	/// The field is static, so every instance shares one text, and setting it raises a change
	/// notice only on the instance that set it.
	/// </summary>
	public static string _bubbleTxt;

    /// <summary>
    /// Called when the view model is created
    /// </summary>
    /// <param name="parent">the view model that created this view model</param>
    /// <param name="models">Params that were supplied by the dialog view this is binded too</param>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
	}
	
	void OnDestroy()
	{
		base.OnDestroy();
	}
	
	void OnBoostsChanged(Boost boost)
	{
	}

    /// <summary>
    /// Gets or sets the bubble text.
    /// </summary>
    public string BubbleTxt
    {
        get
        {
            return _bubbleTxt;
        }

        set
        {
            _bubbleTxt = value;
            NotifyPropertyChanged("BubbleTxt");
        }
    }

	/// <summary>
	/// Executes the close.
	/// </summary>
	public virtual void OnCloseClick()
	{
	}	
}
