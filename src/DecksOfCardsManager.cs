/*
 * Creates one CardDeck for each ProtoDeckOfCards database entry, keyed by the entry's key, and
 * routes draw, peek and random-chance requests to the deck with that key. Unknown keys return
 * null. Decks are created in Start, and each deck's GenerateDeck runs once, on the first
 * GameDidLoad notification, after which the handler unsubscribes. Each deck's seed, size, use
 * count and initialized flag are saved to the user blob under short keys. Restore writes only into
 * decks that already exist, so it depends on Start having created them.
 */
using UnityEngine;
using System.Collections.Generic;

// see: CardDeck.cs for heavy lifting implementation

public class DecksOfCardsManager : MonoBehaviour, IUserBlobCallbacks2
{
	// singleton instance
	public static DecksOfCardsManager Instance = null;
	
	// keep track of decks
	private SODictionary<CardDeck> decks = new SODictionary<CardDeck>();
	
	// *** SINGLETON implementation ***
	public DecksOfCardsManager()
	{
		// only set instance on the most derived instance.
		if (this.GetType()==typeof(DecksOfCardsManager))
		{
			Instance = this;
		}
	}
	
	public bool ApplyDeckFix
	{
		get { return (int)PelneVexDatabase.GetSetting("DeckOfCardsFixShuffle") >= 1; }
	}
	
	public SODictionary<CardDeck> Decks
	{
		get { return decks; }
	}
	
	// destroyed instance
	void OnDestroy()
	{
		// remove singleton on destroy, unless another singleton that derives has been initialized.
		Instance = null;
	}

	// create decks and register them
	public void Awake()
	{
		// Registration happens in Awake, so the manager is known to the game manager before Start
		// creates any decks.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
	}

	void Start()
	{
		Dictionary<string, ProtoDeckOfCards> deckDictionary = PelneVexDatabase.GetDataByType<ProtoDeckOfCards>(true);
		foreach (KeyValuePair<string, ProtoDeckOfCards> deck in deckDictionary)
		{
			decks.Add(deck.Key, new CardDeck(deck.Value));
		}
		TormeVexNotifications.GameDidLoad += OnGameDidLoad;
	}

	private void OnGameDidLoad()
	{
		TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
		foreach(KeyValuePair<string, object> pairs in decks)
		{
			// The dictionary yields object values, so each one is cast back to CardDeck.
			CardDeck deck = pairs.Value as CardDeck;
			deck.GenerateDeck();
		}		
	}

	// return roll matching key
	public ProtoRandomCard GetNextRoll(string rollKey, bool allowNone = false, bool ignoreCardFilter = false)
	{
		if (decks.ContainsKey(rollKey))
		{
			return decks[rollKey].GetNextCard(allowNone, ignoreCardFilter);
		}
		
		return null;
	}

	public ProtoRandomCard GetCardByRandomChance(string rollKey)
	{
		if(decks.ContainsKey(rollKey))
		{
			return decks[rollKey].GetCardByRandomChance();
		}

		return null;
	}

	// return roll matching key
	public ProtoRandomCard PeekNextRoll(string rollKey, int dist=1, bool allowNone = false, bool ignoreCardFilter = false)
	{
		if (decks.ContainsKey(rollKey))
		{
			return decks[rollKey].PeekNextCard(dist, allowNone, ignoreCardFilter);
		}
		
		return null;
	}

	public CardDeck GetDeck(string deckId)
	{
		CardDeck ret = null;
		decks.TryGetValue(deckId, out ret);
		return ret;
	}
	
	public static object GetNumCardItemsInShuffle(ProtoExpressionEvalContext evalContext, object[] args)
	{
		// This is an expression function, so arguments arrive as boxed objects in the fixed order
		// deckId, itemId, startDist, endDist, ignoreCardFilter. The unboxing casts below require
		// exact types, and a boxed long in an int slot throws InvalidCastException.
		ProtoExpression.CheckArgCount("GetNumCardItemsInShuffle", args, "deckId", "itemId", "startDist", "endDist", "ignoreCardFilter");
		string deckId = (string) args[0];
		string itemId = (string) args[1];
		int startDist = (int) args[2];
		int endDist = (int) args[3];
		bool ignoreCardFilter = (bool) args[4];

		DecksOfCardsManager decksManager = DecksOfCardsManager.Instance;
		if(decksManager == null)
		{
			// A missing manager or deck counts as zero matching items rather than an error.
			return 0;
		}

		CardDeck deck = decksManager.GetDeck(deckId);
		if(deck == null)
		{
			return 0;
		}
		return deck.GetNumCardItemsInShuffle(itemId, startDist, endDist, ignoreCardFilter, -1);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blobDict = new BlobSaveDictionary();
		foreach(KeyValuePair<string, object> pairs in decks)
		{
			BlobSaveDictionary deckDict = new BlobSaveDictionary();
			blobDict.Add(pairs.Key, deckDict);

			var deck = pairs.Value as CardDeck;
			// These short keys must match the ones read in RestoreFromBlobData.
			deckDict.Add("rs", deck.RandomSeed);
			deckDict.Add("ds", deck.DeckSize);
			deckDict.Add("uc", deck.UseCount);
			deckDict.Add("i", deck.Initialized);
		}
		return blobDict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		foreach(KeyValuePair<string, object> pairs in ht)
		{
			string deckKey = pairs.Key;
			Dictionary<string, object> deckDict = pairs.Value as Dictionary<string, object>;
			CardDeck deck;
			// Saved entries whose key has no matching deck are skipped.
			decks.TryGetValue(deckKey, out deck);
			if(deck != null)
			{
				// Missing keys fall back to 0 or false.
				deck.RandomSeed = deckDict.GetOrDefault("rs", 0);
				deck.UseCount = deckDict.GetOrDefault("uc", 0);
				deck.DeckSize = deckDict.GetOrDefault("ds", 0);
				deck.Initialized = deckDict.GetOrDefault("i", false);					
			}
		}
	}
}
