using System;
using System.ComponentModel;
using UnityEngine;

public class SocialBoostsCollectBottleViewModel : ViewModelBase
{
	public const int MAX_SCROLLS = 20;

	public int NumLeft
	{
		get
		{
			// All values come from the parent collect dialog, which must be a
			// SocialBoostsCollectViewModel.
			return _collectDialog.NumLeft;
		}
	}

	/// <summary>
	/// How many cards are there left to fly out?
	/// </summary>
	public int NumLeftToShow
	{
		get
		{
			return _collectDialog.NumLeftToShow;
		}
	}

	/// <summary>
	/// Show the video cap on the bottle until we've collected a card.
	/// </summary>
	public bool ShowCap
	{
		get
		{
			return (_collectDialog.CardsShown == 0);
		}
	}

	public ProtoBoostConfig.Rarity Rarity
	{
		get
		{
			return _collectDialog.Rarity;
		}
	}

	/// <summary>
	/// What scrolls should show in the bottle on a specific screen.
	/// </summary>
	public bool[] ShowScrolls
	{
		get
		{
			bool[] showScroll = new bool[MAX_SCROLLS];
			for (int i = 0; i < MAX_SCROLLS; i++)
			{
				// Slot 0 always stays visible, so the bottle never shows empty; with 3 left to
				// show, slots 0 to 2 are true. Counts above MAX_SCROLLS are capped at 20 slots.
				showScroll[i] = ((NumLeftToShow > i) || (i == 0));
			}
			return showScroll;
		}
	}

    /// <summary>
    /// Listens to changes to _collectDialog, then passes the change along to observers of this object
    /// </summary>
    /// <param name="send"></param>
    /// <param name="e"></param>
    public void OnDialogPropertyChanged(System.Object send, PropertyChangedEventArgs e)
    { 
        switch (e.PropertyName)
        {
            // ShowScrolls and ShowCap are derived here, so the parent's change to their source has
            // to be re-raised under their own names.
            case "NumLeftToShow":
                NotifyPropertyChanged("NumLeftToShow");
                NotifyPropertyChanged("ShowScrolls");
                break;
            case "CardsShown":
                NotifyPropertyChanged("ShowCap");
                break;
            default:
                NotifyPropertyChanged(e.PropertyName);
                break;
        }
    }

	private SocialBoostsCollectViewModel _collectDialog;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // The parent cast assumes this bottle sits under the collect dialog; any other parent
        // leaves _collectDialog null and the next line throws.
        _collectDialog = parent as SocialBoostsCollectViewModel;

        _collectDialog.PropertyChanged += new PropertyChangedEventHandler(OnDialogPropertyChanged);
    }
}
