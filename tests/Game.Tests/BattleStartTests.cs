/*
 * Drives the game through its test helpers from the main menu to the battle confirmation, its
 * medal and card popups, the versus doors, a new battle and back out through the debrief. Each
 * test starts its own game, taps controls by name, advances simulated time with Engine.Run or
 * Engine.RunUntil, then asserts on objects reached through the returned The. InChildren gathers
 * components from a whole subtree, so that hands and popup lists can be counted however deeply
 * they are nested.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleStartTests {
	/// <summary>
	/// Searches every descendant of parent, but not parent itself, depth first: a child's
	/// component, if it has one, is added before any found beneath that child.
	/// </summary>
	static List<T> InChildren<T>(Transform parent) where T : Component {
		List<T> found = new List<T>();
		foreach (Transform child in parent) {
			if (child.GetComponent<T>() != null) {
				found.Add(child.GetComponent<T>());
			}
			found.AddRange(InChildren<T>(child));
		}
		return found;
	}

	[Fact]
	public void ConfirmationShowsTheOpponentItsSavedMedalsAndOnlyEditedDecks() {
		// On a fresh profile decks 2 and 3 have not been edited, so their buttons must be
		// disabled, and no medals are saved, so no medal icon may show.
		The the = TestGame.StartAtMainMenu();
		BattleConfirm confirm = the.battleConfirm;
		TestGame.Tap("Fancybot");
		Assert.Equal(EnemyCommander.Fancybot, the.gameMgr.opposingCommander);
		Assert.False(confirm.deck2Button.controlIsEnabled || confirm.deck3Button.controlIsEnabled);
		Assert.DoesNotContain(confirm.medalIconSprites, m => m.gameObject.activeSelf);

		TestGame.Tap("retreatButton");
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.Equal(EnemyCommander.None, the.gameMgr.opposingCommander);
		// Retreating clears the chosen opponent, and the confirmation's deck buttons can no longer
		// be tapped.
		Assert.Null(Finger.Find("deck1Button"));

		// Medals are read from the prefs on launch.
		PlayerPrefs.SetString("player1_medals_Stardog", "HOPLITE,COLLECTOR");
		PlayerPrefs.SetInt("dev_unlock_all_enemies", 1);
		PlayerPrefs.Save();
		// Restart relaunches the game so that the saved prefs are read again, and RunToMainMenu
		// brings it back to the menu before Stardog is tapped.
		the = TestGame.Restart();
		TestGame.RunToMainMenu(the);
		confirm = the.battleConfirm;
		TestGame.Tap("Stardog");
		// enemySpriteGOs is indexed by EnemyCommander, so only Stardog's entry may be active; null
		// entries are skipped.
		Assert.Equal(new[] { (int)EnemyCommander.Stardog },
			Enumerable.Range(0, confirm.enemySpriteGOs.Length).Where(i => confirm.enemySpriteGOs[i] != null && confirm.enemySpriteGOs[i].activeSelf));
		// The two medals saved above must light exactly two icons, at indices 1 and 17.
		Assert.Equal(new[] { 1, 17 },
			Enumerable.Range(0, confirm.medalIconSprites.Length).Where(i => confirm.medalIconSprites[i].gameObject.activeSelf));
	}

	[Fact]
	public void PopupsOpenAndCloseByTheirControlsAndEscapeBacksOutOneLevel() {
		The the = TestGame.StartAtMainMenu();
		// Two copies of FANCY DRONE go into the library, so the card list below must show "x2"
		// beside that card and an empty owned label beside every other Fancybot card.
		the.deckMgr.SaveLibrary(new List<string> { "FANCY DRONE", "FANCY DRONE" });
		BattleConfirm confirm = the.battleConfirm;
		TestGame.Tap("Fancybot");

		TestGame.Tap("medalsButton");
		Assert.True(confirm.medalLegendPopupGO.activeSelf);
		// The popup covers the confirmation's controls.
		Assert.Null(Finger.Find("deck1Button"));
		TestGame.Tap("medalLegendOverlayButton");
		Assert.False(confirm.medalLegendPopupGO.activeSelf);
		TestGame.Tap("medalsButton");
		TestGame.Key(KeyCode.Escape);
		// Escape closes only the popup; the confirmation must stay Visible beneath it.
		Assert.False(confirm.medalLegendPopupGO.activeSelf);
		Assert.Equal(BattleConfirm.State.Visible, confirm.state);

		// The opponent's cards, a row per rarity (commons over two), with the copies owned.
		TestGame.Tap("cardsButton");
		List<CardCatalogListItem> items = InChildren<CardCatalogListItem>(confirm.cardCollectionPopupGO.transform);
		// The popup must list one item per card that the CSV data gives to FANCYBOT.
		Assert.Equal(the.csvMgr.GetCardsByOwner("FANCYBOT").Count, items.Count);
		Dictionary<CardRarity, float[]> rows = new Dictionary<CardRarity, float[]> {
			{ CardRarity.Common, new[] { 59f, 8f } }, { CardRarity.Rare, new[] { -54f } }, { CardRarity.SuperRare, new[] { -116f } } };
		foreach (CardCatalogListItem item in items) {
			Assert.Equal("FANCYBOT", item.card.owner);
			Assert.Contains(item.transform.localPosition.y, rows[item.card.rarity]);
			Assert.Equal(item.card.cardName == "FANCY DRONE" ? "x2" : "", item.ownedLabel.Text);
		}
		int commons = items.Count(i => i.card.rarity == CardRarity.Common);
		// Commons fill the row at y 59 first, taking the larger half: with 5 commons, (5 + 1) / 2
		// = 3 sit at 59 and 2 at 8.
		Assert.Equal((commons + 1) / 2, items.Count(i => i.transform.localPosition.y == 59f));

		TestGame.Tap("cardCollectionOverlayButton");
		Assert.False(confirm.cardCollectionPopupGO.activeSelf);
		// Closing must hand back every list item: each one has to be inactive and no longer
		// parented to the popup.
		Assert.All(items, i => Assert.False(i.gameObject.activeSelf || i.transform.parent == confirm.cardCollectionPopupGO.transform));
		TestGame.Tap("cardsButton");
		// Reopening must rebuild the same number of items, not add them to the old ones.
		Assert.Equal(items.Count, InChildren<CardCatalogListItem>(confirm.cardCollectionPopupGO.transform).Count);
		TestGame.Key(KeyCode.Escape);

		TestGame.Key(KeyCode.Escape);
		// The first Escape closed the cards popup, and this second one backs out of the
		// confirmation itself, without creating a battle.
		Assert.Equal(BattleConfirm.State.Hidden, confirm.state);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.False(the.battleMgrExists);
	}

	[Fact]
	public void Deck1StartsTheBattleBehindTheDoorsWithBothSidesDealt() {
		The the = TestGame.StartAtMainMenu();
		TestGame.Tap("Fancybot");
		TestGame.Tap("deck1Button");

		Engine.RunUntil(() => the.vs.vsSprite.gameObject.activeSelf, 5f);
		// While the versus doors show, they sit at the origin; once the battle can be played, they
		// must have moved away.
		Assert.Equal(Vector3.zero, the.vs.transform.position);
		Assert.True(the.vs.yellowNameSprites[(int)EnemyCommander.Fancybot].gameObject.activeSelf);
		Assert.True(the.vs.yellowAvatarSprites[(int)EnemyCommander.Fancybot].gameObject.activeSelf);
		Assert.False(the.vs.yellowNameSprites[(int)EnemyCommander.Stardog].gameObject.activeSelf);

		Assert.True(Engine.RunUntil(() => the.battleMgrExists && TestGame.PlayerCanPlay(the.battleMgr), 30f));
		BattleMgr battle = the.battleMgr;
		Assert.NotEqual(Vector3.zero, the.vs.transform.position);
		Assert.Equal(0, battle.scoreMgr.currentScore);
		// The yellow commander's avatar must sit two levels below the battle's yellow avatar
		// frame.
		Assert.Equal(battle.battle.avatarFrameYellow.transform, battle.CommanderYellow.avatar.transform.parent.parent);
		// The opponent's bubble shows with its first line, not before.
		Assert.False(battle.yellowBubbleGO.activeSelf);

		XPLevel level = the.xpMgr.levelInfo;
		Assert.Equal(level.startingHealth, battle.CommanderBlue.maxHp);
		Assert.Equal(level.startingHealth, battle.CommanderBlue.currentHp);
		Assert.Equal(the.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).hp, battle.CommanderYellow.currentHp);

		List<CombatCard> blueHand = InChildren<CombatCard>(battle.cardHand.transform);
		List<CombatCardYellow> yellowHand = InChildren<CombatCardYellow>(battle.cardHandYellow.transform);
		Assert.Equal(level.maxCardsInHand, blueHand.Count);
		Assert.Equal(the.csvMgr.GetCommanderInfo(EnemyCommander.Fancybot).handSize, yellowHand.Count);
		Assert.Equal(level.maxCalcSize, battle.calcLogic.NumeralCount());
		List<string> starter = the.csvMgr.GetDeck("STARTER DECK");
		// The starter deck is split between the blue hand and the blue draw pile, so together they
		// must hold exactly as many cards as the deck.
		Assert.Equal(starter.Count, blueHand.Count + battle.cardPileMgr.drawPiles[Team.BlueTeam].Count);
		Assert.All(blueHand, c => Assert.Contains(c.card.cardName, starter));
		Assert.All(yellowHand, c => Assert.Contains(c.card.cardName, the.csvMgr.GetDeck("FANCYBOT")));
	}

	[Fact]
	public void BackFromTheDebriefUnloadsTheBattleAndTheNextStartsAfreshFromTheChosenDeck() {
		The the = TestGame.StartAtMainMenu();
		// One item is taken from the card list pool and put back before the battle; after the
		// debrief is left, the pool must have no children at all.
		the.cardListItemPool.Add(the.cardListItemPool.Pop());
		TestGame.Win(the, "Fancybot");
		BattleMgr first = the.battleMgr;
		Assert.True(Engine.RunUntil(() => Finger.Find("continueButton") != null, 20f));
		TestGame.Tap("continueButton");
		Assert.False(the.battleMgrExists);
		// This uses == rather than Assert.Null, so it checks that the old BattleMgr counts as
		// destroyed, not that the variable holds a null reference.
		Assert.True(first == null);
		Assert.Null(Finger.Find("continueButton"));
		Assert.Equal(0, the.cardListItemPool.transform.childCount);

		// Deck 2 is saved with two SMC GRUNT among its names, so the new battle can be shown to
		// deal from it rather than from the deck used before.
		the.deckMgr.SaveDeck(new List<string> { "SMC GRUNT", "SMC GRUNT", "SMC SCOUT", "SMC SCOUT", "SMC SCOUT", "SMC SCOUT" }, "player1_deck2", 3);
		TestGame.Tap("Fancybot");
		TestGame.Tap("deck2Button");
		Assert.True(Engine.RunUntil(() => the.battleMgrExists && TestGame.PlayerCanPlay(the.battleMgr), 30f));
		BattleMgr second = the.battleMgr;
		// The new battle must start at blue's first turn with no score carried over from the won
		// battle.
		Assert.Equal(1, second.turnMgr.currentTurnCounts[(int)Team.BlueTeam]);
		Assert.Equal(0, second.scoreMgr.currentScore);
		List<CombatCard> hand = InChildren<CombatCard>(second.cardHand.transform);
		// Cards may be in the hand or still in the draw pile, so the two are counted together.
		Assert.Equal(5, hand.Count + second.cardPileMgr.drawPiles[Team.BlueTeam].Count);
		Assert.Equal(2, hand.Count(c => c.card.cardName == "SMC GRUNT") + second.cardPileMgr.drawPiles[Team.BlueTeam].Count(n => n == "SMC GRUNT"));
		// The match log starts over with each battle.
		string log = File.ReadAllText(the.logMgr.currentGameLogPath);
		Assert.Single(log.Split('\n'), l => l.Contains("BlueTeam turn 1"));
	}
}
