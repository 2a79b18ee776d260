/// <summary>
/// Empty DataValidatorAttribute subclass that is the base of the Connect4, Crafting and Leaderboard
/// event validators.
/// </summary>
public class ProtoEventV2Validator : DataValidatorAttribute
{
}
