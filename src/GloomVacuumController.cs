using UnityEngine;

/// <summary>
/// The gloom vacuum: the tool interaction that clears the gloom off a land expansion the player
/// chose to expand. While it is on, its tool window shows over the expansion; a drag over the
/// expansion clears the gloom, which completes the expansion, and a tap or the end of a gesture
/// elsewhere ends the interaction.
/// </summary>
public class GloomVacuumController : MonoBehaviour, IGestureListener, GloomVacuumDelegate
{
	public delegate void EndInteractionCallbackHandler(bool success);

	public GameObject ToolUIPrefab;

	public EndInteractionCallbackHandler EndInteractionCallback;

	private ToolInteractionWindow _toolUI;

	private ProtoLandExpansion _expansion;

	public static GloomVacuumController Instance { get; private set; }

	public ToolInteractionWindow ToolUI
	{
		get { return _toolUI; }
	}

	public GameObject toolUIElement
	{
		get { return _toolUI != null ? _toolUI.gameObject : null; }
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Shows the tool window for the expansion. With an empty tool the window is created but not
	/// set up.
	/// </summary>
	public void EnterInteractionMode(string tool, int requiredAmount, ProtoLandExpansion expansion)
	{
		gameObject.SetActive(true);
		_expansion = expansion;
		if (_toolUI == null && ToolUIPrefab != null)
		{
			_toolUI = SVUIManager.Instance.CreateUIElement<ToolInteractionWindow>(ToolUIPrefab);
		}
		if (_toolUI != null && !string.IsNullOrEmpty(tool))
		{
			_toolUI.Setup(tool, requiredAmount, null);
		}
		if (_toolUI != null && expansion != null)
		{
			// The window shows over the expansion: this object stands at its centre.
			transform.position = expansion.position;
			SVUIFollowTarget followTarget = _toolUI.GetComponent<SVUIFollowTarget>();
			if (followTarget != null)
			{
				followTarget.Target = transform;
			}
		}
		if (expansion != null && LandExpansionManager.Instance != null)
		{
			LandExpansionManager.Instance.HighlightPollution(expansion.id);
		}
	}

	/// <summary>
	/// The gloom is cleared: the expansion completes and the interaction ends with success.
	/// </summary>
	public void ClearObstacle()
	{
		ProtoLandExpansion expansion = _expansion;
		CloseToolUI();
		if (expansion != null && LandExpansionManager.Instance != null)
		{
			LandExpansionManager.Instance.OnPurchaseExpansion(expansion);
		}
		if (EndInteractionCallback != null)
		{
			EndInteractionCallback(true);
		}
	}

	/// <summary>
	/// Ends the interaction without clearing; the callback hears false.
	/// </summary>
	public void EndInteractionMode()
	{
		CloseToolUI();
		if (EndInteractionCallback != null)
		{
			EndInteractionCallback(false);
		}
	}

	private void CloseToolUI()
	{
		_expansion = null;
		if (_toolUI != null)
		{
			Destroy(_toolUI.gameObject);
			_toolUI = null;
		}
	}

	/// <summary>
	/// A drag over the expansion's gloom vacuums it (and is consumed); a tap or the end of a gesture
	/// elsewhere ends the interaction and is not consumed, so it still reaches the objects.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (_expansion != null && gesture is SVDragEvent && IsOverGloom(gesture.Position))
		{
			ClearObstacle();
			return true;
		}
		if (_toolUI != null && (gesture.Phase == GesturePhase.End || gesture is SVTapEvent))
		{
			EndInteractionMode();
		}
		return false;
	}

	/// <summary>
	/// True when the screen point shows the ground of the expansion being vacuumed.
	/// </summary>
	private bool IsOverGloom(Vector2 screenPosition)
	{
		Vector3 worldPoint = LandExpansionManager.MapToWorldSpace(screenPosition);
		return LandExpansionManager.Instance != null && LandExpansionManager.Instance.GetId(worldPoint) == _expansion.id;
	}
}
