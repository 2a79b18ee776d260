using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.Tasks;
using UnityWWW = UnityEngine.WWW;

namespace Wellezo.Core.Net.WWWImplementation
{
    /// <summary>
    /// Wraps UnityEngine.WWW so a request can be held open, aborted on stalled progress, or
    /// completed with an injected response.
    /// </summary>
    public class WWWWrapper : IDisposable
    {
        private UnityWWW www;
        private string fakeError;
        private Dictionary<string, string> fakeResponseHeaders;
        private string fakeText;
        private bool fakeResponse;
        private float lastProgressChangeTime;
        private float lastProgress;
        private TaskCompletionSource<bool> taskSource;

        /// <summary>
        /// Timeout period of no progress, before which the request will abort itself but after which the request is considered timed out.
        /// </summary>
        public float ProgressTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// If set, returns the value as progress instead of the progress value extracted from a real request.
        /// </summary>
        public float? FakeProgress
        {
            get;
            set;
        }

        public bool HoldCompletion { get; set; }

        public WWWWrapper(string url)
        {
            lastProgressChangeTime = Time.realtimeSinceStartup;
            lastProgress = 0;

            www = new UnityWWW(url);
        }

        public WWWWrapper(string url, byte[] bytes, Dictionary<string, string> headers)
        {
            lastProgressChangeTime = Time.realtimeSinceStartup;
            lastProgress = 0;

            www = new UnityWWW(url, bytes, headers);
        }

        public Task<bool> Run()
        {
            // Using TaskCompletionSource is really the only way to allow faulting a task from outside the method body it drives.
            // If we don't use this class, we aren't be able to patch Run()'s result into the task returned from WWWWrapper in a way
            // that supports error conditions where a valid future result is not available, but we also can't fault the top level task
            // without returning it directly from any of the methods.
            // So, we use the TaskCompletionSource trick, and call SetResult() on it at the same time we finish our coroutine.
            taskSource = new TaskCompletionSource<bool>();

            // The task result is true only when WWW finished and completion is not held; a loop
            // that ended on progress timeout yields false.
            return TaskUtil.RunUnityCoroutine(DoRun()).CallbackOrForwardErrors(taskSource, task =>
                {
                    return www.isDone && !HoldCompletion;
                });
        }

        private IEnumerator DoRun()
        {
            // The loop runs while the request is unfinished or held, and stops early once progress
            // has not changed for ProgressTimeout seconds. Zero turns the stall check off.
            while ((!www.isDone || HoldCompletion) && (ProgressTimeout == 0 || Time.realtimeSinceStartup - lastProgressChangeTime < ProgressTimeout))
            {
                // UnityEngine.WWW requires very short intervals when checking progress.
                yield return new WaitForEndOfFrame();
                // Progress is download plus upload, so a change in either one resets the stall
                // timer.
                if (GetProgress() != lastProgress)
                {
                    lastProgress = GetProgress();
                    lastProgressChangeTime = Time.realtimeSinceStartup;
                }
            }
        }

        private float GetProgress()
        {
            if (FakeProgress != null)
            {
                return FakeProgress.Value;
            }

            return www.progress + www.uploadProgress;
        }

        // Facades of WWW forward functionality.

        public string error
        {
            get
            {
                if (fakeResponse)
                {
                    return fakeError;
                }

                return www.error;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (fakeResponse)
                {
                    return fakeResponseHeaders;
                }

                return www.responseHeaders;
            }
        }

        public string text
        {
            get
            {
                if (fakeResponse)
                {
                    return fakeText;
                }

                // Text and bytes are null whenever the transfer reported an error, even if the
                // server sent a body.
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.text;
                }

                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (fakeResponse)
                {
                    return fakeText == null ? null: Encoding.UTF8.GetBytes(fakeText);
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    return www.bytes;
                }

                return null;
            }
        }

        public float progress
        {
            get
            {
                return www.progress;
            }
        }

        public float uploadProgress
        {
            get
            {
                return www.uploadProgress;
            }
        }

        // IDisposable implementation

        public void Dispose()
        {
            www.Dispose();
        }

        public void FakeResponse(string error, Dictionary<string, string> responseHeaders, string text)
        {
            fakeError = error;
            fakeResponseHeaders = responseHeaders;
            fakeText = text;
            fakeResponse = true;

            // Completes the running task with true at once, so a caller waiting on Run sees
            // success and reads the injected values.
            if (taskSource != null)
            {
                taskSource.SetResult(true);
            }
        }
    }
}
