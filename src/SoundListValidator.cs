/// <summary>
/// Checks a list of sound names; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class SoundListValidator : DataValidatorAttribute
{
}
