using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Catalogue of app ids, with helpers that filter friends by the apps they play and rank them in
/// the order the apps are given.
/// </summary>
public class WellezoApps
{
	/* enum for apps */
	public enum AppCode
	{
		/// <summary>
		/// GetAppCode returns Unknown when a name does not parse. Unknown is in none of the arrays
		/// below.
		/// </summary>
		Unknown				= -1,

		Poker				= 1,
		Scramble			= 8,
		Mafia_Wars			= 43,
		Yoville				= 45,
		Vampires			= 46,
		Street_Racing		= 47,
		Guild_of_Heroes 	= 57,
		Cafe_World			= 61,
		Coaster				= 62,
		Farmville			= 63,
		PetsVille			= 64,
		FishVille			= 66,
		FrontierVille		= 67,
		Treasure_Isle		= 69,
		CityVille			= 75,
		Empires_And_Allies 	= 81,
		Machitsuku			= 82,
		Adventure_World		= 88,
		The_Ville			= 90,
		Words_with_Friends  = 91,
		Chess_with_Friends	= 92,
		Hanging_with_Friends = 93,
		Words_with_Friends_Paid  = 95,
		Chess_with_Friends_Paid	= 96,
		Hanging_with_Friends_Paid = 97,
		CH_Cityville				= 98,
		CityVille_Hometown = 100,
		MW2 = 101,
		Words_With_Friends_HD = 107,
		Words_With_Friends_HD_Paid = 108,
		Scramble_With_Friends = 109,
		Scramble_With_Friends_Paid = 110,
		Slingo = 114,
		Hidden_Chronicles = 115,
		Mobile_Casino_Slots = 116,
		Mafia_Wars_Shakedown = 117,
		FarmVille_2 = 118,
		ForestVille = 119,
		Dragon_Wars = 220,
		Castleville = 223,
		Party = 227,
		Montopia = 228,
		Dream_Zoo = 232,
		Mojitomo = 233,
		Mojitomo_Paid = 234,
		Bingo = 235,
		Dream_Heights = 237,
		Dream_Pet_House = 238,
		Elite_Slots = 239,
		ChefVille = 240,
		CoasterVille = 241,
		CityVille_Holidaytown = 242,
		Bubble_Safari = 243,
		Zombie_Swipeout = 244,
		Hanging_with_Friends_HD_Free = 252,
		Hanging_with_Friends_HD_Paid = 253,
		Ruby_Blast = 254,
		Ayakashi = 263,
		ExampleVilleJS = 1032,

		Draw_Something_Paid = 5000001,
		Draw_Something = 5000002,

		Matching_With_Friends = 5000004,
		Matching_With_Friends_Paid = 5000005,
		Stars = 5000006,
		Puppy_World = 5000007,
		Puppy_World_Paid = 5000008,
		Boom_Friends = 5000009,
		Boom_Friends_Paid = 5000010,
		Gems_with_Friends = 5000014,
		Gems_with_Friends_Paid = 5000015,
		Mobile_Casino_Slots_HD = 5000021,
		Running_With_Friends = 5000036,
		Running_With_Friends_Paid = 5000037,
		CityVille2 = 5000044,
		Mobile_Sample_App = 5000048,
		farmville_two = 5000147, 
		economyserver = 5000210,
		economydemoapp = 5000211,
		Hidden_Shadows = 5000379,
		Guess_With_Friends_Paid = 5000389,
		Guess_With_Friends_Free = 5000390,
		FarmMobile = 5000401,
		examplewithfriends = 5000413,
		Ruby_Blast_Paid = 5000590,
		solstice_production = 5000599,
		Bubble_Reef = 5000630,
		Test_E2E_ZT_20 = 5000961,
		Ninja_Kingdom = 5000972,
		castlemobile = 5000977,
		War_of_the_Fallen = 5001000,
		Whats_the_Phrase = 5001130,
		Whats_the_Phrase_Paid = 5001131,
		farm_two_spovill = 5001201,
		drawsomethingtwo = 5001223,
		production_auto_test = 5001555,
		New_Scramble_With_Friends_Free = 5001638,
		wellezo_plus_poker = 5001645,
		castlevillemobile = 5001734,
		New_Scramble_With_Friends_Paid = 5001836,
		The_New_Scramble_HD = 5001909,
		Ninja_Boss = 5001958,
		draw_something_two = 5001971,
		Lucky_Games = 5002009,
		Puzzle_Charms = 5002020,
		Words_with_Friends_Localized_Free = 5002136,
		Ayakashi_for_Kakao = 5002163,
		one_word = 5002180,
		Words_with_Friends_Localized_Paid = 5002192,
		Words_with_Friends_Localized_HD_Free = 5002193,
		Words_with_Friends_Localized_HD_Paid = 5002194,
		Words_with_Friends_Localized_Android = 5002195,
		game_services = 5002274,
		slots = 5002308,
		Hit_It_Rich = 5002366,
		gdamronpoker = 5002460,
		ekawaharapoker = 5002474,
		richesofolympus = 5002520,
		testkora = 5002527,
		fttmobilereference = 5002530,
		ftt_eisler = 5002552,
		ftt_rrecuero = 5002554,
		ftt_dpowers = 5002555,
		ftt_tberry = 5002566,
		matttesttwelve = 5002592,
		mobile_test_app_push_notifications = 5002601,
		BarnStormer = 5002607,
		castlevilleca = 5002661,
		mafia_wars_iii_dev = 5002666,
		TropicThunder = 5003487
	};
	/// <summary>
	/// The order matters. GetFriendsThatPlayVille ranks friends by this sequence, with earlier
	/// entries first. The bracketed size must equal the number of entries or the initializer will
	/// not compile.
	/// </summary>
	public static AppCode[] villeApps = new AppCode[7] { AppCode.Farmville, AppCode.FrontierVille, AppCode.CityVille, AppCode.FarmVille_2, AppCode.Castleville, AppCode.ChefVille, AppCode.CoasterVille };
	public static AppCode[] farmApps = new AppCode[2] { AppCode.Farmville, AppCode.FarmVille_2 };
	/// <summary>
	/// This holds 44 entries, which matches the declared length. Keep the two equal when adding or
	/// removing titles.
	/// </summary>
	public static AppCode[] tier2Apps = new AppCode[44] { AppCode.Poker, AppCode.Scramble, AppCode.Mafia_Wars, AppCode.Coaster, AppCode.Words_with_Friends, 
	AppCode.Chess_with_Friends, AppCode.Hanging_with_Friends, AppCode.Words_with_Friends_Paid, AppCode.Chess_with_Friends_Paid, AppCode.Hanging_with_Friends_Paid,   	
	AppCode.Words_With_Friends_HD, AppCode.Words_With_Friends_HD_Paid, AppCode.Scramble_With_Friends, AppCode.Scramble_With_Friends_Paid, AppCode.Hidden_Chronicles, 
	AppCode.Bubble_Safari, AppCode.Hanging_with_Friends_HD_Free, AppCode.Hanging_with_Friends_HD_Paid, AppCode.Ruby_Blast, AppCode.Draw_Something_Paid, AppCode.Draw_Something,
	AppCode.Matching_With_Friends, AppCode.Matching_With_Friends_Paid, AppCode.Gems_with_Friends, AppCode.Gems_with_Friends_Paid, AppCode.Running_With_Friends,  
	AppCode.Running_With_Friends_Paid, AppCode.Hidden_Shadows, AppCode.Ninja_Kingdom, AppCode.Whats_the_Phrase, AppCode.Whats_the_Phrase_Paid, AppCode.drawsomethingtwo, 
	AppCode.New_Scramble_With_Friends_Free, AppCode.New_Scramble_With_Friends_Paid, AppCode.The_New_Scramble_HD, AppCode.draw_something_two, AppCode.Puzzle_Charms,  
	AppCode.Words_with_Friends_Localized_Free, AppCode.Words_with_Friends_Localized_Paid, AppCode.Words_with_Friends_Localized_HD_Free, AppCode.Words_with_Friends_Localized_HD_Paid,
	AppCode.Words_with_Friends_Localized_Android, AppCode.slots, AppCode.Hit_It_Rich };

	/// <summary>
	/// Enum.Parse matches names case-sensitively. It also accepts numeric text: "63" gives
	/// Farmville, and an undefined number such as "7" gives (AppCode)7 rather than Unknown. Null,
	/// empty or unmatched text throws, and the catch turns that into Unknown.
	/// </summary>
	public static AppCode GetAppCode(string name)
	{
		try
		{
			AppCode appCode = (AppCode)Enum.Parse(typeof(AppCode), name);
			return appCode;
		}
		catch
		{
			return AppCode.Unknown;
		}
	}
					
	public static string GetAppName(int id)
	{
		// Ids with no AppCode member, such as 2, return null.
		if (Enum.IsDefined(typeof(AppCode), id))		
			return Enum.GetName(typeof(AppCode), (AppCode)id);
		else
			return null;
	}
    
	public static string GetAppName(AppCode code)
	{
		return GetAppName((int)code);
	}

	/// <summary>
	/// Int32.Parse throws on null, non-numeric or out-of-range text, and nothing here catches it.
	/// </summary>
	public static string GetAppName(string id)
	{
		return (GetAppName(Int32.Parse(id)));			
	}

	/// <summary>
	/// Returns a sorted list of friends who play any of the specified apps ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of the games given, ordered by app then next app, etc.
	/// </returns>
	/// <param name='apps'>
	/// List of applications to filter friends by and to sort the resulting list by.
	/// </param>
	/// <param name='friendList'>
	/// Friend list to filter by those who play the specified app
	/// </param>
	public static List<Friend> GetFriendsThatPlay(List<int> apps, IEnumerable<Friend> friendList)
	{
		// A friend is added at most once, because the inner loop stops at the first app they play.
		// An empty apps list gives an empty result.
		List<Friend> friendListResult = new List<Friend>();
		
		foreach (Friend friend in friendList)
		{			
			foreach (int app in apps)
			{	
				if (friend.PlaysApp(app))
				{
					friendListResult.Add(friend);
					break;
				}	
			}
			
		}
		
		// OrderBy is a stable sort, so friends the comparer treats as equal keep their order from
		// friendList.
		return friendListResult.OrderBy(f => f, new FriendsThatPlayComparer(apps)).ToList();
	}
	
	/// <summary>
	/// Returns a sorted list of friends who play any of the specified apps ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of the games given, ordered by app then next app, etc.
	/// </returns>
	/// <param name='apps'>
	/// List of applications to filter friends by and to sort the resulting list by.
	/// </param>
	/// <param name='friendList'>
	/// Friend list to filter by those who play the specified app
	/// </param>
	public static List<Friend> GetFriendsThatPlay(int[] apps, IEnumerable<Friend> friendList)
	{
		// This copies the array into a list in the same order, and that order sets the ranking
		// priority.
		List<int> list = apps.OfType<int>().ToList();
		
		return GetFriendsThatPlay(list, friendList);
	}
	
	/// <summary>
	/// Returns a sorted list of friends who play any of the specified apps ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of the games given, ordered by app then next app, etc.
	/// </returns>
	/// <param name='apps'>
	/// List of applications to filter friends by and to sort the resulting list by.
	/// </param>
	/// <param name='friendList'>
	/// Friend list to filter by those who play the specified app
	/// </param>
	public static List<Friend> GetFriendsThatPlay(int app, IEnumerable<Friend> friendList)
	{
		List<int> list = new List<int> { app };
		
		return GetFriendsThatPlay(list, friendList);
	}
	
	/// <summary>
	/// Returns a sorted list of friends who play any of the specified apps ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of the games given, ordered by app then next app, etc.
	/// </returns>
	/// <param name='apps'>
	/// List of applications to filter friends by and to sort the resulting list by.
	/// </param>
	/// <param name='friendList'>
	/// Friend list to filter by those who play the specified app
	/// </param>
	public static List<Friend> GetFriendsThatPlay(AppCode app, IEnumerable<Friend> friendList)
	{
		return GetFriendsThatPlay((int)app, friendList);
	}
	
	/// <summary>
	/// Returns a sorted list of friends who play any of the specified apps ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of the games given, ordered by app then next app, etc.
	/// </returns>
	/// <param name='apps'>
	/// List of applications to filter friends by and to sort the resulting list by.
	/// </param>
	/// <param name='friendList'>
	/// Friend list to filter by those who play the specified app
	/// </param>
	public static List<Friend> GetFriendsThatPlay(AppCode[] apps, IEnumerable<Friend> friendList)
	{
		// The conversion keeps the array order, so ranking still follows the caller's sequence.
		int[] list = Array.ConvertAll(apps, value => (int)value);
		
		return GetFriendsThatPlay(list, friendList);
	}
	
	/// <summary>
	/// Returns a list of friends who play any tier 1 wellezo game
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any of tier 1 games
	/// </returns>
	/// <param name='friendList'>
	/// Friend list to filter for tier 1 players
	/// </param>
	public static List<Friend> GetFriendsThatPlay(IEnumerable<Friend> friendList)
	{
		// The app lists are not used here. A friend is kept when AppsPlayed() is above zero, and
		// the result is not sorted.
		List<Friend> friendListResult = new List<Friend>();
		
		foreach (Friend friend in friendList)
		{			
			if (friend.AppsPlayed() > 0)			
				friendListResult.Add(friend);			
			
		}
		return friendListResult;
	}

	/// <summary>
	/// Returns a sorted list of friends who play any ville game ordered by the first app then the next and so on
	/// </summary>
	/// <returns>
	/// List of FBFriends who play any ville title, ordered by app then next app, etc.
	/// </returns>
	/// <param name='friendList'>
	/// Friend list to filter by those who play any ville title
	/// </param>
	public static List<Friend> GetFriendsThatPlayVille(IEnumerable<Friend> friendList)
	{
		return GetFriendsThatPlay(villeApps, friendList);
	}
	
	/* friends that play comparer */ 
	private class FriendsThatPlayComparer : IComparer<Friend>
	{
		/// <summary>
		/// This holds the caller's list itself, not a copy.
		/// </summary>
		private List<int> appOrder;
		public FriendsThatPlayComparer( List<int> apps)
		{
			appOrder = apps;
		}
		
		/// <summary>
		/// Apps are walked in priority order, and the first app that only one of the two friends
		/// plays decides. The friend who plays it sorts first. Example with apps [63, 75], f1
		/// playing only 75 and f2 only 63: at 63, first=0 and second=1, so it returns 1 and f2
		/// precedes f1.
		/// </summary>
		public int Compare(Friend f1, Friend f2)
		{
			int first = 0;
			int second = 0;
			foreach (int app in appOrder)
			{						
				first = (f1.PlaysApp(app)) ? 1 : 0;
				second = (f2.PlaysApp(app)) ? 1 : 0;
				if (first != second)
				{
					return second - first;
				}
			}
			// Friends who play exactly the same subset of the listed apps compare as equal.
			return 0;
		}
	}
}
