using UnityEngine;


/// <summary>
/// Provides storage and notification of the current level.
/// </summary>
public sealed class SVLevelManager : MonoBehaviour
{
	public static SVLevelManager Instance;
	
	public const string LevelingInventoryName = "currency";
	public const string XpCurrencyName = "xp";
	public const string LevelCurrencyName = "level";
	
	SVInventory inventory ;
	private const string MAX_LEVEL_SETTING = "MaxLevel";
	
	// instance variables instead of static for SVAutomate to be able to influence expression evaluation
	public int overrideExpressionLevel { get; set; }

	/// <summary>
	/// Any subclass leaves Instance untouched, so only an exact SVLevelManager becomes the shared
	/// instance, and the last one constructed wins.
	/// </summary>
	public SVLevelManager()
	{
		if (GetType() == typeof(SVLevelManager))
		{
			Instance = this;
		}
	}

	// internal variable of current cached XP
	private int _xp;

	#region expression functions

	public static object getLevel(ProtoExpressionEvalContext evalContext, object[] args) {

		ProtoExpression.CheckArgCount("getLevel", args);

		SVLevelManager a = SVLevelManager.Instance;
		if (a != null)
		{
			// A positive override takes precedence over the real level, so zero or a negative
			// value means no override.
			if(a.overrideExpressionLevel > 0)
				return a.overrideExpressionLevel;
			return a.Level;
		}
		else
			return 0;
	}
	
	public static object getLevelFloat(ProtoExpressionEvalContext evalContext, object[] args) {
		
		ProtoExpression.CheckArgCount("getLevelFloat", args);
		
		SVLevelManager a = SVLevelManager.Instance;
		// With no instance this returns 0 as a float, matching getLevel's fallback of 0.
		return a == null ? (float)0 : (float)a.Level;
	}
	#endregion

	public int XP {
		get {
			return _xp;
		}
	}

	private void calculateXP() {
		_xp = inventory == null ? 0 : inventory.GetCount(XpCurrencyName);
	}

	// internal variable for cached level
	private int _level;

	public int Level {
		get {
			return _level;
		}
	}

	private void calculateLevel() {
		_level = inventory == null ? 0 : inventory.GetCount(LevelCurrencyName);
	}

	public static event LevelUpHandler LevelUp;

	public static void RaiseLevelUp (SVLevelManager levelManager, ProtoLevel protoLevel) {
		if (LevelUp != null) {
			LevelUp (levelManager, protoLevel);
		}
	}



	void Awake()
	{
		ProtoExpressionInit();
	}
	
	void OnDestroy()
	{
		Instance = null;


		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		TormeVexNotifications.InventoryLoadedFromBlob -= onInventoryLoadedFromBlob;
	}
	
	void OnResourceChanged (string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (itemName == XpCurrencyName) {
			calculateXP();
			// Runs after the cached XP is refreshed so IsMaxLevel uses the current Level; amount
			// is the new XP total, not the delta.
			CapXP(amount);		
		}

		if (itemName == LevelCurrencyName) {
			calculateLevel();
		}
	}
	
	void onInventoryLoadedFromBlob(string inventoryName)
	{
		calculateXP();
		calculateLevel();
	}
	
	/// <summary>
	/// Caps the XP addition to make sure we don't go past our max level.
	/// This doesn't actually change the number that gets sent to the player
	/// but it does cap it back after the fact.
	/// </summary>
	/// <param name="amount">Amount.</param>
	private void CapXP(int amount)
	{
		// Only trims XP once the level has reached GetMaxLevel; below the cap XP is left alone.
		if (IsMaxLevel ()) {
			ProtoLevel protoLevel = PelneVexDatabase.GetProtoLevelForLevel (Level + 1);

			// the protoLevel stores the xp requirement to get to that level
			// so if we're at the max level +1 is the next level, +1 is not >= 
			// so the max we want to go is the protoLevel we just got + 1.
			// also cap it so we don't go negative xp somehow
			if (protoLevel != null && amount > protoLevel.xpRequirement) {

				// take away the extra xp
				inventory.Remove(XpCurrencyName, amount - protoLevel.xpRequirement, "Max Level Overflow", null);
			}
		}
	}

	[ProtoExpressionMethodTableSetup]
	private static void ProtoExpressionInit()
	{
		ProtoExpression.RegisterFunction("getLevel", null, getLevel);
		ProtoExpression.RegisterFunction("getLevelFloat", null, getLevelFloat);
	}
	// Use this for initialization
	void Start () {
		// If the inventory is missing, no notifications are subscribed and XP and Level stay 0.
		inventory = SVPlayer.Instance.GetInventory(LevelingInventoryName);

		if (inventory == null) {
			return;
		}

		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		TormeVexNotifications.InventoryLoadedFromBlob += onInventoryLoadedFromBlob;
		calculateLevel();
		calculateXP();
	}
	
	// has to be done -before- the SetInventory data is cloned into the device inventory
	public void SetLevelForSimulation(int level)
	{
		_level = level;
	}
	
	public bool IsMaxLevel ()
	{
		// Levels above the maximum also count as max level.
		return (GetMaxLevel () <= Level);
	}
	
	public static int GetMaxLevel()
	{
		// First get the max level from settings, or the catch-all engine database
		int maxLevel = (int)PelneVexDatabase.GetSetting (MAX_LEVEL_SETTING);
		
		// Next if there is a max proto level in the database, use that, since we can't go
		// over that amount.
		int maxProtoLevel = PelneVexDatabase.GetMaxLevel().level;
		
		// use the minimum of the two max levels
		return Mathf.Min(maxLevel, maxProtoLevel);
	}

	// normalize the XP values with the amount of XP we have
	// if you have a level, but no XP we'll set your XP to = the minimum XP for that level
	// if you have an XP value, but your level is over we'll set your level to the level you should be at
	public void Normalize()
	{
		int currentXP = inventory.GetCount(XpCurrencyName);
		int currentLevel = inventory.GetCount(LevelCurrencyName);
		
		ProtoLevel properLevelForXP = PelneVexDatabase.GetProtoLevelForXp (currentXP);
		int maxLevel = GetMaxLevel();
		
		// Nothing is corrected once the stored level reaches the maximum, even if XP disagrees.
		if (currentLevel != properLevelForXP.level && currentLevel < maxLevel) {
			
			if (currentLevel > properLevelForXP.level) {

				// Not at proper XP for level, add difference of XP to make up so it's correct
				ProtoLevel currentProto = PelneVexDatabase.GetProtoLevelForLevel(currentLevel);
				// Raises XP to exactly the stored level's requirement, e.g. 3000 required with
				// 2400 held adds 600.
				int diff = currentProto.xpRequirement - currentXP;
				// The note string concatenates the ProtoLevel object itself, not its level number.
				inventory.Add(XpCurrencyName, diff, "XpNormalize", false, "current level- " + currentProto + " and proper level- " + properLevelForXP.level, true);

			} else if (currentLevel < properLevelForXP.level) {
				
				ProtoLevel nextProtoLevel = PelneVexDatabase.GetProtoLevelForLevel(currentLevel+1);
				if (nextProtoLevel != null) {
					// Raises XP to the next level's requirement, so the level can move up one step
					// at a time.
					int diff = nextProtoLevel.xpRequirement - currentXP;
					inventory.Add(XpCurrencyName, diff, "XpNormalize", false, "current level- " + currentLevel + " and proper level- " + properLevelForXP.level + " -- adding 1", true);
				}
			}
		}
	}
}
