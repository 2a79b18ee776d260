/*
 * Collects durations of named events and success, failure and missing outcomes of named code
 * flows, each keyed by the game phase and user data current when it began, and sends the
 * aggregates through a log service facade when one is set or a track service facade otherwise.
 * Begin calls store a start snapshot under a rising id, and End calls remove it, fold the result
 * into per-key aggregates and raise a hook. Durations land in logarithmic buckets, from which
 * average, percentiles and maximum are estimated at send time. Each add checks a throttle window
 * that grows after every send, and InternalHeartBeat drops begun events and marks begun flows
 * missing once they are older than set spans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Wellezo.Metrics.Analytics.ExternalFacades;

namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// All state is per instance except the default stopwatch, which is static and shared by every
	/// instance that keeps the default clock.
	/// </summary>
	public class AnalyticsTelemetry : AnalyticsTelemetryBase
	{
		/// <summary>
		/// Snapshot taken at begin, so the duration is filed under the phase and user data active
		/// when the event started, not when it ended.
		/// </summary>
		private class InitialRecordedEvent
		{
			public readonly GamePhase Phase;

			public readonly string UserData;

			public readonly string EventName;

			public readonly string EventUserData;

			public readonly TimeSpan BeginTime;

			public InitialRecordedEvent(GamePhase phase, string userData, string eventName, string eventUserData, TimeSpan beginTime)
			{
				Phase = phase;
				// Null user data becomes empty so keys built from this snapshot can hash and
				// compare without null checks.
				UserData = (userData ?? string.Empty);
				EventName = eventName;
				EventUserData = (eventUserData ?? string.Empty);
				BeginTime = beginTime;
			}
		}

		/// <summary>
		/// Identity under which durations are aggregated; the sorted dictionary orders by
		/// CompareTo, so CompareTo and Equals must agree field by field.
		/// </summary>
		private struct RecordedEventKey : IComparable<RecordedEventKey>, IEquatable<RecordedEventKey>
		{
			public readonly GamePhase Phase;

			public readonly string UserData;

			public readonly string EventName;

			public readonly string EventUserData;

			public RecordedEventKey(GamePhase gamePhase, string userData, string eventName, string eventUserData)
			{
				Phase = gamePhase;
				UserData = (userData ?? string.Empty);
				EventName = eventName;
				EventUserData = (eventUserData ?? string.Empty);
			}

			public RecordedEventKey(InitialRecordedEvent recordedEvent)
			{
				Phase = recordedEvent.Phase;
				UserData = recordedEvent.UserData;
				EventName = recordedEvent.EventName;
				EventUserData = recordedEvent.EventUserData;
			}

			public override int GetHashCode()
			{
				// Within this class the key is only stored in a SortedDictionary, which orders by
				// CompareTo rather than by this hash.
				return Phase.GetHashCode() ^ UserData.GetHashCode() ^ EventName.GetHashCode() ^ EventUserData.GetHashCode();
			}

			public override bool Equals(object other)
			{
				if (other is RecordedEventKey)
				{
					RecordedEventKey recordedEventKey = (RecordedEventKey)other;
					if (Phase == recordedEventKey.Phase && UserData == recordedEventKey.UserData && EventName == recordedEventKey.EventName && EventUserData == recordedEventKey.EventUserData)
					{
						return true;
					}
				}
				return false;
			}

			public int CompareTo(RecordedEventKey other)
			{
				// Phase decides first; for example phases with values 3 and 1 give 2, so this key
				// sorts after the other.
				int phaseOrder = Phase - other.Phase;
				if (phaseOrder != 0)
				{
					return phaseOrder;
				}
				// String.CompareTo uses the current culture, so the order of entries, and with it
				// the send order, follows that culture.
				int userDataOrder = UserData.CompareTo(other.UserData);
				if (userDataOrder != 0)
				{
					return userDataOrder;
				}
				int eventNameOrder = EventName.CompareTo(other.EventName);
				if (eventNameOrder != 0)
				{
					return eventNameOrder;
				}
				return EventUserData.CompareTo(other.EventUserData);
			}

			public bool Equals(RecordedEventKey otherKey)
			{
				return Phase == otherKey.Phase && UserData == otherKey.UserData && EventName == otherKey.EventName && EventUserData == otherKey.EventUserData;
			}
		}

		/// <summary>
		/// Histogram for one key: Buckets holds how many samples fell in each index and
		/// TotalPerBucket their summed milliseconds, so total divided by count is the bucket mean
		/// used as a percentile estimate.
		/// </summary>
		private class RecordedEventSamples
		{
			/// <summary>
			/// Counts cap at 65535; AddRecordedEvent halves every bucket before one would pass that
			/// cap.
			/// </summary>
			public readonly ushort[] Buckets;

			public readonly float[] TotalPerBucket;

			/// <summary>
			/// Raw maximum in milliseconds, not clamped to MaxRecordedEventTime, so the reported
			/// p100 can exceed the range the buckets cover.
			/// </summary>
			public float MaxTime;

			public RecordedEventSamples(int bucketSize)
			{
				Buckets = new ushort[bucketSize];
				TotalPerBucket = new float[bucketSize];
				MaxTime = 0f;
			}
		}

		/// <summary>
		/// Same ordering rules as RecordedEventKey; built from an InitialCodeFlow, whose
		/// constructor already replaced null user data.
		/// </summary>
		private struct CodeFlowKey : IComparable<CodeFlowKey>, IEquatable<CodeFlowKey>
		{
			public readonly GamePhase Phase;

			public readonly string UserData;

			public readonly string CodeFlowName;

			public readonly string CodeFlowUserData;

			public CodeFlowKey(InitialCodeFlow codeFlow)
			{
				Phase = codeFlow.Phase;
				UserData = codeFlow.UserData;
				CodeFlowName = codeFlow.CodeFlowName;
				CodeFlowUserData = codeFlow.CodeFlowUserData;
			}

			public override int GetHashCode()
			{
				return Phase.GetHashCode() ^ UserData.GetHashCode() ^ CodeFlowName.GetHashCode() ^ CodeFlowUserData.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (obj is CodeFlowKey)
				{
					CodeFlowKey codeFlowKey = (CodeFlowKey)obj;
					if (Phase == codeFlowKey.Phase && UserData == codeFlowKey.UserData && CodeFlowName == codeFlowKey.CodeFlowName && CodeFlowUserData == codeFlowKey.CodeFlowUserData)
					{
						return true;
					}
				}
				return false;
			}

			public int CompareTo(CodeFlowKey other)
			{
				int phaseOrder = Phase - other.Phase;
				if (phaseOrder != 0)
				{
					return phaseOrder;
				}
				int userDataOrder = UserData.CompareTo(other.UserData);
				if (userDataOrder != 0)
				{
					return userDataOrder;
				}
				int codeFlowNameOrder = CodeFlowName.CompareTo(other.CodeFlowName);
				if (codeFlowNameOrder != 0)
				{
					return codeFlowNameOrder;
				}
				return CodeFlowUserData.CompareTo(other.CodeFlowUserData);
			}

			public bool Equals(CodeFlowKey otherKey)
			{
				return Phase == otherKey.Phase && UserData == otherKey.UserData && CodeFlowName == otherKey.CodeFlowName && CodeFlowUserData == otherKey.CodeFlowUserData;
			}
		}

		/// <summary>
		/// Outcome tally for one flow key; each distinct state and info pair counts apart, so two
		/// failures with different error texts make two entries.
		/// </summary>
		private class CodeFlowRecords
		{
			public struct RecordKey : IComparable<RecordKey>, IEquatable<RecordKey>
			{
				public readonly CodeZaldeLin State;

				public readonly string Info;

				public RecordKey(CodeZaldeLin state, string info)
				{
					State = state;
					// Missing flows pass null info, which is stored here as empty.
					Info = (info ?? string.Empty);
				}

				public override int GetHashCode()
				{
					return State.GetHashCode() ^ Info.GetHashCode();
				}

				public override bool Equals(object obj)
				{
					if (obj is RecordKey)
					{
						RecordKey recordKey = (RecordKey)obj;
						if (State == recordKey.State && Info == recordKey.Info)
						{
							return true;
						}
					}
					return false;
				}

				public int CompareTo(RecordKey other)
				{
					if (State != other.State)
					{
						return State - other.State;
					}
					return Info.CompareTo(other.Info);
				}

				public bool Equals(RecordKey otherKey)
				{
					return State == otherKey.State && Info == otherKey.Info;
				}
			}

			/// <summary>
			/// Count per outcome; SendCodeFlow clears it after sending.
			/// </summary>
			public readonly Dictionary<RecordKey, int> Counts = new Dictionary<RecordKey, int>();
		}

		private class InitialCodeFlow
		{
			public readonly GamePhase Phase;

			public readonly string UserData;

			public readonly string CodeFlowName;

			public readonly string CodeFlowUserData;

			public readonly TimeSpan BeginTime;

			public InitialCodeFlow(GamePhase phase, string userData, string codeFlowName, string codeFlowUserData, TimeSpan beginTime)
			{
				Phase = phase;
				UserData = (userData ?? string.Empty);
				CodeFlowName = codeFlowName;
				CodeFlowUserData = (codeFlowUserData ?? string.Empty);
				BeginTime = beginTime;
			}
		}

		/// <summary>
		/// Id 0 is what a default id carries, the value the failure paths hand out; the counters
		/// start at 1 and jump from 0 back to 1 on wrap, so no begun event or flow gets id 0.
		/// </summary>
		private const uint InvalidId = 0u;

		private const uint FirstValidId = 1u;

		/// <summary>
		/// Started lazily on the first read of the default clock.
		/// </summary>
		private static Stopwatch mStopwatch;

		/// <summary>
		/// Replaceable clock; when null, ElapsedTime installs the static stopwatch on first read.
		/// Begin times, end times and heartbeat ages all read it; a clock that goes backwards
		/// yields negative durations, which bucket into index 0.
		/// </summary>
		public Func<TimeSpan> ElapsedTimeFunction;

		/// <summary>
		/// Begun events older than this are dropped by InternalHeartBeat without being recorded.
		/// </summary>
		public TimeSpan DiscardRecordedEventTimeSpan = new TimeSpan(0, 5, 0);

		private uint mNextEventId = 1u;

		private uint mNextCodeFlowId = 1u;

		private SortedDictionary<RecordedEventId, InitialRecordedEvent> mBegunRecordedEvents = new SortedDictionary<RecordedEventId, InitialRecordedEvent>();

		/// <summary>
		/// The wait between sends is this span times CurrentSentRecordedEventLimiter; with 60
		/// seconds and a limiter of 1, sends wait 60 s, then 120 s, then 240 s as the multiplier of
		/// 2 applies.
		/// </summary>
		public TimeSpan SendRecordedEventEveryTimeSpan = TimeSpan.FromSeconds(60.0);

		public float SentRecordedEventLimiterMultiplier = 2f;

		internal float CurrentSentRecordedEventLimiter;

		internal DateTime mLastTimeSentRecordedEventUtc = AnalyticsService.ZeroUtcValue;

		private SortedDictionary<RecordedEventKey, RecordedEventSamples> mRecordedEventSamples = new SortedDictionary<RecordedEventKey, RecordedEventSamples>();

		/// <summary>
		/// Durations above this clamp into the last bucket, and it also fixes how many buckets
		/// exist.
		/// </summary>
		public TimeSpan MaxRecordedEventTime = new TimeSpan(0, 1, 0);

		/// <summary>
		/// The bucket count is computed from this and MaxRecordedEventTime on first use and then
		/// cached.
		/// </summary>
		public double RecordedEventTimePowerBase = 1.5;

		/// <summary>
		/// Zero means not yet computed.
		/// </summary>
		private int CachedRecordedEventBucketSize;

		/// <summary>
		/// Begun flows older than this are counted as Missing by InternalHeartBeat.
		/// </summary>
		public TimeSpan MissingCodeFlowTimeSpan = new TimeSpan(0, 5, 0);

		public TimeSpan SendCodeFlowEveryTimeSpan = TimeSpan.FromSeconds(60.0);

		public float SentCodeFlowLimiterMultiplier = 2f;

		internal float CurrentSentCodeFlowLimiter;

		internal DateTime mLastTimeSentCodeFlowUtc = AnalyticsService.ZeroUtcValue;

		/// <summary>
		/// Supplies the current phase and user data, the UTC clock, the started check, logging and
		/// both facades.
		/// </summary>
		private readonly SharedState mSharedState;

		private readonly AnalyticsHooks mHooks;

		private SortedDictionary<CodeFlowKey, CodeFlowRecords> mCodeFlowCounts = new SortedDictionary<CodeFlowKey, CodeFlowRecords>();

		/// <summary>
		/// Sorted by id, so entries run in begin order while ids keep rising; InternalHeartBeat
		/// stops at the first young entry on that basis.
		/// </summary>
		private SortedDictionary<CodeFlowId, InitialCodeFlow> mBegunCodeFlows = new SortedDictionary<CodeFlowId, InitialCodeFlow>();

		private bool mDisposed;

		/// <summary>
		/// With the defaults, log base 1.5 of 60000 is about 27.13, truncated to 27, plus 1 gives
		/// 28 buckets, indices 0 to 27.
		/// </summary>
		private int RecordedEventBucketSize
		{
			get
			{
				if (CachedRecordedEventBucketSize == 0)
				{
					// The index of the largest allowed duration is the last valid index, hence the
					// plus one.
					CachedRecordedEventBucketSize = GetUnsafeRecordedEventBucketIndex(MaxRecordedEventTime.TotalMilliseconds) + 1;
				}
				return CachedRecordedEventBucketSize;
			}
		}

		internal AnalyticsTelemetry(SharedState sharedState, AnalyticsHooks hooks)
		{
			mSharedState = sharedState;
			mHooks = hooks;
		}

		/// <summary>
		/// Returns false with a default id when not started or when the name is null or empty;
		/// otherwise stores a snapshot under a fresh id.
		/// </summary>
		public override bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId)
		{
			CheckNotDisposed();
			if (!mSharedState.CheckStarted("BeginRecordedEvent"))
			{
				eventId = default(RecordedEventId);
				return false;
			}
			if (string.IsNullOrEmpty(eventName))
			{
				mSharedState.LogError("EventName can't be null or empty.");
				eventId = default(RecordedEventId);
				return false;
			}
			// Post-increment hands out the current value; after uint.MaxValue the counter wraps to
			// 0 and is set back to 1.
			eventId = new RecordedEventId(mNextEventId++);
			if (mNextEventId == 0)
			{
				mNextEventId = 1u;
			}
			InitialRecordedEvent value = new InitialRecordedEvent(mSharedState.CurrentGamePhase, mSharedState.CurrentUserData, eventName, eventUserData, ElapsedTime);
			mBegunRecordedEvents.Add(eventId, value);
			return true;
		}

		/// <summary>
		/// The id is looked up before the started check, so an unknown id is logged even when not
		/// started, and a known one stays pending when not started, to be ended later or discarded
		/// by the heartbeat.
		/// </summary>
		public override bool EndRecordedEvent(RecordedEventId eventId)
		{
			CheckNotDisposed();
			InitialRecordedEvent value;
			if (!mBegunRecordedEvents.TryGetValue(eventId, out value))
			{
				mSharedState.LogError("Analytics Telemetry: EndRecordedEvent('unknown')");
				return false;
			}
			if (!mSharedState.CheckStarted("EndRecordedEvent"))
			{
				return false;
			}
			TimeSpan elapsedTime = ElapsedTime;
			mBegunRecordedEvents.Remove(eventId);
			// Duration is now minus the begin snapshot, passed on in milliseconds.
			TimeSpan timeSpan = elapsedTime.Subtract(value.BeginTime);
			// Aggregation runs before the hook, and may send every key's aggregates, this sample
			// included.
			AddRecordedEvent(new RecordedEventKey(value), timeSpan.TotalMilliseconds);
			mHooks.RaiseRecordedEvent(value.Phase, value.UserData, value.EventName, value.EventUserData, timeSpan);
			return true;
		}

		/// <summary>
		/// Records a duration the caller measured, filed under the phase and user data current now;
		/// unlike BeginRecordedEvent it does not check the name.
		/// </summary>
		public override bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration)
		{
			CheckNotDisposed();
			if (!mSharedState.CheckStarted("OnRecordedEvent"))
			{
				return false;
			}
			AddRecordedEvent(new RecordedEventKey(mSharedState.CurrentGamePhase, mSharedState.CurrentUserData, eventName, eventUserData), eventDuration.TotalMilliseconds);
			mHooks.RaiseRecordedEvent(mSharedState.CurrentGamePhase, mSharedState.CurrentUserData, eventName, eventUserData, eventDuration);
			return true;
		}

		public override bool BeginCodeFlow(string codeFlowName, string codeFlowUserData, out CodeFlowId codeFlowId)
		{
			CheckNotDisposed();
			if (!mSharedState.CheckStarted("BeginCodeFlow"))
			{
				codeFlowId = default(CodeFlowId);
				return false;
			}
			if (string.IsNullOrEmpty(codeFlowName))
			{
				mSharedState.LogError("CodeFlowName can't be null or empty.");
				codeFlowId = default(CodeFlowId);
				return false;
			}
			codeFlowId = new CodeFlowId(mNextCodeFlowId++);
			if (mNextCodeFlowId == 0)
			{
				mNextCodeFlowId = 1u;
			}
			InitialCodeFlow value = new InitialCodeFlow(mSharedState.CurrentGamePhase, mSharedState.CurrentUserData, codeFlowName, codeFlowUserData, ElapsedTime);
			mBegunCodeFlows.Add(codeFlowId, value);
			return true;
		}

		/// <summary>
		/// Success info may be null or empty; RecordKey turns null into empty.
		/// </summary>
		public override bool EndCodeFlowWithSuccess(CodeFlowId codeFlowId, string codeFlowSuccess)
		{
			return EndCodeFlow("EndCodeFlowWithSuccess", codeFlowId, CodeZaldeLin.Success, codeFlowSuccess);
		}

		/// <summary>
		/// A failure needs error text, else nothing is ended and the flow stays pending.
		/// </summary>
		public override bool EndCodeFlowWithFailure(CodeFlowId codeFlowId, string codeFlowError)
		{
			if (string.IsNullOrEmpty(codeFlowError))
			{
				mSharedState.LogError("CodeFlowError can't be null or empty.");
				codeFlowId = default(CodeFlowId);
				return false;
			}
			return EndCodeFlow("EndCodeFlowWithFailure", codeFlowId, CodeZaldeLin.Failure, codeFlowError);
		}

		/// <summary>
		/// Shared end path; same lookup then started-check order as EndRecordedEvent.
		/// </summary>
		private bool EndCodeFlow(string codeFlowMethod, CodeFlowId codeFlowId, CodeZaldeLin state, string codeFlowInfo)
		{
			CheckNotDisposed();
			InitialCodeFlow value;
			if (!mBegunCodeFlows.TryGetValue(codeFlowId, out value))
			{
				mSharedState.LogError("Analytics Telemetry: {0}('unknown')", codeFlowMethod);
				return false;
			}
			if (!mSharedState.CheckStarted(codeFlowMethod))
			{
				return false;
			}
			mBegunCodeFlows.Remove(codeFlowId);
			AddCodeFlow(new CodeFlowKey(value), state, codeFlowInfo);
			mHooks.RaiseCodeFlow(value.Phase, value.UserData, value.CodeFlowName, value.CodeFlowUserData, state, codeFlowInfo);
			return true;
		}

		/// <summary>
		/// Only sets the flag; public entry points then throw ObjectDisposedException, and pending
		/// aggregates are not sent.
		/// </summary>
		public override void Dispose()
		{
			mDisposed = true;
		}

		private TimeSpan ElapsedTime
		{
			get
			{
				if (ElapsedTimeFunction == null)
				{
					ElapsedTimeFunction = GetElapsedTimeDefaultFunction;
				}
				return ElapsedTimeFunction();
			}
		}

		private static TimeSpan GetElapsedTimeDefaultFunction()
		{
			if (mStopwatch == null)
			{
				mStopwatch = Stopwatch.StartNew();
			}
			return mStopwatch.Elapsed;
		}

		/// <summary>
		/// canSend lets InternalHeartBeat add several missing flows and run the send check only
		/// once.
		/// </summary>
		private void AddCodeFlow(CodeFlowKey key, CodeZaldeLin state, string codeFlowInfo, bool canSend = true)
		{
			CodeFlowRecords records;
			if (!mCodeFlowCounts.TryGetValue(key, out records))
			{
				records = new CodeFlowRecords();
				mCodeFlowCounts.Add(key, records);
			}
			CodeFlowRecords.RecordKey recordKey = new CodeFlowRecords.RecordKey(state, codeFlowInfo);
			int count;
			// If the key is absent, TryGetValue leaves count at 0, so the first occurrence stores
			// 1.
			records.Counts.TryGetValue(recordKey, out count);
			count++;
			records.Counts[recordKey] = count;
			// Same throttle scheme as recorded events, using the code flow span, limiter and
			// multiplier.
			TimeSpan timeSpan = TimeSpan.FromSeconds(SendCodeFlowEveryTimeSpan.TotalSeconds * (double)CurrentSentCodeFlowLimiter);
			if (canSend && mLastTimeSentCodeFlowUtc.Add(timeSpan) <= mSharedState.UtcNow)
			{
				SendCodeFlows();
				// Growing the limiter after each send makes sends sparser over time.
				CurrentSentCodeFlowLimiter *= SentCodeFlowLimiterMultiplier;
				mLastTimeSentCodeFlowUtc = mSharedState.UtcNow;
			}
		}

		/// <summary>
		/// Clears the whole map after sending, so the next window starts with no keys.
		/// </summary>
		private void SendCodeFlows()
		{
			foreach (KeyValuePair<CodeFlowKey, CodeFlowRecords> entry in mCodeFlowCounts)
			{
				SendCodeFlow(entry.Key, entry.Value);
			}
			mCodeFlowCounts.Clear();
		}

		/// <summary>
		/// The log facade path sends one batch per flow key with one entry per outcome, count as
		/// FrameTime and the key's total as NumberOfSamples; the track path sends one code_flow
		/// count per outcome.
		/// </summary>
		private void SendCodeFlow(CodeFlowKey key, CodeFlowRecords records)
		{
			int totalCount = 0;
			foreach (int value in records.Counts.Values)
			{
				totalCount += value;
			}
			// A key with no outcomes sends nothing.
			if (totalCount == 0)
			{
				return;
			}
			string codeFlowName = key.CodeFlowName;
			string codeFlowUserData = key.CodeFlowUserData;
			if (mSharedState.LogServiceFacade != null)
			{
				LogPerformanceBuilder logPerformanceBuilder = new LogPerformanceBuilder();
				mSharedState.FillBuilder(logPerformanceBuilder);
				if (!string.IsNullOrEmpty(codeFlowUserData))
				{
					// For example a phase Menu with flow user data shop becomes Menu-shop.
					logPerformanceBuilder.GamePhase = logPerformanceBuilder.GamePhase + "-" + codeFlowUserData;
				}
				logPerformanceBuilder.NumberOfSamples = totalCount;
				mSharedState.LogServiceFacade.StartBatch();
				foreach (KeyValuePair<CodeFlowRecords.RecordKey, int> entry in records.Counts)
				{
					CodeFlowRecords.RecordKey recordKey = entry.Key;
					int count = entry.Value;
					string text = "_" + recordKey.State + "_";
					// Name Load, state Failure and info timeout give
					// codeFlow_Load_Failure_timeout; with empty info the category ends in an
					// underscore, unlike the track path below.
					logPerformanceBuilder.Category = "codeFlow_" + codeFlowName + text + recordKey.Info;
					logPerformanceBuilder.FrameTime = count;
					mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				}
				mSharedState.LogServiceFacade.EndBatch();
			}
			else
			{
				string numberOfSamples = WellezoConvert.ToStringInvariant(totalCount);
				string currentGamePhase = mSharedState.GetCurrentGamePhase(key.Phase, key.UserData);
				// Empty flow user data is passed to Taxonomy as null.
				if (codeFlowUserData == string.Empty)
				{
					codeFlowUserData = null;
				}
				foreach (KeyValuePair<CodeFlowRecords.RecordKey, int> entry in records.Counts)
				{
					CodeFlowRecords.RecordKey recordKey = entry.Key;
					int count = entry.Value;
					string stateAndInfo = recordKey.State.ToString();
					if (!string.IsNullOrEmpty(recordKey.Info))
					{
						// The underscore and info are appended only when info is non-empty, so a
						// bare success reads Success.
						stateAndInfo = stateAndInfo + "_" + recordKey.Info;
					}
					Taxonomy param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, codeFlowName, currentGamePhase, stateAndInfo, numberOfSamples, codeFlowUserData);
					mSharedState.TrackServiceFacade.LogCount("code_flow", count, param, mSharedState.SessionId);
				}
			}
			records.Counts.Clear();
		}

		/// <summary>
		/// Adds one sample in milliseconds to the key's histogram, creating it on first use, then
		/// runs the throttled send.
		/// </summary>
		private void AddRecordedEvent(RecordedEventKey key, double duration)
		{
			RecordedEventSamples samples;
			if (!mRecordedEventSamples.TryGetValue(key, out samples))
			{
				samples = new RecordedEventSamples(RecordedEventBucketSize);
				mRecordedEventSamples.Add(key, samples);
			}
			if (duration > (double)samples.MaxTime)
			{
				samples.MaxTime = (float)duration;
			}
			double sanitizedNumber;
			// With the defaults, 100 ms gives log base 1.5 of about 11.36, so bucket 11, which
			// covers about 86.5 to 129.7 ms.
			int recordedEventBucketIndex = GetRecordedEventBucketIndex(duration, out sanitizedNumber);
			ushort bucketCount = samples.Buckets[recordedEventBucketIndex];
			// Before the target bucket would pass 65535, every count is shifted right and every
			// total halved; 65535 becomes 32767, then the increment below makes 32768, and bucket
			// means stay close to what they were.
			if (bucketCount == ushort.MaxValue)
			{
				for (int i = 0; i < RecordedEventBucketSize; i++)
				{
					samples.Buckets[i] = (ushort)(samples.Buckets[i] >> 1);
					samples.TotalPerBucket[i] /= 2f;
				}
			}
			samples.Buckets[recordedEventBucketIndex]++;
			samples.TotalPerBucket[recordedEventBucketIndex] += (float)duration;
			TimeSpan timeSpan = TimeSpan.FromSeconds(SendRecordedEventEveryTimeSpan.TotalSeconds * (double)CurrentSentRecordedEventLimiter);
			if (mLastTimeSentRecordedEventUtc.Add(timeSpan) <= mSharedState.UtcNow)
			{
				// Keys are not removed here; each key's arrays are zeroed after its send, and keys
				// left at zero samples are skipped later.
				CalculateRecordedEventsAndSend();
				CurrentSentRecordedEventLimiter *= SentRecordedEventLimiterMultiplier;
				mLastTimeSentRecordedEventUtc = mSharedState.UtcNow;
			}
		}

		private void CalculateRecordedEventsAndSend()
		{
			foreach (KeyValuePair<RecordedEventKey, RecordedEventSamples> entry in mRecordedEventSamples)
			{
				CalculateRecordedEventTimesAndSend(entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// Sums the histogram, turns each percentile into a rank, finds the bucket holding that
		/// rank and reports that bucket's mean. With 10 samples totalling 80 ms in one bucket and
		/// 10 totalling 400 ms in a later one, p50 rank 10 falls in the later bucket, giving 40 ms,
		/// and the average is 480 / 20 = 24 ms.
		/// </summary>
		private void CalculateRecordedEventTimesAndSend(RecordedEventKey key, RecordedEventSamples eventSamples)
		{
			int sampleCount = 0;
			float totalTime = 0f;
			for (int i = 0; i < RecordedEventBucketSize; i++)
			{
				sampleCount += eventSamples.Buckets[i];
				totalTime += eventSamples.TotalPerBucket[i];
			}
			if (sampleCount == 0)
			{
				return;
			}
			// Ranks are zero-based and truncated. For example, with sampleCount = 20 the ranks are
			// p50 = 10, p90 = 18, p95 = 19 and p99 = 19.
			int p50Rank = sampleCount / 2;
			int p90Rank = sampleCount * 9 / 10;
			int p95Rank = sampleCount * 95 / 100;
			int p99Rank = sampleCount * 99 / 100;
			int rankStart = 0;
			// Minus one marks a percentile not yet found; every rank is below sampleCount, so each
			// one is found within the loop.
			double p50 = -1.0;
			double p90 = -1.0;
			double p95 = -1.0;
			double p99 = -1.0;
			// One sample: every percentile is that bucket's mean, which is the sample itself.
			if (sampleCount == 1)
			{
				for (int j = 0; j < RecordedEventBucketSize; j++)
				{
					int bucketCount = eventSamples.Buckets[j];
					if (bucketCount != 0)
					{
						double bucketMean = eventSamples.TotalPerBucket[j] / (float)bucketCount;
						p99 = bucketMean;
						p95 = bucketMean;
						p90 = bucketMean;
						p50 = bucketMean;
						break;
					}
				}
			}
			else
			{
				for (int k = 0; k < RecordedEventBucketSize; k++)
				{
					int bucketCount = eventSamples.Buckets[k];
					int rankEnd = rankStart + bucketCount;
					// The rank falls in bucket k when it lies in [rankStart, rankEnd). Empty buckets
					// never match, because then rankStart equals rankEnd, so the division by
					// bucketCount never divides by zero.
					if (p50 == -1.0 && rankStart <= p50Rank && p50Rank < rankEnd)
					{
						p50 = eventSamples.TotalPerBucket[k] / (float)bucketCount;
					}
					if (p90 == -1.0 && rankStart <= p90Rank && p90Rank < rankEnd)
					{
						p90 = eventSamples.TotalPerBucket[k] / (float)bucketCount;
					}
					if (p95 == -1.0 && rankStart <= p95Rank && p95Rank < rankEnd)
					{
						p95 = eventSamples.TotalPerBucket[k] / (float)bucketCount;
					}
					if (p99 == -1.0 && rankStart <= p99Rank && p99Rank < rankEnd)
					{
						p99 = eventSamples.TotalPerBucket[k] / (float)bucketCount;
					}
					rankStart = rankEnd;
				}
			}
			// The average truncates to whole milliseconds, while the maximum rounds half up, so
			// 12.6 becomes 13.
			int average = (int)(totalTime / (float)sampleCount);
			string eventName = key.EventName;
			string eventUserData = key.EventUserData;
			int maximum = (int)((double)eventSamples.MaxTime + 0.5);
			// Both paths send the same six figures: average, p50, p90, p95, p99 and the maximum as
			// p100.
			if (mSharedState.LogServiceFacade != null)
			{
				LogPerformanceBuilder logPerformanceBuilder = new LogPerformanceBuilder();
				mSharedState.FillBuilder(logPerformanceBuilder);
				if (!string.IsNullOrEmpty(eventUserData))
				{
					logPerformanceBuilder.GamePhase = logPerformanceBuilder.GamePhase + "-" + eventUserData;
				}
				logPerformanceBuilder.NumberOfSamples = sampleCount;
				mSharedState.LogServiceFacade.StartBatch();
				logPerformanceBuilder.Category = "event_" + eventName + "_average";
				logPerformanceBuilder.FrameTime = average;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				logPerformanceBuilder.Category = "event_" + eventName + "_p50";
				logPerformanceBuilder.FrameTime = p50;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				logPerformanceBuilder.Category = "event_" + eventName + "_p90";
				logPerformanceBuilder.FrameTime = p90;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				logPerformanceBuilder.Category = "event_" + eventName + "_p95";
				logPerformanceBuilder.FrameTime = p95;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				logPerformanceBuilder.Category = "event_" + eventName + "_p99";
				logPerformanceBuilder.FrameTime = p99;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				logPerformanceBuilder.Category = "event_" + eventName + "_p100";
				logPerformanceBuilder.FrameTime = maximum;
				mSharedState.LogServiceFacade.LogPerformance(logPerformanceBuilder);
				mSharedState.LogServiceFacade.EndBatch();
			}
			else
			{
				string numberOfSamples = WellezoConvert.ToStringInvariant(sampleCount);
				string currentGamePhase = mSharedState.GetCurrentGamePhase(key.Phase, key.UserData);
				if (eventUserData == string.Empty)
				{
					eventUserData = null;
				}
				Taxonomy param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "average", numberOfSamples, eventUserData);
				mSharedState.TrackServiceFacade.LogCount("event", average, param, mSharedState.SessionId);
				param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "p50", numberOfSamples, eventUserData);
				// The track path truncates each percentile to whole milliseconds.
				mSharedState.TrackServiceFacade.LogCount("event", (int)p50, param, mSharedState.SessionId);
				param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "p90", numberOfSamples, eventUserData);
				mSharedState.TrackServiceFacade.LogCount("event", (int)p90, param, mSharedState.SessionId);
				param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "p95", numberOfSamples, eventUserData);
				mSharedState.TrackServiceFacade.LogCount("event", (int)p95, param, mSharedState.SessionId);
				param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "p99", numberOfSamples, eventUserData);
				mSharedState.TrackServiceFacade.LogCount("event", (int)p99, param, mSharedState.SessionId);
				param = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, eventName, currentGamePhase, "p100", numberOfSamples, eventUserData);
				mSharedState.TrackServiceFacade.LogCount("event", maximum, param, mSharedState.SessionId);
			}
			// Reset after sending; the key stays in the map, so an idle key costs one empty pass
			// per send.
			for (int l = 0; l < RecordedEventBucketSize; l++)
			{
				eventSamples.Buckets[l] = 0;
				eventSamples.TotalPerBucket[l] = 0f;
			}
			eventSamples.MaxTime = 0f;
		}

		/// <summary>
		/// Clamps to the range 1 to MaxRecordedEventTime so the log is at least 0 and at most the
		/// last index; 0.4 ms goes to bucket 0 and 90000 ms to bucket 27.
		/// </summary>
		private int GetRecordedEventBucketIndex(double number, out double sanitizedNumber)
		{
			sanitizedNumber = number;
			if (sanitizedNumber > MaxRecordedEventTime.TotalMilliseconds)
			{
				sanitizedNumber = MaxRecordedEventTime.TotalMilliseconds;
			}
			else if (sanitizedNumber < 1.0)
			{
				sanitizedNumber = 1.0;
			}
			return GetUnsafeRecordedEventBucketIndex(sanitizedNumber);
		}

		private int GetUnsafeRecordedEventBucketIndex(double number)
		{
			// The cast truncates toward zero, which is the floor for the non-negative logs that
			// clamped inputs give.
			return (int)Math.Log(number, RecordedEventTimePowerBase);
		}

		private void CheckNotDisposed()
		{
			if (mDisposed)
			{
				throw new ObjectDisposedException("AnalyticsTelemetry");
			}
		}

		/// <summary>
		/// Expired entries are gathered into a list first, because removing from a SortedDictionary
		/// while enumerating it breaks the enumeration.
		/// </summary>
		internal void InternalHeartBeat()
		{
			if (mBegunRecordedEvents.Count != 0)
			{
				List<KeyValuePair<RecordedEventId, InitialRecordedEvent>> expiredEvents = null;
				foreach (KeyValuePair<RecordedEventId, InitialRecordedEvent> begunEvent in mBegunRecordedEvents)
				{
					// Stops at the first entry still within the span, relying on id order matching
					// begin order.
					if (begunEvent.Value.BeginTime.Add(DiscardRecordedEventTimeSpan) > ElapsedTime)
					{
						break;
					}
					if (expiredEvents == null)
					{
						expiredEvents = new List<KeyValuePair<RecordedEventId, InitialRecordedEvent>>();
					}
					expiredEvents.Add(begunEvent);
				}
				if (expiredEvents != null)
				{
					foreach (KeyValuePair<RecordedEventId, InitialRecordedEvent> expiredEvent in expiredEvents)
					{
						mBegunRecordedEvents.Remove(expiredEvent.Key);
						// Discarded events only raise a hook; nothing is added to the aggregates.
						mHooks.RaiseDiscardedRecordedEvent(expiredEvent.Value.Phase, expiredEvent.Value.UserData, expiredEvent.Value.EventName, expiredEvent.Value.EventUserData);
					}
				}
			}
			if (mBegunCodeFlows.Count == 0)
			{
				return;
			}
			List<KeyValuePair<CodeFlowId, InitialCodeFlow>> missingFlows = null;
			foreach (KeyValuePair<CodeFlowId, InitialCodeFlow> begunFlow in mBegunCodeFlows)
			{
				if (begunFlow.Value.BeginTime.Add(MissingCodeFlowTimeSpan) > ElapsedTime)
				{
					break;
				}
				if (missingFlows == null)
				{
					missingFlows = new List<KeyValuePair<CodeFlowId, InitialCodeFlow>>();
				}
				missingFlows.Add(begunFlow);
			}
			if (missingFlows == null)
			{
				return;
			}
			int index = 0;
			foreach (KeyValuePair<CodeFlowId, InitialCodeFlow> missingFlow in missingFlows)
			{
				mBegunCodeFlows.Remove(missingFlow.Key);
				// Only the last missing flow may trigger a send; with three, indices 0 and 1 pass
				// false and index 2 passes true, so all three are counted before the check.
				bool canSend = index >= missingFlows.Count - 1;
				// Null info is stored as empty, so missing flows tally under the Missing state
				// alone.
				AddCodeFlow(new CodeFlowKey(missingFlow.Value), CodeZaldeLin.Missing, null, canSend);
				mHooks.RaiseMissingCodeFlow(missingFlow.Value.Phase, missingFlow.Value.UserData, missingFlow.Value.CodeFlowName, missingFlow.Value.CodeFlowUserData);
				index++;
			}
		}
	}
}
