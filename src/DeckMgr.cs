using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's cards, kept in PlayerPrefs as comma-separated names. The library holds every card
/// the player owns; each of the three decks ("player1_deck1" to "player1_deck3") is picked from it.
/// A deck counts as edited once it has been saved with cards, which is what enables decks 2 and 3
/// in BattleConfirm.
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
		return Load(libraryKey, starterDeckName);
	}

	public List<string> LoadLibraryNumerals() {
		return Load(libraryNumeralsKey, starterNumeralsName);
	}

	/// <summary>
	/// Card name -> copies owned.
	/// </summary>
	public Dictionary<string, int> LoadLibraryDict() {
		return Count(LoadLibrary());
	}

	/// <summary>
	/// A deck never saved is the starter deck.
	/// </summary>
	public List<string> LoadDeck(string deckName) {
		return Load(deckName, starterDeckName);
	}

	public bool IsDeckEdited(string deckName) {
		return !string.IsNullOrEmpty(PlayerPrefs.GetString(deckName, null));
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
	/// What was saved under the key (an empty list when an empty one was), else the starter list of
	/// that name when nothing ever was.
	/// </summary>
	private List<string> Load(string key, string starterName) {
		string saved = PlayerPrefs.GetString(key, null);
		if (saved == null) {
			return The.One.csvMgr.GetDeck(starterName);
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
