/*
 * Fades a hierarchy of UI widgets, and with include3D its 3D models, as one unit. Each LateUpdate
 * a group reads Alpha from AlphaControlWidget and passes the product of its own alphas and its
 * ancestors' down to nested groups and child widgets. Nested groups are disabled and driven by the
 * group above them. Child component lists are cached until Alpha or AnimatedAlpha is set, and
 * static SetAlpha overrides scale single widgets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     to update manually, someFadeGroupRef.AlphaControlWidget.alpha = someFloat;
/// </summary>
public class FadeGroup : MonoBehaviour
{
	public UIWidget AlphaControlWidget;
	public bool include3D;
	public bool alwaysUpdate;

	public FadeGroup[] childFadeGroups = null;
	public UIWidget[] childWidgets = null;
	public Clipped3DModel[] childClipped3DModels = null;
	public MeshRenderer[] childMeshRenderers = null;
	public SkinnedMeshRenderer[] childSkinnedMeshRenderers = null;
	
	/// <summary>
	/// Holds each widget's alpha from the first pass that saw it, so every fade scales from that
	/// base instead of compounding.
	/// </summary>
	private Dictionary<object, float>  _oldAlpha = new Dictionary<object, float>();
	private float _AnimatedAlpha = 1.0f;
	[HideInInspector]
	private float _Alpha = 1.0f;
	
	public float AnimatedAlpha
	{
		get
		{
			return _AnimatedAlpha;
		}
		
		set
		{
			childFadeGroups = null;
			childWidgets = null;
			childClipped3DModels = null;
			_AnimatedAlpha = value;
		}
	}
	
	public float Alpha
	{
		get
		{
			return _Alpha;
		}
		
		set
		{
			childFadeGroups = null;
			childWidgets = null;
			childClipped3DModels = null;
			childMeshRenderers = null;
			childSkinnedMeshRenderers = null;
			_Alpha = value;
		}
	}

	private void Color ( HashSet<UIWidget> done, float alpha )
	{
		if ( AlphaControlWidget != null )
		{
			done.Add(AlphaControlWidget);
			if ( Alpha != AlphaControlWidget.alpha ) { Alpha = AlphaControlWidget.alpha; }
		}
		// Example: the parent passes 0.5 and this group's Alpha is 0.5, so a widget first seen at
		// 0.8 with no override gets 0.8 × 1 × 0.25 = 0.2.
		alpha *= (this.AnimatedAlpha * this.Alpha);
		if ( childFadeGroups == null ) {childFadeGroups = GetComponentsInChildren<FadeGroup>();}
		foreach ( var i in childFadeGroups )
		{
			// GetComponentsInChildren includes this group itself, so it is skipped. Children are
			// disabled so their own LateUpdate stops and only the outer pass sets them.
			if ( i == this ) { continue; }
			i.enabled = false;
			i.Color(done, alpha);
		}
		
		if ( childWidgets == null ) {childWidgets = GetComponentsInChildren<UIWidget>();}
		foreach ( var i in childWidgets )
		{
			// Nested groups run first and mark their widgets in done, so the outer group does not
			// overwrite them with its shorter product.
			if ( done.Contains(i) || i == AlphaControlWidget ) { continue; }
			done.Add(i);
			
			if ( ! _oldAlpha.ContainsKey ( i ) )
			{
				_oldAlpha[i] = i.color.a;
			}
			if ( ! _newAlpha.ContainsKey ( i ) )
			{
				_newAlpha[i] = 1.0f;
			}
			
			i.alpha = ( _oldAlpha[i] * _newAlpha[i] ) * alpha;
		}
		
		if ( include3D )
		{
			if ( childClipped3DModels == null ) {childClipped3DModels = GetComponentsInChildren<Clipped3DModel>();}
			if ( childClipped3DModels != null )
			{
				foreach ( var i in childClipped3DModels )
				{
					if ( i == null ) { continue; }
					var owner = NearestGroup ( i.transform );
					// Models under a nearer group with include3D set were already handled by that
					// group's pass.
					if ( owner != null && owner != this && owner.include3D ) { continue; }
					
					i.tint.a = alpha;
					if ( i.renderer != null )
					{
						// keep renderer off for the first frames after a new material
						if ( i.framesSinceNewMaterial < 2 )
						{
							i.renderer.enabled = false;
							
						} else {
							i.renderer.enabled = true;
						}
					}
				}
			}
			
			if ( childMeshRenderers == null ) {childMeshRenderers = GetComponentsInChildren<MeshRenderer>();}
			foreach ( var i in childMeshRenderers )
			{
				var owner = NearestGroup ( i.transform );
				if ( owner != null && owner != this && owner.include3D ) { continue; }
				var model = i.GetComponent<Clipped3DModel>();
				if ( model == null )
				{
					// Plain meshes have no tint, so the fade is shown by scaling their transform
					// to the alpha value; skinned meshes scale their parent instead.
					i.transform.localScale = new Vector3 ( alpha, alpha, alpha );
				}
			}
			
			if ( childSkinnedMeshRenderers == null ) {childSkinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();}
			foreach ( var i in childSkinnedMeshRenderers )
			{
				var owner = NearestGroup ( i.transform );
				if ( owner != null && owner != this && owner.include3D ) { continue; }
				var model = i.GetComponent<Clipped3DModel>();
				if ( model == null )
				{
					i.transform.parent.localScale = new Vector3 ( alpha, alpha, alpha );
				}
			}
		}
	}
	
	private FadeGroup NearestGroup ( Transform t )
	{
		// Walks up from t itself, so a group on the same object counts as nearest.
		while ( t != null )
		{
			var g = t.GetComponent<FadeGroup>();
			if ( g != null ) { return g; }
			t = t.parent;
		}
		return null;
	}
	
	public static void ClearAlpha()
	{
		// Overrides are static, shared by all groups and keyed by widget; a widget without one
		// uses 1.
		_newAlpha = new Dictionary<object, float>();
	}
	
	public static void SetAlpha ( UIWidget w, float alpha )
	{
		_newAlpha[w] = alpha;
	}
	
	private void LateUpdate()
	{
		if ( AlphaControlWidget != null )
		{
			if( alwaysUpdate || Alpha != AlphaControlWidget.alpha)
			{
				Alpha = AlphaControlWidget.alpha;
			}
		}
		Color ( new HashSet<UIWidget>(), 1.0f );
	}

	static Dictionary<object, float> _newAlpha = new Dictionary<object, float>();
}
