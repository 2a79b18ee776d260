// Stands in for AdjustPurchase (the component and entry point) of the Adjust purchase verification SDK for Unity. The verification service is out of reach here: every purchase answers not verified.
using System;
using UnityEngine;

namespace com.adjust.sdk.purchase
{
	/// <summary>
	/// Purchase verification. Init takes the settings; VerifyPurchaseAndroid asks about one Google
	/// Play purchase.
	/// </summary>
	public class AdjustPurchase : MonoBehaviour
	{
		private static ADJPConfig config;

		public static void Init(ADJPConfig adjustPurchaseConfig)
		{
			if (adjustPurchaseConfig == null || string.IsNullOrEmpty(adjustPurchaseConfig.AppToken))
			{
				Debug.LogError("[AdjustPurchase] Missing config or app token");
				return;
			}
			config = adjustPurchaseConfig;
		}

		/// <summary>
		/// Answers through the callback. With no verification service, the answer is always
		/// ADJPVerificationStateNotVerified.
		/// </summary>
		public static void VerifyPurchaseAndroid(string itemSku, string itemToken, string developerPayload, Action<ADJPVerificationInfo> verificationInfoCallback)
		{
			if (verificationInfoCallback == null)
			{
				return;
			}
			ADJPVerificationInfo info = new ADJPVerificationInfo();
			info.VerificationState = ADJPVerificationState.ADJPVerificationStateNotVerified;
			verificationInfoCallback(info);
		}
	}
}
