/// <summary>
/// The social gift dialog of a theme (themed content): the gift dialog under its own type, so
/// the theme can find and close it.
/// </summary>
public class ThemedSocialGiftDialog : SocialGiftDialog
{
}
