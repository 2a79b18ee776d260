/*
 * Holds the state and critter shown by one spawned critter controller. Setting State always raises
 * a change notification, even for an unchanged value, while setting Critter raises none.
 */
using UnityEngine;

public class CritterVisualController : ViewModelBase
{
	private CritterHabitatVisualController.VisualState _state;
	public CritterHabitatVisualController.VisualState State
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			NotifyPropertyChanged(STATE_NAME);
		}
	}
	private ProtoCritter _critter;
	public ProtoCritter Critter
	{
		get
		{
			return _critter;
		}
		set
		{
			_critter = value;
		}
	}
	public string SoundId_CritterEnter
	{
		get
		{
			if (_critter != null)
			{
				return _critter.soundIdEnter;
			}
			else
			{
				return null;
			}
		}
	}
	public const string STATE_NAME = "State";
}
