/*
 * Tints a Clipped3DModel with a Color read from the host view model. The property named in
 * bindColorTint is invoked through UIBinderBase.Invoke on each enabled bind event and on each
 * PropertyChanged naming that property; a collection result is indexed by bindIndex before the
 * Color is applied.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using UnityEngine;

[RequireComponent (typeof(Clipped3DModel))]
public class Clipped3DModelTintBinder : UIBinderBase
{
    private Clipped3DModel _target;

    [BindableProperty(BindableProperty.PropertyType.Property)]
    public string bindColorTint = null;

    public int bindIndex = 0;

    protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // ignore events for unrelated properties
        if(e != null && e.PropertyName == bindColorTint)
        {
            OnBind();
        }
    }

    protected override void OnBind()
    {
        if(_target == null)
        {
            _target = GetComponent<Clipped3DModel>();
        }

        object result = null;

        if(!string.IsNullOrEmpty(bindColorTint))
        {
            result = Invoke(hostViewModel, bindColorTint);
        }

        // bindIndex defaults to 0, so a collection yields its first element; ElementAtOrDefault
        // returns null past the end, and then no tint is applied.
        if(result is IEnumerable<object> && bindIndex >= 0)
        {
            result = (result as IEnumerable<object>).ElementAtOrDefault(bindIndex);
        }

        if(result != null && result is Color)
        {
            _target.tint = ((Color)result);
        }
    }

    /// <summary>
    /// The base call unsubscribes from the host view model and deregisters the update callback.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
