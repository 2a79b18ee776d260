using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

/// <summary>
/// UI manager responsible for maintaining the state of and interactions between HUD and Dialog instances
/// </summary>
public class SVUIManager : MonoBehaviour {
	/// <summary>
	/// Pending dialog request held until no dialog is active; the callback receives the spawned
	/// dialog object and Data.
	/// </summary>
	public struct QueuedDialog {
		public SVDialog Prefab;
		public Action<GameObject, object> Callback;
		public object Data;

		public QueuedDialog(SVDialog prefab, Action<GameObject, object> callback, object data = null) {
			Prefab = prefab;
			Callback = callback;
			Data = data;
		}
	}

	/// <summary>
	/// Cached singleton, filled lazily by Instance.
	/// </summary>
	private static SVUIManager m_instance;

	// UI camera
	[HideInInspector] private Camera _hudCamera;
	public Camera HudCamera { get { return _hudCamera; } }

	// base panel used to add dialogs and hud to
	[SerializeField] private UIPanel _basePanel;

	// base doober panel;
	[SerializeField] private UIPanel _dooberPanel;
	public UIPanel DooberPanel { get { return _dooberPanel; } }

	// root widget used for screen sizing
	private UIRoot _root;

	// icon manager reference
	private SVIconManager _iconManager;

	/// <summary>
	/// Setting this relayers every open dialog at once, but the next relayering overwrites it with
	/// the top dialog's hideBackDialogs.
	/// </summary>
	public bool HideBackDialogs { get { return _hideBackDialogs; } set { _hideBackDialogs = value; AdjustAllDialogPanelDepthsAndZ(); } }

	/// <summary>
	/// Panel depth of the front-most dialog, or LOWEST_PANEL_DEPTH_EXPECTED when no dialog is open;
	/// new widgets are stacked above this value.
	/// </summary>
	public int ClosestPanelDepth {
		get {
			SVDialog lastDialog = _openDialogs.Count > 0 ? _openDialogs.Last<SVDialog>() : null;
			return lastDialog != null ? lastDialog.ClosestPanelDepth : LOWEST_PANEL_DEPTH_EXPECTED;
		}
	}
	/// <summary>
	/// World z of the front-most dialog, or LOWEST_Z_EXPECTED when no dialog is open.
	/// </summary>
	public float ClosestDialogZ {
		get {
			SVDialog lastDialog = _openDialogs.Count > 0 ? _openDialogs.Last<SVDialog>() : null;
			return lastDialog != null ? lastDialog.transform.position.z : LOWEST_Z_EXPECTED;
		}
	}

	public Vector3 ScreenCenter { get { return new Vector3((_hudCamera.pixelRect.xMin + _hudCamera.pixelRect.xMax) * 0.5f, (_hudCamera.pixelRect.yMin + _hudCamera.pixelRect.yMax) * 0.5f, 0); } }
	/// <summary>
	/// Screen size in NGUI virtual units. With activeHeight 640 and a 720x1280 pixel camera, scale
	/// is 0.5 and the result is 360x640.
	/// </summary>
	public Vector3 FullScreenDimensions { get { float scale = (float)_root.activeHeight / _hudCamera.pixelHeight; return new Vector3(_hudCamera.pixelWidth * scale, _hudCamera.pixelHeight * scale, 1); } }

	/// <summary>
	/// Falls back to a scene search when the cached instance is null or destroyed; returns null if
	/// no manager exists in the scene.
	/// </summary>
	public static SVUIManager Instance {
		get {
			if (m_instance == null) {
				SVUIManager found = FindObjectOfType(typeof(SVUIManager)) as SVUIManager;
				if (found != null)
					m_instance = found;
			}
			return m_instance;
		}
	}

	#region MONO_METHODS
	void Awake() {
		// Registers the isDialogOpen expression before any proto data that uses it is read.
		ProtoExpressionInit();

		_root = NGUITools.FindInParents<UIRoot>(this.gameObject);
		_hudCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);

		// Puts doobers one unit inside the near clip plane, stepping toward the far side whatever
		// the sign of nearClipPlane, so they draw in front of the rest of the UI without being
		// clipped.
		if (_hudCamera.nearClipPlane < 0)
			DOOBER_GLOBAL_Z_DEPTH = _hudCamera.transform.position.z + _hudCamera.nearClipPlane + 1;
		else
			DOOBER_GLOBAL_Z_DEPTH = _hudCamera.transform.position.z + _hudCamera.nearClipPlane - 1;

		// Converts the local dialog step into world z through the HUD camera's transform, for use
		// when back dialogs are pushed behind.
		DIALOG_GLOBAL_Z_DEPTH_DIFFERENCE = _hudCamera.transform.TransformPoint(new Vector3(0f, 0f, DIALOG_Z_DEPTH_DIFFERENCE)).z;

		// Use the panel on this object as the "base" panel for all UI elements, if none was supplied
		if (_basePanel == null) {
			_basePanel = GetComponent<UIPanel>();
		}

		// setup our icon manager
		_iconManager = this.gameObject.GetComponent<SVIconManager>();

		if( _iconManager == null ) {
			_iconManager = this.gameObject.AddComponent<SVIconManager>();
		}
		
		// Clears both lists so a second Awake cannot add duplicate entries.
		AlphaUIMaterials.Clear();
		CustomDialogPrefabs.Clear();

		// Custom dialog prefab paths can repeat across proto entries; this set keeps only the
		// first occurrence.
		HashSet<string> addedCustomDialogPrefabs = new HashSet<string>();
		
		// listen for first time intro
		TormeVexNotifications.FirstTimeIntroEvent += PlayFirstTimeIntro;



		// Merges every SVUIManagerListInfo entry. For component-type keys, a later entry
		// overwrites an earlier one with the same key.
		List<ProtoUIManagerData> uiManagerProtoList = PelneVexDatabase.GetTopLevelMultiscopeEntries<ProtoUIManagerData>("SVUIManagerListInfo");
		foreach (ProtoUIManagerData protoUIManagerData in uiManagerProtoList) {
			// custom dialogs
			if (protoUIManagerData.dialogPrefabs != null) {
				foreach (string prefab in protoUIManagerData.dialogPrefabs) {
					if (!addedCustomDialogPrefabs.Add(prefab))
						continue;

					CustomDialogPrefabs.Add(prefab);
				}
			}

			// look for custom component prefabs
			if (protoUIManagerData.prefabNameFromComponentType != null) {
				foreach (string componentType in protoUIManagerData.prefabNameFromComponentType.Keys) {
					prefabNameFromComponentType[componentType] = protoUIManagerData.prefabNameFromComponentType[componentType];
				}
			}
		}
	}

	void OnDestroy() {
		// Unsubscribes from the static event so it does not keep calling into a destroyed manager.
		TormeVexNotifications.FirstTimeIntroEvent -= PlayFirstTimeIntro;
	}
	#endregion
	
	#region PUBLIC METHODS
	public UIAtlas GetAtlasForSpriteName(string spriteName, string preferredAtlasName = null)
	{
		return _iconManager.GetAtlasForSpriteName(spriteName, preferredAtlasName);
	}

	public UISpriteData GetSpriteWithName(string spriteName)
	{
		return _iconManager.GetSpriteWithName(spriteName);
	}

	public T CreateUIElement<T>(GameObject prefab) where T : Component
	{
		GameObject element = CreateUIElement(prefab);
		return element.GetComponent<T>();
	}

	/// <summary>
	/// Creates any NGUI UI prefab/game object instance - used to instantiate dialogs, hud, etc.
	/// </summary>
	public GameObject CreateUIElement(GameObject prefab) {
		// A null prefab yields an empty child under the base panel instead of failing.
		return ((prefab == null) ? (NGUITools.AddChild(_basePanel.gameObject)) : NGUITools.AddChild(_basePanel.gameObject, prefab));
	}

	// Main method for creating doobers
	public GameObject CreateDooberForResource(string resourceName, int amount, Vector3 position, float uiOffset = 0f, int index = 0, bool IsBoosted = false, string overridePath = null, float? delayInSeconds = null) {
		GameObject doober = CreateDooberForResource(resourceName, amount, position, uiOffset, false, index, false, 0, 0, IsBoosted, overridePath);
		SVDoober dooberController = (doober != null && delayInSeconds.HasValue) ? doober.GetComponent<SVDoober>() : null;
		if (dooberController != null)
			dooberController.PauseTime = delayInSeconds.Value; // how long it rests before flying
		return doober;
	}

	// Main method for creating doobers
	public GameObject CreateDooberForResource(string resourceName, int amount, Vector3 position, float uiOffset, bool grantImmediate, int index = 0, bool allowMaxOverflow = false, int numPackage = 0, int totalAmount = 0, bool IsBoosted = false, string overridePath = null) {
		// Create a dummy game object as the attachment for the UI element
		GameObject go = SVEntitiesManager.CreateGameObject(position);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		go.name = "DooberMarker";

		// resource-specific doober
		var protoInvItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(resourceName);
		// Uses the item's own doober prefab when it defines one, otherwise DefaultDooberPrefab;
		// overridePath takes precedence over both.
		string prefabString = ((protoInvItem != null && !string.IsNullOrEmpty(protoInvItem.dooberPrefab)) ? protoInvItem.dooberPrefab : DefaultDooberPrefab);
		
		if (overridePath != null) {
			prefabString = overridePath;
		}

		GameObject dooberPrefab = SVAssetManager.Load<GameObject>(prefabString);

		// make sure dooberpanel is in front of all other UI elements
		if (_dooberPanel != null && _dooberPanel.gameObject != null && dooberPrefab != null) {
			// Forces the doober panel above tooltips (100) and toasters (101).
			_dooberPanel.depth = DOOBER_DEPTH_OFFSET;
			GameObject doober = (GameObject) Instantiate(dooberPrefab, new Vector3(0, 0, DOOBER_GLOBAL_Z_DEPTH), Quaternion.identity);
			doober.name = "Doober_" + resourceName + "_" + amount.ToStringInvariant();

			// Add follow target script, and set its target to the marker
			SVUIFollowTarget followTarget = doober.GetComponent<SVUIFollowTarget>();
			followTarget.Target = go.transform;
			followTarget.UIOffsetY = uiOffset;
			followTarget.CullingEnabled = false;
			// The follow target is forced to the doober z before its first update, so the doober
			// never shows at the marker's own depth.
			followTarget.DepthSortZ = DOOBER_GLOBAL_Z_DEPTH;
			followTarget.ForceUpdate();

			UILabel label = null;
			UILabel[] labels = doober.GetComponentsInChildren<UILabel>();
            // Only one of Amount and BoostedAmount stays visible, chosen by IsBoosted; the visible
            // one receives the "+N" text.
            foreach (UILabel la in labels) {
                if (la.name == "Amount") {
                    if (IsBoosted)
                        la.gameObject.SetActive(false);
					else
						label = la;
                }
                if (la.name == "BoostedAmount") {
                    if (!IsBoosted)
                        la.gameObject.SetActive(false);
					else
						label = la;
				}
            }

			// add panel and update it's depth at the same time
			doober.transform.parent = _dooberPanel.transform;

			// setup the doober
			NGUITools.MarkParentAsChanged(doober);

			// wire up the controller
			SVDoober dooberController = doober.GetComponent<SVDoober>();
			dooberController.ResourceType = resourceName;
			dooberController.Amount = amount;
			dooberController.Index = index;
			dooberController.grantImmediately = grantImmediate;
			dooberController.AllowMaxOverflow = allowMaxOverflow;

            if (IsBoosted)
                dooberController.IsBoosted = true;
            else
                dooberController.IsBoosted = false;

			// Spray mode: only the doober whose index is numPackage - 1, or above numPackage,
			// shows a fly-off, and it shows the whole sprayed total. With index 0 and 3 packages,
			// index 2 shows "+total", and both indexes 0-1 and the remainder doober at index 3 are
			// silent.
			if (numPackage != 0) {
				if (index < numPackage - 1 || index == numPackage) {
					dooberController.ShowFlyoffText = false;
				} else {
					dooberController.DisplayAmount = totalAmount;
					if (label != null) {
						label.text = "+" + dooberController.DisplayAmount;
					}
				}
			} else {
				if (label != null) {
					label.text = "+" + amount;
				}
			}

			return doober;
		}

		// no doober prefab, no doober created
		return null;
	}

	/// <summary>
	/// Sprays the resource's doobers in one package where the farm camera looks.
	/// </summary>
	public void SprayDoobersForResource(string resourceName, int amount) {
		Vector3 focus = SVRtsCameraController.Instance != null ? SVRtsCameraController.Instance.GetCameraFocus() : Vector3.zero;
		SprayDoobersForResource(resourceName, amount, amount, focus);
	}

	public void SprayDoobersForResource(string resourceName, int amount, int packageAmount, Vector3 position, float uiOffset = 0f, int index = 0, bool allowMaxOverflow = false, bool isBoosted = false, string overridePath = null) {
		SprayDoobersForResource(resourceName, amount, packageAmount, position, uiOffset, false, index, allowMaxOverflow, isBoosted, overridePath);
	}

	public void SprayDoobersForResource(string resourceName, int amount, int packageAmount, string markerName, float uiOffset, bool grantImmediate, int index = 0, bool isBoosted = false, string overridePath = null) {
		if (DooberMarker.markersList.ContainsKey(markerName)) {
			SprayDoobersForResource(resourceName, amount, packageAmount, DooberMarker.markersList[markerName].transform.position, uiOffset, grantImmediate, index, false, isBoosted, overridePath);
		}
	}

	public void SprayDoobersForResource(string resourceName, int amount, int packageAmount, Vector3 position, float uiOffset, bool grantImmediate, int index = 0, bool allowMaxOverflow = false, bool isBoosted = false, string overridePath = null) {
		StartCoroutine(VomitDoobersForResourceCoroutine(resourceName, amount, packageAmount, position, uiOffset, grantImmediate, index, allowMaxOverflow, isBoosted, overridePath));
	}

	/// <summary>
	/// Splits amount into numPackages doobers of packageAmount each, plus one remainder doober.
	/// With amount 105 and packageAmount 10, that is 10 doobers of 10 and one of 5. A packageAmount
	/// of zero or less is treated as 1, and an amount of 0 creates nothing.
	/// </summary>
	IEnumerator VomitDoobersForResourceCoroutine(string resourceName, int amount, int packageAmount, Vector3 position, float uiOffset, bool grantImmediate, int index, bool allowMaxOverflow = false, bool isBoosted = false, string overridePath = null) {
		if (packageAmount <= 0)
			packageAmount = 1;

		int numPackages = amount / packageAmount;
		int remainder = amount % packageAmount;

		// coin_rainbow is limited to 10 packages. With amount 50 and packageAmount 2 (25
		// packages), packageAmount becomes 5, giving 10 packages with no remainder. numPackages >
		// 10 guarantees amount / 10 is at least 1.
		if (resourceName == "coin_rainbow" && numPackages > 10) {
			packageAmount = amount / 10;
			numPackages = amount / packageAmount;
			remainder = amount % packageAmount;
		}
		// General cap. With amount 500, packageAmount 1 and maxDooberPackages 20, packageAmount
		// becomes 25, giving 20 packages. Exceeding the cap means amount > max, so the division
		// never yields 0.
		if (numPackages > maxDooberPackages) {
			packageAmount = amount / maxDooberPackages;
			numPackages = amount / packageAmount;
			remainder = amount % packageAmount;
		}

		// update the inventory so when we pack our end dialogs / rewards, we don't see the floaters
		SVInventory _dooberInventory = SVPlayer.Instance.GetInventory("doobers");
		if (_dooberInventory != null)
			_dooberInventory.Add(resourceName, amount, "queueingPackages", allowMaxOverflow, null, true);

		// The Remove comes before each doober is created so the parked amount always matches the
		// doobers not yet spawned.
		for (int i = 0; i < numPackages; ++i) {
			if (_dooberInventory != null)
				_dooberInventory.Remove(resourceName, packageAmount, "sprayPacakge");

			CreateDooberForResource(resourceName, packageAmount, position, uiOffset, grantImmediate, i + index, allowMaxOverflow, numPackages, amount, isBoosted, overridePath);

			// rewards can spew a lot of doobers, so stagger the doobers to produce a less uniform shower effect
			yield return new WaitForSeconds(0.1f);
		}

		if (remainder > 0) {
			if (_dooberInventory != null)
				_dooberInventory.Remove(resourceName, remainder, "sprayRemainder");

			// The remainder doober takes the index after the last full package, which keeps it
			// silent under the fly-off rule.
			CreateDooberForResource(resourceName, remainder, position, uiOffset, grantImmediate, numPackages + index, allowMaxOverflow, numPackages, amount, isBoosted, overridePath);
		}
	}

	/// <summary>
	/// Sprays the UI doobers for resource. A UI doober straights up flies to the texts where expected to reach in the scene
	/// </summary>
	/// <param name="resourceName">Resource name.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="packageAmount">Package amount.</param>
	/// <param name="markerName">Marker name.</param>
	/// <param name="uiOffset">User interface offset.</param>
	/// <param name="grantImmediate">If set to <c>true</c> grant immediate.</param>
	/// <param name="index">Index.</param>
	/// <param name="color">Color.</param>
	public void SprayUIDoobersForResource(string resourceName, int amount, int packageAmount, string markerName, float uiOffset = 0f, bool grantImmediate = false, int index = 0, Color color = default(Color)) {
		// Pulls one unit toward negative z from the marker. With no marker, it uses the main
		// camera's viewport center 10 units out.
		if (DooberMarker.markersList.ContainsKey(markerName)) {
			SprayUIDoobersForResource(resourceName, amount, packageAmount, DooberMarker.markersList[markerName].transform.position + new Vector3(0, 0, -1), uiOffset, grantImmediate, index, color);
		} else {
			SprayUIDoobersForResource(resourceName, amount, packageAmount, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10)), uiOffset, grantImmediate, index, color);
		}
	}

	/// <summary>
	/// Sprays the UI doobers for resource.
	/// </summary>
	/// <param name="resourceName">Resource name.</param>
	/// <param name="amount">Amount.</param>
	/// <param name="packageAmount">Package amount.</param>
	/// <param name="position">Position.</param>
	/// <param name="uiOffset">User interface offset.</param>
	/// <param name="grantImmediate">If set to <c>true</c> grant immediate.</param>
	/// <param name="index">Index.</param>
	/// <param name="color">Color.</param>
	/// <summary>
	/// Sprays the resource's doobers from the middle of the interface, in one package.
	/// </summary>
	public void SprayUIDoobersForResource(string resourceName, int amount) {
		SprayUIDoobersForResource(resourceName, amount, amount, Vector3.zero, 0f, false);
	}

	/// <summary>
	/// Sprays the resource's doobers from the middle of the interface, in packages of the given size.
	/// </summary>
	public void SprayUIDoobersForResource(string resourceName, int amount, int packageAmount) {
		SprayUIDoobersForResource(resourceName, amount, packageAmount, Vector3.zero, 0f, false);
	}

	public void SprayUIDoobersForResource(string resourceName, int amount, int packageAmount, Vector3 position, float uiOffset = 0f, bool grantImmediate = false, int index = 0, Color color = default(Color), bool allowMaxOverflow = false, bool disableGrant = false, float delay = 0) {
		StartCoroutine(VomitUIDoobersForResourceCoroutine(resourceName, amount, packageAmount, position, uiOffset, grantImmediate, index, color, allowMaxOverflow, disableGrant, delay));
	}

	IEnumerator VomitUIDoobersForResourceCoroutine(string resourceName, int amount, int packageAmount, Vector3 position, float uiOffset, bool grantImmediate, int index, Color color, bool allowMaxOverflow = false, bool disableGrant = false, float delay = 0) {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		// Fix the z position
		position.z = DOOBER_GLOBAL_Z_DEPTH;

		if (packageAmount <= 0)
			packageAmount = 1;

		int numPackages = amount / packageAmount;
		int remainder = amount % packageAmount;

		// Cap the maximum number of doober packages
		if (numPackages > maxDooberPackages) {
			packageAmount = amount / maxDooberPackages;
			numPackages = amount / packageAmount;
			remainder = amount % packageAmount;
		}

		// All UI doobers spawn in the same frame; the stagger comes from PauseTime instead, 0.2 s
		// plus 0.2 s per index, so index 0 waits 0.2 s and index 3 waits 0.8 s.
		for (int i = 0; i < numPackages; ++i) {
			GameObject doober = CreateDooberForResource(resourceName, packageAmount, position, uiOffset, grantImmediate, i + index, allowMaxOverflow, numPackages, amount);
			// CreateDooberForResource can return null, in which case there is no controller to set up.
			SVDoober dooberController = doober != null ? doober.GetComponent<SVDoober>() : null;
			if (dooberController != null) {
				dooberController.disableGrant = disableGrant;
				dooberController.transform.position = position;
				dooberController.PauseTime = 0.2f + (i + index) * 0.2f;
				dooberController.DisperseOnMap = false; // does NOT get injected into the scene
				dooberController.TextColor = color;
			}
		}

		if (remainder > 0) {
			GameObject doober = CreateDooberForResource(resourceName, remainder, position, uiOffset, grantImmediate, numPackages + index, allowMaxOverflow, numPackages, amount);
			SVDoober dooberController = doober != null ? doober.GetComponent<SVDoober>() : null;
			if (dooberController != null) {
				dooberController.disableGrant = disableGrant;
				dooberController.transform.position = position;
				dooberController.PauseTime = 0.2f + (numPackages + index) * 0.2f;
				dooberController.DisperseOnMap = false; // does NOT get injected into the scene
				dooberController.TextColor = color;
			}
		}

		yield return null;
	}

	public Vector3 GetWorldPositionForScreenAnchor(UIScreenAnchor anchor) {
		return GetWorldPositionForScreenAnchor(anchor, Vector3.zero);
	}

	/// <summary>
	/// The offset is in screen pixels, added before converting through the HUD camera. With an
	/// anchor outside the listed cases, the position starts at the screen origin.
	/// </summary>
	public Vector3 GetWorldPositionForScreenAnchor(UIScreenAnchor anchor, Vector3 offset) {
		Rect cameraRect = _hudCamera.pixelRect;
		Vector3 screenPosition = Vector3.zero;
		switch (anchor) {
		case UIScreenAnchor.Center:
			screenPosition = ScreenCenter;
			break;
		case UIScreenAnchor.Top:
			screenPosition = new Vector3(ScreenCenter.x, cameraRect.yMax, 0);
			break;
		case UIScreenAnchor.Right:
			screenPosition = new Vector3(cameraRect.xMax, ScreenCenter.y, 0);
			break;
		case UIScreenAnchor.Bottom:
			screenPosition = new Vector3(ScreenCenter.x, cameraRect.yMin, 0);
			break;
		case UIScreenAnchor.Left:
			screenPosition = new Vector3(cameraRect.xMin, ScreenCenter.y, 0);
			break;
		default:
			break;
		}

		screenPosition += offset;
		return _hudCamera.ScreenToWorldPoint(screenPosition);
	}

	public void CloseDialog(GameObject dialog, bool isCancel = false, bool showNextDialog = true) {
		var svDialog = dialog.GetComponent<SVDialog>();
		if (svDialog != null)
			svDialog.CloseDialog(isCancel, showNextDialog: showNextDialog);
	}
	public T OpenCustomDialog<T>() where T : Component {
		string componentName = typeof(T).Name;
		if (prefabNameFromComponentType.ContainsKey(componentName)) {
			string customPrefab = prefabNameFromComponentType[componentName];
			SVDialog dialog = SVAssetManager.Load<SVDialog>(customPrefab);

			// Returns null when no prefab is registered for T, when the prefab fails to load, or
			// when the spawned dialog has no T component.
			return dialog == null ? null : OpenDialog(dialog).GetComponent<T>();
		}

		return null;
	}
	public bool DoesCustomDialogPrefabExist<T>() where T : Component {
		string componentName = typeof(T).Name;
		if (prefabNameFromComponentType.ContainsKey(componentName)) {
			return true;
		}

		return false;
	}
	public SVDialog GetCustomDialogPrefab<T>() where T : Component {
		string componentName = typeof(T).Name;
		if (prefabNameFromComponentType.ContainsKey(componentName)) {
			string customPrefab = prefabNameFromComponentType[componentName];
			SVDialog dialog = SVAssetManager.Load<SVDialog>(customPrefab);
			return dialog;
		}
		return null;
	}

	/// <summary>
	/// Matches by suffix, so "Shop" matches any registered path ending in "Shop"; the first match
	/// in list order wins.
	/// </summary>
	public SVDialog GetCustomDialogPrefab(string prefabName) {

		if (string.IsNullOrEmpty(prefabName))
		{
			return null;
		}

		for (int i = 0; i < CustomDialogPrefabs.Count; ++i)
		{
			if (CustomDialogPrefabs[i].EndsWith(prefabName))
			{
				SVDialog dialog = SVAssetManager.Load<SVDialog>(CustomDialogPrefabs[i]);
				return dialog;
			}
		}

		return null;
	}

	public GameObject OpenDialogByName(string dialogName)
	{
		GameObject temp = null;
		if (!string.IsNullOrEmpty(dialogName)) {
			temp = OpenDialog (GetCustomDialogPrefab (dialogName));
		}

		return temp;
	}

	/// <summary>
	/// Compares dialogIdentifier against a prefab loaded by name, so every open instance of that
	/// prefab counts. The prefab lookup can return null.
	/// </summary>
	public bool IsDialogByNameOpened(string dialogName)
	{
		SVDialog dialog = GetCustomDialogPrefab (dialogName);
		var dialogList = Instance.GetOpenDialogs ();

		bool result = false;
		if (dialog == null)
			return result;
		foreach (var dialogTemp in dialogList) {
			if(dialog.dialogIdentifier == dialogTemp.dialogIdentifier){
				result = true;
				break;
			}
		}

		return result;
	}

	public SVDialog GetOpenedDialogByName(string dialogName)
	{
		SVDialog dialog = GetCustomDialogPrefab (dialogName);
		SVDialog svdialog = null;
		if (dialog == null)
			return svdialog;
		var dialogList = Instance.GetOpenDialogs ();
		
		foreach (var dialogTemp in dialogList) {
			if(dialog.dialogIdentifier == dialogTemp.dialogIdentifier){
				svdialog = dialogTemp as SVDialog;
				break;
			}
		}
		
		return svdialog;
	}

	public GameObject OpenDialog(SVDialog prefab, int layer = -1) {
		return SpawnDialog(prefab, layer);
	}

	public void QueueDialog(SVDialog prefab, Action<GameObject, object> callback = null, object data = null) {
		_queuedDialogs.Add(new QueuedDialog(prefab, callback, data));

		// Spawns right away if no dialog is active, so the callback may run before this call
		// returns.
		CycleDialogQueue();
	}

	public void QueueCustomDialog<T>(Action<GameObject, object> callback, object data = null) where T : Component {
		QueueDialog(this.GetCustomDialogPrefab<T>(), callback, data);
	}

	public void QueueOrOpenDialog(SVDialog prefab, bool isQueued = true, Action<GameObject, object> callback = null, object data = null) {

		if (!isQueued) {
			GameObject dialog = OpenDialog(prefab);

			if (callback != null)
				callback(dialog, data);
		} else {
			QueueDialog(prefab, callback, data);
		}
	}

	/// <summary>
	/// Recursively gathers child z values scaled by the parent's z scale; it does not apply the
	/// child's own position offset.
	/// </summary>
	private void GetLocalZRange(Transform transform, out float minZ, out float maxZ) {
		minZ = transform.localPosition.z;
		maxZ = transform.localPosition.z;

		foreach (Transform childTransform in transform) {
			float childMinZ, childMaxZ;
			GetLocalZRange(childTransform, out childMinZ, out childMaxZ);
			childMinZ *= transform.localScale.z;
			childMaxZ *= transform.localScale.z;
			minZ = Mathf.Min(minZ, childMinZ);
			maxZ = Mathf.Max(maxZ, childMaxZ);
		}
	}

	private void GetAbsoluteZRange(Transform transform, out float minZ, out float maxZ) {
		minZ = transform.position.z;
		maxZ = transform.position.z;

		foreach (Transform childTransform in transform) {
			float childMinZ, childMaxZ;
			GetAbsoluteZRange(childTransform, out childMinZ, out childMaxZ);
			minZ = Mathf.Min(minZ, childMinZ);
			maxZ = Mathf.Max(maxZ, childMaxZ);
		}
	}

	/// <summary>
	/// Adds the collider only once; a scrim that already has a BoxCollider keeps its existing size.
	/// </summary>
	public BoxCollider AddFullScreenCollider(SVDialog svDialog) {
		GameObject dialogScrim = svDialog.dialogScrim;
		BoxCollider fullScreenCollider = dialogScrim.GetComponent<BoxCollider>();

		if (fullScreenCollider == null) {
			fullScreenCollider = SVPhysicsHelper.AddCollider<BoxCollider>(dialogScrim, false);
			fullScreenCollider.size = FullScreenDimensions;
			// The small positive z keeps the full-screen collider behind the dialog's own hit
			// zone, which sits at 0.01.
			fullScreenCollider.center = new Vector3(0, 0, 0.02f);
		}
		return fullScreenCollider;
	}

	/// <summary>
	/// Builds container, then scrim, then dialog. The scrim is a separate panel so it can sit below
	/// both the dialog's panel depths and its 3D z.
	/// </summary>
	private GameObject SpawnDialog(SVDialog prefab, int layer = -1) {
		GameObject dialogObject = null;

		if (prefab != null) {
			GameObject dialogContainer = NGUITools.AddChild(_basePanel.gameObject);
			GameObject dialogScrim = NGUITools.AddChild(dialogContainer);

			// add panel to scrim
			dialogScrim.AddComponent<UIPanel>();
			UIPanel scrimPanel = dialogScrim.GetComponent<UIPanel>();
			// Starts at -1, then is lowered to one below the prefab's lowest panel depth so the
			// scrim always draws behind the dialog. A prefab with no panels keeps -1.
			scrimPanel.depth = -1;
			scrimPanel.transform.localPosition = new Vector3(0f, 0f, DIALOG_SCRIM_LOCAL_Z);

			// get the lowest depth
			int lowestDepth = int.MaxValue;
			UIPanel[] panels = prefab.GetComponentsInChildren<UIPanel>();
			foreach (var panel in panels) {
				if (panel.depth < lowestDepth)
					lowestDepth = panel.depth;
			}
			if (lowestDepth != int.MaxValue)
				scrimPanel.depth = lowestDepth - 1;

			// dialog setup
			dialogObject = NGUITools.AddChild(dialogContainer, prefab.gameObject);
			// AddChild places the dialog according to the prefab's transform; zeroing it keeps the
			// dialog centered in its container.
			dialogObject.transform.localPosition = Vector3.zero; // reset dialog position after container is setup
			dialogContainer.name = dialogObject.name + " (Dialog Container)";
			dialogScrim.name = dialogObject.name + " (Dialog Scrim)";

			// link up prefab with spawned instance
			SVDialog svDialog = dialogObject.GetComponent<SVDialog>();
			svDialog.dialogContainer = dialogContainer;
			svDialog.dialogScrim = dialogScrim;

			// dismiss dialog on focus out setup
			if (svDialog.AnimateOnFocusOutside) {
				// AnimateOnFocusOutside replaces the plain tap-dismiss. AnimateOnClose is switched
				// on only when the dialog type defines a public method of that name.
				Type dialogType = svDialog.GetType();

				if (dialogType.GetMethod("AnimateOnClose") != null)
					svDialog.AnimateOnClose = true;

				svDialog.DismissOnFocusOutside = false;
			}
			// The dialog-sized hit zone sits in front of the scrim collider, so a tap inside it
			// does not count as an outside tap.
			if (svDialog.DismissOnFocusOutside) {
				BoxCollider collider = SVPhysicsHelper.AddCollider<BoxCollider>(dialogObject, false);
				collider.size = new Vector3(svDialog.hitZone.x, svDialog.hitZone.y, 0);
				collider.center = new Vector3(svDialog.hitZoneOffset.x, svDialog.hitZoneOffset.y, .01f);
			}

			// modal setup
			if (prefab.isModal || prefab.DismissOnFocusOutside || prefab.AnimateOnFocusOutside) {
				AddFullScreenCollider(svDialog);

				if (prefab.isModal) {


					string spriteName = "scrim-01";
					UIAtlas atlas = GetAtlasForSpriteName(spriteName);

					// The dimmer is made larger than the screen (110%) and placed behind the scrim
					// panel's own widgets.
					UISprite dimmer = NGUITools.AddSprite(dialogScrim, atlas, spriteName, int.MaxValue);
					UIStretch stretch = dimmer.gameObject.AddComponent<UIStretch>();
					stretch.style = UIStretch.Style.Both;
					stretch.relativeSize = new Vector2(1.1f, 1.1f);
					dimmer.depth = -4;
					svDialog.ModalDimmer = dimmer;

					// reset scrim z after modal setup, because we've added new widgets that mess up the z value of the container
					Vector3 resetPos = dimmer.transform.localPosition;
					resetPos.z = 0f;
					dimmer.transform.localPosition = resetPos;

				}

				if (svDialog.DismissOnFocusOutside || svDialog.AnimateOnFocusOutside) {
					SVDismissDialogOnTap dialogDismisser = AddDismissDialogOnTap(dialogScrim, dialogObject, svDialog);

					// With fall-through enabled, dismissal is strict and press and drag events are
					// also sent on to UICamera.fallThrough, so the world below still gets the
					// touch.
					if (svDialog.letTouchFallThrough) {
						dialogDismisser.isStrict = true;

						// swap background colliders to forward alert dismiss events to NGUI touch event system
						UIForwardEvents forwardDismissEvents = dialogScrim.AddComponent<UIForwardEvents>();
						forwardDismissEvents.onPress = true;
						forwardDismissEvents.onDrag = true;

						if (UICamera.fallThrough != null)
							forwardDismissEvents.target = UICamera.fallThrough;
					}
				}
			}

			// add dialog to the list of open dialogs
			_openDialogs.Add(svDialog);

			// set the new dialog's panel depth and sorting depth (for 3D popups)
			AdjustAllDialogPanelDepthsAndZ();

			// A layer of 0 or more moves every object in the container to that layer, including
			// inactive ones.
			if (layer >= 0) {
				Transform[] trans = dialogContainer.GetComponentsInChildren<Transform>(true);
				for (int i = 0; i < trans.Length; ++i) {
					trans[i].gameObject.layer = layer;
				}
			}

			svDialog.OpenDialog();

			// The counter goes up only here, and down only in RemoveDialog, when the dialog is
			// actually removed from the open list.
			_activeDialogCount++;

			if (prefab.doesFreezeUI || prefab.isModal) {
				_activeFreezingUIDialogCount++;
			}

			// update ui frozen state if this is the first freezing ui dialog and hud isn't null
			// hud might be null when frozen dialogs are open because dismissing them
			// would re-trigger open dialog after hud has been destroyed
			if (prefab.doesFreezeUI || prefab.isModal) {
				// UIFrozen(true) is raised only on the transition to the first freezing dialog,
				// and only while a HUD exists.
				if (_activeFreezingUIDialogCount == 1 && CurrentHud != null) {
					TormeVexNotifications.RaiseUIFrozen(true);
				}
			} 

			TormeVexNotifications.RaiseUIOpenDialog(svDialog.dialogIdentifier);

		}

		return dialogObject;
	}

	public void StartOpenDialogAfterConnect(bool connected = false, string dialogName = ""){
		StartCoroutine (OpenDialogAfterConnect (connected, dialogName));
	}

	/// <summary>
	/// When not connected, waits one frame before queuing. Nothing opens if the name matches no
	/// registered prefab.
	/// </summary>
	IEnumerator OpenDialogAfterConnect (bool connected = false, string dialogName = "") {
		if (!connected) {
			yield return null;
		}
		SVDialog dialog = SVUIManager.Instance.GetCustomDialogPrefab (dialogName);
		if (dialog != null) {
			SVUIManager.Instance.QueueOrOpenDialog (SVUIManager.Instance.GetCustomDialogPrefab (dialogName), true, null);
		}
	}

	public static SVDismissDialogOnTap AddDismissDialogOnTap(GameObject dialogScrim, GameObject dialog, SVDialog svDialog) {
		SVDismissDialogOnTap dialogDismisser = dialogScrim.AddComponent<SVDismissDialogOnTap>();
		dialogDismisser.Dialog = dialog;
		dialogDismisser.SVDialog = svDialog;
		return dialogDismisser;
	}

	/// <summary>
	/// Disabling keeps the dismisser component but clears its Dialog; enabling adds a dismisser if
	/// none exists.
	/// </summary>
	public static void SetTapOutside(SVDialog dialog, bool enabled) {
		if (dialog == null)
			return;
		GameObject dialogScrim = dialog.dialogScrim;
		if (dialogScrim == null)
			return;
		SVDismissDialogOnTap dialogDismisser = dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if (dialogDismisser != null) {
			dialogDismisser.Dialog = enabled ? dialog.gameObject : null;
		}
		else if (enabled) {
			AddDismissDialogOnTap(dialogScrim, dialog.gameObject, dialog);
		}
	}

	/// <summary>
	/// Spawns at most one queued dialog per call. RemoveDialog calls this again, so the queue
	/// drains one dialog at a time.
	/// </summary>
	void CycleDialogQueue() {
		// no open active dialogs, pop next queued dialog off the queue and spawn it
		if (_queuedDialogs.Count > 0 && _activeDialogCount <= 0) {
			QueuedDialog temp = _queuedDialogs[0];
			_queuedDialogs.RemoveAt(0);

			GameObject dialog = SpawnDialog(temp.Prefab);
			if (temp.Callback != null)
				temp.Callback(dialog, temp.Data);
		}
	}

	public void MoveDialogToFront(SVDialog dialog) {
		int dialogIndex = _openDialogs.IndexOf(dialog);
		if (dialogIndex > -1) {
			_openDialogs.RemoveAt(dialogIndex);
			_openDialogs.Add(dialog);
			AdjustAllDialogPanelDepthsAndZ();
		}
	}

	/// <summary>
	/// Adjust the widget to be in front of the top most dialog. Providing a flag to reset all depths to proper order
	/// after the dialog container has been adjusted.
	/// </summary>
	public void AdjustAddedWidgetPanelDepthsToFront(GameObject widget, bool shouldResetDepths = false) {
		// Shifts each of the widget's panels by the front-most dialog's depth, keeping their
		// relative order.
		UIPanel[] panels = widget.GetComponentsInChildren<UIPanel>(true);
		if (panels != null) {
			for (int i = 0; i < panels.Length; ++i) {
				panels[i].depth += ClosestPanelDepth;
			}
		}

		if (shouldResetDepths) {
			AdjustAllDialogPanelDepthsAndZ();
		}
	}

	/// <summary>
	/// Rebuilds every open dialog's z and panel depths from the back of the list to the front. The
	/// list order is the visual stacking order.
	/// </summary>
	void AdjustAllDialogPanelDepthsAndZ() {
		SVDialog dialog = _openDialogs.Count > 0 ? _openDialogs.Last() : null;
		if (dialog != null) {
			_hideBackDialogs = dialog.hideBackDialogs;
		}

		// Each dialog steps DIALOG_Z_DEPTH_DIFFERENCE (-1500) further in local z than the one
		// behind it: the first is at -1500, the second at -3000.
		int currDepth = LOWEST_PANEL_DEPTH_EXPECTED;
		float currZ = LOWEST_Z_EXPECTED;
		float backDialogsZ = 0;
		// Back dialogs are pushed past the near plane, less or more the global step, so only the
		// top dialog stays in view.
		if (_hideBackDialogs) {
			if (_hudCamera.nearClipPlane < 0)
				backDialogsZ = _hudCamera.transform.position.z + _hudCamera.nearClipPlane - 1 + DIALOG_GLOBAL_Z_DEPTH_DIFFERENCE;
			else
				backDialogsZ = _hudCamera.transform.position.z + _hudCamera.nearClipPlane + 1 - DIALOG_GLOBAL_Z_DEPTH_DIFFERENCE;
		}

		foreach (SVDialog d in _openDialogs) {
			// get the range of panel depths and Z values in this dialog and adjust them to be on top of the previous one
			// calculates the FarthestPanelDepth & ClosestPanelDepth values (relative depths). a lower number means more 
			// towards the back
			d.CalculateDepthRange();

			// set the global sorting z (used for the game objects in 3D dialogs and for NGUI panels)
			d.transform.localPosition = new Vector3(d.transform.localPosition.x, d.transform.localPosition.y, currZ + DIALOG_Z_DEPTH_DIFFERENCE);
			currZ = d.transform.localPosition.z;

			// this is a whole other layer. Let's push all its back stuff back now
			if (_hideBackDialogs && d != dialog) {
				d.transform.position = new Vector3(d.transform.position.x, d.transform.position.y, backDialogsZ);
			}

			// update UIPanels to be on top of each other
			int dialogDepth = d.FarthestPanelDepth - currDepth;
			d.AdjustDialogPanelDepths(-dialogDepth + 2);

			currDepth = d.ClosestPanelDepth;
		}
	}

	/// <summary>
	/// Runs the dialog's callbacks, updates counters only if the dialog was really open, spawns the
	/// next queued dialog, then relayers.
	/// </summary>
	public void RemoveDialog(SVDialog dialog, bool isCancel, bool showNextDialog = true) {
		if (dialog != null) {
			// if it's an animated dialog, callback when animation is done
			if( dialog.CloseDelegate != null ) {
				dialog.CloseDelegate();
			}

			if (dialog.CancelDelegate != null && isCancel) {
				dialog.CancelDelegate();
			}
		}

		if (_openDialogs.Remove(dialog)) {
			_activeDialogCount--;
			if (dialog.doesFreezeUI || dialog.isModal) {
				_activeFreezingUIDialogCount--;
			}
		}

		if (showNextDialog)
			CycleDialogQueue();

		// trac: 52659. Describe state that caused 52659. 
		if( _activeDialogCount <= 0 && _activeDialogCount < 0) {
			SVDebugLog.SplunkLogSampled("SVUIManager.RemoveDialog: active dialog count is less than 0 when closing " + dialog.gameObject.name,new Exception("Active dialog count is out of sync").StackTrace);
		}

		// Unfreezing fires when the freezing count reaches zero, and only while a HUD exists,
		// matching the rule used when opening.
		if (dialog.doesFreezeUI || dialog.isModal) {
			if (_activeFreezingUIDialogCount <= 0) {
				// trac: 52659 and b/64265668
				 if (_activeFreezingUIDialogCount < 0) {
					SVDebugLog.SplunkLogSampled("SVUIManager.RemoveDialog: active modal dialog count is less than 0 when closing " + dialog.gameObject.name, "UIFrozen", new Exception("Active modal dialog count is out of sync").StackTrace);
				}

				if (CurrentHud != null) {
					TormeVexNotifications.RaiseUIFrozen(false);
				}
            }
		}

		TormeVexNotifications.RaiseUICloseDialog(dialog.dialogIdentifier);

		// Relayering comes after the queue has advanced, so a newly spawned queued dialog is
		// placed as well.
		Instance.AdjustAllDialogPanelDepthsAndZ();
	}

	public void DestroyDialog(SVDialog dialog) {
		// Destroys the whole container when there is one, so the scrim and colliders go with the
		// dialog.
		if (dialog.dialogContainer != null) {
			Destroy(dialog.dialogContainer);
		} else {
			Destroy(dialog.gameObject);
		}
	}

	public void CloseAllDialogs() {
		if ( _openDialogs != null ) {
			// Iterates from the end and re-checks the bound, because closing a dialog can shrink
			// the list or open queued ones.
			for ( int i = _openDialogs.Count - 1; i >= 0; i-- ) {
				if( i >=  _openDialogs.Count ) {
					continue;
				}

				SVDialog dialog = _openDialogs[i];
				CloseDialog(dialog.gameObject);
			}
		}
	}
	#endregion

	#region STATIC_METHODS
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit() {
		ProtoExpression.RegisterFunction("isDialogOpen", "dialogType", isDialogOpen);
	}

	public static bool isDialogOpen(string dialogType) {
		var dialogs = Instance.GetOpenDialogs();
		foreach (var dialog in dialogs) {
			// use built-in Component method for GC-free find by name
			var hit = dialog.GetComponent(dialogType);
			if (hit != null) {
				return true;
			}
		}

		return false;
	}

	public static object isDialogOpen(ProtoExpressionEvalContext evalContext, object[] args) {
		ProtoExpression.CheckArgCount("isDialogOpen", args, "dialogType");
		return isDialogOpen((string)args[0]);
	}

	/// <summary>
	/// An intro slideshow counts as an open dialog. Dialogs flagged IgnoreOpen, and destroyed
	/// entries, do not count.
	/// </summary>
	public bool AnyOpenDialogs() {
		if( SVBootstrap.IsPlayingFirstTimeIntro() ) {
			return true;
		}

		if (_openDialogs.Count > 0) {
			foreach (var dialog in _openDialogs) {
				if (dialog != null && !dialog.IgnoreOpen)
					return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// Returns a copy, so callers may close dialogs while iterating over it.
    /// </summary>
    public IEnumerable<SVDialog> GetOpenDialogs() {
		return _openDialogs.ToArray();
	}

	/// <summary>
	/// Returns the live list; changing it skips the counters and relayering.
	/// </summary>
	public List<SVDialog> GetOpenDialogsAsList() {
		return _openDialogs;
	}

	public IEnumerable<QueuedDialog> GetQueuedDialogs()
	{
		return _queuedDialogs.ToArray ();
	}

	// returns true if an open dialog has a T component or a queued dialog has that T component
	public bool IsDialogTypeOpenOrQueued<T>() where T : Component {
		IEnumerable<SVDialog> dialogs = GetOpenDialogs();
		foreach (SVDialog dialog in dialogs) {
			if (dialog.GetComponent<T>() != null) {
				return true;
			}
		}

		foreach (QueuedDialog dialog in _queuedDialogs) {
			if (dialog.Prefab != null && dialog.Prefab.GetComponent<T>() != null) {
				return true;
			}
		}

		return false;
	}

	public void RemoveQueuedDialogsByType<T>() where T : Component {
		// Iterates over a copy so items can be removed during the loop. Removal compares struct
		// fields, so an identical queued entry is removed along with it.
		foreach (QueuedDialog dialog in _queuedDialogs.ToArray()) {
			if (dialog.Prefab != null && dialog.Prefab.GetComponent<T>() != null) {
				_queuedDialogs.Remove(dialog);
			}
		}
	}

	public void RemoveQueuedDialogsWithData(object data) {
		foreach (QueuedDialog dialog in _queuedDialogs.ToArray()) {
			// Matches by reference equality on Data.
			if (dialog.Data == data) {
				_queuedDialogs.Remove(dialog);
			}
		}
	}

	public T GetOpenDialogByType<T>() where T : MonoBehaviour
	{
		IEnumerable<SVDialog> dialogs = GetOpenDialogs();
		foreach (SVDialog dialog in dialogs) {
			T comp = dialog.GetComponent<T>();
			if (comp != null) {
				return comp;
			}
		}

		return null;
	}
	#endregion

	#region INSTANCE_METHODS
	private void PlayFirstTimeIntro() {
		PlaySlideshow(FirstTimeIntroPrefabPaths, null);
	}
	public void PlaySlideshow(string[] slidePrefabs, Action completeCallback) {
		StartCoroutine(PlaySlideshowCoroutine(slidePrefabs, completeCallback));
	}

	/// <summary>
	/// Plays the slides in order. A slide that fails to load is skipped. A slide without
	/// IPhaseFinished never finishes, so the coroutine waits on it indefinitely.
	/// </summary>
	IEnumerator PlaySlideshowCoroutine(string[] slidePrefabs, Action completeCallback) {
		TormeVexNotifications.RaiseFirstTimeIntroViewed(true);

		for(int slideIndex = 0; slideIndex < slidePrefabs.Length; slideIndex++) {
			GameObject prefabObj = SVAssetManager.Load<GameObject>(slidePrefabs[slideIndex]);
			if(prefabObj != null) {
				// show slide
				GameObject slide = NGUITools.AddChild(gameObject, prefabObj);

				// let the slide manage the state of its intro sequence, so barks can be played and an exit event can be registered
				IPhaseFinished firstTimeSequencePhase = slide.GetComponent<IPhaseFinished>();

				bool sequenceFinished = false;
				if(firstTimeSequencePhase != null) {
					firstTimeSequencePhase.Finished = () => {
						sequenceFinished = true;
					};
				}

				// wait for sequence to be done
				while(!sequenceFinished) {
					yield return null;
				}
			}
		}

		if(completeCallback != null) {
			completeCallback();
		}

		TormeVexNotifications.RaiseFirstTimeIntroViewed(false);
		yield break;
	}

	/// <summary>
	/// HUDs are keyed by prefab name. Uncached HUDs are created again on every switch and destroyed
	/// when switched away from.
	/// </summary>
	public void SwitchHUD(GameObject hudPrefab) {
		SVHud resultHud;
		bool cacheHuds = SVZRuntime.GetOrDefault("UIManagerCacheHuds", false);

		if (!_hudList.ContainsKey(hudPrefab.name)) {
			resultHud = CreateUIElement<SVHud>(hudPrefab);

			if (resultHud.cacheMe || cacheHuds) {
				_hudList[hudPrefab.name] = resultHud;
			}
		} else {
			resultHud = _hudList[hudPrefab.name];
		}

		if (_currentHUD != resultHud) {
			// Raised before the old HUD is disabled, so listeners see both the old and the new HUD
			// still valid.
			TormeVexNotifications.RaiseHudSwitched(_currentHUD, resultHud);
			// turn off the last hud if needed
			if (_currentHUD != null) {
				_currentHUD.gameObject.SetActive(false);

				// fresh huds are created whenever switched
				if (!_currentHUD.cacheMe && !cacheHuds) {
					Destroy(_currentHUD.gameObject);
				}
			}

			// Switch the current hud
			_currentHUD = resultHud;
			_currentHUD.gameObject.SetActive(true);
		}
 	}

    /// <summary>
    /// get the dictionary key of the hud in use. Used in AppWatch timer to figure out what hud to use
    /// </summary>
	public SVHud CurrentHud { get { return _currentHUD; } }
    /// <summary>
    /// get the dictionary of hud currently in use. Used in AppWatch timer to figure out what hud to use
    /// </summary>
	public Dictionary<string, SVHud> HudList { get { return _hudList; } }

	static bool _uiEnabled = true;

	/// <summary>
	/// Disabling stores the camera's touch and mouse flags before clearing them. Enabling restores
	/// them only when this class disabled them.
	/// </summary>
	public static void ToggleUITouch(bool isEnable) {
		if(UICamera.currentCamera!=null) {
			UICamera uiCam = UICamera.currentCamera.GetComponent<UICamera>();

			if( uiCam != null ) {
				if( !isEnable ) {
					// store touch/mouse enable states
					if (_uiEnabled) {
						_touchEnabled = uiCam.useTouch;
						_mouseEnabled = uiCam.useMouse;
					}

					// turn off
					uiCam.useTouch = false;
					uiCam.useMouse = false;
					_uiEnabled = false;
				} else {
					// restore previous state only if nothing turned it off already
					if (!_uiEnabled) {
						uiCam.useTouch = _touchEnabled;
						uiCam.useMouse = _mouseEnabled;
						_uiEnabled = true;
					}
				}
			}
        }
	}
	#endregion

	#region INSTANCE_FIELDS
	/// <summary>
	/// Dialog open settings
	/// </summary>
	public EaseType DialogOpenEase = EaseType.EaseInBounce;
	public UITransitionStyle DialogOpenTransition = UITransitionStyle.Zoom;
	public UIScreenAnchor DialogOpenStartScreenAnchor = UIScreenAnchor.Center;
	public UIScreenAnchor DialogOpenEndScreenAnchor = UIScreenAnchor.Center;
	public float DialogOpenDuration = 1f;

	/// <summary>
	/// Dialog close settings
	/// </summary>
	public EaseType DialogCloseEase = EaseType.EaseInBounce;
	public UITransitionStyle DialogCloseTransition = UITransitionStyle.Zoom;
	public UIScreenAnchor DialogCloseEndScreenAnchor = UIScreenAnchor.Center;
	public float DialogCloseDuration = 0.5f;

	// how long before the doobers automatically fly to their destination and get added to the inventory. Amounts are displayed in the dooberViewer
	public float DooberAutoCollectTime = 5;

	// how big the doobers appear in the dooberViewer, and the image used
	public float DooberSize = 48;

	public float HudReadoutUpdateDelay = 1f;

	// default doober prefab if the requested type doesn't have a unique prefab
	public string DefaultDooberPrefab = "UI-Prefabs-F2M/Misc/Doober";
	/// <summary>
	/// Upper bound on the number of full packages in a single spray.
	/// </summary>
	public int maxDooberPackages = 20;

	// automatic materials management so mobile uses alpha-based materials
	[HideInInspector] public List<Material> AlphaUIMaterials = new List<Material>(0);

	[HideInInspector] List<string> CustomDialogPrefabs = new List<string>(0);

	Dictionary<string, string> prefabNameFromComponentType = new Dictionary<string, string>();

	/// <summary>
	/// Z depth that positions dialogs at correct layering in the UI hierarchy in the relation to the start hud
	/// </summary>
	public static float DOOBER_GLOBAL_Z_DEPTH;

	public Vector3 dooberEffectWorldOffset;

	/// <summary>
	/// offset to create a gap between consequently created dialog containers
	/// </summary>
	public float DIALOG_GLOBAL_Z_DEPTH_DIFFERENCE;

	// popup event collections
	Dictionary<string, SVHud> _hudList = new Dictionary<string, SVHud>();

	List<SVDialog> _openDialogs = new List<SVDialog>(0);
	List<QueuedDialog> _queuedDialogs = new List<QueuedDialog>(0);

	SVHud _currentHUD;

	bool _hideBackDialogs;
	int _activeDialogCount;
	int _activeFreezingUIDialogCount;

	int LOWEST_PANEL_DEPTH_EXPECTED = 0;
	float LOWEST_Z_EXPECTED = 0;

	public const int TOOLTIP_DEPTH_OFFSET = 100;
	public const int TOASTER_DEPTH_OFFSET = 101;
	public const int DOOBER_DEPTH_OFFSET = 102;
	public const int FLYOFF_TEXT_DEPTH_OFFSET = 103;
	public const int DIALOG_Z_DEPTH_DIFFERENCE = -1500;
	/// <summary>
	/// Positive local z places the scrim behind the dialog in its container while staying a
	/// separate panel.
	/// </summary>
	public const int DIALOG_SCRIM_LOCAL_Z = 750;	// for when the scrim is its own panel, so it can go below the dialog z for 3D objects

	[SerializeField]
	public string[] FirstTimeIntroPrefabPaths;

	static bool _touchEnabled;
	static bool _mouseEnabled;
	#endregion
}
