/*
 * Loads the IAP protos for a purchase MOTD. Start initializes the base view model with no parent
 * or models, then resolves each card data id of the MOTD into an array that the view binds through
 * getIapData.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using Wellezo.Payments.IAP;

public class PurchaseMOTDViewModel : GenericMOTDViewModel {
    // during init, store the iap items here
    ProtoInAppPurchase[] _iapDataArray;

#region Initialize
    public override void Start () {
        base.Initialize(null, null);
        if (MotdData != null) {
            string[] ids = MotdData.getCardDataProtoIds();
            int length = ids.Length;
            _iapDataArray = new ProtoInAppPurchase[length];
            for (int i = 0; i < length; i++) {
                // Positions match the card ids; an id that isn't an IAP proto leaves a null entry.
                _iapDataArray[i] = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(ids[i]);
            }
        }
    }
#endregion

#region Properties
    public ProtoInAppPurchase[] getIapData {
        get {
            if (_iapDataArray == null)
            {
                return null;
            }

            return _iapDataArray;
        }
    }

    public bool showTimer {
        get {
            int timeLeftInt = (int) getTimeLeft;
            // True only while some time is left.
            return timeLeftInt > 0;
        }
    }
#endregion
}
