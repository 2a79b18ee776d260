/*
 * Buffers log messages in a queue capped at 1000 entries, dropping the oldest, and once a session
 * exists posts each sampled one as a form-encoded request to the logging endpoint. numRunning
 * counts both requests in flight and pending retry timers. DrainQueue starts nothing while that
 * count is at MaxRunning, so at most two exist at once. Failed sends go back into the queue, and
 * the next drain is scheduled after a growing delay taken from RetryDelays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Legacy.Wellezo.Dravalin;

namespace Wellezo.Core.ZLogger
{
	public class SplunkAppender : IAppender
	{
		private const int MaxQueuedMessages = 1000;
		private const int MaxRunning = 2;
		private static readonly int[] RetryDelays = new int[] { 5, 30, 180, 600 };
		
		private int numRunning = 0;
		private readonly LogSampler logSampler = null;
		private SplunkRetryTimer timer = null;
		private Queue<SplunkMessage> queuedMessages = new Queue<SplunkMessage>();
		
		public SplunkAppender(double sampleRate, bool sampleByUser)
		{
			logSampler = new LogSampler(sampleRate, sampleByUser);
		}
		
		public void WriteMessage(LogLevel level, string name, string message, Exception e=null)
		{
			// The message is queued before any session check, so entries written before login are
			// kept and sent by a later drain. Reading DRAVALINComponent.Singleton creates the
			// component if it does not exist.
			string logStackTrace = Environment.StackTrace;
			LogMessage logMessage = new LogMessage(level, name, message, e, logStackTrace, SVDateTime.Now);
			SplunkMessage splunkMessage = new SplunkMessage(logMessage, 0);
			EnqueueMessage(splunkMessage);
			
			if (DRAVALINComponent.Singleton == null || DapiClientV2.Singleton.CurrentSessionObject == null)
			{
				return;
			}
			
			DrainQueue();
		}
		
		private void EnqueueMessage(SplunkMessage message)
		{
			while (queuedMessages.Count >= MaxQueuedMessages)
			{
				queuedMessages.Dequeue();
			}
			queuedMessages.Enqueue(message);
		}
		
		private void DrainQueue()
		{
			SplunkMessage splunkMessage;
			// Unsampled messages are dequeued and dropped; the loop stops at the first one that
			// passes the sampler for the current zid.
			do
			{
				if (queuedMessages.Count == 0 || numRunning >= MaxRunning)
				{
					return;
				}
				
				if (DapiClientV2.Singleton.CurrentSessionObject == null || DRAVALINComponent.Singleton == null)
				{
					// The slot taken here stays held until DoRetry releases it and drains again
					// after the first delay.
					numRunning++;
					RetryLater(RetryDelays[0]);
					return;
				}
				
				splunkMessage = queuedMessages.Dequeue();
			} while (!logSampler.IsSampled(DapiClientV2.Singleton.CurrentSessionObject.Zid));
			
			numRunning++;
			
			string url = WellezoConstants.DapiUrl + "log/v1/app/" + WellezoConstants.AppId + "/level/debug";
			string method = "POST";
			
			StringBuilder builder = new StringBuilder(string.Empty, 256);
			builder.Append("logName=").Append(Uri.EscapeDataString(splunkMessage.LogMessage.Name));
			builder.Append("&logLevel=").Append(splunkMessage.LogMessage.Level);
			builder.Append("&message=").Append(Uri.EscapeDataString(splunkMessage.LogMessage.Message));
			
			long zid = DapiClientV2.Singleton.CurrentSessionObject.Zid;
			int snid = (int)DapiClientV2.Singleton.CurrentSessionObject.SnId;
			builder.Append("&playerId=").Append(DapiClientV2.Singleton.CurrentSessionObject.PlayerId);
			builder.Append("&zid=").Append(zid);
			builder.Append("&snid=").Append(snid);
			builder.Append("&platform=").Append(Application.platform);
			builder.Append("&version=").Append(WellezoConstants.GameSkuVersion);
			
			// Seconds since the Unix epoch, with the epoch converted to local time before the
			// subtraction.
			long occurredAtTs = (long)(splunkMessage.LogMessage.TimeOccurred - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
			string occurredAtTime = splunkMessage.LogMessage.TimeOccurred.ToStringInvariant("yyyy-MM-dd HH:mm:sszzz");
			builder.Append("&occurredAtTime=").Append(Uri.EscapeDataString(occurredAtTime));
			builder.Append("&occurredAtTs=").Append(occurredAtTs);
			
			if (splunkMessage.LogMessage.Exception != null)
			{
				builder.Append("&exceptionType=").Append(splunkMessage.LogMessage.Exception.GetType().Name);
				builder.Append("&exceptionMessage=").Append(Uri.EscapeDataString(splunkMessage.LogMessage.Exception.Message));
				// Newlines become "  --->" so that each trace travels as one line.
				builder.Append("&stackTrace=").Append(Uri.EscapeDataString(splunkMessage.LogMessage.Exception.StackTrace.Replace("\n", "  --->")));
				builder.Append("&logStackTrace=").Append(Uri.EscapeDataString(splunkMessage.LogMessage.LogStackTraceAsString.Replace("\n", "  --->")));
			}

			var w = DRAVALINComponent.Singleton.gameObject.AddComponent<WellezoHttpCall>();
			
			w.ZGCallEncodedPayload(url, builder.ToStringInvariant(), method, delegate(HTTP.Request request)
			{
				UnityEngine.Object.Destroy(w);
				
				// splunkMessage is a struct copy captured here, so raising Attempts and
				// re-enqueuing that copy carries the count forward. Failures 1 to 4 wait 5, 30,
				// 180 and 600 seconds and keep the slot until DoRetry; the fifth failure drops the
				// message, so it is sent at most five times. The retried copy joins the back of
				// the queue, so the delayed drain sends whatever is at the front.
				if (request == null || request.response == null || request.response.status != 200)
				{
					splunkMessage.Attempts++;
					if (splunkMessage.Attempts > RetryDelays.Length)
					{
						numRunning--;
						DrainQueue();
					}
					else
					{
						EnqueueMessage(splunkMessage);
						int retryDelay = RetryDelays[splunkMessage.Attempts - 1];
						RetryLater(retryDelay);
					}
				}
				else
				{
					numRunning--;
					DrainQueue();
				}
			}, true);
		}
		
		private void RetryLater(int delay)
		{
			if (timer == null)
			{
				timer = DRAVALINComponent.Singleton.gameObject.AddComponent<SplunkRetryTimer>();
			}
			timer.StartTimer(DoRetry, delay);
		}
		
		/// <summary>
		/// Releases the slot taken when the retry was scheduled, then drains again.
		/// </summary>
		private void DoRetry()
		{
			numRunning--;
			DrainQueue();
		}
		
		private struct SplunkMessage
		{
			public SplunkMessage(LogMessage logMessage, int attempts) : this()
			{
				LogMessage = logMessage;
				Attempts = attempts;
			}
			
			public LogMessage LogMessage { get; private set; }
			public int Attempts { get; set; }
		}
	}
}
