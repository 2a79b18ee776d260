/*
 * Write-only settings for when an assertion component first checks and how it repeats, by frame
 * count or by time, plus the configured component.
 */
namespace UnityTest
{
    public interface IAssertionComponentConfigurator
    {
        int UpdateCheckStartOnFrame { set; }
        int UpdateCheckRepeatFrequency { set; }
        bool UpdateCheckRepeat { set; }
        float TimeCheckStartAfter { set; }
        float TimeCheckRepeatFrequency { set; }
        bool TimeCheckRepeat { set; }
        AssertionComponent Component { get; }
    }
}
