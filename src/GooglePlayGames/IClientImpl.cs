/*
 * Internal platform hooks: a client builds the native platform configuration and token clients,
 * which expose an email and access and id tokens.
 */
using System;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);
    }

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    internal interface TokenClient
    {
        string GetEmail();

        string GetAccessToken();

        /// <summary>
        /// Unlike the other getters, the id token needs a server client id and arrives through a
        /// callback.
        /// </summary>
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
