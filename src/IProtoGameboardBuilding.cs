using System.Collections.Generic;

public interface IProtoGameboardBuilding
{
	/// <summary>
	/// If the expression returns true, the player can repair this pulicParkingLot
	/// </summary>
	ProtoExpression gameboardUnlockExpression
	{
		// Unlock, visible and destroy are separate expressions, each evaluated on its own.
		get;
		set;
	}
	
	/// <summary>
	/// If the expression returns true, draw this building on the gameboard.
	/// </summary>
	ProtoExpression gameboardVisibleExpression
	{
		get;
		set;
	}
	
	/// <summary>
	/// If the expression returns true, remove this from the gameboard
	/// </summary>
	ProtoExpression gameboardDestroyExpression
	{
		get;
		set;
	}
	
	/// <summary>
	/// Cost to unlock the gameboard building
	/// </summary>
	KeyValuePair<string, int>[] gameboardUnlockCosts
	{
		// Pairs of a string key and an int amount; ignored whenever gameboardUnlockHeroId differs
		// from "default".
		get;
		set;
	}
	
	/// <summary>
	/// The hero id needed to unlock this gameboard building. 
	/// If this value is anything other than "default", the gameboardUnlockCosts will be ignored.
	/// </summary>
	string gameboardUnlockHeroId
	{
		// Compared to the literal "default"; that value means the costs apply instead of a hero.
		get;
		set;
	}
	
	/// <summary>
	/// If this proto has a gameboard building.  If this is true, the gameboard 
	/// expressions must be present and the building will be added to the 
	/// board builder and can be found by the gameboard.
	/// </summary>
	bool isGameboardBuilding
	{
		get;
		set;
	}
}
