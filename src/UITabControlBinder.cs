/*
 * Hands a sequence of ProtoTabContent from the view model to UITabControl.Setup, along with the
 * argument 0. Property changes are ignored because HandlePropertyChanged is empty, so setup
 * happens only when OnBind is called. A value of any other type is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Template implementation of TabControl
/// </summary>
[RequireComponent(typeof(UITabControl))]
public class UITabControlBinder : UIBinderBase
{
	private UITabControl _target;

	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string itemSource;

	protected override void HandlePropertyChanged(System.Object sender, PropertyChangedEventArgs e)
	{
	}

	protected override void OnBind()
	{
		if (_target == null)
		{
			_target = GetComponent<UITabControl>();
		}

		if (_target == null)
		{
			return;
		}

		System.Object items = Invoke(this.hostViewModel, itemSource);
		if (items is IEnumerable<ProtoTabContent>)
		{
			_target.Setup(items as IEnumerable<ProtoTabContent>, 0);
		}
	}
}
