/// <summary>
/// Lowers rendering cost on slow devices by capping the frame rate, reducing the resolution ratio
/// and switching shader quality. Each ratio compares a DPI limit from database settings with the
/// screen DPI. The chosen ratio is stored in PlayerPrefs and applied through SVUIHelper.
/// InitializeStaticDefcon reapplies what the stored DeviceRatingController level requires.
/// IncreaseDefconLevel moves to the next level that actually changes something.
/// </summary>
public class DefconController
{
    private const string MAX_DPI_SETTING = "MaxDPISetting";
    private const string LOWER_DPI_SETTING = "LowerDPISetting";
    private const string MIN_DPI_SETTING = "MinDPISetting";
    private const string MIN_FPS_SETTING = "MinFPS";
    private const string TARGET_FRAME_RATE_SETTING = "TargetFrameRate";
    public const string RECOMMENDED_RATIO_FLAG = "RecommendedRatio";

    /// <summary>
    /// The DPI cap is the smaller of MaxDPISetting and 1080 divided by the physical screen height.
    /// E.g. setting 400, height 4 and DPI 450 give a cap of 270 and a ratio of 0.6. A cap of 100 or
    /// less, or a DPI at or under the cap, yields 1.
    /// </summary>
    public static float MaxDPIRatio
    {
        get
        {
            float maxDPI = (float)PelneVexDatabase.GetSetting(MAX_DPI_SETTING);
            maxDPI = UnityEngine.Mathf.Min(maxDPI, 1080f / SVUIHelper.PhysicalScreenSize.y);
            if (SVUIHelper.DPI > maxDPI && maxDPI > 100)
                return maxDPI/SVUIHelper.DPI;
            return 1f;
        }
    }

    /// <summary>
    /// Brings the screen DPI down to LowerDPISetting, e.g. 320 / 480 gives about 0.67, or 1 when
    /// the DPI is not above it. MinDPIRatio below works the same way with MinDPISetting.
    /// </summary>
    public static float RecommendedDPIRatio
    {
        get
        {
            float recommendedDPI = (float)PelneVexDatabase.GetSetting(LOWER_DPI_SETTING);
            if (SVUIHelper.DPI > recommendedDPI)
                return recommendedDPI/SVUIHelper.DPI;
            return 1f;
        }
    }

    public static float MinDPIRatio
    {
        get
        {
            float minDPI = (float)PelneVexDatabase.GetSetting(MIN_DPI_SETTING);
            if (SVUIHelper.DPI > minDPI)
                return minDPI/SVUIHelper.DPI;
            return 1f;
        }
    }

    /// <summary>
    /// Order matters because the device-name check may raise the stored level first, so the shader
    /// choice and the resolution reapplied from PlayerPrefs follow the final level.
    /// </summary>
    public static void InitializeStaticDefcon()
    {
        SetKnownCrappyDeviceDefcon();
        SetShaderQuality(!DeviceRatingController.IsDefconEnabled(DeviceCapability.LOW_QUALITY_SHADERS));

        if(ShouldLowerResolution())
            SVUIHelper.SetResolutionRatio(RecommendedResolutionRatio);
    }

    /// <summary>
    /// Raises the stored level to LOW_QUALITY_SHADERS when the graphics device name matches the
    /// pattern, but leaves a level already at or past it unchanged.
    /// </summary>
    static void SetKnownCrappyDeviceDefcon()
    {
        if(!DeviceRatingController.IsDefconEnabled(DeviceCapability.LOW_QUALITY_SHADERS))
        {
            var adrenoCrappySeries = new System.Text.RegularExpressions.Regex("Adreno.*2\\d{2}");
            if(adrenoCrappySeries.IsMatch(UnityEngine.SystemInfo.graphicsDeviceName))
                DeviceRatingController.DeviceDefcon = DeviceCapability.LOW_QUALITY_SHADERS;
        }
    }

    public void InitializeDataDependentDefcon()
    {
        // Forced to 30 once LOWER_FPS is enabled. A value under 30 leaves Unity's frame-rate
        // target as it was.
        int targetFps = (int)PelneVexDatabase.GetSetting(TARGET_FRAME_RATE_SETTING);
        if(DeviceRatingController.IsDefconEnabled(DeviceCapability.LOWER_FPS))
            targetFps = 30;
        if(targetFps >= 30)
            UnityEngine.Application.targetFrameRate = targetFps;

        // Clamps the current ratio into MinDPIRatio..MaxDPIRatio, and the setter both stores and
        // applies the clamped value.
        if(SVUIHelper.CurrentRatio > MaxDPIRatio)
            RecommendedResolutionRatio = MaxDPIRatio;
        if(SVUIHelper.CurrentRatio < MinDPIRatio)
            RecommendedResolutionRatio = MinDPIRatio;
    }

    public bool CanIncreaseDefconLevel() { return DeviceRatingController.GetNextDefcon() != DeviceCapability.INVALID; }
    /// <summary>
    /// Tries each level after the stored one and keeps the first that SetDefcon applies. If none
    /// applies, the loop ends on INVALID, which the DeviceDefcon setter stores as HIGHEST_DEFCON.
    /// </summary>
    public void IncreaseDefconLevel(float forFrameTime)
    {
        var defcon = DeviceRatingController.GetNextDefcon();
        while(defcon != DeviceCapability.INVALID)
        {
            if(SetDefcon(defcon, forFrameTime))
                break;
            defcon = DeviceRatingController.GetNextDefcon(defcon);
        }
        DeviceRatingController.DeviceDefcon = defcon;
    }

    /// <summary>
    /// True only when a setting changed. False means the level would have no effect now, so
    /// IncreaseDefconLevel tries the next one.
    /// </summary>
    public bool SetDefcon(DeviceCapability defcon, float forFrameTime)
    {
        switch(defcon)
        {
            case DeviceCapability.LOWER_FPS:
                if(UnityEngine.Application.targetFrameRate <= 30)
                    return false;

                UnityEngine.Application.targetFrameRate = 30;
                SetShaderQuality(true);
                break;

            case DeviceCapability.MEDIUM_RESOLUTION:
                float prefRatio = RecommendedDPIRatio;
                if(prefRatio == 1)
                    return false;

                RecommendedResolutionRatio = prefRatio;
                SetShaderQuality(true);
                break;

            case DeviceCapability.LOW_QUALITY_SHADERS:
                if(!UnityEngine.Shader.IsKeywordEnabled("HIGH_QUALITY"))
                    return false;

                SetShaderQuality(false);
                break;

            case DeviceCapability.LOWER_RESOLUTION:
                int minFps = (int)PelneVexDatabase.GetSetting(MIN_FPS_SETTING);
                // A MinFPS setting of 0 or less falls back to 24.
                minFps = minFps > 0 ? minFps : 24;
                // 1 / forFrameTime is the achieved rate, taken over minFps, then scaled by
                // RecommendedDPIRatio and floored at MinDPIRatio. E.g. frame time 0.05 gives 20,
                // 20 / 24 is about 0.83, and times 0.75 that gives 0.625.
                float lowResRatio = 1f / forFrameTime/minFps;
                lowResRatio *= RecommendedDPIRatio;
                lowResRatio = UnityEngine.Mathf.Max(lowResRatio, MinDPIRatio);
                RecommendedResolutionRatio = lowResRatio;
                SetShaderQuality(false);
                break;

            default:
            case DeviceCapability.INVALID:
            case DeviceCapability.NO_ACTION:
                return false;
        }

        return true;
    }

    public static bool ShouldLowerResolution() { return DeviceRatingController.IsDefconEnabled(DeviceCapability.MEDIUM_RESOLUTION) || DeviceRatingController.IsDefconEnabled(DeviceCapability.LOWER_RESOLUTION); }

    /// <summary>
    /// Toggles the paired shader keywords, LOD limit 2000 or 200, and antialiasing 4 or 0.
    /// SetDefcon checks the HIGH_QUALITY keyword to tell whether shaders are already lowered.
    /// </summary>
    public static void SetShaderQuality(bool highQuality)
    {
        if(highQuality)
        {
            UnityEngine.Shader.EnableKeyword("HIGH_QUALITY");
            UnityEngine.Shader.DisableKeyword("LOW_QUALITY");
            UnityEngine.Shader.globalMaximumLOD = 2000;
            UnityEngine.QualitySettings.antiAliasing = 4;
        }
        else
        {
            UnityEngine.Shader.DisableKeyword("HIGH_QUALITY");
            UnityEngine.Shader.EnableKeyword("LOW_QUALITY");
            UnityEngine.Shader.globalMaximumLOD = 200;
            UnityEngine.QualitySettings.antiAliasing = 0;
        }
    }

    /// <summary>
    /// Reads the stored ratio only while ShouldLowerResolution holds, otherwise returns 1. Setting
    /// it always stores and applies the value.
    /// </summary>
    public static float RecommendedResolutionRatio
    {
        get
        {
            if(ShouldLowerResolution())
                return UnityEngine.PlayerPrefs.GetFloat(RECOMMENDED_RATIO_FLAG);
            return 1f;
        }
        set
        {
            UnityEngine.PlayerPrefs.SetFloat(RECOMMENDED_RATIO_FLAG, value);
            SVUIHelper.SetResolutionRatio(value);
        }
    }
}
