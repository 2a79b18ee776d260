/// <summary>
/// Checks a whole ProtoSetting; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoSettingValidator : DataValidatorAttribute
{
}
