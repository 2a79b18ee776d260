/*
 * Copies a GameObject, read from a bound property, into the sibling UIForwardEvents component's
 * target whenever that property changes while this component is enabled and active.
 */
using UnityEngine;
using System.ComponentModel;

[RequireComponent(typeof(UIForwardEvents))]
public class ForwardEventsBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string targetProperty;

	private UIForwardEvents _eventForwarder;

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == targetProperty)
		{
			OnBind();
		}
	}

	protected override void OnBind()
	{
		// Binding is skipped while disabled or inactive; only a later matching change notification
		// runs it again.
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}

		if (_eventForwarder == null)
		{
			_eventForwarder = GetComponent<UIForwardEvents>();
		}

		GameObject target = GetPropertyValue<GameObject>(targetProperty);
		if (target != null && _eventForwarder != null )
		{
			_eventForwarder.target = target;
		}
	}
} // class ForwardEventsBinder
