using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's cards, kept in PlayerPrefs as comma-separated names. The library holds every card
/// the player owns; each of the three decks ("player1_deck1" to "player1_deck3") is picked from it.
/// A deck counts as edited once it has been saved, which is what enables decks 2 and 3 in
/// BattleConfirm.
/// </summary>
public class DeckMgr : MonoBehaviour {
	public const string libraryKey = "player1_library";
	public const string libraryNumeralsKey = "player1_library_numerals";
	public const string starterDeckName = "STARTER DECK";
	public const string starterNumeralsName = "STARTER NUMERALS";
	/// <summary>
	/// Copies of one card a deck may hold.
	/// </summary>
	public const int maxCopiesInDeck = 3;

	public void SaveLibrary(List<string> cardNames) {
		Save(libraryKey, cardNames);
	}

	public void SaveLibraryNumerals(List<string> numbers) {
		Save(libraryNumeralsKey, numbers);
	}

	/// <summary>
	/// Keeps at most maxCopies of each card, in the order given.
	/// </summary>
	public void SaveDeck(List<string> cards, string deckName, int maxCopies) {
		List<string> deck = new List<string>();
		Dictionary<string, int> copies = new Dictionary<string, int>();
		foreach (string cardName in cards) {
			if (!copies.ContainsKey(cardName)) {
				copies[cardName] = 0;
			}
			if (copies[cardName] < maxCopies) {
				copies[cardName]++;
				deck.Add(cardName);
			}
		}
		Save(deckName, deck);
	}

	/// <summary>
	/// Until the player owns a library of their own, it is the starter deck.
	/// </summary>
	public List<string> LoadLibrary() {
		List<string> library = Load(libraryKey);
		if (library == null) {
			library = The.One.csvMgr.GetDeck(starterDeckName);
		}
		return library;
	}

	public List<string> LoadLibraryNumerals() {
		List<string> numerals = Load(libraryNumeralsKey);
		if (numerals == null) {
			numerals = The.One.csvMgr.GetDeck(starterNumeralsName);
		}
		return numerals;
	}

	/// <summary>
	/// Card name -> copies owned.
	/// </summary>
	public Dictionary<string, int> LoadLibraryDict() {
		return Count(LoadLibrary());
	}

	public Dictionary<string, int> LoadLibraryNumeralsDict() {
		return Count(LoadLibraryNumerals());
	}

	/// <summary>
	/// A deck never saved is the starter deck.
	/// </summary>
	public List<string> LoadDeck(string deckName) {
		List<string> deck = Load(deckName);
		if (deck == null) {
			deck = The.One.csvMgr.GetDeck(starterDeckName);
		}
		return deck;
	}

	public bool IsDeckEdited(string deckName) {
		return Load(deckName) != null;
	}

	public void AddToLibrary(string cardName) {
		List<string> library = LoadLibrary();
		library.Add(cardName);
		SaveLibrary(library);
	}

	public void AddToLibraryNumerals(string number) {
		List<string> numerals = LoadLibraryNumerals();
		numerals.Add(number);
		SaveLibraryNumerals(numerals);
	}

	public static Dictionary<string, int> Count(List<string> names) {
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (string name in names) {
			if (counts.ContainsKey(name)) {
				counts[name]++;
			} else {
				counts[name] = 1;
			}
		}
		return counts;
	}

	private void Save(string key, List<string> names) {
		PlayerPrefs.SetString(key, string.Join(",", names.ToArray()));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Null when nothing was ever saved under the key; an empty list when an empty one was.
	/// </summary>
	private List<string> Load(string key) {
		string saved = PlayerPrefs.GetString(key, null);
		if (saved == null) {
			return null;
		}
		List<string> names = new List<string>();
		foreach (string name in saved.Split(new char[]{','})) {
			if (name != string.Empty) {
				names.Add(name);
			}
		}
		return names;
	}
}
