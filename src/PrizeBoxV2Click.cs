/*
 * Collects the spawned PrizeBoxV2 boxes and raises a static ready event once all of them can be
 * clicked. It then turns the next click into a single static clicked event that the dialog uses to
 * start the reveal.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrizeBoxV2Click : MonoBehaviour 
{
	public static event System.Action OnPrizeBoxV2Clicked;
	private void RaiseOnPrizeBoxV2Clicked()
	{
		if(OnPrizeBoxV2Clicked != null)
		{
			OnPrizeBoxV2Clicked();
		}
	}

	public static event System.Action OnPrizeBoxV2ClickReadyForClick;
	private void RaiseOnPrizeBoxV2ClickReadyForClick()
	{
		if(OnPrizeBoxV2ClickReadyForClick != null)
		{
			OnPrizeBoxV2ClickReadyForClick();
		}
	}
	
	private List<PrizeBoxV2> _prizeBoxes;
	
	private bool isReadyForClick;
	
	private void Awake()
	{
		_prizeBoxes = new List<PrizeBoxV2>(0);
	}
	
	public void AddPrizeBoxV2(PrizeBoxV2 pb)
	{
		if(pb != null)
		{
			_prizeBoxes.Add(pb);
			pb.Setup();
			// Each box's ready event reruns the full check, so the controller becomes ready only
			// when the last box finishes.
			pb.OnPrizeBoxV2ReadyForClick += CheckForClickReady;					
		}
	}
	
	public void CheckForClickReady()
	{
		// An empty list counts as ready, and null entries are skipped.
		if(_prizeBoxes != null)
		{
			foreach(PrizeBoxV2 pb in _prizeBoxes)
			{
				if(pb != null && !pb.IsReadyForClick)
				{
					return;
				}
			}			
		}
		
		isReadyForClick = true;
		RaiseOnPrizeBoxV2ClickReadyForClick();
	}
	
	private void OnClick()
	{
		if(isReadyForClick)
		{
			// Cleared before raising, so further clicks are ignored until the controller becomes
			// ready again.
			isReadyForClick = false;
			
			RaiseOnPrizeBoxV2Clicked();
		}
	}
	
}
