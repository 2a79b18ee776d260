/// <summary>
/// Validator attribute exposing a comma SEPARATOR constant and IS_WARNING set to false.
/// </summary>
public class ProtoEosExperimentValidator : DataValidatorAttribute
{
    public const char SEPARATOR = ',';

    public const bool IS_WARNING = false;
}
