/*
 * Singleton that runs a seeding or harvesting mode over crop plots. Entering draws a white square
 * outline on the target plot and opens a CropSeedWindow with the entities of the crop group. The
 * mode ends on a UI freeze, an opened dialog, or a tap, finger down or gesture end. Ending removes
 * the outline and window, touches the last planted crop unless forced planting is active, and
 * raises OnEndInteractionMode.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class SeedDragController : MonoBehaviour, IGestureListener
{
    public static string CROP_GROUP = "Crop_Group";
    public static SeedDragController _instance;
	
    public enum SeedDragToolTypes
    {
        HARVEST,
        SEED
    }
	
    public GameObject UIPrefab;
    public CropSeedWindow _toolUI;
    bool interactionModeEnabled = false;
    GameObject highlight;
    Material whiteDiffuseMat;
    public static event System.Action OnEndInteractionMode;

    public static void RaiseEndInteractionMode()
    {
        if(OnEndInteractionMode != null)
        {
            OnEndInteractionMode();
        }
    }

    public static SeedDragController Instance
    {
        get{return _instance;}
    }

    void Awake()
    {
        // Only the first instance becomes the singleton; later instances are never returned by
        // Instance.
        if(_instance == null)
        {
            _instance = this;
        }
    }

	void Start()
    {
        TormeVexNotifications.UIFrozen += UIFrozenCallback;
        TormeVexNotifications.UIOpenDialog += TormeVexNotifications_UIOpenDialog;
    }

    void OnDestroy()
    {
        TormeVexNotifications.UIFrozen -= UIFrozenCallback;
        TormeVexNotifications.UIOpenDialog -= TormeVexNotifications_UIOpenDialog;
    }

    void UIFrozenCallback(bool freeze)
    {
        if(freeze)
        {
            EndInteractionMode();
        }
    }

    static GameObject MakeLine(GameObject parent, Material mat, Vector3 start, Vector3 end)
    {
        var go = new GameObject("DragLine", typeof(LineRenderer));
        var lineRenderer = go.GetComponent<LineRenderer>();
        // Local-space points make each line move with its parent; both ends are 5 units wide and
        // white.
        lineRenderer.useWorldSpace = false;
        lineRenderer.SetWidth(5.0f, 5.0f);
        lineRenderer.SetColors(Color.white, Color.white);
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, end);
        lineRenderer.material = mat;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    public bool EnterInteractionMode(GameObject targetObject, SeedDragToolTypes toolType)
    {
        // The outline and its runtime-created material are stored so that DestroyHighlight can
        // destroy both, since destroying the object does not free the material.
        CreatePlotHighlight(targetObject, out highlight, out whiteDiffuseMat);

        HashSet<GameObject> uiSet = SVEntitiesManager.GetWorldEntitiesByGroupName(CROP_GROUP);
        
        gameObject.SetActive(true);

        // The window is created once and reused across entries until EndInteractionMode destroys
        // it.
        if(_toolUI == null)
        {
            _toolUI = SVUIManager.Instance.CreateUIElement<CropSeedWindow>(UIPrefab);
        }
        _toolUI.Setup(targetObject, uiSet, toolType);
        interactionModeEnabled = true;
        return true;
    }

    public void DestroyHighlight()
    {
        if(highlight != null)
            Destroy(highlight);
        if(whiteDiffuseMat != null)
            Destroy(whiteDiffuseMat);
    }

    public static void CreatePlotHighlight(GameObject parent, out GameObject returnedHighlight, out Material returnedMaterial)
    {
        returnedHighlight = new GameObject();
        returnedMaterial = new Material(Shader.Find("Unlit/Texture"));

        // Four lines trace a 135-unit square on the XZ plane; the -67 offset centers it on the
        // parent, since 135/2 is 67.5, and raises it by 5.
        MakeLine(returnedHighlight, returnedMaterial, Vector3.zero, new Vector3(0, 0, 135));
        MakeLine(returnedHighlight, returnedMaterial, new Vector3(0, 0, 135), new Vector3(135, 0, 135));
        MakeLine(returnedHighlight, returnedMaterial, new Vector3(135, 0, 135), new Vector3(135, 0, 0));
        MakeLine(returnedHighlight, returnedMaterial, new Vector3(135, 0, 0), Vector3.zero);

        returnedHighlight.transform.parent = parent.transform;
        returnedHighlight.transform.localPosition = new Vector3(-67, 5, -67);
    }
    
    public void HideSeedWindow()
    {
        // Hides the window without destroying it or leaving the mode, so gestures still end the
        // mode.
        if(_toolUI != null)
            _toolUI.gameObject.SetActive(false);
        DestroyHighlight();
    }

    public void EndInteractionMode()
    {
        DestroyHighlight();

        if(_toolUI != null)
        {
            Destroy(_toolUI.gameObject);
            _toolUI = null;
        }

        // The last planted crop gets a synthetic tap, and the reference is then cleared so this
        // happens once.
        if(CropToolBase.lastPlanted != null && ! ForcePlantAllPlots.IsActive)
        {
            GenericCrop crop = CropToolBase.lastPlanted.gameObject.GetComponent<GenericCrop>();
            if(crop != null)
            {
                crop.OnTouch(new SVTapEvent(new TapGesture()));
            }
            CropToolBase.lastPlanted = null;
        }
        interactionModeEnabled = false;
        RaiseEndInteractionMode();
        SVTooltip.DismissAllTooltips();
    }

    void TormeVexNotifications_UIOpenDialog(string dialogId)
    {
        EndInteractionMode();
    }

    public bool HandleGesture(SVGestureEvent gesture)
    {
        if(!interactionModeEnabled)
        {
            return false;
        }

        // These gestures end the mode, so the returned flag becomes false and the gesture is
        // reported unhandled; any other gesture during the mode returns true.
        if( (gesture.Phase == GesturePhase.End) || (gesture is SVTapEvent) || (gesture is SVFingerDownEvent) )
        {
            EndInteractionMode();
        }

        return interactionModeEnabled;
    }
}
