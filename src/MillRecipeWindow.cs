using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MillRecipeWindow : ViewModelBase
{
    // Primary class for the mill window UI.    
	public GameObject MillRecipeCellPrefab;
	
    public List<GameObject> RecipeCellAnchors;
    public UISprite LargeBackground;
    public UISprite SmallBackground;

    private List<ProtoMillRecipe> _recipes = new List<ProtoMillRecipe>(0);

    /// <summary>
    /// We need references to the objects that this ToolView can legitimately interact with. Read: We'll be looking these ones up.
    /// </summary>
    private HashSet<GameObject> _interactableObjects;
    private GameObject _targetObject;

    private ProtoMill _millData;
    
	public GameObject _timerObject;
	public UILabel _timerLabel;

    /// <summary>
    /// Set to True after the camera moves to the UI's target camera target
    /// </summary>
    private bool _cameraMoved = false;

    public static event Action MillWindowDestroyed;

    private List<GameObject> cells = new List<GameObject>();

    /// <summary>
    /// Sets the data first, because GetRecipeList and UpdateRecipeIcons read _millData.
    /// </summary>
    public void Setup(GameObject targetObject, HashSet<GameObject> worldEntitiesGroup, ProtoMill millData)
    {
        _interactableObjects = worldEntitiesGroup;
        _targetObject = targetObject;
        _millData = millData;

		GetRecipeList();
		UpdateRecipeIcons();
	
		// Only show if mill has expiration time
		var millHasTimeSet = !string.IsNullOrEmpty(_millData.expiringTimeKey) || !_millData.expiringEndtimeExpression.IsNullOrEmpty();		
		_timerObject.SetActive(millHasTimeSet);
		
        if (_timerObject.activeSelf)
        {
            _timerLabel.text = GetTimerText();	
		}
    }

    /// <summary>
    /// Unity Start()
    /// </summary>
    void Start()
    {
        SVGameManager.VisitModeChanging += OnVisitModeChanging;
    }

    /// <summary>
    /// Unity callback for destruction. Used to notify interested listeners that we're closing.
    /// </summary>
    void OnDestroy()
    {
        SVGameManager.VisitModeChanging -= OnVisitModeChanging;

        if (MillWindowDestroyed != null)
        {
            MillWindowDestroyed();
        }
        base.OnDestroy();
    }

	void Update()
	{
        if (_timerObject.activeSelf)
        {
            _timerLabel.text = GetTimerText();
        }
	}

    /// <summary>
    /// Hides the window while visiting; the null check guards a handler still called after the
    /// object is destroyed.
    /// </summary>
    void OnVisitModeChanging(bool visit)
    {
        if (this != null)
        {
            this.gameObject.SetActive(!visit);
        }
    }

    /// <summary>
    /// Unity LateUpdate() - When we enter this dialog, the *first* frame will be where we move the camera -- This means
    /// that the UI is active *and* properly positioned.
    /// </summary>
    void LateUpdate()
    {
        // Ensure that the window's CameraMoveTo behavior is assigned.
        // (Note: We use this logic instead of doing it in Setup() to prevent the camera from hopping
        //        due to the layout system's logic).
        if (!_cameraMoved)
        {
            var cameraMovetoUI = this.gameObject.GetComponent<CameraMovetoUI>();
            if (cameraMovetoUI != null)
            {
                cameraMovetoUI.Target = this._targetObject.transform;
                _cameraMoved = true;
            }
        }
    }
    
    /// <summary>
    /// Keeps only recipes whose visibility expression is true; a missing expression counts as
    /// visible.
    /// </summary>
    private void GetRecipeList()
    {
		var rawRecipeList = _millData.recipeList.ToList<ProtoMillRecipe>();

        foreach (var recipe in rawRecipeList)
        {
            if (recipe.visibleExpression.EvaluateOrDefault(true))
            {
                _recipes.Add(recipe);
            }
        }
    }

    /// <summary>
    /// Insert the correct grain for the mill animal.
    /// </summary>
    private int UpdateRecipeIcons()
    {
        // Clear any previous cells
        while(cells.Count > 0)
        {
            Destroy(cells[0]);
            cells.RemoveAt(0);
        }
            
        int numRows = _recipes.Count;

        // If we have more than one recipe, show larger background...
        LargeBackground.gameObject.SetActive(numRows > 1);
        SmallBackground.gameObject.SetActive(numRows <= 1);

        // Cells are limited by the anchor count; recipes beyond the last anchor are not shown.
        for(int i = 0; i < RecipeCellAnchors.Count; ++i)
        {
            if (i < numRows)
            {
                var recipe = _recipes[i];
                
                GameObject go     = NGUITools.AddChild(RecipeCellAnchors[i], MillRecipeCellPrefab);
                MillRecipeCell cell = go.GetComponent<MillRecipeCell>();
                // The arrow is forced only when there is more than one recipe.
                cell.Setup(recipe, this._interactableObjects, this._targetObject, this.gameObject.transform, (numRows != 1), _millData);
                cells.Add(go);
            }
        }
        
        return cells.Count;
    }

    private string GetTimerText()
    {
        // Uses the mill id as the tuning key when no expiry key is set.
        string timestampKey = !string.IsNullOrEmpty(_millData.expiringTimeKey) ? _millData.expiringTimeKey : _millData.id;
        var destroyTimestamp = TuningManager.Instance.GetTuningTimestamp(timestampKey);
        var remaining = (int)SVTime.SecondsUntil(destroyTimestamp);
        string timeLeft = SVTime.SecondsAsFormattedString(remaining, 2, "dhm%");
        return Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2(ZString.Dialogs,"Toaster_AnimalTimer", new object[] { "name", _millData.GetItemName(), "time", timeLeft });
    }
}
