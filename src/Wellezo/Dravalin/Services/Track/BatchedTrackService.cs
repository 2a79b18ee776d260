/*
 * Buffers analytics track calls into two batches by priority and sends them through a wrapped
 * track service, rather than sending each call as it is logged. Each Log method builds a call with
 * the wrapped service's factory and passes it through a queued-calls flood check. It then hands
 * the call to one of two batchers, chosen by the high-priority predicate, gives it to that
 * batcher's storage, and returns an already completed success task. When a batcher flushes,
 * HandleOnBeforeBatch applies the batch-count and sent-call flood limits by canceling calls.
 * SendTrackBatch then sends the batch with LogMulti, bracketed by BeginBatch and EndBatch on the
 * storage, and tells the batcher whether to retry. Calls reloaded from storage re-enter by the
 * same path, and drops from flood control, from the batchers and after disposal are reported
 * through OnCallDropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

using System.Threading.Tasks;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Implements the base tracking API by queueing calls instead of sending them. Only the
    /// send-key, deferred-track and analytics-flow methods call the wrapped service directly and
    /// return its own task.
    /// </summary>
    public class BatchedTrackService : BatchedTrackServiceBase
    {
        /// <summary>
        /// Wrapped service. Its factory builds the calls, its LogMulti sends each batch, and the
        /// non-logging methods delegate to it.
        /// </summary>
        private readonly TrackServiceBase trackService;

        /// <summary>
        /// Only its HasUserAuth flag is read, to hold batches back until a user is authenticated.
        /// </summary>
        private readonly IServiceClient serviceClient;

        /// <summary>
        /// Normal-priority calls are passed to this storage's Store when they are added. Each send
        /// of the normal batcher is bracketed by BeginBatch and EndBatch on it.
        /// </summary>
        private readonly IBatchedTrackStorage normalPriorityStorage;
        /// <summary>
        /// Plays the same role for the high-priority batcher. SendTrackBatch compares against this
        /// reference to report which priority a sent batch had.
        /// </summary>
        private readonly IBatchedTrackStorage highPriorityStorage;

        /// <summary>
        /// Each batcher is bound in the constructor to its own storage and settings. The shared
        /// handlers tell the two apart by comparing the sender to highPriorityBatcher.
        /// </summary>
        private readonly Batcher<ITrackCall> batcher;
        private readonly Batcher<ITrackCall> highPriorityBatcher;

        /// <summary>
        /// Checked before each send. While it reports offline, batches are retried without counting
        /// against the retry limit.
        /// </summary>
        private readonly INetStatus netStatus;

        /// <summary>
        /// Chooses the batcher and storage for a call. It is never null after construction. It is
        /// evaluated again whenever a drop event needs the priority flag, so it must give the same
        /// answer each time for the same call.
        /// </summary>
        private readonly Predicate<ITrackCall> checkHighPriority;

        /// <summary>
        /// Supplies the flood window length, the three flood maximums and each batcher's settings.
        /// </summary>
        private readonly BatchedTrackSettings batchedTrackSettings;

        /// <summary>
        /// Sliding windows of admitted counts, oldest first: batches sent, calls sent and calls
        /// queued. Each queue is paired with the count field of the same name below.
        /// </summary>
        private readonly Queue<FloodWindowItem> batchFloodWindow = new Queue<FloodWindowItem>();
        private readonly Queue<FloodWindowItem> callSentFloodWindow = new Queue<FloodWindowItem>();
        private readonly Queue<FloodWindowItem> callQueuedFloodWindow = new Queue<FloodWindowItem>();

        /// <summary>
        /// Built once by AutoComplete and returned by every single-call Log method, whether or not
        /// the call passed flood control.
        /// </summary>
        private readonly Task<Result> successTask;

        /// <summary>
        /// Each count equals the sum of Count over its queue's items. When a limit is hit, the
        /// count is capped at the max, so it never exceeds a positive max.
        /// </summary>
        private int batchFloodWindowCount;
        private int callSentFloodWindowCount;
        private int callQueuedFloodWindowCount;

        /// <summary>
        /// Set first in Dispose. HandleTrackCallsLoaded reads it to drop calls that were loaded
        /// after disposal.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Raised with each outgoing batch before the flood limits are applied, so subscribers may
        /// see calls that flood control then cancels.
        /// </summary>
        public override event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
        /// <summary>
        /// Raised for calls refused by queued-call flood control, calls the batchers drop, and
        /// loaded calls that arrive after disposal.
        /// </summary>
        public override event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
        /// <summary>
        /// Raised when the send did not fault, was not canceled and did not return a retryable
        /// result. The priority flag is read from the storage that was used.
        /// </summary>
        public override event EventHandler<TrackBatchEventArgs> OnAfterSent;
        /// <summary>
        /// Raised after a call reloaded from storage has been passed back through AddTrackCall.
        /// </summary>
        public override event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        /// <summary>
        /// Wires both batchers to SendTrackBatch with their storages and subscribes to the batcher
        /// and storage events. Only then does it call Init on both storages, so any load event
        /// raised from Init already has a handler.
        /// </summary>
        public BatchedTrackService(
            TrackServiceBase trackService,
            IServiceClient serviceClient,
            INetStatus netStatus,
            IHeartBeat heartBeat,
            BatchedTrackSettings batchedTrackSettings,
            IBatchedTrackStorage normalPriorityStorage,
            IBatchedTrackStorage highPriorityStorage,
            Predicate<ITrackCall> checkHighPriority)
        {
            this.netStatus = netStatus;
            this.trackService = trackService;
            this.serviceClient = serviceClient;
            this.normalPriorityStorage = normalPriorityStorage;
            this.highPriorityStorage = highPriorityStorage;

            // The lambda fixes which storage the batch is bracketed in. The batcher supplies the
            // calls and a callback that receives the retry decision.
            this.batcher = new Batcher<ITrackCall>(
                heartBeat,
                (trackCalls, callback) => this.SendTrackBatch(trackCalls, callback, this.normalPriorityStorage),
                batchedTrackSettings.NormalPrioritySettings
            );
            this.highPriorityBatcher = new Batcher<ITrackCall>(
                heartBeat,
                (trackCalls, callback) => this.SendTrackBatch(trackCalls, callback, this.highPriorityStorage),
                batchedTrackSettings.HighPrioritySettings
            );
            this.batchedTrackSettings = batchedTrackSettings;
            this.successTask = this.AutoComplete();

            // A null predicate becomes one that always returns false, which sends every call to
            // the normal-priority batcher and storage.
            if (checkHighPriority == null)
            {
                checkHighPriority = delegate (ITrackCall track) { return false; };
            }
            this.checkHighPriority = checkHighPriority;

            // Both batchers share the same handlers. Each handler takes the priority from the
            // sender.
            this.batcher.OnBeforeBatch += this.HandleOnBeforeBatch;
            this.batcher.OnJobDropped += this.HandleOnJobDropped;

            this.highPriorityBatcher.OnBeforeBatch += this.HandleOnBeforeBatch;
            this.highPriorityBatcher.OnJobDropped += this.HandleOnJobDropped;

            this.normalPriorityStorage.OnTrackCallsLoaded += this.HandleTrackCallsLoaded;
            this.highPriorityStorage.OnTrackCallsLoaded += this.HandleTrackCallsLoaded;

            this.normalPriorityStorage.Init();
            this.highPriorityStorage.Init();
        }

        /// <summary>
        /// Re-adds a call that a storage loaded, using the same flood check and priority routing as
        /// a newly logged call. The disposed checks cover a load event raised before Dispose but
        /// handled after it.
        /// </summary>
        private void HandleTrackCallsLoaded(object sender, TrackCallEventArgs e)
        {
            // Priority is computed first so that the matching storage's IsDisposed is checked and
            // the drop event carries the right flag.
            bool highPriority = this.checkHighPriority(e.TrackCall);
            // service was disposed after event was raised but before reached here
            if (this.disposed || (highPriority ? this.highPriorityStorage.IsDisposed : this.normalPriorityStorage.IsDisposed))
            {
                // drop call
                if (this.OnCallDropped != null)
                {
                    this.OnCallDropped(this, new TrackCallDroppedEventArgs(e.TrackCall, highPriority, TrackCallDroppedCause.ServiceDisposed, "Loaded a track call from disk, but when dispatched, service was disposed."));
                }
                return;
            }

            // add call
            this.AddTrackCall(e.TrackCall, store: true);

            // raise delegate
            if (this.OnTrackCallLoaded != null)
            {
                // Raised even when AddTrackCall dropped the call for flood control. In that case
                // subscribers get both OnCallDropped and this event.
                this.OnTrackCallLoaded(this, e);
            }
        }

        /// <summary>
        /// High priority is flushed first, then normal. Neither call waits for the other's send to
        /// finish here.
        /// </summary>
        public override void SendImmediately()
        {
            this.highPriorityBatcher.SendBatchImmediately();
            this.batcher.SendBatchImmediately();
        }

        /// <summary>
        /// Returns the wrapped service's factory, which callers can use to build calls for
        /// LogMulti.
        /// </summary>
        public override ITrackCallFactory GetTrackCallFactory()
        {
            return this.trackService.GetTrackCallFactory();
        }

        /// <summary>
        /// Every single-call Log method follows this pattern: build the call with the factory,
        /// queue it through AddTrackCall and return the shared success task. That task completes at
        /// once and never reflects flood drops or send failures. Drops arrive through
        /// OnCallDropped, and failed sends are retried by the batcher.
        /// </summary>
        public override Task<Result> LogCount(
            string counter,
            int? value,
            Taxonomy taxonomy,
            string attribute,
            bool? sampleByUser,
            double? sampleRate,
            DateTime? overrideFromTime)
        {
            var track = this.trackService.GetTrackCallFactory()
                .CreateCountTrack(counter, value, taxonomy, attribute, sampleByUser, sampleRate, overrideFromTime);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// Queues each call in input order and reports true for each one, even for calls that
        /// queued-call flood control drops. An empty sequence gives an empty result list. Unlike
        /// the single-call methods, a new completed task is built for every invocation.
        /// </summary>
        public override Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls)
        {
            // Capacity starts at zero and grows as calls are added.
            List<bool> successList = new List<bool>(0);
            foreach (ITrackCall t in trackCalls)
            {
                this.AddTrackCall(t);
                successList.Add(true);
            }

            return Task.FromResult(new TrackMultiResult(successList));
        }

        /// <summary>
        /// Count calls take the same queued path as any other call, with no separate handling.
        /// </summary>
        public override Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> trackCalls)
        {
            return this.LogMulti(trackCalls);
        }

        /// <summary>
        /// The arrays go straight to the factory. This class reads neither of them.
        /// </summary>
        public override Task<Result> LogCountDetail(
            string[] stringValues,
            int[] numberValues,
            bool? sampleByUser,
            double? sampleRate)
        {
            var track = this.trackService.GetTrackCallFactory()
                .CreateCountDetailTrack(stringValues, numberValues, sampleByUser, sampleRate);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// This class does no sampling itself. sampleByUser and sampleRate are only passed to the
        /// factory.
        /// </summary>
        public override Task<Result> LogPerf(PerfMetric metric, int? value, Taxonomy taxonomy, bool? sampleByUser, double? sampleRate)
        {
            var track = this.trackService.GetTrackCallFactory().CreatePerfTrack(metric, value, taxonomy, sampleByUser, sampleRate);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// Queued like the other calls. isChanged is passed through unchanged.
        /// </summary>
        public override Task<Result> LogLanguage(string language, int? value1, int? value2, Taxonomy taxonomy, bool? isChanged)
        {
            var track = this.trackService.GetTrackCallFactory().CreateLanguageTrack(language, value1, value2, taxonomy, isChanged);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// Builds one call per invocation, whatever numFriends is.
        /// </summary>
        public override Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, string experimentName)
        {
            var track = this.trackService.GetTrackCallFactory().CreateNumFriendsTrack(metric, numFriends, experimentName);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// All twenty-one arguments go to the factory in their declared order and are queued as one
        /// call. That call is passed to the matching storage's Store like any other.
        /// </summary>
        public override Task<Result> LogDemographic(
            int age,
            string firstName,
            string lastName,
            string userName,
            Gender gender,
            string email,
            string locale,
            string timezone,
            int? ageMax,
            int? ageMin,
            DateTime? birthdate,
            string city,
            string state,
            string country,
            string zip,
            string ip,
            string ipCountry,
            string phone,
            string pictureUrl,
            bool? emailStatus,
            string education)
        {
            var track = this.trackService.GetTrackCallFactory().CreateDemographicTrack(age,
                                                                                      firstName,
                                                                                      lastName,
                                                                                      userName,
                                                                                      gender,
                                                                                      email,
                                                                                      locale,
                                                                                      timezone,
                                                                                      ageMax,
                                                                                      ageMin,
                                                                                      birthdate,
                                                                                      city,
                                                                                      state,
                                                                                      country,
                                                                                      zip,
                                                                                      ip,
                                                                                      ipCountry,
                                                                                      phone,
                                                                                      pictureUrl,
                                                                                      emailStatus,
                                                                                      education);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// The connected ids are nullable and are passed on unchanged, null included.
        /// </summary>
        public override Task<Result> LogAuth(string authFlow, DateTime? authTime, string ip, bool? ssoStatus, Snuid? connectedSnUid,
            Snid? connectedSnid, Zid? connectedZid, string sessionId)
        {
            var track = this.trackService.GetTrackCallFactory().CreateAuthTrack(authFlow, authTime, ip, ssoStatus, connectedSnUid,
                connectedSnid, connectedZid, sessionId);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// <see cref="TrackServiceBase.LogVisit"/>
        /// </summary>
        public override Task<Result> LogVisit(
            bool? isActive,
            Taxonomy taxonomy,
            string channel,
            Zid? fromZid,
            Snid? fromSnid,
            DateTime? fromTs,
            int? externalSendId)
        {
            // Arguments reach the factory in the same order they are declared.
            var track = this.trackService.GetTrackCallFactory().CreateVisitTrack(
                isActive, taxonomy, channel, fromZid, fromSnid, fromTs, externalSendId);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogSession(
            DateTime startTs,
            DateTime endTs,
            DateTime? activeTime,
            Taxonomy taxonomy,
            string attribute1)
        {
            // startTs and endTs are not compared here. Any check on them belongs to the factory.
            var track = this.trackService.GetTrackCallFactory().CreateSessionTrack(startTs, endTs, activeTime, taxonomy, attribute1);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// A four-argument call binds here, not to the overload below, because C# prefers the
        /// candidate that needs no default arguments.
        /// </summary>
        public override Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, int? externalSendId)
        {
            var track = this.trackService.GetTrackCallFactory().CreateInstallTrack(channel, sendKey, taxonomy, externalSendId);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// Builds the call with GetTrackCallFactoryBase, whose CreateInstallTrack also takes
        /// overrideFromTime. The call is then queued like any other.
        /// </summary>
        public override Task<Result> LogInstall(string channel, string sendKey, Taxonomy taxonomy, int? externalSendId, DateTime? overrideFromTime = null)
        {
            var track = this.trackService.GetTrackCallFactoryBase()
                .CreateInstallTrack(channel, sendKey, taxonomy, externalSendId, overrideFromTime);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogInstallSendKey(string sendKey, int? externalSendId)
        {
            // Queued as a normal call. Only checkHighPriority decides whether it goes high
            // priority.
            var track = this.trackService.GetTrackCallFactory().CreateInstallSendKeyTrack(sendKey, externalSendId);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogPreInstall(Taxonomy taxonomy)
        {
            // Uses only the taxonomy. The call is still subject to the queued-call flood limit.
            var track = this.trackService.GetTrackCallFactory().CreatePreInstallTrack(taxonomy);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId)
        {
            var track = this.trackService.GetTrackCallFactory().CreatePreinstallSendkeyTrack(sendKey, externalSendId);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogUninstall()
        {
            // Takes no arguments. It still adds one call to the queued-call flood window.
            var track = this.trackService.GetTrackCallFactory().CreateUninstallTrack();
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4)
        {
            // All six arguments, including the nullable long values, are passed to the factory
            // unchanged.
            var track = this.trackService.GetTrackCallFactory().CreateAssociateTrack(attribute, value1, taxonomy, value2, value3, value4);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid)
        {
            // Both prior ids are required values here, unlike the nullable ids of other methods.
            var track = this.trackService.GetTrackCallFactory().CreateSocialNetworkTransitionTrack(priorSnid, priorZid);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogMilestone(string milestone, string value)
        {
            // Queued as one call with the milestone name and its value.
            var track = this.trackService.GetTrackCallFactory().CreateMilestoneTrack(milestone, value);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// <see cref="TrackServiceBase"/>
        /// </summary>
        public override Task<Result> LogLevel(int level)
        {
            // The level is passed as is. No range is checked here.
            var track = this.trackService.GetTrackCallFactory().CreateLevelTrack(level);
            this.AddTrackCall(track);
            return this.successTask;
        }

        /// <summary>
        /// Returns the wrapped service's task directly. Nothing is queued, stored or flood-checked.
        /// </summary>
        public override Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy, int? externalSendId, ClientId? fromClientId, ClientId? toClientId, int? toGameId, Snid? toSnid, Zid? toZid)
        {
            return this.trackService.BuildSendKey(channel, taxonomy, externalSendId, fromClientId, toClientId, toGameId, toSnid, toZid);
        }

        /// <summary>
        /// Same direct delegation as BuildSendKey, with every override passed through in its
        /// declared order.
        /// </summary>
        public override Task<SendKeyResult> RebuildSendKey(string sendKeyOld, string overrideChannel, Taxonomy overrideTaxonomy, int? overrideExternalSendId, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5   , bool? setNewSendTime, ClientId? overrideFromClientId, ClientId? overrideToClientId, int? overrideToGameId, Snid? overrideToSnid, Zid? overrideToZid)
        {
            return trackService.RebuildSendKey(sendKeyOld, overrideChannel, overrideTaxonomy, overrideExternalSendId, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, setNewSendTime, overrideFromClientId, overrideToClientId, overrideToGameId, overrideToSnid, overrideToZid);
        }

        public override Task<Result> LogMessageSendKey(string sendKey, string status, Zid[] toZidList)
        {
            // Unlike BuildSendKey, logging a send key is queued and batched.
            var track = this.trackService.GetTrackCallFactory().CreateMessageSendKeyTrack(sendKey, status, toZidList);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogMessage(Zid[] toZidList, string channel, string sendKey,
            string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5,
            DateTime? overrideFromTime, int? overrideExternalSendId, Taxonomy overrideTaxonomy,
            ClientId? overrideToClientId, int? overrideToGameId, Snid? overrideToSnid, string status)
        {
            // The fifteen arguments reach the factory in their declared order.
            var track = this.trackService.GetTrackCallFactory().CreateMessageTrack(
                toZidList,
                channel,
                sendKey,
                overrideKey1,
                overrideKey2,
                overrideKey3,
                overrideKey4,
                overrideKey5,
                overrideFromTime,
                overrideExternalSendId,
                overrideTaxonomy,
                overrideToClientId,
                overrideToGameId,
                overrideToSnid,
                status);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogMessageClickSendKey(string sendKey, string clickType1, string clickType2, string clickType3, Snid? sendPrimarySnid, Zid? sendPrimaryZid)
        {
            // Queued like other calls. The two send-primary ids may be null.
            var track = this.trackService.GetTrackCallFactory().CreateMessageClickSendKeyTrack(sendKey, clickType1, clickType2, clickType3, sendPrimarySnid, sendPrimaryZid);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogMessageClick(string sendKey, string overrideChannel, string overrideKey1, string overrideKey2, string overrideKey3, string overrideKey4, string overrideKey5, string clickType1, string clickType2, string clickType3, Taxonomy overrideTaxonomy, int? overrideExternalSendId, Snid? overrideFromSnid, Zid? overrideFromZid, Snid? sendPrimarySnid, Zid? sendPrimaryZid)
        {
            // Arguments reach the factory in their declared order, with the overrides first and
            // the send-primary ids last.
            var track = this.trackService.GetTrackCallFactory().CreateMessageClickTrack(
                sendKey,
                overrideChannel,
                overrideKey1,
                overrideKey2,
                overrideKey3,
                overrideKey4,
                overrideKey5,
                clickType1,
                clickType2,
                clickType3,
                overrideTaxonomy,
                overrideExternalSendId,
                overrideFromSnid,
                overrideFromZid,
                sendPrimarySnid,
                sendPrimaryZid);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogSocial(
            string action,
            Zid[] targetZidList,
            Taxonomy taxonomy,
            string actionObject,
            int? amount,
            string attribute1,
            bool? sampleByUser,
            double? sampleRate,
            ClientId? targetClientId,
            int? targetGameId,
            Snid? targetSnid)
        {
            // sampleByUser and sampleRate are only passed to the factory. No sampling happens in
            // this class.
            var track = this.trackService.GetTrackCallFactory().CreateSocialTrack(action, targetZidList, taxonomy, actionObject, amount, attribute1, sampleByUser, sampleRate, targetClientId, targetGameId, targetSnid);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3, string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4, double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate, string itemCode, string imageUrl)
        {
            // The purchase is built as one call with all twenty-two arguments, in declared order.
            var track = this.trackService.GetTrackCallFactory().CreateGoodsPurchaseTrack(goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, itemCode, imageUrl);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy, double? amount1, double? totalAmount, string currency1, string currency2, string currency3, string currency4, string currencyFlow, double? value1, double? value2, double? value3, double? value4, double? paidAmount, double? paidBalance, double? freeAmount, double? freeBalance, double? sampleRate, string useType)
        {
            // Mirrors LogGoodsPurchase, with useType in place of itemCode and imageUrl.
            var track = this.trackService.GetTrackCallFactory().CreateGoodsUseTrack(goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, useType);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogEconomy(int amount1, string currency1, Taxonomy taxonomy, string currency2, string currency3, string currency4, string currencyFlow, int? amount2, int? amount3, int? amount4, int? totalAmount)
        {
            // The int overload uses GetTrackCallFactory. The double overload below uses
            // GetTrackCallFactoryBase.
            var track = this.trackService.GetTrackCallFactory().CreateEconomyTrack(amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2, amount3, amount4, totalAmount);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogEconomy(double amount1, string currency1, Taxonomy taxonomy, string currency2, string currency3, string currency4, string currencyFlow, double? amount2, double? amount3, double? amount4, double? totalAmount)
        {
            // Amounts stay doubles all the way to GetTrackCallFactoryBase's CreateEconomyTrack.
            var track = this.trackService.GetTrackCallFactoryBase().CreateEconomyTrack(amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2, amount3, amount4, totalAmount);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogPayment(int amount1, string currency1, Provider provider, string transId, string status, string kingdom, string phylum, int? amount2)
        {
            // Queued and batched like any other call. The returned success task does not mean the
            // payment was sent.
            var track = this.trackService.GetTrackCallFactory().CreatePaymentTrack(amount1, currency1, provider, transId, status, kingdom, phylum, amount2);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<Result> LogUserAgent(string userAgent, string browser, string version, string os, string locale)
        {
            // Queued as one call with the five user-agent strings.
            var track = this.trackService.GetTrackCallFactory().CreateUserAgentTrack(userAgent, browser, version, os, locale);
            this.AddTrackCall(track);
            return this.successTask;
        }

        public override Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency)
        {
            // Deferred tracking goes straight to the wrapped service and bypasses both batchers.
            return this.trackService.InitDeferredTrack(batchUpdateFrequency, batchFlushFrequency);
        }

        public override Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls)
        {
            // The calls go to the wrapped service as is. They are not added to either batcher or
            // storage, and flood control does not count them.
            return this.trackService.SetDeferredTrack(batchKey, trackCalls);
        }

        public override Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId)
        {
            // Direct delegation that returns the wrapped service's task.
            return this.trackService.GetAnalyticsFlow(appId);
        }

        public override Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId)
        {
            // Same direct delegation as GetAnalyticsFlow.
            return this.trackService.GetSandboxAndAnalyticsFlow(appId);
        }

        /// <summary>
        /// Checks flood control.
        /// </summary>
        /// <returns><c>0</c> when maximum is not reached, otherwise represents how many over it is</returns>
        private int CheckFloodControl(int count, Queue<FloodWindowItem> floodWindow, ref int floodWindowCount, int max)
        {
            // check if we have flood control
            if (this.batchedTrackSettings.FloodTimeInMilliseconds <= 0)
            {
                // A FloodTimeInMilliseconds of zero or less turns flood control off for every
                // window. Nothing is recorded and every count is admitted.
                return 0;
            }

            // check max
            if (max > 0)
            {
                // remove old flood items
                this.RemoveOldFloodItems(floodWindow, ref floodWindowCount);

                // check if we have flood control to do
                if (floodWindowCount + count > max)
                {
                    // add how much more can go in
                    if (floodWindowCount < max)
                    {
                        // Records only the part that still fits. Example: with max 10, a window
                        // count of 8 and a count of 5, an item of 2 is enqueued, the method
                        // returns 3 and the window count becomes 10. If the window is already
                        // full, nothing is enqueued and the whole count is returned.
                        floodWindow.Enqueue(new FloodWindowItem(max - floodWindowCount, DateTime.UtcNow));
                    }

                    // add to our count
                    int ret = floodWindowCount + count - max;
                    // Capping at max keeps the count equal to the sum of the queued items, because
                    // only the part that fit was enqueued.
                    floodWindowCount = max;

                    // return the amount we're over
                    return ret;
                }
            }

            // enqueue items
            floodWindow.Enqueue(new FloodWindowItem(count, DateTime.UtcNow));
            // Reached when the count fits, or when max is zero or less, which means no limit. The
            // full count is recorded and 0 is returned.
            floodWindowCount += count;

            // no flood control
            return 0;
        }

        /// <summary>
        /// Removes expired items from the front of the window and subtracts their counts. Items are
        /// enqueued in the order they are recorded, so the scan stops at the first item still
        /// inside the window.
        /// </summary>
        private void RemoveOldFloodItems(Queue<FloodWindowItem> floodWindow, ref int floodWindowCount)
        {
            // remove the old stuff we don't need anymore
            int floodWindowItemsToRemove = 0;
            // The cutoff is now minus the window length. Example: with FloodTimeInMilliseconds of
            // 60000, any item recorded more than one minute ago is expired.
            DateTime floodWindowSinceTime = DateTime.UtcNow - TimeSpan.FromMilliseconds(this.batchedTrackSettings.FloodTimeInMilliseconds);
            foreach (FloodWindowItem item in floodWindow)
            {
                if (item.Timestamp < floodWindowSinceTime)
                {
                    floodWindowItemsToRemove++;
                    floodWindowCount -= item.Count;
                }
                else
                {
                    break;
                }
            }

            // remove all items from dequeue
            for (int i = 0; i < floodWindowItemsToRemove; i++)
            {
                // Removal waits until after the scan because a Queue cannot be changed while
                // foreach enumerates it. Dequeuing the counted number removes exactly the expired
                // prefix.
                floodWindow.Dequeue();
            }
        }

        /// <summary>
        /// Adds the track call.
        /// </summary>
        /// <param name="call">Call.</param>
        /// <param name="store">See <see cref="IBatchedTrackStorage"/> and <see cref="ITrackCall"/> for more information on this parameter</param>
        private void AddTrackCall(ITrackCall call, bool store = true)
        {
            // check if we have flood control
            if (CheckFloodControl(1, callQueuedFloodWindow, ref callQueuedFloodWindowCount, batchedTrackSettings.MaxCallsQueuedBeforeFlood) == 0)
            {
                // add track call to batcher
                if (this.checkHighPriority(call))
                {
                    // Reached only when the queued-calls window admits this one call. Both
                    // priorities share that window and its MaxCallsQueuedBeforeFlood limit, and a
                    // refused call reaches neither batcher nor storage.
                    highPriorityBatcher.Add(call);

                    // store
                    if (store)
                    {
                        // The storage that receives the call always matches the batcher it was
                        // added to. Calls added with store false skip this step.
                        this.highPriorityStorage.Store(call);
                    }
                }
                else
                {
                    // Normal priority covers every call the predicate does not mark, including
                    // every call when no predicate was given.
                    this.batcher.Add(call);

                    // store
                    if (store)
                    {
                        this.normalPriorityStorage.Store(call);
                    }
                }
            }
            else if (this.OnCallDropped != null)
            {
                // flood control
                this.OnCallDropped(this, new TrackCallDroppedEventArgs(call, checkHighPriority(call), TrackCallDroppedCause.CallsQueuedMaxFloodControl, null));
            }
        }

        /// <summary>
        /// Send callback for both batchers. Through the callback it reports UncountedRetry while
        /// offline or without user auth, CountedRetry for a faulted, canceled or retryable result,
        /// and None otherwise.
        /// </summary>
        private void SendTrackBatch(IEnumerable<ITrackCall> trackCalls, Action<BatchRetryType> callback, IBatchedTrackStorage trackStorage)
        {
            // check netstatus
            // check auth
            if (!this.netStatus.IsOnline || !this.serviceClient.HasUserAuth)
            {
                // uncounted retry
                callback(BatchRetryType.UncountedRetry);
                // Returning before BeginBatch leaves the storage with no open batch to end.
                return;
            }

            // The id ties this send to its storage batch. EndBatch receives it when the send
            // finishes, whatever the outcome.
            int batchId = trackStorage.BeginBatch();
            this.trackService.LogMulti(trackCalls).Callback(task =>
            {
                // EndBatch is called before the result is examined, so the batch is closed for
                // success and failure alike.
                trackStorage.EndBatch(batchId);

                // check that the batch went through
                if (task.IsFaulted // task error
                    || task.IsCanceled // task error
                    || IsRetryableResult(task.Result))
                {
                    // The faulted and canceled checks come first so that task.Result is read only
                    // from a task that completed, because reading Result of a faulted or canceled
                    // task throws.
                    callback(BatchRetryType.CountedRetry);
                }
                else
                {
                    // success
                    callback(BatchRetryType.None);

                    // event
                    if (this.OnAfterSent != null)
                    {
                        // The priority flag comes from the storage the batch was bracketed in. A
                        // result that failed but is not retryable also reaches this branch, so it
                        // is reported as sent and not retried.
                        this.OnAfterSent(this, new TrackBatchEventArgs(trackCalls, trackStorage == highPriorityStorage));
                    }
                }
            });
        }

        /// <summary>
        /// Builds the shared task once. PreventUncheckedError is called on a success Result, which
        /// is then wrapped in an already completed task, so every single-call Log method hands back
        /// the same Result instance.
        /// </summary>
        private Task<Result> AutoComplete()
        {
            var res = Result.Success();
            res.PreventUncheckedError();
            return Task.FromResult(res);
        }

        /// <summary>
        /// Check TrackService result to see if batch should be retried
        /// </summary>
        /// <returns><c>true</c>, if batch is retryable, <c>false</c> otherwise.</returns>
        /// <param name="result">Result.</param>
        private bool IsRetryableResult(TrackMultiResult result)
        {
            // A successful result is never retried.
            if (result.IsSuccessful)
            {
                return false;
            }
            // A failure is retried only when the result itself says it is retryable.
            return result.IsRetryable;
        }

        /// <summary>
        /// Runs for each batch that either batcher is about to send. It enforces two limits within
        /// the flood window, batches sent and calls sent, by marking calls canceled.
        /// </summary>
        private void HandleOnBeforeBatch(object sender, JobBatchEventArgs<ITrackCall> eventArgs)
        {
            // call pre-batch event
            if (this.OnBeforeSend != null)
            {
                // Subscribers run before the flood checks, so calls they mark canceled are not
                // counted toward the sent-calls limit.
                this.OnBeforeSend(this, new CancelableTrackBatchEventArgs(eventArgs.Jobs, sender == this.highPriorityBatcher));
            }

            // check flood control on number of batches
            if (CheckFloodControl(1, batchFloodWindow, ref batchFloodWindowCount, this.batchedTrackSettings.MaxBatchesSentBeforeFlood) > 0)
            {
                // flood control over this batch, cancelling all call
                foreach (var call in eventArgs.Jobs)
                {
                    // The whole batch is over the batch limit. Calls already canceled keep their
                    // own reason, and the sent-calls window is not touched for this batch.
                    if (!call.IsCanceled)
                    {
                        call.IsCanceled = true;
                        // This string must equal the case in HandleOnJobDropped, or the drop is
                        // reported as a plain cancel with this text.
                        call.CancelReason = "BatchesSentMaxFloodControl";
                    }
                }
            }
            else
            {
                // count how many track calls we're sending
                int sendingTrackCalls = 0;
                // Only calls not yet canceled count toward the sent-calls window.
                foreach (var call in eventArgs.Jobs)
                {
                    if (!call.IsCanceled)
                    {
                        ++sendingTrackCalls;
                    }
                }

                // check flood control
                int floodControlTrackCalls = CheckFloodControl(sendingTrackCalls, callSentFloodWindow, ref callSentFloodWindowCount, this.batchedTrackSettings.MaxCallsSentBeforeFlood);
                // floodControlTrackCalls is how many calls are over the limit. The first calls
                // that fit are sent and the rest are canceled.
                if (floodControlTrackCalls > 0)
                {
                    // cancel all track calls over max
                    int skip = sendingTrackCalls - floodControlTrackCalls;
                    // Example: with 6 uncanceled calls and 2 over the limit, skip is 4, so the
                    // first four uncanceled calls stay and the fifth and sixth are canceled. Calls
                    // that were already canceled are passed over without changing skip.
                    foreach (var call in eventArgs.Jobs)
                    {
                        // check if call not already canceled
                        if (!call.IsCanceled)
                        {
                            // check if we need to skip it
                            if (skip == 0)
                            {
                                // call flood control
                                call.IsCanceled = true;
                                // This string must equal the case in HandleOnJobDropped to be
                                // reported as the sent-calls flood cause.
                                call.CancelReason = "CallsSentMaxFloodControl";
                                --floodControlTrackCalls;
                            }
                            else
                            {
                                --skip;
                            }
                        }
                        // Stops once every over-limit call has been canceled, leaving any later
                        // calls untouched.
                        if (floodControlTrackCalls == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the batcher's drop cause to a TrackCallDroppedCause and forwards it through
        /// OnCallDropped, taking the priority from the batcher that raised it. Nothing is mapped
        /// when there are no subscribers.
        /// </summary>
        private void HandleOnJobDropped(object sender, JobDroppedEventArgs<ITrackCall> eventArgs)
        {
            if (this.OnCallDropped != null)
            {
                TrackCallDroppedCause cause;
                string strCause = null;
                switch (eventArgs.Cause)
                {
                    case JobDroppedCause.Canceled:
                        // Cancel reasons set by HandleOnBeforeBatch become their own flood causes
                        // with no message. Any other reason is passed on as the message of a plain
                        // cancel.
                        switch (eventArgs.CancelReason)
                        {
                            case "CallsSentMaxFloodControl":
                                cause = TrackCallDroppedCause.CallsSentMaxFloodControl;
                                break;
                            case "BatchesSentMaxFloodControl":
                                cause = TrackCallDroppedCause.BatchesSentMaxFloodControl;
                                break;
                            default:
                                cause = TrackCallDroppedCause.Canceled;
                                strCause = eventArgs.CancelReason;
                                break;
                        }
                        break;
                    case JobDroppedCause.MaxRetriesReached:
                        cause = TrackCallDroppedCause.MaxRetriesReached;
                        break;
                    case JobDroppedCause.QueueSizeExceeded:
                        cause = TrackCallDroppedCause.QueueSizeExceeded;
                        break;
                    default:
                        // Causes without a mapping are reported as a cancel with the message
                        // "unknown".
                        cause = TrackCallDroppedCause.Canceled;
                        strCause = "unknown";
                        break;
                }
                this.OnCallDropped(this, new TrackCallDroppedEventArgs(eventArgs.Job, sender == highPriorityBatcher, cause, strCause));
            }
        }

        /// <summary>
        /// Sets the flag before disposing anything, so loaded-call events handled during or after
        /// disposal are dropped instead of re-added. The batchers are disposed before their
        /// storages.
        /// </summary>
        public override void Dispose()
        {
            this.disposed = true;
            this.batcher.Dispose();
            this.highPriorityBatcher.Dispose();
            this.normalPriorityStorage.Dispose();
            this.highPriorityStorage.Dispose();
        }

        /// <summary>
        /// One recorded admission in a flood window: how many units (calls or batches) were
        /// admitted, and when, in UTC.
        /// </summary>
        private struct FloodWindowItem
        {
            /// <summary>
            /// The : this() chain zero-initializes the struct so the auto-property setters can be
            /// used in the constructor.
            /// </summary>
            public FloodWindowItem(int count, DateTime timestamp) : this()
            {
                this.Count = count;
                this.Timestamp = timestamp;
            }

            public int Count { get; private set; }
            public DateTime Timestamp { get; private set; }
        }
    }
}
