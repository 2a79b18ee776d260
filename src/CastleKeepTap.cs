/*
 * Makes the keep building tappable. A tap, or a click on the achievement pick this component
 * spawns, raises a static event and sets OpenCastleKeep. The next Update then opens the keep
 * dialog, runs its Setup and chooses a starting tab. Update also shows the pick only while a
 * collectable achievement exists and achievements are enabled. All of this happens outside visit
 * mode only: in visit mode the pick is removed and no dialog opens.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastleKeepTap: SVTouchBehavior 
{
    public delegate void CastleKeepTapHandler(CastleKeepTap castleKeepTapComponent);
    /// <summary>
    /// Static, so listeners receive taps from every instance; CastleKeepTapTapped raises it only
    /// when something has subscribed.
    /// </summary>
    public static event CastleKeepTapHandler OnCastleKeepTap;
    
    public bool OpenCastleKeep;
    public string onTapSoundId;
    public Transform[] heroSlots;
    
    public float AchievementYOffset = 30;
    public float PickScalePhone = 1.2f;
    
    /// <summary>
    /// Static reference set in Awake. With several instances, CurrentCastle returns the last one to
    /// wake.
    /// </summary>
    private static GameObject _currentCastle;

    private SVGuitarPick _pick;
    
    public static void CastleKeepTapTapped(CastleKeepTap castleKeepTapComponent)
    {
        if(OnCastleKeepTap != null)
        {
            OnCastleKeepTap(castleKeepTapComponent);
        }
    }
    
    public static GameObject CurrentCastle
    {
        get
        {
            return _currentCastle;
        }
    }
    
    private void Awake()
    {
        _currentCastle = gameObject;
    }
    
    private void Start()
    {
        ResetKnightPositions();
        SVGameNotifications.HeroRosterUpdate += OnHeroRosterUpdate;
    }
    
    private void OnDestroy()
    {
        SVGameNotifications.HeroRosterUpdate -= OnHeroRosterUpdate;
    }
    
    private void OnHeroRosterUpdate()
    {
        // The hero roster hasloaded. Update the display
        ResetKnightPositions();
    }
    
    public override bool OnTouch(SVGestureEvent gesture)
    {
        if(gesture is SVTapEvent)
        {
            CastleKeepTapTapped(this);
            // The dialog is opened in Update rather than here.
            OpenCastleKeep = true;
            return true;
        }
        return false;
    }
    
    public void ResetKnightPositions(){
    }
    
    private void Update()
    {
        if(SVGameManager.VisitMode == false)
        {
            string first = SVAchievementManager.FirstCollectable();
            bool achieveInterrupt = false;
            
            achieveInterrupt |= first != null;
            
            // Together, these two lines give true only when a collectable achievement exists and
            // achievements are enabled.
            achieveInterrupt &= CastleKeepDialog.AchievementsEnabled;
            
            if(achieveInterrupt)
            {
                // The pick is spawned once and kept until the condition fails, at which point it
                // is removed.
                if(_pick == null)
                {
                    SVGuitarPickManager gpm = SVGuitarPickManager.Instance;
                    _pick = gpm.SpawnPick(transform, AchievementYOffset, "icn-achvmnt-001");
                    if(_pick != null)
                    {
                        // On phones the pick icon is scaled by PickScalePhone in x and y, so with
                        // 1.2 a 100 by 100 icon becomes 120 by 120.
                        if(!SVUIHelper.IsTablet)
                        {
                            Vector3 scale = _pick.Icon.transform.localScale;
                            scale.x *= PickScalePhone;
                            scale.y *= PickScalePhone;
                            _pick.Icon.transform.localScale = scale;
                        }
                        
                        _pick.HidePick = false;
                        _pick.ClickHandler += delegate()
                        {
                            CastleKeepTapTapped(this);
                            OpenCastleKeep = true;
                        };
                    }
                }
            }
            else
            {
                if(_pick != null)
                {
                    _pick.Remove();
                    _pick = null;
                }
            }
            
            if(OpenCastleKeep)
            {
                // Cleared before the queued-dialog check, so a request made while other dialogs
                // are queued is dropped rather than retried.
                OpenCastleKeep = false;
                if(DialogManager.Instance.AnyQueuedDialogs() == false)
                {
                    CastleKeepDialog ckd = SVUIManager.Instance.OpenCustomDialog<CastleKeepDialog>();
                    if(ckd != null)
                    {
                        CastleKeepDialog ckDialog = ckd;
                        
                        ckDialog.Setup();
                        
                        // Tab priority is the back porch during its FTUE, then achievements, then
                        // power pins. SelectTab also stores the tab in defaultTab, which the
                        // dialog's Start selects.
                        if(BackPorchManager.IsFtueActive())
                        {
                            SelectTab(ckDialog, ckDialog.backPorchTab);
                        }
                        else if(CastleKeepDialog.AchievementsEnabled)
                        {
                            SVLevelManager sv = SVLevelManager.Instance;
                            int level = 0;
                            if(sv != null)
                            {
                                level = sv.Level;
                            }
                            // The achievements tab is selected at level 7 or above, or whenever a
                            // collectable exists; level 5 with none leaves the default tab. A
                            // missing level manager counts as level 0.
                            if(level >= 7 || first != null)
                            {
                                SelectTab(ckDialog, ckDialog.achievementsTab);
                            }

                            // Clears the pending collectable and selects it in every achievement
                            // panel, inactive ones included.
                            if(first != null)
                            {
                                SVAchievementManager.ClearFirstCollectable();
                                AchievementPanel[] pan = ckDialog.GetComponentsInChildren<AchievementPanel>(true);
                                foreach(AchievementPanel p in pan)
                                {
                                    if(p != null)
                                    {
                                        p.Select(first);
                                    }
                                }
                            }
                        }
                        else if(CastleKeepDialog.PowerPinsEnabled)
                        {
                            SelectTab(ckDialog, ckDialog.powerpinsTab);
                        }
                    }
                }
            }
        }
        else
        {
            if(_pick != null)
            {
                _pick.Remove();
                _pick = null;
            }
        }
    }

    /// <summary>
    /// A null tab is ignored, and defaultTab keeps its value.
    /// </summary>
    private void SelectTab(CastleKeepDialog dialog, GameSettingsTab tab)
    {
        if(tab != null)
        {
            tab.Select();
            dialog.defaultTab = tab;
        }
    }
}
