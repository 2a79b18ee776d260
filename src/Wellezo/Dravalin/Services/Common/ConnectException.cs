/*
 * Exception that folds a web error, numeric error code and message into its text, keeping no
 * separate fields.
 */
using System;
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
    public class ConnectException : Exception
    {
        public ConnectException(
            WebError error,
            string msg,
            int errorCode
        ) : base("Failed to connect to server: " + error + ", error code: " + errorCode + ", message: " + msg)
        {
        }
    }
}
