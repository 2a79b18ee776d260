using UnityEngine;
using System;

/// <summary>
/// A plain data holder that TwoIconToasterViewModel reads; the view model only takes dismissSeconds
/// from it when it is initialized.
/// </summary>
public class TwoIconToasterModel
{
	//-----------------------------
	//Mutatable member symbols
	public string description;	//Description of what user can unlock. ex - 'Fix the silo to increase your storage capacity'
	public string leftIcon;	//Resource icon name ex - 'wheat_30'
	public string rightIcon;	//Resource icon name ex - 'fertilizer_30'
	public string leftIconText;	//Whatever text to display with icon ex - '+20'
	public string rightIconText;	//Whatever text to display with icon ex - '+20'
	public float dismissSeconds = 0;

	
	//------------------------------ 
	//Constructors
	public TwoIconToasterModel() {}
	
	public TwoIconToasterModel(string descriptionIn, 
	                           string leftIconIn, 
	                           string rightIconIn, 
	                           string leftIconTextIn,
	                           string rightIconTextIn,
	                           float dismissSecondsIn
	                    ) {
		description = descriptionIn;
		leftIcon = leftIconIn;
		rightIcon = rightIconIn;
		leftIconText = leftIconTextIn;
		rightIconText = rightIconTextIn;
		dismissSeconds = dismissSecondsIn;
	}
}


// This class is the view for two icon toasters.
// See the details of model in TwoIconToasterModel 

[RequireComponent( typeof( SVToaster ) )]
public class TwoIconToasterViewModel : ViewModelBase
{
	/// <summary>
	/// Initialize expects models to hold exactly this many entries, the model first.
	/// </summary>
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	[NonSerialized]
	public TwoIconToasterModel model;
	
	public UISprite leftIconObject;
	public UISprite rightIconObject;
	public UILabel leftLabelObject;
	public UILabel rightLabelObject;
	
	private SVToaster _toaster;
	
	/// <summary>
	/// The toaster is cached in Awake, so OnDismissSecondsElapsed depends on the RequireComponent
	/// SVToaster.
	/// </summary>
	private void Awake()
	{
		_toaster = GetComponent<SVToaster>();
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is TwoIconToasterModel) || models[0] == null)
		{
			return;
		}
		
		model = models[0] as TwoIconToasterModel;

		// Seconds become scheduler milliseconds, for example 1.5 gives 1500; the default of 0
		// schedules an immediate dismissal.
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(model.dismissSeconds * 1000), OnDismissSecondsElapsed);
	}

	public void OnDismissSecondsElapsed()
	{
		_toaster.Dismiss();
	}
	

	/// <summary>
	/// These properties read the model directly, so they are only usable after Initialize has set
	/// it.
	/// </summary>
	public string description
	{
		get { return model.description; }
	}
	
	public string leftIcon
	{
		get { return model.leftIcon; }
	}
	
	public string rightIcon
	{
		get { return model.rightIcon; }
	}
	
	public string leftIconText
	{
		get { return model.leftIconText; }
	}
	
	public string rightIconText
	{
		get { return model.rightIconText; }
	}
}
