using UnityEngine;
using System;

//basic toggle tab for tabbed displays
//when toggled calls SetStatus with true and when deselected calls it with false
[RequireComponent( typeof( SVTab ) )]
public class ToggleTab : MonoBehaviour
{
	public GameObject target;
	public bool Disabled;

	protected ToggleTab[] allTabs;

	protected SVTab tab;

	public event System.Action<ToggleTab> Selected;

	public bool IsActive
	{
		get { return tab != null && tab.IsActive; }
	}

	// Use this for initialization
	void Awake () 
	{
		SetupContent();
	}
	
	/// <summary>
	/// Every ToggleTab under the same parent, including inactive ones and this one, becomes part of
	/// the group.
	/// </summary>
	public virtual void SetupContent()
	{
		allTabs = transform.parent.GetComponentsInChildren<ToggleTab>( true );

		tab = GetComponent<SVTab>();
	}

	public virtual void SetStatus( bool status )
	{
		// Sets itself up lazily, because SetStatus or Select can be called on a tab that has not
		// woken yet.
		if( tab == null )
			SetupContent();
		
		tab.IsActive = status;
		
		if( target != null )
			target.SetActive( status );
	}

	public virtual void Select()
	{
		if( tab == null )
			SetupContent();
		
		// The group is the one cached at setup, so tabs added later are not turned off here.
		foreach( ToggleTab t in allTabs )
		{
			if( t != this )
			{
				t.SetStatus( false );
			}
		}
		
		// The others are turned off first, so two targets are never active together when the group
		// shares a parent.
		SetStatus( true );

		if( Selected != null )
		{
			Selected( this );
		}
	}

	/// <summary>
	/// NGUI sends OnClick; a Disabled tab ignores clicks but can still be selected from code.
	/// </summary>
	private void OnClick()
	{
		if( !Disabled )
			Select();
	}
}
