/*
 * Wraps a native client configuration handle that is created when the object is constructed. Each
 * write-only property forwards its value straight to the native side, so settings are not kept or
 * readable in managed code. The handle is visible only within the assembly.
 */
using UnityEngine;
using Wellezo.Dravalin;
using Wellezo.Core.Platform;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Core.Util;

namespace Wellezo.ZAP.Unity
{
    public class AdClientConfigOptions
    {
        public AdClientConfigOptions()
        {
            Handle = NativeInterface.CreateClientConfigOptions();
        }

        internal NativeInterface.NativeHandle Handle { get; private set; }

        #region Accessors
        public bool DevelopmentModeEnabled
        {
            set { NativeInterface.SetDevelopmentModeEnabled(Handle, value); }
        }

        public bool ShouldInitFuseRewardedAds
        {
            set { NativeInterface.SetShouldInitFuseRewardedAds(Handle, value);}
        }
        #endregion Accessors
    }
}
