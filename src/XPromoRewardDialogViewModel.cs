/*
 * Builds and pays out a cross-promotion reward. Initialize reads a setting, rolls it through the
 * loot table into an item-to-amount map, and mirrors that map as a list of XPromoReward for views.
 * CollectReward pays only while the inventory flag under the same key is 1. It spawns one doober
 * per reward, then sets the flag to 2 and closes the dialog. The remaining getters read the first
 * rewards in the map for a single-item display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class XPromoRewardDialogViewModel : ViewModelBase
{
    private const string FVCE_XPROMO_REWARD_SETTING = "fvce_xpromo_reward";

    private Dictionary<string, int> _rewards = new Dictionary<string, int>();
    private List<XPromoReward> _rewardsList = new List<XPromoReward>();

    public XPromoRewardDialogViewModel() : base()
    {

    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        string result = (string)PelneVexDatabase.GetSetting(FVCE_XPROMO_REWARD_SETTING);

        // A missing or empty setting leaves both collections empty.
        if (!String.IsNullOrEmpty(result))
        {
            _rewards = LootTableManager.Instance.RollDoobers(result, null);

            foreach (KeyValuePair<string, int> keyPair in _rewards)
            {
                XPromoReward reward = new XPromoReward(keyPair.Key, keyPair.Value);

                _rewardsList.Add(reward);
            }
        }
    }

    public void CollectReward()
    {
        bool rewardsComplete = false;

        // A flag other than 1, such as 2 after a payout, makes the call a no-op.
        if (InventoryHelper.GetFlag(FVCE_XPROMO_REWARD_SETTING) != 1)
        {
            return;
        }

        for (int index = 0; index < _rewardsList.Count; index++)
        {
            // Each doober starts at a random x offset of up to 0.2 units either side of the
            // dialog.
            Vector3 nudge = this.transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, 0f);

            UIHelper.DooberReward(_rewardsList[index].Item, _rewardsList[index].Amount, nudge, index, true);

            // This is set only when the last reward is paid, so an empty list leaves the flag at 1
            // and the dialog open.
            if (index == _rewardsList.Count - 1)
            {
                rewardsComplete = true;
            }
        }

        if (rewardsComplete)
        {
            //We have to update local version of the databse so the reward isn't paid out more than once

            InventoryHelper.SetFlag(FVCE_XPROMO_REWARD_SETTING, 2);
            SVDialog dialog = this.GetComponent<SVDialog>();
            
            if (dialog != null)
            {
                dialog.CloseDialog();
            }
        }
    }

    public XPromoReward[] getRewards
    {
        get { return _rewardsList.ToArray(); }
    }

    /// <summary>
    /// The icon and name come from the first enumerated reward that has item data; getItemAmount
    /// takes the first pair whether or not it has any.
    /// </summary>
    public string getRewardIcon
    {
        get
        {
            if (_rewards != null)
            {
                foreach (KeyValuePair<string, int> keyPair in _rewards)
                {
                    ProtoInventoryItem protoReward = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(keyPair.Key);

                    if (protoReward != null)
                    {
                        return protoReward.icon;
                    }
                }
            }

            return string.Empty;
        }
    }

    public int getItemAmount
    {
        get
        {
            if (_rewards != null)
            {
                foreach (KeyValuePair<string, int> keyPair in _rewards)
                {
                    return keyPair.Value;
                }
            }

            return 0;
        }
    }

    public string getItemName
    {
        get
        {
            if (_rewards != null)
            {
                foreach (KeyValuePair<string, int> keyPair in _rewards)
                {
                    ProtoInventoryItem protoReward = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(keyPair.Key);

                    if (protoReward != null)
                    {
                        return protoReward.GetItemName();
                    }
                }
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Read-only item id and amount; the parameterless constructor gives an empty id and zero.
    /// </summary>
    public class XPromoReward
    {
        private string _item;
        private int _amount;

        public XPromoReward()
        {
            _item = string.Empty;
            _amount = 0;
        }

        public XPromoReward(string item, int amount)
        {
            _item = item;
            _amount = amount;
        }

        public string Item
        {
            get { return _item; }
        }

        public int Amount
        {
            get { return _amount; }
        }
    }
}
