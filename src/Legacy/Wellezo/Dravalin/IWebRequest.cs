/*
 * Disposable request contract that is configured through Url, string Parameters and a write-only
 * response handler, then sent with Send.
 */
using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
    public interface IWebRequest : IDisposable
    {
        string Url { get; set; }
        Dictionary<string, string> Parameters { get; set; }
        /// <summary>
        /// The handler receives both the request and its response.
        /// </summary>
        Action<IWebRequest, IWebResponse> OnResponse { set; }

        float Age { get; }

        void Send();
    }
}
