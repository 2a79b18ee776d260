using UnityEngine;

/// <summary>
/// On a tool window: once given a target, pans the farm camera so the target shows beside the
/// window instead of under it.
/// </summary>
public class CameraMovetoUI : MonoBehaviour
{
	/// <summary>
	/// Where the target should show on screen, as a fraction of its width and height.
	/// </summary>
	public Vector2 ScreenAnchor = new Vector2(0.5f, 0.5f);

	private Transform _target;

	/// <summary>
	/// The object to bring into view; setting it pans the camera once.
	/// </summary>
	public Transform Target
	{
		get { return _target; }
		set
		{
			_target = value;
			if (_target != null && SVRtsCameraController.Instance != null)
			{
				Vector2 screenPosition = new Vector2(Screen.width * ScreenAnchor.x, Screen.height * ScreenAnchor.y);
				SVRtsCameraController.FocusCameraAtOffset(_target.position, screenPosition, SVRtsCameraController.Instance.GetPerspectiveDistance(), null);
			}
		}
	}
}
