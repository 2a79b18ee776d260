using UnityEngine;

public class VfxTranslateByProgress : MonoBehaviour 
{
	public FastFinish fastFinish; //the controller for the progress
	
	private Vector3 _localStartPosition; //the current local position
	public Vector3 localEndPosition; // the final local end position
	private Transform _transform; //cached transform
	
	void Start () 
	{
		// Progress 0 keeps the start, 1 reaches localEndPosition, 0.5 is halfway. Lerp clamps to
		// that range, and with no controller it stays at the start.
		_localStartPosition = transform.localPosition;
		_transform = transform;
	}
	
	void Update () 
	{
		float progress = (fastFinish != null ? fastFinish.GetProgress() : 0.0f);
		
		Vector3 newPos = Vector3.Lerp(_localStartPosition, localEndPosition, progress);
		
		if(_transform != null)
			_transform.localPosition = newPos;

	}
}
