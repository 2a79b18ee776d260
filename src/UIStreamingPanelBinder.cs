/*
 * Feeds a streaming scroll panel from an object array on the view model. On bind, each element is
 * wrapped with its position into currentModels and the manager is reset. PerformFetch then hands
 * out windows of that list. PopulateCell initializes each cell's ViewModelBase with the host view
 * model and an array holding the data and its index. Property changes rebind only while this
 * object is active in the hierarchy.
 */
using UnityEngine;

using System.Collections.Generic;
using System.ComponentModel;
using StreamingScrollPanelListExtension;

[RequireComponent(typeof(SVStreamingScrollPanelDataManager))]
public class UIStreamingPanelBinder : UIBinderBase, ISVStreamingScrollPanel
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	private SVStreamingScrollPanelDataManager _manager;

	private List<object> currentModels = new List<object>();

	protected override void OnBind()
	{
		if (_manager == null)
		{
			_manager = GetComponent<SVStreamingScrollPanelDataManager>();
		}

		if (!string.IsNullOrEmpty(bindProperty))
		{
			// `as object[]` accepts arrays of reference types through array covariance, but a List
			// or a value-type array gives null.
			var boundModels = Invoke(this.hostViewModel, bindProperty) as object[];

			// A non-boundModels result leaves the old models in place, but the panel is still reset.
			if (boundModels != null)
			{
				currentModels.Clear();
				currentModels.Capacity = boundModels.Length;

				for (var i = 0; i < boundModels.Length; ++i)
				{
					var wrapper = new StreamingDataWrapper();
					wrapper.Data = boundModels[i];
					wrapper.Index = i;
					currentModels.Add(wrapper);
				}
			}

			_manager.Reset(true);
		}
	}

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Unlike the other binders, e is not checked for null here.
		if (bindProperty == e.PropertyName && this.gameObject.activeInHierarchy)
		{
			OnBind();
		}
	}

	public void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		var panelItems = currentModels.GetRangeSafe(fetchOffset, fetchLimit);
		callback(fetchOffset, fetchLimit, panelItems);
	}

	public void PopulateCell(GameObject cell, object data)
	{
		var cellViewModel = cell.GetComponent<ViewModelBase>();
		var wrapper = data as StreamingDataWrapper;

		if (cellViewModel != null && wrapper != null)
		{
			cellViewModel.Initialize(hostViewModel, new object[] {wrapper.Data, wrapper.Index});
		}
	}

	private class StreamingDataWrapper
	{
		public object Data;
		public int Index;
	}
}
