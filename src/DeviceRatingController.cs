/// <summary>
/// Keeps the device's degradation level as an integer in PlayerPrefs. A level counts as enabled
/// when the stored value is at or above it. The next level is the following integer, if the enum
/// defines it.
/// </summary>
public static class DeviceRatingController
{
    public const string DEVICE_CAPABILITY_FLAG = "DeviceCapability";
    public const DeviceCapability HIGHEST_DEFCON = DeviceCapability.LOWER_RESOLUTION;

    public static DeviceCapability DeviceDefcon
    {
        get
        {
            return (DeviceCapability)UnityEngine.PlayerPrefs.GetInt(DEVICE_CAPABILITY_FLAG);
        }
        set
        {
            // Running past the last level stores HIGHEST_DEFCON, so finished escalation stays at
            // the top.
            if(value == DeviceCapability.INVALID)
                value = HIGHEST_DEFCON;

            UnityEngine.PlayerPrefs.SetInt(DEVICE_CAPABILITY_FLAG, (int)value);
        }
    }

    public static bool IsDefconEnabled(DeviceCapability defcon) { return (int)DeviceDefcon >= (int)defcon; }

    /// <summary>
    /// Any stored integer the enum does not define is reset to NO_ACTION.
    /// </summary>
    public static void ValidateDeviceRating()
    {
        var defcon = UnityEngine.PlayerPrefs.GetInt(DEVICE_CAPABILITY_FLAG);
        if(!DefconExists(defcon))
            DeviceDefcon = DeviceCapability.NO_ACTION;
    }

    public static bool DefconExists(int defcon) { return System.Enum.IsDefined(typeof(DeviceCapability), defcon); }

    public static DeviceCapability GetNextDefcon(DeviceCapability defcon)
    {
        int next = (int)defcon + 1;
        if (DefconExists(next))
            return defcon + 1;
        return DeviceCapability.INVALID;
    }

    public static DeviceCapability GetNextDefcon() { return GetNextDefcon(DeviceDefcon); }
}
