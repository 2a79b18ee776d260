public enum HeroType
{
	Hero,
	/// <summary>
	/// Unused keeps value 1 so that Knight and later members stay numbered as before.
	/// </summary>
	Unused, //Used to be Perk
	Knight,
	DialogHero,
	Dog,
	Cat,
	LimitedTime,
	Collectible,
	Monkey,
	All,
	Unique,
	Human,
	Major,
}
