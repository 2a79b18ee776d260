/*
 * Base for components that react to the sibling AttachAndAnimate's OnAttach event. It subscribes
 * in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(AttachAndAnimate))]
public abstract class BaseAttachAction : MonoBehaviour
{
    private AttachAndAnimate _attach;

	private void Awake ()
	{
	    _attach = gameObject.GetComponent<AttachAndAnimate>();
	    _attach.OnAttach += OnAttach;
	}
	
    protected abstract void OnAttach(GameObject obj);

	private void OnDestroy ()
	{
	    _attach.OnAttach -= OnAttach;
	}
}
