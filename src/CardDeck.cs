using System;
using System.Collections.Generic;

/// <summary>
/// A deck of cards (a loot table drawn without replacement): each card of the proto is in the
/// deck in proportion to its chance, the deck holds deckSize cards, empty places draw none, and
/// it is shuffled from a saved seed, so the same player draws the same cards after a reload.
/// UseCount cards were drawn; once a deck is used up the next shuffle starts.
/// </summary>
public class CardDeck
{
	private readonly ProtoDeckOfCards _data;

	public CardDeck(ProtoDeckOfCards data)
	{
		_data = data;
	}

	public int RandomSeed { get; set; }

	public int DeckSize { get; set; }

	public int UseCount { get; set; }

	public bool Initialized { get; set; }

	/// <summary>
	/// A new deck gets a seed and its size; a restored one keeps them.
	/// </summary>
	public void GenerateDeck()
	{
		if (Initialized && DeckSize > 0)
		{
			return;
		}
		RandomSeed = new Random().Next();
		DeckSize = Math.Max(_data.deckSize, 1);
		UseCount = 0;
		Initialized = true;
	}

	/// <summary>
	/// The cards of shuffle number n, in drawing order (null for an empty place).
	/// </summary>
	private List<ProtoRandomCard> GetShuffle(int shuffleNumber)
	{
		List<ProtoRandomCard> shuffle = new List<ProtoRandomCard>(DeckSize);
		float totalChance = 0f;
		foreach (ProtoRandomCard card in _data.cards ?? new ProtoRandomCard[0])
		{
			totalChance += card.chance;
		}
		// Chances below a total of 1 leave empty places; above it they are weights.
		float scale = totalChance > 1f ? DeckSize / totalChance : DeckSize;
		foreach (ProtoRandomCard card in _data.cards ?? new ProtoRandomCard[0])
		{
			int count = (int)Math.Round(card.chance * scale);
			for (int i = 0; i < count && shuffle.Count < DeckSize; i++)
			{
				shuffle.Add(card);
			}
		}
		while (shuffle.Count < DeckSize)
		{
			shuffle.Add(null);
		}
		Random random = new Random(unchecked(RandomSeed + shuffleNumber));
		for (int i = shuffle.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			ProtoRandomCard swap = shuffle[i];
			shuffle[i] = shuffle[j];
			shuffle[j] = swap;
		}
		return shuffle;
	}

	private ProtoRandomCard CardAt(int useIndex)
	{
		if (DeckSize <= 0)
		{
			GenerateDeck();
		}
		return GetShuffle(useIndex / DeckSize)[useIndex % DeckSize];
	}

	private bool IsDrawable(ProtoRandomCard card, bool allowNone, bool ignoreCardFilter)
	{
		if (card == null)
		{
			return allowNone;
		}
		return ignoreCardFilter || card.filterExpression == null || card.filterExpression.EvaluateOrDefault(true);
	}

	/// <summary>
	/// Draws the next card; without allowNone empty places (and cards whose filter fails) are
	/// passed over. Null when a whole deck holds nothing to draw.
	/// </summary>
	public ProtoRandomCard GetNextCard(bool allowNone = false, bool ignoreCardFilter = false)
	{
		for (int tries = 0; tries < Math.Max(DeckSize, 1); tries++)
		{
			ProtoRandomCard card = CardAt(UseCount);
			UseCount++;
			if (IsDrawable(card, allowNone, ignoreCardFilter))
			{
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// The card dist draws ahead (1 = the next one), without drawing it.
	/// </summary>
	public ProtoRandomCard PeekNextCard(int dist = 1, bool allowNone = false, bool ignoreCardFilter = false)
	{
		int seen = 0;
		for (int index = UseCount; index < UseCount + Math.Max(DeckSize, 1) * Math.Max(dist, 1); index++)
		{
			ProtoRandomCard card = CardAt(index);
			if (IsDrawable(card, allowNone, ignoreCardFilter))
			{
				seen++;
				if (seen >= dist)
				{
					return card;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A card picked by its chance alone, not drawn from the deck.
	/// </summary>
	public ProtoRandomCard GetCardByRandomChance()
	{
		if (_data.cards == null || _data.cards.Length == 0)
		{
			return null;
		}
		float total = 0f;
		foreach (ProtoRandomCard card in _data.cards)
		{
			total += card.chance;
		}
		float roll = UnityEngine.Random.Range(0f, total);
		foreach (ProtoRandomCard card in _data.cards)
		{
			if (roll < card.chance)
			{
				return card;
			}
			roll -= card.chance;
		}
		return _data.cards[_data.cards.Length - 1];
	}

	/// <summary>
	/// How many of the draws from startDist to endDist ahead give itemId; limit stops the count
	/// there (-1 for no limit).
	/// </summary>
	public int GetNumCardItemsInShuffle(string itemId, int startDist, int endDist, bool ignoreCardFilter, int limit)
	{
		int count = 0;
		for (int dist = startDist; dist < endDist; dist++)
		{
			ProtoRandomCard card = CardAt(UseCount + dist);
			if (card != null && card.item == itemId && IsDrawable(card, false, ignoreCardFilter))
			{
				count++;
				if (limit >= 0 && count >= limit)
				{
					break;
				}
			}
		}
		return count;
	}
}
