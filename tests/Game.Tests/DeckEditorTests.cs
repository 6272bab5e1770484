using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeckEditorTests {
	static DeckEditor OpenWithFullLibrary(The the) {
		Debug.SetDebugBuild(true);
		the.optionsMenu.FillLibraryOkTapped();
		the.mainMenu.deckEditorButton.Tap();
		Engine.Run(0.2f);
		return the.deckEditor;
	}

	/// The button of the card drawn on the row of that name (the one the list's container holds), or
	/// null while the row is off screen.
	static UIButton ButtonOnRow(GameObject listGO, string cardName) {
		foreach (Object found in Object.FindObjectsOfType(typeof(CombatCard))) {
			CombatCard card = (CombatCard)found;
			Transform row = card.transform.parent;
			if (card.deckEditor && row != null && row.parent == listGO.transform && card.card.cardName == cardName) {
				return card.transform.FindChild("Button").GetComponent<UIButton>();
			}
		}
		return null;
	}

	[Fact]
	public void ATapMovesOneCopyBetweenLibraryAndDeckAndSavesIt() {
		The the = TestGame.StartAtMainMenu();
		DeckEditor editor = OpenWithFullLibrary(the);
		Assert.Equal(DeckEditor.State.Visible, editor.state);
		Assert.Equal(2, editor.DeckCount("ARTILLERY BARRAGE!"));
		Assert.Equal(1, editor.LibraryCount("ARTILLERY BARRAGE!"));
		// Only rows on screen draw their card.
		Assert.Null(ButtonOnRow(editor.deckListGO, "MAN UP!"));

		ButtonOnRow(editor.libraryListGO, "COSMO KNIGHT").Tap();
		Assert.Equal(1, editor.DeckCount("COSMO KNIGHT"));
		Assert.Equal(2, editor.LibraryCount("COSMO KNIGHT"));
		Assert.Equal("COSMO KNIGHT", the.deckMgr.LoadDeck("player1_deck1")[20]);
		Engine.Frame();

		ButtonOnRow(editor.deckListGO, "SMC GRUNT").Tap();
		Assert.Equal(2, editor.DeckCount("SMC GRUNT"));
		Assert.Equal(2, DeckMgr.Count(the.deckMgr.LoadDeck("player1_deck1"))["SMC GRUNT"]);
	}

	[Fact]
	public void AHoldOpensTheEnlargedCard() {
		The the = TestGame.StartAtMainMenu();
		DeckEditor editor = OpenWithFullLibrary(the);
		TestGame.Hold("libraryListGO/COSMO KNIGHT/Button", 0.8f);
		Assert.True(the.expandedCard.isVisible);
		Assert.Equal(0, editor.DeckCount("COSMO KNIGHT"));
	}

	[Fact]
	public void AnEditedDeckTwoIsEnabledInBattleConfirm() {
		The the = TestGame.StartAtMainMenu();
		the.mainMenu.FancybotTapped();
		Assert.False(the.battleConfirm.deck2Button.controlIsEnabled);
		the.battleConfirm.RetreatTapped();

		DeckEditor editor = OpenWithFullLibrary(the);
		editor.deck2Button.Tap();
		Engine.Frame();
		ButtonOnRow(editor.libraryListGO, "COSMO KNIGHT").Tap();
		editor.backButton.Tap();
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		the.mainMenu.FancybotTapped();
		Assert.True(the.battleConfirm.deck2Button.controlIsEnabled);
		Assert.False(the.battleConfirm.deck3Button.controlIsEnabled);
	}

	[Fact]
	public void StoreShowsEveryPackNotOwnedAndBackReturnsToTheMenu() {
		The the = TestGame.StartAtMainMenu();
		the.mainMenu.storeButton.Tap();
		foreach (string sku in Store.skus) {
			Assert.False(the.store.owned[sku]);
		}
		Assert.Equal(5, the.store.packsLabel.Text.Split("NOT OWNED").Length - 1);
		the.store.backButton.Tap();
		Assert.Equal(Store.State.Hidden, the.store.state);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.Empty(the.persistenceMgr.ownedSkus);
	}

	[Fact]
	public void AddOnCardsAreEligibleOnlyWhenTheirSkuIsOwned() {
		The the = TestGame.StartAtMainMenu();
		List<string> addOnCards = new List<string>();
		foreach (CsvCard card in the.csvMgr.cards) {
			if (card.owner.EndsWith(" DLC")) {
				addOnCards.Add(card.name);
			}
		}
		Assert.Equal(10, addOnCards.Count);
		foreach (string cardName in the.csvMgr.GetAllEligibleCardNames(true)) {
			Assert.DoesNotContain(cardName, addOnCards);
		}
		for (int i = 0; i < 30; i++) {
			Assert.DoesNotContain(the.csvMgr.GetRandomCardNameForOwnerAndRarity("FANCYBOT", CardRarity.SuperRare), addOnCards);
		}

		GoogleIAB.SetOwned("blobxzone");
		try {
			List<string> eligible = the.csvMgr.GetAllEligibleCardNames(true);
			Assert.Contains("BLOB X", eligible);
			Assert.Contains("XZONE SPAWN", eligible);
			Assert.DoesNotContain("CAPT DEFENSOR", eligible);
			HashSet<string> picks = new HashSet<string>();
			for (int i = 0; i < 60; i++) {
				picks.Add(the.csvMgr.GetRandomCardNameForOwnerAndRarity("FANCYBOT", CardRarity.SuperRare));
			}
			Assert.Contains("BLOB X", picks);
		} finally {
			GoogleIAB.ClearOwned();
		}
	}
}
