/// <summary>
/// Base of a building's construction site: the object that stands in the building's place while
/// it is built, and takes the player's touches.
/// </summary>
public abstract class SVConstructionSite : SVTouchBehavior
{
}
