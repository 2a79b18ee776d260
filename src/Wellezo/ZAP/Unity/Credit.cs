using System;
using System.Collections.Generic;

namespace Wellezo.ZAP.Unity {
  /**
    * Wrapper for Native SDK Credit object
    */
  public class Credit : IDisposable {
    /**
      * Lookup table of existing Credit objects.
      */
    static WeakReferenceMap<Credit> ExistingCredits = new WeakReferenceMap<Credit>();
    /**
      * Lookup list of processing Credit objects.
      */
    static List<Credit> ProcessingCredits = new List<Credit>();
    /**
     * Native SDK message types
     */
    internal enum NativeMessageType {
      CreditAvailable,
      ValidationComplete,
    }

    /**
      * Indicates credit that was granted has expired validation check and
      * a new grant should be attempted.
      */
    public static event Action<Credit> CreditAvailable;

    /**
      * Generated handle to the native object.
      */
    NativeInterface.NativeHandle Handle = NativeInterface.NativeHandle.Zero;
    /// <summary>
    /// Private event holding the callbacks passed to Validate. It is cleared after the first
    /// ValidationComplete message, so each Validate gets one answer.
    /// </summary>
    event System.Action<Reward> ValidationComplete;
    string impressionId;
    string providerPayload;
    string providerPayloadSignature;
    string rewardClaim;
    string rewardClaimSignature;
    /** 
      * Flag set after Dispose is called.
      */
    bool disposed = false;

    /**
    * Represents a singleton no credit object, which can be used to mock behavior
    */
    static readonly Credit NoCredit = new Credit();

    /**
      * Creates a new Credit instance
      */
    public Credit() {
    }

    public void Validate(Action<Reward> validationComplete) {
      // Adding the credit to this strong list keeps it alive while validation is pending. The weak
      // map alone could let it be collected before the native answer arrives.
      ProcessingCredits.Add (this);
      ValidationComplete += validationComplete;
      NativeInterface.ValidateCredit(Handle);
    }

    public void NotifyGranted() {
      // Skipped for credits without a native handle, such as NoCredit.
      if (Handle == NativeInterface.NativeHandle.Zero)
        return;

      NativeInterface.NotifyCreditGranted(Handle);
    }

    public string ImpressionId {
      get { return impressionId; }
      private set { impressionId = value; }
    }

    public string ProviderPayload {
      get { return providerPayload; }
      private set { providerPayload = value; }
    }

    public string ProviderPayloadSignature {
      get { return providerPayloadSignature; }
      private set { providerPayloadSignature = value; }
    }

    public string RewardClaim {
      get { return rewardClaim; }
      private set { rewardClaim = value; }
    }

    public string RewardClaimSignature {
      get { return rewardClaimSignature; }
      private set { rewardClaimSignature = value; }
    }

    /**
      * Destructor.  Dispose should be explicitly called to properly release resources.
      */
    ~Credit() {
      // With disposing false nothing native is freed. The finalizer only sets the flag.
      Dispose(false);
    }

    /**
      * Releases resources held by the native Credit instance.  Should be explicitly
      * called to properly release resources and prevent leaks.
      */
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /**
      * Releases resources held by the native Credit instance.
      * @param disposing true if called via Dispose()
      */
    void Dispose(bool disposing) {
      if (!disposed) {
        if (disposing) {
          // A zero handle returns before disposed is set, so such a credit is never marked
          // disposed. No native object exists to destroy.
          if (Handle == NativeInterface.NativeHandle.Zero) 
            return;
          NativeInterface.DestroyCredit(Handle);
          ExistingCredits.Remove(Handle);
        }
        disposed = true;
      }
    }

    internal static Credit FindOrCreateCredit(NativeInterface.NativeHandle handle) {
      // A zero handle always maps to the shared NoCredit rather than a new object, so NoCredit is
      // never registered in the map.
      if (handle == NativeInterface.NativeHandle.Zero) {
        return NoCredit;
      }

      // Reuses the wrapper already registered for this handle, so repeated messages update one
      // Credit object.
      Credit creditForHandle = ExistingCredits.Get(handle);
      if (creditForHandle == null) {
        creditForHandle = new Credit();
        creditForHandle.Handle = handle;
        ExistingCredits.Add(handle, creditForHandle);
      }

      return creditForHandle;
    }

    /**
      * Raises global CreditAvailable event for corresponding native message
      */
    internal static void RaiseEventForNativeMessage(string message, NativeMessageType type) {
      string[] parts = message.Split(':');
      int partCount = parts.Length;
      // Needs handle, impression id, payload, payload signature, claim and claim signature.
      // Shorter messages are ignored.
      if (partCount < 6) 
        return;
      NativeInterface.NativeHandle newHandle = NativeInterface.CreateCreditWithNativeMessage(parts[0]);
      Credit credit = FindOrCreateCredit(newHandle);
      if (credit != null) {
        // The fields are overwritten on every message, so the object always holds the latest
        // values for that handle.
        credit.impressionId = parts[1];
        credit.providerPayload = parts[2];
        credit.providerPayloadSignature = parts[3];
        credit.rewardClaim = parts[4];
        credit.rewardClaimSignature = parts[5];
        switch (type) {
          case NativeMessageType.CreditAvailable:
            if (CreditAvailable != null) {
              CreditAvailable(credit);
            }
            break;
        }
      } else {
        // Nothing to do, client is not interested in these notifications.
      }
    }

    /**
      * Raises global CreditAvailable event for corresponding native message that has an extra param
      */
    internal static void RaiseEventWithParameterForNativeMessage(string message, NativeMessageType type) {

      // This message is comma separated, "creditHandle,rewardHandle", unlike the colon format used
      // above.
      string[] parts = message.Split(',');
      if (parts.Length < 2)
        return;

      NativeInterface.NativeHandle handle = NativeInterface.CreateCreditWithNativeMessage(parts[0]);
      Credit credit = FindOrCreateCredit(handle);
      
      if (credit != null) {
        switch (type) {
        case NativeMessageType.ValidationComplete:
          NativeInterface.NativeHandle handleReward = NativeInterface.CreateRewardWithNativeMessage(parts[1]);
          Reward rewardObj = Reward.FindOrCreateReward(handleReward);
          // With no pending callback, the reward is still looked up but nothing is raised, and the
          // credit stays in ProcessingCredits.
          if (credit.ValidationComplete != null) {
            credit.ValidationComplete(rewardObj);
            credit.ValidationComplete = null;
            ProcessingCredits.Remove(credit);
          }
          break;
        }
      } else {
        // Nothing to do, client is not interested in these notifications.
      }
    }
  }
}
