/*
 * Tracks online status in two ways. Passively, it listens to an IWebClient's request start,
 * success and error events and passes them to the base class's lag and online tracking. Actively,
 * on each periodic check it resolves the configured check host and opens a TCP connection to it.
 * The DNS lookup and the connect both use the async Begin/End socket API, and their completions go
 * back through the thread dispatcher before any task is completed. The web client handlers are
 * attached in the constructor and removed in Dispose, so this object must be disposed to stop
 * receiving the client's events.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    public class NetStatus : NetStatusBase
    {
        private readonly IWebClient webClient;

        /// <summary>
        /// The base class takes a ThreadDispatcherBase, so the given IThreadDispatcher is wrapped
        /// in an adapter. GetIpAddress, TestConnect and the check timeouts all use that adapter.
        /// </summary>
        public NetStatus(IWebClient webClient, IThreadDispatcher threadDispatcher, NetSettings settings) :
            base(settings, new ThreadDispatcherAdapter(threadDispatcher))
        {
            this.webClient = webClient;

            webClient.OnError += HandleOnError;
            webClient.OnSuccess += HandleOnSuccess;
            webClient.OnRequestStarted += HandleOnRequestStarted;
        }

        /// <summary>
        /// When true, ActiveCheck reports offline even after a successful connect. It is only read
        /// once DNS resolution has succeeded.
        /// </summary>
        public bool ForceFailPeriodicCheck { get; set; }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag is still false here on the first call because base.Dispose sets it
            // afterwards. Calling the base last keeps a second Dispose from unsubscribing again.
            if (disposing && !disposed)
            {
                webClient.OnError -= HandleOnError;
                webClient.OnSuccess -= HandleOnSuccess;
                webClient.OnRequestStarted -= HandleOnRequestStarted;
            }

            base.Dispose(disposing);
        }

        private void HandleOnRequestStarted(object sender, WebRequestEventArgs args)
        {
            // The request timeout sets the lag deadline in the base class. Only a start reported
            // while no request is being tracked sets it.
            NotifyRequestStarted(args.Request.TimeoutTimeSpan);
        }

        private void HandleOnSuccess(object sender, WebRequestEventArgs args)
        {
            NotifyRequestSuccess();
        }

        private void HandleOnError(object sender, WebRequestEventArgs args)
        {
            // Only errors that point at the network itself mark the status offline: no DNS, no
            // internet, timeout, progress timeout or SSL failure. Any other error, such as a
            // failure answered by a reachable server, still proves connectivity and counts as a
            // success.
            if (args.Result.IsSuccessful || (args.Result.ErrorInfo.Error.ErrorType != WebError.NoDns &&
                args.Result.ErrorInfo.Error.ErrorType != WebError.NoInternet && 
                args.Result.ErrorInfo.Error.ErrorType != WebError.Timeout &&
                args.Result.ErrorInfo.Error.ErrorType != WebError.ProgressTimeout &&
                args.Result.ErrorInfo.Error.ErrorType != WebError.SslError))
            {
                NotifyRequestSuccess();
            }
            else
            {
                NotifyRequestError();
            }
        }

        protected override Task ActiveCheck()
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

            // The check has two steps, each limited by ActiveCheckTimeoutTimeSpan: resolve the
            // host, then connect to it. A timeout, fault or null address in the first step sets
            // offline directly without trying the connect.
            GetIpAddress(settings.ActiveCheckUrl).CallbackWithTimeout((getIpTask, timedOut) =>
            {
                if (!timedOut && !getIpTask.IsFaulted && getIpTask.Result != null)
                {
                    TestConnect(settings.ActiveCheckUrl, settings.ActiveCheckPort).CallbackWithTimeout(
                        (testConnectTask, timedOut2) =>
                        {
                            // A connect that completes in time means online unless
                            // ForceFailPeriodicCheck is set. Setting IsOnline raises the base
                            // class's status events before the returned task completes.
                            IsOnline = !timedOut2 && !ForceFailPeriodicCheck;
                            src.SetResult(IsOnline);
                        }, settings.ActiveCheckTimeoutTimeSpan, threadDispatcher);
                }
                else
                {
                    IsOnline = false;
                    src.SetResult(IsOnline);
                }
            }, settings.ActiveCheckTimeoutTimeSpan, threadDispatcher);

            src.Task.Callback(task => { });

            return src.Task;
        }

        private Task<IPAddress> GetIpAddress(string host)
        {
            TaskCompletionSource<IPAddress> src = new TaskCompletionSource<IPAddress>();

            Dns.BeginGetHostAddresses(host, (dnsResult) =>
            {
                threadDispatcher.Invoke(() =>
                {
                    IPAddress[] addresses = Dns.EndGetHostAddresses(dnsResult);

                    foreach (IPAddress ip in addresses)
                    {
                        // Only the first IPv4 address is used. If the list has no IPv4 entry the
                        // task is never completed, so ActiveCheck's DNS step ends through its
                        // timeout.
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            src.SetResult(ip);
                            break;
                        }
                    }
                });
            }, null);

            return src.Task;
        }

        private Task TestConnect(string host, int port)
        {
            TaskCompletionSource<bool> src = new TaskCompletionSource<bool>();

            // A new TcpClient is made for each check and is closed once the connect attempt ends.
            TcpClient client = new TcpClient();
            client.BeginConnect(host, port, (connectResult) =>
            {
                threadDispatcher.Invoke(() =>
                {
                    try
                    {
                        // EndConnect throws when the connect failed, so the task is only set on
                        // success. The finally block closes the client either way.
                        client.EndConnect(connectResult);
                        src.SetResult(true);
                    }
                    finally
                    {
                        client.Close();
                    }
                });
            }, null);

            return src.Task;
        }
    }
}
