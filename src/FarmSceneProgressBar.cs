/*
 * Animated progress bar that FarmSceneFastFinish spawns above a ruin. The owner sets Progress as a
 * target, and Update eases the displayed value toward it. When the value reaches 1, the slider is
 * swapped for the ready group and FarmSceneReady fires. Every live bar is kept in the static
 * Instances set and is hidden in visit mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class FarmSceneProgressBar : MonoBehaviour {

	public GameObject ReadyGroup;
	public UISlider Slider;
	public string RuinProtoId;

	private float _smoothProgress = 0f;
	private float _targetProgress = 0f;
	private bool _exploring = false;

	private bool _wasHiddenAndActive = false;

	public delegate void FarmSceneReadyHandler ( string ruinId );
	public static event FarmSceneReadyHandler FarmSceneReady;
	/// <summary>
	/// Bars are added in Awake and removed in OnDestroy, so the set holds only bars that still
	/// exist.
	/// </summary>
	public static HashSet<FarmSceneProgressBar> Instances = new HashSet<FarmSceneProgressBar>();

	public void RaiseFarmSceneReady ()
	{
		if ( FarmSceneReady != null )
		{
			FarmSceneReady( string.IsNullOrEmpty( RuinProtoId ) ? string.Empty : RuinProtoId );
		}
	}

	private void Awake (  )
	{
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
		Instances.Add(this);
	}
	
	private void OnDestroy()
	{
		Instances.Remove(this);
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
	}
	
	private void OnVisitModeChanged (bool visitMode)
	{
		this.gameObject.SetActive(!visitMode);
    }

	/// <summary>
	/// The getter returns the eased value, not the last one set. MoveTowards moves it by at most 1
	/// per second, so a jump from 0 to 0.75 takes 0.75 seconds.
	/// </summary>
	public float Progress
	{
		get
		{
			return _smoothProgress;
		}

		set
		{
			_targetProgress = value;
		}
	}

	public void Setup( RuinBehavior ruin )
	{
		ReadyGroup.SetActive( false );
		_exploring = true;
	}

	private void Update()
	{
		_smoothProgress = Mathf.MoveTowards( _smoothProgress, _targetProgress, Time.deltaTime );

		if( Slider != null)
		{
			// HACK (December 8th, 2015)
			UIWidget foreground = Slider.foregroundWidget;
			if ( foreground.enabled || Slider.value <= 0.0f || this.Progress > 0f )
			{
				Slider.value = this.Progress;
				// _exploring is cleared here, so the swap and the ready event happen once per
				// Setup.
				if( this.Progress >= 1f && _exploring )
				{
					Slider.gameObject.SetActive( false );
					ReadyGroup.SetActive( true );
					_exploring = false;

					RaiseFarmSceneReady();
				}

			}

			// A ready group hidden by the force-hide flag is remembered and shown again once the
			// flag clears.
			if (SVGuitarPickManager.Instance.ForceHideAllPicks && ReadyGroup.activeSelf)
			{
				_wasHiddenAndActive = true;
				ReadyGroup.SetActive(false);
			}
			
			if (_wasHiddenAndActive && !SVGuitarPickManager.Instance.ForceHideAllPicks)
			{
				_wasHiddenAndActive = false;
				ReadyGroup.SetActive(true);
			}
		}

	}
	
	public void Remove ()
	{
		Destroy( this.gameObject );
	}

	public delegate void GuitarPickClickHandler ();
	public event GuitarPickClickHandler ClickHandler;
	private void OnClick()
	{
		if ( ClickHandler != null )
		{
			ClickHandler();
		}
	}
}
