using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Wellezo.Payments.IAP;

/// <summary>
/// Extension checks that decide whether a MOTD card may show; each returns false at the first rule
/// that fails.
/// </summary>
public static class ProtoMotdExtensions
{
	private const string kLogGroup = "MotdManager";

	/// <summary>
	/// Calls are compiled out unless DIAG is defined, so the arguments are not evaluated in other
	/// builds.
	/// </summary>
	[System.Diagnostics.Conditional("DIAG")]
	public static void SetDiag(this ProtoMotd card, string format, params object[] args)
	{
		// With no args the format is stored as-is, so braces in it need no escaping.
		if (args.Length > 0)
			format = string.Format(format, args);
		
		card.diagnosticMessage = format;
	}

	/// <summary>
	/// Returns true if the experiemnt of the card has the variant of the card as one of its variant  
	/// </summary>
	public static bool CheckExperiment(this ProtoMotd card)
	{
		// A card with no experiment passes without consulting the experiment service.
		if (string.IsNullOrEmpty(card.experimentName))
			return true;

		// If the experiment service is absent, a card that names an experiment is refused.
		if (EosManager.Instance != null)
		{
			int variant = EosManager.Instance.GetExperimentVariantAsInt(card.experimentName);
			// A null variants list accepts every variant; an empty list refuses every variant,
			// since All over an empty list is true.
			if (card.variants != null && card.variants.All( x => x != variant))
				return false;

			return true;
		}
		return false;
	}

    /// <summary>
    /// Returns true if the MOTD card is currently able to be shown.
    /// </summary>
    public static bool CheckRequirements(this ProtoMotd card)
    {
        // check for cooldown expiration
        if (MotdManager.Now < card.runtimeCooldownExpiration)
            return false;

        // check for level requirement
        SVLevelManager lm = SVLevelManager.Instance;
        // With no level manager the level requirement is skipped rather than failing.
        if (lm != null && lm.Level < card.levelRequirement)
            return false;

        // The cheap checks run first; the custom requirements are evaluated only after the
        // experiment check passes.
        if (!MotdManager.IgnoreExperiments && !card.CheckExperiment())
        {
            card.diagnosticMessage = "Experiment check failed";
            return false;
        }

        // Diagnostics are set only for these two failures; the cooldown, level and view-limit
        // failures leave the previous message in place.
        if (!card.CheckCustomRequirements())
        {
            card.diagnosticMessage = "Check custom requirements failed";
            return false;
        }

        // This limit only matters IF it's greater than zero.
        if (card.autopopMaxViews > 0)
        {
            // Already been shown this card too many times.
            if (card.runtimeAutopopViewedCount >= card.autopopMaxViews)
                return false;
        }

        // Card types not listed here need no check beyond the common ones above.
        switch (card.cardType)
        {
            case MotdCardType.RepeatBuyer:
                if (!CheckRequirements_Meco(card))
                    return false;
                break;

            case MotdCardType.StarterPack:
            case MotdCardType.FreeGiftWithPurchase:
            case MotdCardType.FlashSale:
            case MotdCardType.StarterPackMetro:
            case MotdCardType.StarterPackWP8:
            case MotdCardType.StarterPackAndroid:
            case MotdCardType.StarterPackKindle:
            case MotdCardType.LapserPack:
            case MotdCardType.SpecialPurchase:
                if (!CheckRequirements_InAppPurchase(card))
                    return false;
                break;

            case MotdCardType.WelcomeWagon:
                string reason;
                if (!WelcomeWagonManager.Instance.CanShowDialogNow(out reason))
                {
                    card.diagnosticMessage = reason;
                    return false;
                }
                    
                break;
        }

        return true;
    }

    public static bool CheckCustomRequirements(this ProtoMotd card)
    {        
        // An empty custom requirement evaluates to true, so such cards are not blocked.
        if (!card.customRequirements.EvaluateOrDefault(true))
            return false;        

        return true;
    }

    private static bool CheckRequirements_Meco(ProtoMotd card)
    {
        // Store-backed cards need a connection because the catalog and purchase depend on it.
        if (!NetStatus.IsOnline())
            return false;

        return true;
    }

    /// <summary>
    /// Same as the base CheckRequirements function but will verify the meco catalog to
    /// make sure that the products are available.
    /// </summary>
    private static bool CheckRequirements_InAppPurchase(ProtoMotd card)
    {
        if (card == null)
            return false;

        if (!CheckRequirements_Meco(card))
            return false;

        // Flash sales have their own check; a null status means every requirement passed.
        if (card.cardType == MotdCardType.FlashSale)
        {
            var requirementStatus = FlashSaleMOTD.CheckRequirements(card);
            bool isValid = requirementStatus == null;
            return isValid;
        }

        return CheckRequirements_InAppPurchase(card, card.getCardDataProtoIds());
    }

    /// <summary>
    /// Every key must resolve to a visible IAP in the catalog; an empty key array passes.
    /// </summary>
    private static bool CheckRequirements_InAppPurchase(ProtoMotd card, string[] iapKeys)
    {
        if (card == null)
            return false;

        foreach (var iapKey in iapKeys)
        {
            // Look up the IAP data to get the item code.
            ProtoInAppPurchase iapData = PelneVexDatabase.GetDataByTypeAndId<ProtoInAppPurchase>(iapKey);
            if (iapData == null)
                return false;

            if (!iapData.showToUser)
                return false;

            // Look up the IAP catalog to see if this product exists.
            InAppPurchaserBase iap = InAppPurchasePackage.instance.InAppPurchaser;

            // No products at all?
            if (iap.PurchasableItems == null)
                return false;

            // IgnoreMECOCatalog skips only the catalog lookup; a null PurchasableItems list still
            // refuses the card.
            if (!MotdManager.IgnoreMECOCatalog && iap != null && !iap.PurchasableItems.Any(x => x.Id == iapData.itemCode))
                return false;
        }

        return true;
    }
}
