using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Edits one of the player's three decks. The top row lists the deck, the middle row the library
/// cards not in it, the bottom row the numerals owned. Each card row is a CombatCardListItem that
/// draws its card only while on screen. A short tap on a card moves one copy between the deck and
/// the library; a hold of 0.7 s opens the enlarged card (both handled by CombatCard).
/// </summary>
public class DeckEditor : MonoBehaviour {
	public GameObject deckListGO;
	public GameObject libraryListGO;
	public GameObject numeralListGO;
	public SpriteText deckLabel;
	public SpriteText libraryLabel;
	public UIButton backButton;
	public UIButton deck1Button;
	public UIButton deck2Button;
	public UIButton deck3Button;

	public int deckNumber { get; set; }
	public string deckName { get { return "player1_deck" + deckNumber; } }
	public List<string> deck { get; set; }
	public List<string> library { get; set; }
	public List<string> libraryNumerals { get; set; }

	private Dictionary<string, CombatCardListItem> _deckRows = new Dictionary<string, CombatCardListItem>();
	private Dictionary<string, CombatCardListItem> _libraryRows = new Dictionary<string, CombatCardListItem>();
	private List<NumeralCardListItem> _numeralRows = new List<NumeralCardListItem>();

	public void Awake() {
		deckNumber = 1;
		backButton.scriptWithMethodToInvoke = this;
		backButton.methodToInvoke = "BackTapped";
		deck1Button.scriptWithMethodToInvoke = this;
		deck1Button.methodToInvoke = "Deck1Tapped";
		deck2Button.scriptWithMethodToInvoke = this;
		deck2Button.methodToInvoke = "Deck2Tapped";
		deck3Button.scriptWithMethodToInvoke = this;
		deck3Button.methodToInvoke = "Deck3Tapped";
		Util.MoveOffScreen(this);
	}

	public void InitLayout() {
		float halfWidth = The.One.mainCamera.screenHalfWidthMagnified;
		float halfHeight = The.One.mainCamera.screenHalfHeightMagnified;
		float cardHeight = The.One.mainCamera.cardHeight;

		backButton.transform.localPosition = new Vector3(-halfWidth + 20, halfHeight - 10, -1);
		deck1Button.transform.localPosition = new Vector3(-halfWidth + 60, halfHeight - 10, -1);
		deck2Button.transform.localPosition = new Vector3(-halfWidth + 90, halfHeight - 10, -1);
		deck3Button.transform.localPosition = new Vector3(-halfWidth + 120, halfHeight - 10, -1);
		deckLabel.transform.localPosition = new Vector3(-halfWidth + 150, halfHeight - 10, -1);

		// The card rows start at the left edge, one under the other.
		deckListGO.transform.localPosition = new Vector3(-halfWidth + 4, halfHeight - 24, 0);
		libraryLabel.transform.localPosition = new Vector3(-halfWidth + 4, halfHeight - 32 - cardHeight, -1);
		libraryListGO.transform.localPosition = new Vector3(-halfWidth + 4, halfHeight - 40 - cardHeight, 0);
		numeralListGO.transform.localPosition = new Vector3(-halfWidth + 4, halfHeight - 56 - (cardHeight * 2), 0);
	}

	public void Show() {
		InitLayout();
		Util.CenterOnScreen(this);
		Load();
		Redraw();
	}

	public void Hide() {
		ClearRows();
		Util.MoveOffScreen(this);
	}

	public void BackTapped() {
		Hide();
		The.One.mainMenu.Show();
	}

	public void Deck1Tapped() {
		SelectDeck(1);
	}

	public void Deck2Tapped() {
		SelectDeck(2);
	}

	public void Deck3Tapped() {
		SelectDeck(3);
	}

	public void SelectDeck(int number) {
		deckNumber = number;
		Load();
		Redraw();
	}

	/// <summary>
	/// A card in the deck row goes back to the library; a card in the library row joins the deck,
	/// unless the deck already holds the most copies of it allowed. The deck is saved at once.
	/// </summary>
	public void CombatCardDeckEditorTapEventHandler(CombatCard combatCard) {
		string cardName = combatCard.card.cardName;
		Transform rowTransform = combatCard.transform.parent;
		bool isInDeck = rowTransform != null && rowTransform.parent == deckListGO.transform;

		if (isInDeck) {
			deck.Remove(cardName);
		} else {
			int copiesInDeck = Copies(deck, cardName);
			if (copiesInDeck >= DeckMgr.maxCopiesInDeck || copiesInDeck >= Copies(library, cardName)) {
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				return;
			}
			deck.Add(cardName);
		}
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);

		The.One.deckMgr.SaveDeck(deck, deckName, DeckMgr.maxCopiesInDeck);
		Redraw();
	}

	private static int Copies(List<string> cardNames, string cardName) {
		int copies = 0;
		foreach (string name in cardNames) {
			if (name == cardName) {
				copies++;
			}
		}
		return copies;
	}

	private void Load() {
		deck = The.One.deckMgr.LoadDeck(deckName);
		library = The.One.deckMgr.LoadLibrary();
		libraryNumerals = The.One.deckMgr.LoadLibraryNumerals();
	}

	/// <summary>
	/// Rebuilds every row from deck, library and libraryNumerals: one row a card name, holding its
	/// copies. The library row shows only the copies the deck does not use.
	/// </summary>
	public void Redraw() {
		ClearRows();

		float spacing = The.One.mainCamera.cardWidth + 4;

		Dictionary<string, int> deckCounts = DeckMgr.Count(deck);
		foreach (KeyValuePair<string, int> kvp in deckCounts) {
			_deckRows[kvp.Key] = AddRow(deckListGO, kvp.Key, kvp.Value, _deckRows.Count * spacing);
		}

		Dictionary<string, int> libraryCounts = DeckMgr.Count(library);
		foreach (KeyValuePair<string, int> kvp in libraryCounts) {
			int available = kvp.Value - (deckCounts.ContainsKey(kvp.Key) ? deckCounts[kvp.Key] : 0);
			if (available > 0) {
				_libraryRows[kvp.Key] = AddRow(libraryListGO, kvp.Key, available, _libraryRows.Count * spacing);
			}
		}

		Dictionary<string, int> numeralCounts = DeckMgr.Count(libraryNumerals);
		foreach (KeyValuePair<string, int> kvp in numeralCounts) {
			GameObject numeralGO = new GameObject("Numeral " + kvp.Key);
			numeralGO.transform.parent = numeralListGO.transform;
			numeralGO.transform.localPosition = new Vector3(_numeralRows.Count * spacing, 0, 0);
			NumeralCardListItem numeralItem = numeralGO.AddComponent<NumeralCardListItem>();
			SpriteText numeralLabel = numeralGO.AddComponent<SpriteText>();
			numeralLabel.Text = kvp.Key;
			numeralItem.HowMany(kvp.Value);
			_numeralRows.Add(numeralItem);
		}

		deckLabel.Text = "DECK " + deckNumber + ": " + deck.Count + " CARDS";
		libraryLabel.Text = "LIBRARY: " + library.Count + " CARDS";
	}

	private CombatCardListItem AddRow(GameObject listGO, string cardName, int copies, float x) {
		GameObject rowGO = The.One.cardListItemPool.Pop();
		rowGO.name = cardName;
		rowGO.transform.parent = listGO.transform;
		rowGO.transform.localPosition = new Vector3(x, 0, 0);
		CombatCardListItem item = rowGO.GetComponent<CombatCardListItem>();
		item.containerGO = rowGO;
		item.container = rowGO.GetComponent<UIListItemContainer>();
		item.cardName = cardName;
		item.HowMany(copies);
		item.SetRole(The.One.csvMgr.GetCard(cardName).role);
		item.CheckVisibility();
		return item;
	}

	private void ClearRows() {
		foreach (CombatCardListItem item in _deckRows.Values) {
			RecycleRow(item);
		}
		foreach (CombatCardListItem item in _libraryRows.Values) {
			RecycleRow(item);
		}
		_deckRows.Clear();
		_libraryRows.Clear();
		foreach (NumeralCardListItem numeralItem in _numeralRows) {
			Destroy(numeralItem.gameObject);
		}
		_numeralRows.Clear();
	}

	private void RecycleRow(CombatCardListItem item) {
		item.Hide();
		The.One.cardListItemPool.Add(item.gameObject);
	}
}
