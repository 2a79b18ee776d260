using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using UnityEngine;


/// <summary>
/// Maps one expression variable to a view model property: varString is the name the RPN stream
/// uses, and property is the member read to fill it.
/// </summary>
[Serializable]
public class BindableVariable
{
    public string varString;
    public string property;
    /// <summary>
    /// -1 means no indexing into a collection value.
    /// </summary>
    public int index = -1;
}

/// <summary>
/// Serialized expression data. The evaluation context and the parsed expression are built lazily on
/// first use and are not serialized.
/// </summary>
[Serializable]
public class BindableExpression
{
    [SerializeField]
    public	string	expressionString;
	[SerializeField]
    public	string[] rpnstream;
	[SerializeField]
    public	BindableVariable[]	variables;

	ProtoExpressionEvalContext 	_evalContext;
	ProtoExpression 			_protoExp;

	public ProtoExpressionEvalContext evalContext
	{
        get
        {
            if (_evalContext == null)
            {
                // Provide a default EvaluationContext
                _evalContext = new ProtoExpressionEvalContext();
                // The dictionary is kept between evaluations; each evaluation overwrites its
                // entries by variable name.
                _evalContext.Variables = new Dictionary<string, object>();
            }
            return _evalContext;
        }
    }

	public ProtoExpression protoExp
	{
		get
		{
			if (_protoExp == null)
			{
				_protoExp = new ProtoExpression();
				// Built once from the current rpnstream. Assigning a new array to rpnstream
				// afterwards does not reach this cached expression.
				_protoExp.rpnStream = rpnstream;
			}

			return _protoExp;
		}
	}
}

//
// -------------------------------------------------------------------------
// Class: UIBinderBase
//
public class UIBinderBase : SVTouchBehavior, IHardwareBackButtonHandler
{
    [HideInInspector]
    public ViewModelBase hostViewModel;

    public SODictionary<PropertyInfo> propertyDict;

    public SODictionary<MethodInfo> functionDict;

    [HideInInspector]
    public bool isSeparatePrefab;     //this bool is used for binding on self in side a prefab that later parent will migrate from parent instantiate, used by VMStatePushBinder

    /// <summary>
    /// Bit mask: 1 binds on Start, 2 on OnEnable and Start, 4 every frame, 8 on tap or OnClick, 16
    /// on the hardware back button, 32 on hold.
    /// </summary>
    [HideInInspector]
    public int bindEvents;          //enum mask to indicate which events to bind agianst

    private SchedulerProcess _schedulerProcess;

    // Should the UIBinder completely swallow a touch by absorbing it
    [HideInInspector]
    public bool shouldSwallowTouches = true;

    // This method is to evaluate bindableExp and provide a result
        //default setup is to simply overwrite VARIABLES with variable evaluated value during rpn evaluation
        //since BindableVariable.property is popped back as VARIABLE during rpn for evaluation
    public object EvaluateOrDefault(BindableExpression bindableExp, object defaultValue)
    {
        if (bindableExp == null)
        {
            return defaultValue;
        }

		// variables must be non-null here. They are refreshed before the emptiness check, so their
		// getters run even when the expression is empty.
		foreach(BindableVariable variable in bindableExp.variables)
		{
            // Index -1 passes list-valued properties through whole.
            bindableExp.evalContext.Variables[variable.varString] = 
                        GetPropertyValue<object>(variable.property, -1);
		}

		if (bindableExp.protoExp.IsNullOrEmpty())
		{
			return defaultValue;
		}

		return bindableExp.protoExp.RPNEvaluate(bindableExp.evalContext);
    }

	public object EvaluateOrDefault(BindableExpression bindableExp, ProtoExpressionEvalContext context, object defaultValue)
	{
        if (bindableExp == null)
        {
            return defaultValue;
        }

		foreach(BindableVariable variable in bindableExp.variables)
		{
			context.Variables[variable.varString] = 
				GetPropertyValue<object>(variable.property, -1);
		}

		if (bindableExp.protoExp.IsNullOrEmpty())
		{
			return defaultValue;
		}

		return bindableExp.protoExp.RPNEvaluate(context);
    }

    //============================================================================
    //  MonoBehavior Handling
    //============================================================================
    protected virtual void Awake()
    {
        // search for the host view model if it's not set in inspector already
        if (hostViewModel == null)
        {
            FindHostVM();
        }

        // Bit 4 is only checked here, so it must be set before Awake to get per-frame binding.
        // Clearing it later stops the updates in UpdateFunction.
        if ((bindEvents & 4) != 0)
            StartSchedulerProcess();

        // wire up to the view model's PropertyChanged events and attempt to bind
        if(hostViewModel)
        {
            // Only a view model found in Awake is subscribed. One found later in Start can be read
            // but sends no change callbacks to this binder.
            hostViewModel.PropertyChanged += HandlePropertyChanged;
        }
    }

    protected virtual void OnDestroy()
    {
        if(hostViewModel)
        {
            // Mirrors the Awake subscription so the view model stops calling into a destroyed
            // binder.
            hostViewModel.PropertyChanged -= HandlePropertyChanged;
        }

        KillSchedulerProcess();
    }

    protected virtual void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so with bit 2 set the binder binds in
    /// both.
    /// </summary>
    protected virtual void OnEnable()
    {
        if ((bindEvents & 2) != 0)
        {
            // only attempt to bind if there isn't a view model, or
            // if there is a view model, if it's initialized (i.e.
            // it's safe to read properties off of it)
            if (hostViewModel == null || hostViewModel.IsInitialized)
            {
                OnBind();
            }
        }
    }

    protected virtual void Start()
    {
        // if the view model was not found yet, attempt again. This can
        // happen if this MonoBehavior receives Awake before the parent
        // view model. However this one will get Start calls after
        if (hostViewModel == null)
        {
            FindHostVM();
        }

        // Mask 3: either bit 1 or bit 2 binds here.
        if ((bindEvents & 3) != 0)
        {
            // only attempt to bind if there isn't a view model, or
            // if there is a view model, if it's initialized (i.e.
            // it's safe to read properties off of it)
            if (hostViewModel == null || hostViewModel.IsInitialized)
            {
                OnBind();
            }
        }
    }

    /// <summary>
    /// Runs every frame while registered by Awake.
    /// </summary>
    protected virtual void UpdateFunction()
    {
        // Sanity check in case OnDestroy doesn't get called for some reason.
        if ((bindEvents & 4) == 0)
		{
			KillSchedulerProcess();
		}
        // only attempt to bind if there isn't a view model, or
        // if there is a view model, if it's initialized (i.e.
        // it's safe to read properties off of it)
        else if (hostViewModel == null || hostViewModel.IsInitialized)
        {
            OnBind();
        }
    }

    public virtual void OnMouseDown()
    {
    }

    public virtual void OnMouseUp()
    {
    }

    public virtual void OnClick()
    {
        if ((bindEvents & 8) != 0)
        {
            // only attempt to bind if there isn't a view model, or
            // if there is a view model, if it's initialized (i.e.
            // it's safe to read properties off of it)
            if (hostViewModel == null || hostViewModel.IsInitialized)
            {
                OnBind();
            }
        }
    }

    /// <summary>
    /// Raises the hardware back button pressed event.
    /// Increasing binding event UICameraBackButton.
    /// </summary>
    /// <param name="flags">Flags.</param>
    public virtual void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
    {
        if ((bindEvents & 16) != 0)
        {
            // only attempt to bind if there isn't a view model, or
            // if there is a view model, if it's initialized (i.e.
            // it's safe to read properties off of it)
            if (hostViewModel == null || hostViewModel.IsInitialized)
            {
                OnBind();
            }
        }
    }

    /// <summary>
    /// Only taps (bit 8) and holds (bit 32) bind. Other gestures, or an inactive object, return
    /// false so the touch is not consumed.
    /// </summary>
    public override bool OnTouch(SVGestureEvent gesture)
    {
        // only attempt to bind if there isn't a view model, or
        // if there is a view model, if it's initialized (i.e.
        // it's safe to read properties off of it)
        if (gameObject.activeInHierarchy && (hostViewModel == null || hostViewModel.IsInitialized))
        {
            if (gesture is SVTapEvent && (bindEvents & 8) != 0)
            {
                OnBind();
                return shouldSwallowTouches;
            }
            else if (gesture is SVHoldEvent && (bindEvents & 32) != 0)
            {
                OnBind();
                return shouldSwallowTouches;
            }
        }
        return false;
    }

    //============================================================================
    //  Local Functionality
    //============================================================================
    void FindHostVM()
    {
        // The search starts at the parent, so a view model on this same object is never picked;
        // the nearest ancestor wins.
        Transform parent = transform.parent;
        while(parent != null && hostViewModel == null)
        {
            hostViewModel = parent.GetComponent<ViewModelBase>();
            parent = parent.parent;
        }
    }
	
    private void StartSchedulerProcess()
	{
        UpdateDelegate.RegisterForUpdate(this.gameObject, UpdateFunction);
	}

	private void KillSchedulerProcess()
	{
        UpdateDelegate.DeregisterForUpdate(this.gameObject, UpdateFunction);
	}

    public void ForceBind()
    {
        OnBind();
    }

    protected virtual void OnBind()
    {}

	#region PUBLIC API

    /// <summary>
    /// Invokes the specified viewmodel using reflection.
    /// </summary>
    /// <param name='hostViewModel'>
    /// Host viewmodel to invoke.
    /// </param>
    /// <param name='stateProperty'>
    /// State property to invokes.
    /// </param>
    public object Invoke(ViewModelBase hostViewModel, string stateProperty)
    {
        if (hostViewModel == null)
        {
            return null;
        }

        // A null lookup result makes this return null instead of throwing.
        MethodInfo mi = ViewModelCacheManager.Instance.GetPropertyInfo(hostViewModel, stateProperty);
        if (mi == null)
            return null;

        return mi.FastInvoke(hostViewModel);
    }

    /// <summary>
    /// Invokes the function on the specified viewmodel using reflection.
    /// </summary>
    /// <param name='hostViewModel'>
    /// Host viewmodel to invoke.
    /// </param>
    /// <param name='functionName'>
    /// Function name to invoke.
    /// </param>
    public void InvokeFunction(ViewModelBase hostViewModel, string functionName)
    {
        if (hostViewModel == null)
        {
            return;
        }

        MethodInfo mi = ViewModelCacheManager.Instance.GetFunctionInfo(hostViewModel, functionName);
        if (mi == null)
            return;

        mi.FastInvoke(hostViewModel);
    }

    /// <summary>
    /// Gets the property value of the of a viewmodel using reflection.
    /// Make sure to specify the index if supplying a collection.
    /// </summary>
    /// <returns>
    /// The property value.
    /// </returns>
    /// <param name='bindProperty'>
    /// Bind property.
    /// </param>
    /// <param name='bindIndex'>
    /// Bind index - set to -1 by default which means don't index into the object.
    /// </param>
    public T GetPropertyValue<T>(string bindProperty, int bindIndex = -1)
    {
        object result = Invoke(hostViewModel, bindProperty);

        T value = default(T);

        if (result == null)
            return value;

        // Example: for a list [a, b, c], bindIndex 1 gives b and bindIndex 3 gives default(T).
        // With bindIndex below 0, the list itself is returned if it is a T.
        if (!(result is string) && result is IList && bindIndex >= 0)
        {
            // Copies the whole list on every read.
            object[] properties = (result as IEnumerable).Cast<object>().ToArray();

            // A wrong element type throws InvalidCastException here, while the non-list path
            // returns default(T) on a type mismatch.
            if (bindIndex < properties.Length)
                value = (T)properties[bindIndex];
        }
        else if (result is T)
        {
            value = (T)result;
        }
        return value;
    }

    /// <summary>
    /// Untyped variant. An out-of-range index returns the whole collection rather than null.
    /// </summary>
    public object GetObjectPropertyValue(string bindProperty, int bindIndex = -1)
    {
        object result = Invoke(hostViewModel, bindProperty);

        if (result == null)
            return null;

        if (!(result is string) && result is IList && bindIndex >= 0)
        {
            object[] properties = (result as IEnumerable).Cast<object>().ToArray();

            if (bindIndex < properties.Length)
                return properties[bindIndex];
        }
        return result;
    }
	#endregion
}
