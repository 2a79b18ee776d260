/*
 * Each Log override converts its arguments, calls the matching method on the task-returning track
 * service, and attaches a continuation built by the nested Callback factory. That continuation
 * runs the caller's onSuccess only when the task ended without fault or cancellation and its
 * result reports success. In every other case the caller hears nothing. Taxonomy values are
 * rebuilt as the service's own taxonomy type from their five fields. LogMessage also reads the
 * current session from the service client to fill its zid list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.Tasks;
using Wellezo.Metrics.Analytics.ExternalFacades;
using WellezoServices = Wellezo.Dravalin.Services;

//A wrapper for DRAVALIN TrackService which implements Wellezo.Metrics.Analytics.Services.ITrackService
//Preserves the old calling pattern with callback as opposed to the event based AnalyticsService.

public class FvteTrackServiceWrapper : TrackServiceBase
{
    /// <summary>
    /// Read only by LogMessage, for the current session's zid.
    /// </summary>
    private WellezoServices.Common.IServiceClient mDravalinServiceClient;
    private WellezoServices.Track.ITrackService mDravalinTrackService;

    public FvteTrackServiceWrapper(WellezoServices.Common.IServiceClient serviceClient, WellezoServices.Track.ITrackService dravalinTrackService)
    {
        mDravalinServiceClient = serviceClient;
        mDravalinTrackService = dravalinTrackService;
    }
    /// <summary>
    /// Null stays null, so a call without a taxonomy still goes through. Otherwise the five levels
    /// are passed in order from Kingdom to Genus.
    /// </summary>
    private static WellezoServices.Track.Taxonomy ConvertToDravalin(Taxonomy taxonomy)
    {
        if (taxonomy == null)
        {
            return null;
        }
        WellezoServices.Track.Taxonomy dravalinTaxonomy = new WellezoServices.Track.Taxonomy(taxonomy.Kingdom, taxonomy.Phylum, taxonomy.Class, taxonomy.Family, taxonomy.Genus);
        return dravalinTaxonomy;
    }

    public override void LogCount(string counter, int value,
        Taxonomy taxonomy, string attribute, System.Action onSuccess)
    {
        //DRAVALIN takes a Task<DRAVALINCoreUtilityResult> callback while the old API took a simple Result callback
        // Auto gen a wrapper task action from result action
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogCount", counter, onSuccess);

        //Call DRAVALIN and pass it the taskCallback
        mDravalinTrackService.LogCount(counter, value, ConvertToDravalin(taxonomy), attribute).Callback(taskCallback);
    }

    public override void LogCount(string counter, int value,
        Taxonomy taxonomy, DateTime overrideFromTime, string attribute, System.Action onSuccess)
    {
        //DRAVALIN takes a Task<DRAVALINCoreUtilityResult> callback while the old API took a simple Result callback
        // Auto gen a wrapper task action from result action
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogCount", counter, onSuccess);

        //Call DRAVALIN and pass it the taskCallback
        mDravalinTrackService.LogCount(counter, value, ConvertToDravalin(taxonomy), attribute).Callback(taskCallback);
    }

    /// <summary>
    /// The string level is parsed here because the service takes an integer.
    /// </summary>
    public override void LogLevel(string level, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogLevel", level, onSuccess);
        int playerLevel;
        // A level that isn't a plain integer, such as "abc" or null, is sent as -1; "12" is sent
        // as 12.
        if (!int.TryParse(level, out playerLevel))
        {
            playerLevel = -1;
        }
        mDravalinTrackService.LogLevel(playerLevel).Callback(taskCallback);
    }

    public override void LogMessage(string channel, string status,
        DateTime? clientDeviceTs, Taxonomy taxonomy, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogMessage", channel, onSuccess);

        //DRAVALIN LogMessage api needs the snids and zids filled out. According to DS these are just used for snid/zid remapping which we don't do.
        //So we will just fill out the zids and leave the snids empty.
        WellezoServices.Common.Zid[] zidArray;
        // Checking Session first avoids reading Zid from a null session; with no session, the zid
        // list is sent with no entries.
        if (mDravalinServiceClient.Session != null)
        {
            zidArray = new WellezoServices.Common.Zid[] { mDravalinServiceClient.Session.Zid };
        }
        else
        {
            zidArray = new WellezoServices.Common.Zid[0];
        }

        WellezoServices.Track.ITrackService service = mDravalinTrackService;
        WellezoServices.Common.Zid[] zids = zidArray;

        string messageType = channel;
        DateTime? alternativeTime = clientDeviceTs;
        WellezoServices.Track.Taxonomy serviceTaxonomy = ConvertToDravalin(taxonomy);

        // Only the zid list, message type, client-device time and taxonomy are filled in; every
        // other slot is passed as null.
        service.LogMessage(zids, messageType, null, null, null, null, null, null, alternativeTime, null, serviceTaxonomy)
            .Callback(taskCallback);
    }

    public override void LogMessageClick(string channel, string clickType, Taxonomy taxonomy,
        System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogMessageClick", channel, onSuccess);

        WellezoServices.Track.ITrackService service = mDravalinTrackService;

        string messageType = channel;
        WellezoServices.Track.Taxonomy serviceTaxonomy = ConvertToDravalin(taxonomy);

        // Unlike LogMessage, no zid list is sent here. Besides the message type, only clickType
        // and the taxonomy are filled in.
        service.LogMessageClick(null, messageType, null, null, null, null, null, clickType, null, null, serviceTaxonomy)
            .Callback(taskCallback);
    }

    public override void LogMessageClickSendKey(string sendKey, string clickType, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogMessageClickSendKey", string.Empty, onSuccess);
        mDravalinTrackService.LogMessageClickSendKey(sendKey, clickType).Callback(taskCallback);
    }

    public override void LogInstall(string channel, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogInstall", channel, onSuccess);
        mDravalinTrackService.LogInstall(channel).Callback(taskCallback);
    }
    public override void LogLanguage(string language, bool isChanged, Taxonomy taxonomy, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogLanguage", language, onSuccess);
        // The two nulls are passed as they stand; only the language, taxonomy and isChanged flag
        // carry values.
        mDravalinTrackService.LogLanguage(language, null, null, ConvertToDravalin(taxonomy), isChanged).Callback(taskCallback);
    }

    public override void LogVisit(string channel, bool isActive, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogVisit", channel, onSuccess);
        // The channel is passed by name as startChannel, after the isActive flag.
        mDravalinTrackService.LogVisit(isActive, startChannel: channel).Callback(taskCallback);
    }

    public override void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime,
        Taxonomy taxonomy, string attribute, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogSession", string.Empty, onSuccess);
        mDravalinTrackService.LogSession(startSession, endSession, activeTime, ConvertToDravalin(taxonomy), attribute).Callback(taskCallback);
    }

    public override void LogAssociate(string attribute, string value, Taxonomy taxonomy, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogAssociate", "attribute", onSuccess);
        mDravalinTrackService.LogAssociate(attribute, value, ConvertToDravalin(taxonomy)).Callback(taskCallback);
    }

    public override void LogEconomy(double amount1, string currency1,
        string currencyFlow, double totalAmount, double amount2, double amount3, Taxonomy taxonomy, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogEconomy", currency1, onSuccess);
        // The double amounts are cast to int, which truncates toward zero, so 2.9 is sent as 2 and
        // -2.9 as -2. The total goes in the last slot.
        mDravalinTrackService.LogEconomy(
                (int)amount1, currency1, ConvertToDravalin(taxonomy), null,
                null, null, currencyFlow, (int)amount2, (int)amount3, null, (int)totalAmount
                ).Callback(taskCallback);
    }

    public override void LogPayment(string transactionId,
        string currency1, double amount1, string currency2, double amount2, System.Action onSuccess)
    {
        System.Action<Task<Wellezo.Core.Util.Result>> taskCallback = Callback.GetAction("LogPayment", transactionId, onSuccess);

        // The provider is fixed to Android here, whatever platform is running.
        WellezoServices.Track.Provider provider = WellezoServices.Track.Provider.Android;
        string customIPAddress = null;
        string transactionStatus = null;

        // Both amounts are truncated to int in the same way as in LogEconomy.
        mDravalinTrackService.LogPayment((int)amount1, currency1, provider, null, null, customIPAddress, transactionStatus, (int)amount2)
            .Callback(taskCallback);
    }

    //Nested class which handles Task Continuation and calls the SIS callback when the track call is complete
    private class Callback
    {
        private string mActionName;
        private string mParameter; //Counter Name, Channel etc
        private System.Action mOnSuccess;

        //Private because the static method is the factory which returns an Action to be passed in
        private Callback(string actionName, string parameter, System.Action onSuccess)
        {
            mActionName = actionName;
            mParameter = parameter;
            mOnSuccess = onSuccess;
        }

        /// <summary>
        /// Each call builds a fresh Callback, so every track call carries its own onSuccess in the
        /// returned delegate and no state is shared between calls.
        /// </summary>
        public static System.Action<Task<Wellezo.Core.Util.Result>> GetAction(
            string actionName, string parameter, System.Action onSuccess)
        {
            Callback callback = new Callback(actionName, parameter, onSuccess);
            return new Action<System.Threading.Tasks.Task<Wellezo.Core.Util.Result>>(callback.OnCallback);
        }

        public void OnCallback(System.Threading.Tasks.Task<Wellezo.Core.Util.Result> task)
        {
            // Reading Result on a faulted task would rethrow its exception, and a cancelled task
            // has no result, so both cases return before touching it.
            if (task.IsFaulted || task.IsCanceled)
            {
                return;
            }

            // A task that completed but whose result is not successful also skips onSuccess. There
            // is no failure path back to callers.
            if (task.Result.IsSuccessful && mOnSuccess != null)
            {
                mOnSuccess();
            }
        }
    }
}
