/*
 * Builds a tab strip in which each entry pairs a tab view model with a content object, and only
 * the selected entry's content is shown. Entries come either from tabEntriesList as set up
 * beforehand, wired in Start, or from Setup, which destroys the old entries and creates one tab
 * prefab instance and one loaded content prefab per ProtoTabContent. Every tab's ActivateTab event
 * is routed to SelectTab, which sets the activation state of all entries at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProtoTabContent
{
	public string id;
	public string contentPrefab;
	public string icon;
	public string locString;
}

[System.Serializable]
public class UITabEntry
{
	public GameObject content;
	public UITabViewModelBase tab;
}

public class UITabControl : MonoBehaviour
{
	public GameObject contentContainer;
	public UIGrid tabContainer;
	public UITabViewModelBase tabPrefab;

	public List<UITabEntry> tabEntriesList;

	public void Start()
	{
		if(tabEntriesList != null)
		{
			foreach(UITabEntry entry in tabEntriesList)
			{
				if(entry.tab != null)
				{
					// Preset tabs get an empty model array, so their Initialize returns before
					// storing a ProtoTabContent.
					entry.tab.Initialize(null, new object[] {});
					entry.tab.ActivateTab += SelectTab;
				}
			}
			if(tabEntriesList.Count > 0)
			{
				SelectTab(tabEntriesList[0].tab);
			}
		}
	}
	
	public void Setup(IEnumerable<ProtoTabContent> tabs, int defaultTab = 0)
	{
		// Unless all three references are set, nothing is built and the existing tabs are kept.
		if(tabPrefab == null || contentContainer == null || tabContainer == null)
		{
			return;
		}
		
		//clear existing
		if(tabEntriesList != null)
		{
			foreach(UITabEntry entry in tabEntriesList)
			{
				// Unsubscribing before Destroy keeps a destroyed tab from calling SelectTab.
				entry.tab.ActivateTab -= SelectTab;
				Destroy(entry.content);
				// This removes the whole tab GameObject from the grid.
				Destroy(entry.tab.gameObject);
			}
			tabEntriesList.Clear();
		}
		
		SODictionary<ProtoTabContent> tabDictionary = new SODictionary<ProtoTabContent>();		
		foreach(ProtoTabContent content in tabs)
		{
			tabDictionary.Add(content.id, content);
			
			GameObject tabInstance = Instantiate(tabPrefab.gameObject) as GameObject;
			GameObject contentInstance = Instantiate(SVAssetManager.Load<GameObject>(content.contentPrefab)) as GameObject;
			
			tabInstance.transform.parent = tabContainer.transform;
			contentInstance.transform.parent = contentContainer.transform;
			
			UITabViewModelBase tabBase = tabInstance.GetComponent<UITabViewModelBase>();
			tabBase.Initialize(null, new object[] { content } );
			tabBase.ActivateTab += SelectTab;
			
			if (tabBase != null && contentInstance != null)
			{			
				UITabEntry entry = new UITabEntry();
				
				entry.tab = tabBase;
				entry.content = contentInstance;
				
				tabEntriesList.Add(entry);
			}
		}
		
		// A defaultTab outside 0..Count-1, such as 5 with three tabs or -1, makes no SelectTab
		// call, so each content keeps the active state of its prefab.
		if(defaultTab >= 0 && defaultTab < tabEntriesList.Count)
		{
			SelectTab(tabEntriesList[defaultTab].tab);
		}
	}
	
	public void SelectTab(UITabViewModelBase sender)
	{
		foreach(UITabEntry entry in tabEntriesList)
		{
			// Tabs are compared by reference, so a null sender or a sender not in the list
			// deactivates every entry.
			bool isActive = (entry.tab == sender);
			
			if(entry.tab != null)
			{
				entry.tab.activated = isActive;
			}
			
			if (entry.content != null)
			{
				entry.content.SetActive(isActive);
			}
		}
	}
}
