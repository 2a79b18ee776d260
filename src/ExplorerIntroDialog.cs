/*
 * Shows an intro for one explorer hero and hides the HUD while it is open, unless the first-time
 * tutorial is active. The hero comes from Initialize, either directly or through a hero id string.
 * It sets the prefab that the attached animator loads and supplies the explorer's colored name and
 * localized intro text.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class ExplorerIntroDialog : ViewModelBase, IDataInitializer
{
    private const int REQUIRED_ARGUMENT_COUNT = 1;

    [NonSerialized]
    public ProtoHero explorer;
    public AttachAndAnimate explorerAttachAndAnimate;

	/// <summary>
	/// An unknown id yields a null hero, which the type check in Initialize rejects, leaving
	/// explorer unset.
	/// </summary>
	public void initializeWithData(string dialogData)
	{
		string heroID = dialogData;
		ProtoHero hero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroID);
		this.Initialize(null, hero);
	}

    public void Start()
    {
        if (!FTUEManager.IsFTUEActive())
        {
            GameProtoActions.ToggleHUD(false);
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is ProtoHero))
        {
            return;
        }

        explorer = models[0] as ProtoHero;
        explorerAttachAndAnimate.PrefabPath = explorer.visualUI;
    }

    /// <summary>
    /// Restores the HUD under the same tutorial condition that Start used to hide it, so the two
    /// calls stay balanced.
    /// </summary>
    public void OnDestroy()
    {
        if (!FTUEManager.IsFTUEActive())
        {
            GameProtoActions.ToggleHUD(true);
        }
        base.OnDestroy();
    }

    public string coloredName
    {
        get
        {
            string name = explorer.GetItemName();
            // Wraps the name in a color tag taken from nameColor and closes it with "[-]", so the
            // color stops after the name.
            string colored = "[" + explorer.nameColor + "]" + name + "[-]";

            return colored;
        } 
    }

    public string intro
    {
        get
        {
            // The loc key is the hero id plus "_intro" in the Item table.
            string introLocKey = explorer.id + "_intro";
            return ZLoc.T2("Item", introLocKey);
        }
    }

    public void close()
    {
        SVDialog dialog = GetComponent<SVDialog>();
        dialog.CloseDialog(false, false);
    }
}
