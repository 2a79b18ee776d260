/*
 * One task row in the quest status dialog. It shows the task's icon, description, progress and
 * buy-through buttons priced in coins and crowns. Start wires the buttons and calls Populate,
 * which computes the costs and sets visibility. A button click checks the balance and then either
 * asks for confirmation to spend or raises a need-more-currency notification. A confirmed purchase
 * raises the static buyout event, deducts the currency, fast-finishes the task, repopulates the
 * row and disconnects both buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class QuestStatusDialogCell : MonoBehaviour
{
	public delegate void TaskBuyoutHandler(string currency, int amount, ProtoQuestTask task);

	/// <summary>
	/// Static, so subscribers hear buyouts from every cell.
	/// </summary>
	public static event TaskBuyoutHandler OnTaskBuyout;
	
	public static void RaiseTaskBuyout(string currency, int amount, ProtoQuestTask task)
	{
		if (OnTaskBuyout != null)
		{
			OnTaskBuyout(currency, amount, task );
		}
	}
	
	public UISprite TaskIcon;
	public UILabel TitleLabel;
	
	public UILabel ProgressLabel;
	
	public SVButtonCallDelegate BuyButton;
    public GameObject BuyIconContainer;
	public UILabel BuyAmountLabel;
	public SVButtonCallDelegate CoinBuyButton;
	public UILabel CoinBuyAmountLabel;
	public ProtoQuest Quest{get;set;}
	public ProtoQuestTask Task{get;set;}
	public int TaskIndex{get;set;}
	public GameObject DottedBackground;
	public GameObject ReadyPanel;
	
	private SVQuestManager questManager;
	
	private int crownCost;
	private int coinCost;

	public SVTooltip tooltipPrefab;
	public Transform tooltipLocation;
	SVTooltip _currentTooltip;
	
	public Color ProgressEnough;
	public Color ProgressNotEnough;

	private bool _showBuyButton = true;

	public bool ShowBuyButton
	{
		get
		{
			return _showBuyButton;
		}
		// The parent dialog sets this before the cell's Start has run, when crownCost is still 0,
		// so the else branch applies then. Populate later sets both buttons with its own rule.
		set
		{
			_showBuyButton = value;
			if (crownCost > 0)
			{
				BuyButton.gameObject.SetActive(value);
				CoinBuyButton.gameObject.SetActive(!value);
			}
			else
			{
				BuyButton.gameObject.SetActive(!value);
				CoinBuyButton.gameObject.SetActive(value);
			}
		}
	}
    // Use this for initialization

    void Start()
    {
        questManager = SVQuestManager.Instance;
        BuyButton.OnActivateMethod = OnCrownBuyButtonClick;
        CoinBuyButton.OnActivateMethod = OnCoinBuyButtonClick;
        Populate();
    }

    void OnDestroy()
    {
        BuyButton.OnActivateMethod = null;
        CoinBuyButton.OnActivateMethod = null;
    }

    void OnCoinBuyButtonClick(SVButtonCallDelegate dispatchingComponent)

    {
        string currencyType = (string)PelneVexDatabase.GetSetting("SoftCostCurrency");

        SVInventory currencyInventory = InventoryHelper.Currency;
        int currentCurrency = currencyInventory.GetCount(currencyType);

        // If the balance is short, the remaining cost is reported with the "quest" source and the
        // quest id, and nothing is spent.
        if (currentCurrency >= coinCost)
        {
            BuythroughTask(currencyType, coinCost);

        }
        else
        {
            int remainingItemsCost = InventoryHelper.GetRemainingItemCost(currencyType, coinCost, currencyInventory);
            TormeVexNotifications.RaiseNeedMoreSoftCurrency("quest", Quest.id, remainingItemsCost);
        }
    }
    void OnCrownBuyButtonClick(SVButtonCallDelegate dispatchingComponent)

    {

        string currencyType = (string)PelneVexDatabase.GetSetting("HardCostCurrency");

        SVInventory currencyInventory = InventoryHelper.Currency;
        int currentCurrency = currencyInventory.GetCount(currencyType);

        if (currentCurrency >= crownCost)
        {
            BuythroughTask(currencyType, crownCost);

        }
        else
        {
            int remainingItemsCost = InventoryHelper.GetRemainingItemCost(currencyType, crownCost, currencyInventory);
            TormeVexNotifications.RaiseNeedMorePremiumCurrency("quest", Quest.id, remainingItemsCost);
        }
    }

    void BuythroughTask(string currencyType, int currencyAmount)
    {
        SVInventory inventory = InventoryHelper.Currency;

        // Everything in the lambda runs only when the deduction is confirmed. The buyout event is
        // raised before the currency is removed.
        InventoryHelper.ConfirmCurrencyDeduction(currencyType, currencyAmount, inventory, "QuestTaskBuyThrough", () => 
        { 
            RaiseTaskBuyout(currencyType, currencyAmount, Task);
            inventory.Remove(currencyType, currencyAmount, "QuestTaskBuyThrough", "Quest id- " + Quest.id + ". Task id- " + Task.id);
            questManager.FastFinish(Task);	
		    Populate();
            // Clearing both handlers makes further clicks on this row do nothing.
            BuyButton.OnActivateMethod = null;
            CoinBuyButton.OnActivateMethod = null;
        });
    }
	
	void OnPress(bool isDown)
	{
		// Any press change first removes the previous tooltip; only a press down creates a new
		// one.
		if(_currentTooltip != null)
		{
			_currentTooltip.Destroy();
		}
		if(isDown)
		{
		    string description = string.Empty;
            if(Task.isDynamic)
            {
                description = DynamicQuestHelpers.GetLocalizedHintForTask(Task);
            }
            else
            {
                description = Task.GetQuestTaskHint(TaskIndex);
            }

			_currentTooltip = SVTooltip.AddTooltip(tooltipLocation.gameObject, tooltipPrefab.gameObject, description);
		}
	}
	
	void Populate()
	{
		crownCost = Task.hardCash;
		coinCost = Task.softCash;
		
		// Progress is capped at the task amount, so overshoot counts as exactly complete.
		int taskProgress = Math.Min(Task.runtimeProgress, Task.amount);

		bool taskComplete = taskProgress >= Task.amount;
		if(!taskComplete)
		{
			// The crown cost shrinks in proportion to progress, using integer division. For
			// example, hardCash 10, amount 4 and progress 1 give 1*10/4 = 2, leaving 8 crowns. The
			// coin cost is never reduced.
			int completedCost = taskProgress * crownCost / Task.amount;
			crownCost -= completedCost;
		}
		else
		{
			crownCost = 0;	
		}				
		
		UIHelper.SetIcon(Task.icon, TaskIcon, true);
        
        string taskDescription = string.Empty;
        if(Task.isDynamic)
        {
            taskDescription = DynamicQuestHelpers.GetLocalizedDescriptionForTask(Task, string.Empty);
        }
        else
        {
            taskDescription = Task.GetQuestTaskDescription(TaskIndex);
        }
		TitleLabel.text = taskDescription;
        
		string progressText = ZLoc.T2("Dialogs", "QuestDialog_Progress", new object[]{"progress", taskProgress, "total", Task.amount});
		ProgressLabel.GetComponent<UILabel>().text = progressText;
		if (taskProgress == Task.amount)
		{
			ProgressLabel.color = ProgressEnough;
		}
		else
		{
			ProgressLabel.color = ProgressNotEnough;
		}
		
		BuyAmountLabel.text = crownCost.ToStringInvariant();
		CoinBuyAmountLabel.text = coinCost.ToStringInvariant();
		
		DottedBackground.SetActive(!taskComplete);
		// A buy button is shown only while the task is incomplete, ShowBuyButton is true and that
		// currency's cost is above 0.
		BuyButton.gameObject.SetActive(!taskComplete && ShowBuyButton && crownCost > 0);
		CoinBuyButton.gameObject.SetActive(!taskComplete && ShowBuyButton && coinCost > 0);
		
		ReadyPanel.SetActive(taskComplete);
	}
}
