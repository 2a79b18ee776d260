/*
 * Keeps a UI element over a world Target. Each LateUpdate it projects the target's position, plus
 * offsets, through the main camera's viewport into UI camera space, then scales the element, and
 * its particle systems, by camera zoom within MinScale and MaxScale. The Target setter fixes the
 * base offset from an override component or the target's BoxCollider. The object destroys itself
 * whenever the target is null, so Target must be set before Start runs.
 */
using UnityEngine;

[RequireComponent(typeof(UIAnchor))]
public class SVUIFollowTarget : MonoBehaviour
{
	private Transform _target;
	public Vector3 Offset;
	public float UIOffsetX;
	public float UIOffsetY;
	public Vector3 UIWorldVectorOffset;

	public float ScaleUIWorldYMinOffset = 400;
	public float ScaleUIWorldYOffsetRange = 500;
	public bool ScaleUIWorldYByCameraZoom = false;

	public float MinScale = 0.5f;
	public float MaxScale = 3f;
	public bool CullingEnabled = true; 
	[HideInInspector]
	public bool ApplyTargetColliderCenterOffset = true;
	
	public bool DepthSort = false;
	public float DepthSortZ = 1.0f;

	[HideInInspector]
	public Vector3 worldOffset;

	private Transform _transform;
	private Vector3 _position;
	private Vector3 _scaledOffset;

	public bool _stayOnScreen;

	public bool _runLateUpdateOnUIAnchorChildren;

	public float _PerspectiveCameraScalar = 2150f;

	private struct ParticleStruct
	{
		public ParticleSystem ps;
		public float startSize;
		public float startSpeed;
	}

	/// <summary>
	/// Original particle sizes and speeds, so rescaling always multiplies the originals rather than
	/// compounding.
	/// </summary>
	ParticleStruct[] _particleStructs;

	/// <summary>
	/// Shared by all instances, found once from the first caller's layer.
	/// </summary>
	private static Camera _UICamera;

	private SVRtsCameraController _gameCamera;

	Vector3 _lastPos;

	bool _continousUpdate;
	
	void Start()
	{
		Init();
	}
	
	public void ForceUpdate()
	{
		Init();
		LateUpdate();
	}

	void Init()
	{
		// _transform doubles as the already-initialized flag.
		if(_transform != null)
			return;

		if(_target == null)
		{
			Destroy(gameObject);
			return;
		}

		if(_UICamera == null)
			_UICamera = NGUITools.FindCameraForLayer(gameObject.layer);

		_transform = transform;

		// Reparented under the UI camera so its position lives in UI space.
		_transform.parent = _UICamera.transform;

		ParticleSystem[] pss = gameObject.GetComponentsInChildren<ParticleSystem>(true);

		if(pss.Length > 0)
		{
			_particleStructs = new ParticleStruct[pss.Length];
			for(int i=0; i<pss.Length; ++i)
			{
				_particleStructs[i].ps = pss[i];
				_particleStructs[i].startSize = pss[i].startSize;
				_particleStructs[i].startSpeed = pss[i].startSpeed;
			}
		}
	}

	public void SetContinuousUpdate(bool continuousUpdate)
	{
		_continousUpdate = continuousUpdate;	
	}
	
	void LateUpdate()
	{
		if(this == null)
			return;

		if(_target == null)
		{
			Destroy(gameObject);
			return;
		}
		
		if(Camera.main == null)
			return;

		if(_gameCamera == null)
			_gameCamera = Camera.main.GetComponent<SVRtsCameraController>();

		if(ScaleUIWorldYByCameraZoom)
		{
			// Example: a minimum distance of 100 plus an offset of 400 gives 500. With a maximum
			// of 2000 and a current distance of 1500, the fraction is (1500 − 500) / 2000 = 0.5,
			// so y = 500 × 0.5 = 250. The result goes negative when the camera is closer than the
			// minimum plus the offset.
			float perspMinNewMinDistance = SVRtsCameraController.Instance.minPerspectiveDistance + ScaleUIWorldYMinOffset;
			float offsetByCamera = SVRtsCameraController.Instance.maxPerspectiveDistance;
			float currentZoomPercentage = (SVRtsCameraController.Instance.GetPerspectiveDistance() - perspMinNewMinDistance)/offsetByCamera;
			UIWorldVectorOffset.y = ScaleUIWorldYOffsetRange * currentZoomPercentage;
		}

		Vector3 position = Target.position + _scaledOffset + new Vector3(UIOffsetX*2.5f, UIOffsetY*2.5f, 0) + UIWorldVectorOffset;
		position += worldOffset;

		_position = Camera.main.WorldToViewportPoint(position);
		_position = _UICamera.ViewportToWorldPoint(_position);

		// When the projected position has not moved, the whole update is skipped, including scale
		// and on-screen clamping. The Target setter resets _lastPos to force the next update.
		if(!_continousUpdate && _lastPos.x == _position.x && _lastPos.y == _position.y && _lastPos.z == _position.z)
		{
			return;
		}

		_lastPos = _position;
		if(DepthSort)
		{
			// Example: a y of 2 with DepthSortZ 1 gives z 1.2.
			_position.z = _position.y * 0.1f + DepthSortZ;
		}
		else
		{
			_position.z = DepthSortZ;
		}

		float hackScale;

		if(!Camera.main.orthographic && _gameCamera != null)
		{
			// A perspective distance of 1075 gives 2150 / 1075 = 2. In orthographic mode, a size
			// of 0 is treated as 1.
			hackScale =  _PerspectiveCameraScalar / _gameCamera.GetPerspectiveDistance();
		}
		else
		{
			hackScale = (100.0f / (Camera.main.orthographicSize == 0.0f ? 1.0f : Camera.main.orthographicSize));
		}

		float scale = Mathf.Clamp(hackScale, MinScale, MaxScale); 
		if(_transform.localScale.x != scale)
		{
			_transform.localScale = Vector3.one * scale;

			if(_particleStructs != null)
			{
				foreach(ParticleStruct particleStruct in _particleStructs)
				{
					if(particleStruct.ps != null)
					{
						particleStruct.ps.startSize = particleStruct.startSize * scale;
						particleStruct.ps.startSpeed = particleStruct.startSpeed * scale;
					}
				}
			}
		}
		_transform.position = _position;

		// This uses the unclamped hackScale, so the pixel offset keeps growing even where the
		// scale is clamped.
		_transform.localPosition += new Vector3(UIOffsetX * hackScale, UIOffsetY * hackScale, 0);
	
		// snap to an edge length if this is on screen
		if(_stayOnScreen)
		{
			_position = _UICamera.WorldToViewportPoint(_transform.position);
			
			//temp hack because the bounds are slightly bigger then the mine
			_position.x = Mathf.Clamp(_position.x, 0.05f, 0.95f);
			_position.y = Mathf.Clamp(_position.y, 0f, 0.9f);
			
			_position = _UICamera.ViewportToWorldPoint(_position);
			_transform.position = _position;
		}

		if(_runLateUpdateOnUIAnchorChildren)
		{
			UIAnchor[] anchors = GetComponentsInChildren<UIAnchor>();
			if(anchors != null && anchors.Length > 0)
			{
				foreach(UIAnchor anchor in anchors)
				{
					// Re-anchors the children against this frame's new position.
					anchor.LateUpdate();	
				}
			}
		}
	}

	public Transform Target
	{
		get { return _target; }
		set {
			_target = value;
			_lastPos = Vector3.zero;

			if(_target == null)
			{
				Destroy(gameObject);
				return;
			}

			SVUIFollowTargetUIOverride uiOverride = _target.gameObject.GetComponent<SVUIFollowTargetUIOverride>();
			if(uiOverride != null)
			{
				// The override's integer X and Y are used as the offset directly, without scaling.
				_scaledOffset = new Vector3(uiOverride.X, uiOverride.Y, 0);
			}
			else
			{
				//check if the target has a collider, if so scale it by that
				BoxCollider collider = _target.gameObject.GetComponent<BoxCollider>();
				Vector3 boundsSize = collider != null ? collider.bounds.size : Vector3.zero;
				if(boundsSize != Vector3.zero)
				{
					// Offset is scaled per axis by the collider's world size: (0, 0.5, 0) with a
					// size of (2, 4, 2) gives (0, 2, 0). With no collider, or zero size, Offset is
					// used unchanged.
					_scaledOffset = Vector3.Scale(Offset, boundsSize);
					if(ApplyTargetColliderCenterOffset)
						_scaledOffset = collider.center + _scaledOffset;
				}
				else
				{
					_scaledOffset = Offset;
				}
			}
		}
	}

	
	/// <summary>
	/// Projects a world point into UI camera space with z fixed at 1, using the same path as
	/// LateUpdate.
	/// </summary>
	public static Vector3 WorldToUITransform(Vector3 worldCoord) 
	{
		if(_UICamera == null)
			_UICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));

		Vector3 position = Camera.main.WorldToViewportPoint(worldCoord);
		position = _UICamera.ViewportToWorldPoint(position);
		position.z = 1.0f;
		return position;
	}
}
