/*
 * Displays one reward item with its icon, name, amount and boost state, and shows a tooltip with
 * the name, bonus and rarity while pressed. Initialize copies the data and visual state of another
 * FarmSceneRewardCell passed as the first model. Each assignment to Amount redraws both amount
 * labels.
 */
using Wellezo.Core.Util;
using UnityEngine;

public class FarmSceneRewardCell : ViewModelBase
{
	public GameObjectSwitch BoostSwitch;
	public UISprite Icon;
	public UISlider LuckMeter;
	public UISprite LuckColor;
	public ParticleSystem SparkleEffect;
	public ParticleSystem SparkleBG;
	public UILabel NameLabel;
	public GameObject AmountLabel;
	public GameObject AmountBoostedLabel;
	public GameObject TooltipPrefabLeft;
	public GameObject TooltipPrefabRight;
	public Vector3 TooltipOffset;
	public bool DisableTooltip;

	private SVTooltip _tooltip;
	private int _amount = 0;
	private bool _isBoosted = false;

	public ProtoInventoryItem Item
	{ get; private set; }

	public string Rarity
	{ get; set; }

	public string Bonus
	{ get; set; }

	public int Amount
	{
		get
		{
			return _amount;
		}
		set
		{
			_amount = value;
			UpdateLabels();
		}
	}

	/// <summary>
	/// Assigning IsBoosted only stores the flag; the boost switch is set only in Setup.
	/// </summary>
	public bool IsBoosted
	{
		get
		{
			return _isBoosted;
		}
		set
		{
			_isBoosted = value;
		}        
	}

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        // The type test also rejects a null first model; any other model leaves the cell empty.
        if (models.Length < 1 || !(models[0] is FarmSceneRewardCell) || models[0] == null)
            return;

        FarmSceneRewardCell reward = (models[0] as FarmSceneRewardCell);
        Setup(reward.Item, reward.Amount, reward.IsBoosted);
        this.CopyRewardProperties(reward);
        NotifyAllPropertiesChanged();
    }

	/// <summary>
	/// Mirrors the source cell's luck meter, colour, tooltip flag and sparkle effects. The sparkle
	/// effect plays only if it is playing on the source.
	/// </summary>
	public void CopyRewardProperties ( FarmSceneRewardCell reward )
	{
		Rarity = reward.Rarity;
		Bonus = reward.Bonus;
        LuckMeter.value = reward.LuckMeter.value;
		LuckColor.color = reward.LuckColor.color;
		DisableTooltip = reward.DisableTooltip;

		SparkleBG.gameObject.SetActive ( reward.SparkleBG.gameObject.activeSelf);

		if ( reward.SparkleEffect.isPlaying )
		{			
			SparkleEffect.gameObject.SetActive( true );
			SparkleEffect.Play();
		}
		else
		{
			SparkleEffect.gameObject.SetActive( false );
			SparkleEffect.Stop();
		}

    }

    private void UpdateLabels()
	{
		string amountLabel = WellezoConvert.ToStringInvariant(Amount);
		if (AmountLabel != null)
		{
			// Both labels get the same text and hide when the amount is 0 or negative.
			AmountLabel.SetActive(Amount > 0);
			UILabel L = AmountLabel.GetComponent<UILabel>();
			L.text = amountLabel;
		}

		if (AmountBoostedLabel != null)
        {
            AmountBoostedLabel.SetActive(Amount > 0);
            UILabel L = AmountBoostedLabel.GetComponent<UILabel>();
            L.text = amountLabel;
        }
    }

    public void Setup(ProtoInventoryItem item, int amount, bool isBoosted = false)
	{
		Item = item;
		Amount = amount;
		_isBoosted = isBoosted;
		UIHelper.SetIcon(item.Icon, Icon, false);
		if (NameLabel != null)
		{
			NameLabel.text = item.GetItemName();
		}
		if (BoostSwitch != null)
		{
			BoostSwitch.SetState(isBoosted ? "boost" : "noboost");
		}
	}

	private void OnDestroy()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
		base.OnDestroy();
	}

	private void OnPress(bool pressed)
	{
		if ( pressed )
		{
			// figure out tooltip to use
			// default to the right-prefix
			GameObject tooltipPrefab = TooltipPrefabRight;

			// if we're on the other side, use just the left prefix
			if ( transform != null && transform.parent != null && transform.parent.localPosition.x < 0f )
			{
				tooltipPrefab = TooltipPrefabLeft;
			}

			// if the side isn't defined, then default to prefix that is defined
			tooltipPrefab = tooltipPrefab ?? TooltipPrefabLeft ?? TooltipPrefabRight;

			if ( !DisableTooltip && tooltipPrefab != null )
			{
				string text = Item.GetItemName();

				// The bonus and rarity lines are appended only when they are non-empty.
				if ( !string.IsNullOrEmpty( Bonus ) )
				{
					text += "\n" + Bonus;
				}

				if ( !string.IsNullOrEmpty( Rarity ) )
				{
					text += "\n" + Rarity;
				}

				_tooltip = SVTooltip.AddTooltip( gameObject, tooltipPrefab, text );
				_tooltip.offset = TooltipOffset;
			}
		}
		else if ( _tooltip != null )
		{
			_tooltip.Destroy();
			_tooltip = null;
		}
	}
}
