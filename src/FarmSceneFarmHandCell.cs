/*
 * Builds one farm hand list cell from a hero id and its proto data, then sets the cell up as
 * either a draggable hand or a faded, tooltip-only card. Setup shows a cloned 3D head or a flat
 * icon. If the hero is available, Setup hands the hero to Model for dragging; otherwise it marks
 * the hero busy or locked and builds the tooltip text. Call SetScrollTarget after Setup, because
 * it checks for the BoxCollider that only Setup's unavailable branch adds. Update refreshes the
 * expiry countdown every frame, OnPress shows or hides the tooltip, and OnDestroy releases the
 * shared picture reference that setOwnerPic took.
 */
using System;
using System.Collections;
using UnityEngine;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class FarmSceneFarmHandCell : MonoBehaviour
{
	/// <summary>
	/// Set by Setup and may be null, in which case no head or icon is shown.
	/// </summary>
	public ProtoHero ProtoHero { get; private set; }
	public HeroBehavior Hero { get; private set; }

    public UISprite Icon;
    public GameObject HeadContainer;
    public GameObject HeroBusy;
    public GameObject HeroLocked;
    public GameObject Background;
    public GameObject countdownContainer;
    public UILabel countdownLabel;
    public GameObject pictureAssembly;
    public GameObject heroOwnerPictureContainer;
    public GameObject tempFHPrompt;
    public UILabel tempFHLabel;
    public FarmSceneFarmHandModel Model;
    public GameObject TooltipPrefab;
    public Vector3 TooltipOffset;
    public bool DisableTooltip;

    /// <summary>
    /// Set only after setOwnerPic raises the shared TextureRefCount, so OnDestroy lowers it once
    /// for each raise.
    /// </summary>
    private bool cleanUpSocialPicRef = false;
    private SVTooltip _tooltip;
    /// <summary>
    /// Filled only in Setup's unavailable branch; for available heroes it stays null and
    /// ShowTooltip does nothing.
    /// </summary>
    private string _tooltipText;
    private GameObject _scrollTarget;
    /// <summary>
    /// Found inside the cloned head prefab; it stays null when the cell falls back to the flat
    /// icon.
    /// </summary>
    private Clipped3DModel _headModel;
		
	void Awake()
	{
		if(countdownLabel != null)
		{
			// Starts hidden; Setup turns it on only for heroes whose expiry time is still ahead.
			countdownLabel.gameObject.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Also forces the renderer on, and runs Start by hand when the renderer is not set yet, for
	/// example when Setup tints a head it has just cloned, before Unity has run the clone's Start.
	/// </summary>
	public void SetHeadModelTint(Color color)
	{
		if(_headModel != null)
		{
			_headModel.tint = color;
			if (_headModel.renderer == null)
			{
				_headModel.Start();
			}
			_headModel.renderer.enabled = true;	
		}
	}
	
	/// <summary>
	/// Model calls this when a dragged hero is dropped, so the head in the list cell vanishes while
	/// the full model is out.
	/// </summary>
	public void DisableHeadModel()
	{
		if(_headModel != null)
		{
			if (_headModel.renderer == null)
			{
				_headModel.Start();
			}
			_headModel.renderer.enabled = false;				
		}
	}
	
    public void Setup(string heroId, ProtoHero protoHero)
    {
		this.ProtoHero = protoHero;

		// A hero id with no matching hero leaves Hero null, which sends the cell down the locked
		// branch.
		HeroManager heroManager = HeroManager.Instance;
		Hero = heroManager.GetHero(heroId);

        if (pictureAssembly != null)
        {
            pictureAssembly.SetActive(false);
        }

        if (countdownContainer != null)
        {
            countdownContainer.SetActive(false);
        }

        if (this.ProtoHero != null)
        {
            GameObject headPrefab = SVAssetManager.Load<GameObject>(this.ProtoHero.visualHeadUI);

            if (headPrefab != null && HeadContainer != null)
            {
                // Assigning parent keeps the world position, so the prefab's local position,
                // rotation and scale are copied back afterwards.
                GameObject clonedHead = Instantiate(headPrefab);
                clonedHead.transform.parent = HeadContainer.transform;
                clonedHead.transform.localPosition = headPrefab.transform.localPosition;
                clonedHead.transform.localRotation = headPrefab.transform.localRotation;
                clonedHead.transform.localScale = headPrefab.transform.localScale;
                _headModel = clonedHead.GetComponentInChildren<Clipped3DModel>();
            }
            else
            {
                // old way using UI texture
                UIHelper.SetIcon(this.ProtoHero.icon, Icon, true);
            }
        }

        HeroBusy.SetActive(false);
        HeroLocked.SetActive(false);

        // Both branches below and Model's SetState set this FadeGroup's alpha, so it must exist
        // before either runs.
        if (GetComponent<FadeGroup>() == null)
        {
            gameObject.AddComponent<FadeGroup>();
        }

        // unlocked or "owned hero"
        if (Hero != null && Hero.IsAvailable)
        {
            // Only available heroes get a Model setup, so only they can be dragged out of the
            // list.
            Model.Setup(Hero, this);

            // A positive number of seconds marks a temporary hand. For example, 3600 seconds left
            // shows the countdown and hides the general store prompt.
            if (SVTime.SecondsUntil(Hero.ExpirationTime) > 0)
            {
                countdownLabel.gameObject.SetActive(true);

                if (countdownContainer != null)
                {
                    countdownContainer.SetActive(true);
                }

                if (tempFHPrompt != null)
                {
                    tempFHPrompt.SetActive(false);
                }

                if (Hero != null && !string.IsNullOrEmpty(Hero.PlayerPic))
                {
                    StartCoroutine(setOwnerPic(Hero.PlayerPic));
                }
            }
        }
        else
        {
            // The cell is faded to 0.25, and its own 110 by 110 collider catches presses for the
            // tooltip. Model's collider is turned off so the hand cannot be dragged.
            GetComponent<FadeGroup>().Alpha = 0.25f;
            gameObject.AddComponent<BoxCollider>().size = new Vector3(110, 110, 1);
            Model.GetComponent<BoxCollider>().enabled = false;

            // busy
            if (Hero != null && Hero.IsExploring)
            {
                HeroBusy.SetActive(true);
                Icon.color = Color.gray;

                if (_headModel != null)
                {
                    SetHeadModelTint(Color.gray);
                }

                // The hero's location id is looked up as a ruin so the tooltip can name where the
                // hero is exploring; an unknown location leaves no tooltip.
                ProtoRuin ruinProto = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(Hero.LocationId) as ProtoRuin;

                if (ruinProto != null)
                {
                    _tooltipText = ZLoc.T2("Dialogs", "Adventure_Exploring", "name", ruinProto.GetItemName());
                }
            }
            else
            {
                HeroLocked.SetActive(true);
                Icon.color = Color.gray;

                if (_headModel != null)
                {
                    SetHeadModelTint(Color.gray);
                }

                // disabled based on level
                int currentLevel = SVLevelManager.Instance.Level;

                // The checks run in this order: knight, then temporary buyable hand, then level
                // gate, then the later hands fallback. Only the first match sets the tooltip.
                if (protoHero.heroType == HeroType.Knight)
                {
                    _tooltipText = ZLoc.T2("Dialogs", "CastleKeepCard_JoinAlliance");
                }
                else if (protoHero.isTemp && protoHero.buyableExpression.EvaluateOrDefault(true))
                {
                    if (tempFHPrompt != null)
                    {
                        tempFHPrompt.SetActive(true);

                        if (tempFHLabel != null)
                        {
                            tempFHLabel.text = !string.IsNullOrEmpty(protoHero.lockedTextOverride)
                                ? ZLoc.T2("Item", protoHero.lockedTextOverride)
                                : ZLoc.T2("Dialogs", "FarmHands_GetInGeneralStore");
                        }
                    }

                    _tooltipText = this.ProtoHero.GetItemName() +
                                   "\n" +
                                   this.ProtoHero.GetItemDescription(null);
            
                }
                else if (Hero != null && currentLevel < Hero.levelUnlock)
                {
                    _tooltipText = ZLoc.T2("Dialogs",
                                   "CastleKeepCard_LevelUnlock",
                                   "level", Hero.levelUnlock);
                }
                else
                {
                    // later hands
                    _tooltipText = this.ProtoHero.GetItemName() +
                                   "\n" +
                                   this.ProtoHero.GetItemDescription(null);

                    // Later hands keep the faded look and the tooltip but lose the locked marker.
                    HeroLocked.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A BoxCollider exists only when Setup took the unavailable branch. In that case the cell
    /// itself forwards drag, press and click to the scroll list; otherwise Model forwards them with
    /// its own drag rules.
    /// </summary>
    public void SetScrollTarget(GameObject scrollTarget)
    {
        _scrollTarget = scrollTarget;

        if (GetComponent<BoxCollider>() != null)
        {
            UIForwardEvents forwarder = gameObject.AddComponent<UIForwardEvents>();
            forwarder.onDrag = true;
            forwarder.onPress = true;
            forwarder.onClick = true;
            forwarder.target = scrollTarget;
        }
        else
        {
            Model.SetScrollTarget(scrollTarget);
        }
    }

    //OWNER IMAGE
    private IEnumerator setOwnerPic(string playerPicUrl)
    {
        if(string.IsNullOrEmpty(playerPicUrl))
            yield break;

        // No handle means no owner picture, and no reference count is taken.
        SVSocialPictureCache.Handle imageHandle = SVSocialPictureCache.Handle.GetHandle(playerPicUrl);

        if (imageHandle == null)
            yield break;

        bool loadDone = false;

        imageHandle.LoadTexture(()=>{
            loadDone = true;
        });

        // Polls once per frame; the loop ends only when the LoadTexture callback runs.
        while (loadDone == false)
        {
            yield return null;
        }

        if (imageHandle.Texture != null)
        {
            if (pictureAssembly != null)
            {
                pictureAssembly.SetActive(true);
            }
            
            // The highest possible depth is used so the owner picture draws above the container's
            // other widgets.
            UITexture friendTexture = NGUITools.AddWidget<UITexture>(heroOwnerPictureContainer, Int32.MaxValue);
            friendTexture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            friendTexture.material.mainTexture = imageHandle.Texture;
            friendTexture.transform.localScale = new Vector3(75, 75, 1);

            // Shared by all cells; the flag below lets OnDestroy undo exactly this raise.
            SVSocialPictureCache.Handle.TextureRefCount++;
            cleanUpSocialPicRef = true;
        }
    }

    void Update()
    {
        // A zero ExpirationTime means the hero never expires, so no countdown is driven.
        if (Hero != null && Hero.ExpirationTime > 0)
        {
            // The cast drops the fraction, so 59.7 seconds shows as 59.
            int secondsLeft = (int)SVTime.SecondsUntil(Hero.ExpirationTime);

            if (secondsLeft > 0)
            {
                string formattedString = SVTime.SecondsAsFormattedString(secondsLeft, 2, "dhms%");
                countdownLabel.text = ZLoc.T2("Dialogs", "Adventure_HeroExpires", "time", formattedString);
            }
            else
            {
                // Once the time runs out only the label is hidden; the countdown container stays
                // as Setup left it.
                countdownLabel.gameObject.SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        HideTooltip();

        if (cleanUpSocialPicRef)
        {
            SVSocialPictureCache.Handle.TextureRefCount--;
        }
    }

    void HideTooltip()
    {
        if(_tooltip != null)
        {
            _tooltip.Hide();
            _tooltip = null;
        }
    }

    void ShowTooltip()
    {
        if(!DisableTooltip && _tooltipText != null && TooltipPrefab != null)
        {
            // Each press adds a new tooltip, and HideTooltip on release drops the reference to it.
            _tooltip = SVTooltip.AddTooltip(gameObject, TooltipPrefab, _tooltipText);
            _tooltip.offset = TooltipOffset;

            if (_tooltip != null)
            {
                // A forwarder is added only once per tooltip object, so drags that start on the
                // tooltip still reach the scroll list.
                UIForwardEvents forwarder = _tooltip.gameObject.GetComponent<UIForwardEvents>();
                if(forwarder == null)
                {
                    forwarder = _tooltip.gameObject.AddComponent<UIForwardEvents>();
                    forwarder.onDrag = true;
                    forwarder.onPress = true;
                    forwarder.onClick = true;
                    forwarder.target = _scrollTarget;
                }
            }
        }
    }
    
    /// <summary>
    /// NGUI calls this on press and release, so the tooltip is visible only while the cell is held.
    /// </summary>
    void OnPress (bool pressed)
    {
        if (pressed)
        {
            ShowTooltip();
        }
        else
        {
            HideTooltip();
        }
    }
}
