/// <summary>
/// Checks a whole ProtoSound; adds no checks beyond what DataValidatorAttribute gives.
/// </summary>
public class ProtoSoundValidator : DataValidatorAttribute
{
}
