/*
 * Defines the identifier type and the abstract contract for timed analytics telemetry. A subclass
 * implements begin/end pairs for recorded events and code flows, plus one-shot events that arrive
 * with a known duration. A caller begins an event or flow, receives an identifier through an out
 * parameter, and later passes that same identifier to the matching end call. A code flow ends with
 * either a success string or a failure string. The two-argument overloads forward to the abstract
 * three-argument ones with null user data.
 */
using System;
using Wellezo;
using Wellezo.Core;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Metrics.Analytics.ExternalFacades;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Wraps a uint so that code-flow handles compare and hash by that value alone. Only code in
    /// this assembly can build one, because the constructor and field are internal.
    /// </summary>
    public struct CodeFlowId : IComparable<CodeFlowId>, IEquatable<CodeFlowId>
    {
        internal readonly uint Id;

        internal CodeFlowId(uint id)
        {
            this.Id = id;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is CodeFlowId)
            {
                CodeFlowId id = (CodeFlowId) obj;
                return this.Id == id.Id;
            }
            return false;
        }

        public int CompareTo(CodeFlowId other)
        {
            // The uint difference is cast to int. Comparing 5 with 3 yields 2, and comparing 3
            // with 5 wraps to 4294967294, which casts to -2.
            return (int)(this.Id - other.Id);
        }

        public bool Equals(CodeFlowId other)
        {
            return (this.Id == other.Id);
        }
    }

    public abstract class AnalyticsTelemetryBase : IDisposable
    {
        protected AnalyticsTelemetryBase()
        {
        }

        public abstract void Dispose();

        public abstract bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId);

        /// <summary>
        /// Convenience overload that passes null user data to the abstract method, so subclasses
        /// must accept a null eventUserData.
        /// </summary>
        public virtual bool BeginRecordedEvent(string eventName, out RecordedEventId eventId)
        {
            return this.BeginRecordedEvent(eventName, null, out eventId);
        }

        public abstract bool BeginCodeFlow(string codeFlowName, string codeFlowUserData, out CodeFlowId codeFlowId);

        public abstract bool EndRecordedEvent(RecordedEventId eventId);

        public abstract bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration);

        public virtual bool OnRecordedEvent(string eventName, TimeSpan eventDuration)
        {
            return this.OnRecordedEvent(eventName, null, eventDuration);
        }

        public abstract bool EndCodeFlowWithSuccess(CodeFlowId codeFlowId, string codeFlowSuccessInfo);
        public abstract bool EndCodeFlowWithFailure(CodeFlowId codeFlowId, string codeFlowErrorInfo);
    }

    internal class AutoTrack : IDisposable
    {
        public AutoTrack()
        {
        }

        internal static AutoTrack Create(AnalyticsService service)
        {
            return null;
        }

        public void Dispose()
        {
        }
    }

    public class UserAcquisitionBridge
    {
        public UserAcquisitionBridge()
        {
        }

        public static void Bind(AnalyticsHooks analyticsHooks)
        {
        }
    }
}
