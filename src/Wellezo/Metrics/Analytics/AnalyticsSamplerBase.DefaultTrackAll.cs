/*
 * Keeps an obsolete property name working: DefaultTrackAll reads and writes
 * DefaultTrackNonCritical and holds no value of its own.
 */
using System;

namespace Wellezo.Metrics.Analytics
{
    public abstract partial class AnalyticsSamplerBase : IDisposable
    {
        [Obsolete("Use DefaultTrackNonCritical instead.")]
        public virtual bool DefaultTrackAll
        {
            get { return DefaultTrackNonCritical; }
            set { DefaultTrackNonCritical = value; }
        }
    }
}
