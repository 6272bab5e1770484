/*
 * Drives the deck editor through simulated taps, drags and holds on a running game, and then
 * checks the saved decks and labels. OpenWithFullLibrary saves a library before tapping the editor
 * button, so the editor opens on that library. Copies reads a deck back from storage, so each
 * count shows what was saved rather than what is drawn. The add-on test records an owned SKU on
 * the GoogleIAB stub and clears it in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DeckEditorTests {
	/// Three copies of every card that is not an add-on's, then the editor from the main menu.
	static DeckEditor OpenWithFullLibrary(The the) {
		// COSMO KNIGHT first, so its row is on screen
		List<string> library = new List<string> { "COSMO KNIGHT", "COSMO KNIGHT", "COSMO KNIGHT" };
		// Each eligible name adds three entries after the first three, so the list begins with
		// COSMO KNIGHT whatever order the names come in.
		foreach (string cardName in the.csvMgr.GetAllEligibleCardNames(true)) {
			library.AddRange(new[] { cardName, cardName, cardName });
		}
		the.deckMgr.SaveLibrary(library);
		TestGame.Tap("deckEditorButton");
		return the.deckEditor;
	}

	static int Copies(The the, string deckName, string cardName) {
		// Counts the entries equal to cardName in the saved deck, and gives 0 when the card is
		// absent.
		return the.deckMgr.LoadDeck(deckName).Count(n => n == cardName);
	}

	[Fact]
	public void ATapMovesOneCopyBetweenLibraryAndDeckAndSavesIt() {
		The the = TestGame.StartAtMainMenu();
		DeckEditor editor = OpenWithFullLibrary(the);
		// StartsWith allows for text after the count on the label; deck 1 holds 20 cards before
		// any edit.
		Assert.StartsWith("DECK 1: 20 CARDS", editor.deckLabel.Text);
		// Only rows on screen draw their card.
		Assert.Null(Finger.Find("deckListGO/MAN UP!/Button"));

		// One tap adds one copy: the count goes from 20 to 21, and the new card is saved at index
		// 20, the end of the list.
		TestGame.Tap("libraryListGO/COSMO KNIGHT/Button");
		Assert.Equal("DECK 1: 21 CARDS", editor.deckLabel.Text);
		Assert.Equal("COSMO KNIGHT", the.deckMgr.LoadDeck("player1_deck1")[20]);

		Engine.Run(0.5f);
		// Each tap of a double tap lands on the row at that spot by then.
		TestGame.DoubleTap("deckListGO/SMC GRUNT/Button");
		// The two taps take out two cards, 21 down to 19, and leave one SMC GRUNT in the saved
		// deck.
		Assert.Equal(1, Copies(the, "player1_deck1", "SMC GRUNT"));
		Assert.Equal("DECK 1: 19 CARDS", editor.deckLabel.Text);
	}

	[Fact]
	public void AHoldOpensTheEnlargedCard() {
		The the = TestGame.StartAtMainMenu();
		OpenWithFullLibrary(the);
		// A 0.8 second press counts as a hold, not a tap.
		TestGame.Hold("libraryListGO/COSMO KNIGHT/Button", 0.8f);
		Assert.True(the.expandedCard.isVisible);
		// The hold must not also add the card as a tap would.
		Assert.Equal(0, Copies(the, "player1_deck1", "COSMO KNIGHT"));
	}

	[Fact]
	public void TheLibraryRowScrollsToItsLastCard() {
		The the = TestGame.StartAtMainMenu();
		List<string> starter = the.csvMgr.GetDeck("STARTER DECK");
		// Twenty eligible names that are not in the starter deck, one copy each, so every row is a
		// name the test put in.
		List<string> library = the.csvMgr.GetAllEligibleCardNames(true).Where(n => !starter.Contains(n)).Take(20).ToList();
		the.deckMgr.SaveLibrary(library);
		TestGame.Tap("deckEditorButton");
		string last = "libraryListGO/" + library[19] + "/Button";
		// Before scrolling, the twentieth row is off screen and so not drawn.
		Assert.Null(Finger.Find(last));

		// A drag of -2000 on the first row scrolls it off screen and brings the last row into
		// view.
		TestGame.Drag("libraryListGO/" + library[0] + "/Button", -2000f);
		Assert.Null(Finger.Find("libraryListGO/" + library[0] + "/Button"));
		TestGame.Tap(last);
		Assert.Equal(1, Copies(the, "player1_deck1", library[19]));
	}

	[Fact]
	public void AnEditedDeckTwoIsEnabledInBattleConfirm() {
		The the = TestGame.StartAtMainMenu();
		TestGame.Tap("Fancybot");
		// With deck 2 untouched, its button in the battle confirmation is disabled.
		Assert.False(the.battleConfirm.deck2Button.controlIsEnabled);
		TestGame.Tap("retreatButton");

		OpenWithFullLibrary(the);
		TestGame.Tap("deckEditor/deck2Button");
		TestGame.Tap("libraryListGO/COSMO KNIGHT/Button");
		TestGame.Tap("deckEditor/backButton");
		TestGame.Tap("Fancybot");
		// One added card is enough to count deck 2 as edited, while deck 3 stays disabled.
		Assert.True(the.battleConfirm.deck2Button.controlIsEnabled);
		Assert.False(the.battleConfirm.deck3Button.controlIsEnabled);
	}

	[Fact]
	public void AddOnCardsAreEligibleOnlyWhenTheirSkuIsOwned() {
		The the = TestGame.StartAtMainMenu();
		List<string> addOnCards = new List<string>();
		foreach (CsvCard card in the.csvMgr.cards) {
			// Add-on cards are the ones whose owner ends with " DLC"; ten are expected.
			if (card.owner.EndsWith(" DLC")) {
				addOnCards.Add(card.name);
			}
		}
		Assert.Equal(10, addOnCards.Count);
		foreach (string cardName in the.csvMgr.GetAllEligibleCardNames(true)) {
			Assert.DoesNotContain(cardName, addOnCards);
		}
		// Thirty random picks with no SKU owned must never return an add-on card.
		for (int i = 0; i < 30; i++) {
			Assert.DoesNotContain(the.csvMgr.GetRandomCardNameForOwnerAndRarity("FANCYBOT", CardRarity.SuperRare), addOnCards);
		}

		GoogleIAB.SetOwned("blobxzone");
		try {
			List<string> eligible = the.csvMgr.GetAllEligibleCardNames(true);
			Assert.Contains("BLOB X", eligible);
			Assert.Contains("XZONE SPAWN", eligible);
			// Owning this SKU makes some add-on cards eligible but not every one.
			Assert.DoesNotContain("CAPT DEFENSOR", eligible);
			HashSet<string> picks = new HashSet<string>();
			// Sixty picks are collected in a set so that BLOB X has many chances to come up.
			for (int i = 0; i < 60; i++) {
				picks.Add(the.csvMgr.GetRandomCardNameForOwnerAndRarity("FANCYBOT", CardRarity.SuperRare));
			}
			Assert.Contains("BLOB X", picks);
		} finally {
			// The owned SKU is cleared even when an assertion fails, so it does not carry into
			// other tests.
			GoogleIAB.ClearOwned();
		}
	}
}
