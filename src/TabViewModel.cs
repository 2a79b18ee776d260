using UnityEngine;
using System.Timers;

//This class is for the Tab View model
public class TabViewModel : ViewModelBase
{
    protected ProtoEventV2GemTab _tabData;

    /// <summary>
    /// Called when the view model is created
    /// </summary>
    /// <param name="parent">the view model that created this view model</param>
    /// <param name="models">Params that were supplied by the dialog view this is binded too</param>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Exactly two arguments are required, and only the first one, the tab proto, is stored.
		if (models.Length != 2 || !(models[0] is ProtoEventV2GemTab))
			return;

        _tabData = models[0] as ProtoEventV2GemTab;
	}
	
    public string tabImage
    {
        get
        {
            return (_tabData != null ? _tabData.icon : string.Empty);
        }
    }

    public string tabName
    {
        get
        {
            return (_tabData != null ? _tabData.name : string.Empty);
        }
    }

	public GameObject tabPanelRuntimeGameObject
	{
		get
		{
			return (_tabData != null ? _tabData.RuntimePrefab : null);
		}
	}

    /// <summary>
    /// Checked every frame because the selection is stored on the shared tab data and changes
    /// without any notification.
    /// </summary>
    [Observe(ObserveFrequency.Frame)]
    public bool tabStatus
    {
        get
        {
            return (_tabData != null ? _tabData.tabSelected : false);
        }
    }

    //Set the tab to active as the View is clicked
    private void OnClick()
    {
        // Selection is passed to the parent only when the parent is an ITabController; otherwise
        // the click does nothing.
        if (_parent is ITabController)
            ((_parent as ITabController)).OnTabSelected(_tabData);
    }
}
