/*
 * Pays out a single cross-promotion reward as soon as it is initialized with one. It spawns the
 * doober here, marks the shared flag as collected with 2, and closes the parent dialog.
 */
using UnityEngine;
using Wellezo.Core.Util;


public class XPromoRewardViewModel : ViewModelBase
{
    private XPromoRewardDialogViewModel.XPromoReward _reward = new XPromoRewardDialogViewModel.XPromoReward();

    public XPromoRewardViewModel() 
        : base()
    {
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // At least one model is required; other model types skip even the base initialization.
        if (models[0] is XPromoRewardDialogViewModel.XPromoReward)
        {
            base.Initialize(parent, models);

            _reward = models[0] as XPromoRewardDialogViewModel.XPromoReward;

            if (_reward != null)
            {
                UIHelper.DooberReward(_reward.Item, _reward.Amount, this.transform.position, 0, true);

                //set setting to 2;
                InventoryHelper.SetFlag("fvce_xpromo_reward", 2);

                _parent.GetComponent<SVDialog>().CloseDialog();
            }
        }
    }
}
