/*
 * Activates objects by exact state from the view model. On the first bind it builds a map from
 * each GameObject to the set of states listing it. Each later bind activates an object only if its
 * set contains the state text exactly and deactivates it otherwise. For each activated object, the
 * nearest UIPanel up the hierarchy is refreshed if that panel is active. Afterwards the nearest
 * UIGrid above this binder is repositioned. The map is cached, so changes to `array` after the
 * first bind are not seen.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StateObjectArrayPair
{
	public string state;
	public UnityEngine.GameObject[] gameObjects;
}

public class UIStateSwitchBinderV2 : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string stateProperty;

	public StateObjectArrayPair[] array;
    /// <summary>
    /// Keyed by GameObject, so an object listed under several states collects all of them in one
    /// set.
    /// </summary>
    private Dictionary<UnityEngine.GameObject, HashSet<string>> data;

	protected override void HandlePropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e != null)
		{
			if (e.PropertyName == stateProperty)
			{
				this.OnBind();
			}
		}
	}

    private void BuildData() 
    {
        this.data = new Dictionary<UnityEngine.GameObject, HashSet<string>>();
        foreach(var item in this.array) {
            foreach (var x in item.gameObjects) {
                // Null entries in the inspector array are skipped.
                if (x == null) {
                    continue;
                }
                HashSet<string> stateMap;
                if (!this.data.TryGetValue(x, out stateMap)) {
                    this.data[x] = stateMap = new HashSet<string>();
                }
                stateMap.Add(item.state);
            }
        }
    }

    protected override void OnBind()
    {
        if (this.data == null) {
            this.BuildData();
        }

        object stateObject = Invoke(this.hostViewModel, stateProperty);
        if (stateObject == null) {
            return;
        }

        string state = stateObject.ToString();
        foreach (var item in this.data) {
            // Unity's == treats destroyed objects as null, so keys destroyed after the map was
            // built are skipped.
            if (item.Key == null) {
                continue;
            }
            item.Key.SetActive(item.Value.Contains(state));

            if (item.Value.Contains(state)) {
                UIPanel panel = null;
                // The walk starts at the object itself and moves up through its parents, stopping
                // at the first UIPanel found.
                for(var x = item.Key.transform; x != null && panel == null; panel = x.gameObject.GetComponent<UIPanel>(), x = x.parent) {};
                if (panel != null && panel.gameObject.activeInHierarchy) {
                    panel.Refresh();
                }
            }
        }
        UIGrid grid = null;
        for(var x = this.gameObject.transform; x != null && grid == null; grid = x.gameObject.GetComponent<UIGrid>(), x = x.parent) {};
        if (grid != null && grid.gameObject.activeInHierarchy) {
            grid.Reposition();
        }
	}
}
