/*
 * Drives a battle against Fancybot through its controls to check the player's turn: paying hand
 * cards with calculator numbers, choosing lanes, inspecting with double taps, clearing an
 * overloaded sum, an instant tactic that spends the last number, and the fight that follows. Each
 * test must call StartBattle first, because it sets the the and b fields that nums, Hand, Give and
 * Deal read. Give and Deal put scripted cards and numbers into play. The tests then tap tiles,
 * math buttons, cards and lanes by control name through TestGame, running engine time where
 * animations must finish before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTurnTests {
	private The the;
	private BattleMgr b;

	/// <summary>
	/// The calculator's nine tiles, 0 top left to 8 bottom right, read through b on every use so
	/// they reflect the current battle.
	/// </summary>
	private List<Numeral> nums {
		get { return b.calcLogic.cardHandNumerals.numerals; }
	}

	/// <summary>
	/// Fancybot with deck 1, run until the player's first hand and numbers are out and tappable.
	/// </summary>
	private void StartBattle() {
		the = TestGame.StartAtMainMenu();
		b = TestGame.IntoBattle(the, "Fancybot");
		// Fails the test unless, within 30 seconds, five cards are in hand and every one of them
		// takes taps.
		Assert.True(Engine.RunUntil(() => Hand().Count == 5 && Hand().All(c => c.tapEnabled), 30f));
	}

	private List<CombatCard> Hand() {
		List<CombatCard> cards = new List<CombatCard>();
		Transform hand = the.battleMgr.cardHand.transform;
		for (int i = 0; i < hand.childCount; i++) {
			// Each child of the hand is a slot with the card somewhere beneath it; empty slots are
			// skipped, so the list holds only dealt cards, in slot order.
			CombatCard card = hand.GetChild(i).GetComponentInChildren<CombatCard>();
			if (card != null) {
				cards.Add(card);
			}
		}
		return cards;
	}

	/// <summary>
	/// Puts that card into the empty sixth slot, as the tutorial deals its scripted cards.
	/// </summary>
	private CombatCard Give(string cardName) {
		GameObject cardGO = b.cardPileMgr.DrawSpecific(Team.BlueTeam, cardName);
		b.cardHand.DealCard(cardGO, CardHand.CardSlot.BottomRight, false);
		// Enabling the whole hand lets the new card be tapped straight away.
		b.cardHand.EnableAllCards();
		return cardGO.GetComponent<CombatCard>();
	}

	/// <summary>
	/// A single tap, well apart from the card's last press so it is no double tap.
	/// </summary>
	private void TapCard(CombatCard card) {
		// Waits 0.6 seconds, longer than the half-second double-tap window, so an earlier press on
		// the same card cannot pair with this one.
		Engine.Run(0.6f);
		TestGame.Tap(card.transform.parent.name + "/Button");
	}

	private void Deal(CalculatorLogic.CardSlot slot, int value) {
		// The coroutine is started and not waited for; the number arrives while later taps run
		// their frames.
		b.calcLogic.StartCoroutine(b.calcLogic.DealCard(slot, value, false));
	}

	[Fact]
	public void CombiningTwoNumbersPaysATroopIntoLaneB() {
		StartBattle();
		CombatCard grunt = Give("SMC GRUNT");
		// Fills the bottom row, slots 6 to 8, with 3, 4 and 10.
		Deal(CalculatorLogic.CardSlot.BottomLeft, 3);
		Deal(CalculatorLogic.CardSlot.BottomCenter, 4);
		Deal(CalculatorLogic.CardSlot.BottomRight, 10);

		// the tutorial's sum: 3 x 4 - 10 makes the grunt's 2
		TestGame.Tap(TestGame.Tile(6));
		TestGame.Tap("multiplyButton");
		TestGame.Tap(TestGame.Tile(7));
		TestGame.Tap("subtractButton");
		TestGame.Tap(TestGame.Tile(8));
		// The running result is held as the selected numeral: 3 x 4 = 12, then 12 - 10 = 2.
		Assert.Equal(2, b.calcLogic.selectedNumeral.numeral);
		TapCard(grunt);

		// the lane is being chosen: the card shows, and a tap on it does not close it
		Assert.True(the.expandedCard.isVisible);
		TestGame.Tap("backgroundButton");
		Assert.True(the.expandedCard.isVisible);

		TestGame.Tap("laneButtonB/buttonScript");
		Engine.Run(4f);
		// The deployed troop stands in the blue team's tube zone of lane B.
		TroopSprite troop = b.battlefield.battleLanes.zoneDict[LaneID.B][ZoneID.BlueTube].Occupant;
		Assert.Equal("SMC GRUNT", troop.card.cardName);
		Assert.Equal(Team.BlueTeam, troop.team);
		Assert.False(the.expandedCard.isVisible);
		Assert.Contains(grunt.gameObject, b.cardPileMgr.discardPiles[Team.BlueTeam]);
		Assert.DoesNotContain(grunt, Hand());
		Assert.False(nums[6].gameObject.activeSelf || nums[7].gameObject.activeSelf || nums[8].gameObject.activeSelf);
		// All three numbers are spent, leaving the six dealt ones: 9 - 3 = 6.
		Assert.Equal(6, b.calcLogic.NumeralCount());
		Assert.Equal(the.csvMgr.scoreAmountDict["CARD_PLAYED"], b.scoreMgr.currentScore);
		Assert.Equal(1, the.medalMgr.cardsUsedThisTurn);
		Assert.True(b.dashboard.fightButton.controlIsEnabled && Hand().All(c => c.tapEnabled));
	}

	[Fact]
	public void AMismatchedCostPlaysNothingButADoubleTapInspects() {
		StartBattle();
		List<CombatCard> hand = Hand();
		CombatCard card = hand[0];
		// Takes the first tile whose value is not the card's cost, so the payment is sure to
		// mismatch.
		Numeral numeral = nums.First(n => n.numeral != card.card.cost);
		int[] before = nums.Select(n => n.numeral).ToArray();
		TestGame.Tap(TestGame.Tile(nums.IndexOf(numeral)));
		TapCard(card);
		Assert.Null(b.deploymentMgr.nextCardToDeploy);
		Assert.False(the.expandedCard.isVisible);
		// The failed payment changes nothing: the same hand, the same numbers and an empty discard
		// pile.
		Assert.Equal(hand, Hand());
		Assert.Equal(before, nums.Select(n => n.numeral).ToArray());
		Assert.Empty(b.cardPileMgr.discardPiles[Team.BlueTeam]);

		// a second press within half a second opens the card, and its overlay closes it
		TestGame.Tap(card.transform.parent.name + "/Button");
		Assert.True(the.expandedCard.isVisible);
		// While the card is expanded, its button cannot be found on screen.
		Assert.Null(Finger.Find(card.transform.parent.name + "/Button"));
		TestGame.Tap("expandedCard/overlayButton");
		Assert.False(the.expandedCard.isVisible);
	}

	[Fact]
	public void ClearRestoresTheDealtNumbersAfterAnOverload() {
		StartBattle();
		int[] dealt = nums.Select(n => n.numeral).ToArray();
		TestGame.Tap(TestGame.Tile(0));
		Assert.Same(nums[0], b.calcLogic.selectedNumeral);
		Assert.True(nums[0].buttonNormalSelected.gameObject.activeSelf);
		// A second tap on the selected tile deselects it.
		TestGame.Tap(TestGame.Tile(0));
		Assert.Null(b.calcLogic.selectedNumeral);

		Deal(CalculatorLogic.CardSlot.BottomLeft, 15);
		Deal(CalculatorLogic.CardSlot.BottomCenter, 14);
		TestGame.Tap(TestGame.Tile(6));
		TestGame.Tap("multiplyButton");
		TestGame.Tap(TestGame.Tile(7));
		// 210 is past 199: the tile overloads and takes no taps
		Assert.Null(b.calcLogic.selectedNumeral);
		Assert.True(nums[6].overloadSprite.gameObject.activeSelf);
		Assert.False(nums[6].tapEnabled);

		TestGame.Tap(TestGame.Tile(0));
		TestGame.Tap("addButton");
		TestGame.Tap(TestGame.Tile(1));
		TestGame.Tap("clearButton");
		// Clear brings back the six dealt numbers plus the 15 and 14; slot 8, which never held a
		// number, reads -9999, so 8 tiles count.
		Assert.Equal(new int[] { dealt[0], dealt[1], dealt[2], dealt[3], dealt[4], dealt[5], 15, 14, -9999 }, nums.Select(n => n.numeral).ToArray());
		Assert.Equal(8, b.calcLogic.NumeralCount());
		Assert.Null(b.calcLogic.selectedNumeral);
		Assert.True(nums[6].tapEnabled && !nums[6].overloadSprite.gameObject.activeSelf);
	}

	[Fact]
	public void AnInstantTacticPaidWithTheLastNumberIsACalculord() {
		StartBattle();
		CombatCard tactic = Give("ENTRENCH!");
		TestGame.Tap(TestGame.Tile(0));
		// Five additions fold all six dealt numbers into one tile, leaving a count of 1.
		for (int i = 1; i < 6; i++) {
			TestGame.Tap("addButton");
			TestGame.Tap(TestGame.Tile(i));
		}
		Assert.Equal(1, b.calcLogic.NumeralCount());

		// the sum is not its cost, so only the pay-any-number toggle lets it be played
		the.persistenceMgr.payAnyNumeral = true;
		TapCard(tactic);
		Engine.Run(1f);
		Assert.Contains(tactic.gameObject, b.cardPileMgr.discardPiles[Team.BlueTeam]);
		Assert.True(b.calcLogic.isCalculord);
		Assert.True(b.bonusMgr.calculordBonusButton.gameObject.activeSelf);
		// The score is the played card's amount plus the Calculord bonus.
		Assert.Equal(the.csvMgr.scoreAmountDict["CARD_PLAYED"] + the.csvMgr.scoreAmountDict["CALCULORD_BONUS"], b.scoreMgr.currentScore);

		// the bonus set takes the Calculord look
		Engine.Run(2f);
		// After two seconds the calculator refills to the level's Calculord size.
		Assert.Equal(the.xpMgr.levelInfo.maxCalcSizeCalculord, b.calcLogic.NumeralCount());
		Assert.True(nums[0].buttonCalculord.gameObject.activeSelf);
		TestGame.Tap(TestGame.Tile(0));
		// Tile returns whichever look is on screen, so a selected Calculord tile's path ends in
		// "Selected", not in the normal selected look.
		Assert.EndsWith("Selected", TestGame.Tile(0));
		Assert.False(nums[0].buttonNormalSelected.gameObject.activeSelf);
		Assert.True(Hand().All(c => c.tapEnabled) && b.dashboard.fightButton.controlIsEnabled);
	}

	[Fact]
	public void PhalanxAndTacticianDeployThenFightMarches() {
		StartBattle();
		the.persistenceMgr.payAnyNumeral = true;
		TestGame.Tap(TestGame.Tile(0));
		// With any number paying and no lane tapped, the card fills the blue tube zone of lanes A,
		// B and C.
		TapCard(Give("HATE LEGION"));
		Engine.Run(6f);
		foreach (LaneID lane in new LaneID[] { LaneID.A, LaneID.B, LaneID.C }) {
			Assert.Equal("HATE LEGION", b.battlefield.battleLanes.zoneDict[lane][ZoneID.BlueTube].Occupant.card.cardName);
		}
		// Tile 0 was spent on the card, so slot 0 is empty for the number given back below.
		Assert.False(nums[0].gameObject.activeSelf);

		// TACTICIAN 3 gives a 3 back into the first empty slot once the troop is down
		TestGame.Tap(TestGame.Tile(1));
		TapCard(Give("STRATEGIST"));
		TestGame.Tap("laneButtonA/buttonScript");
		Engine.Run(6f);
		Assert.Equal(3, nums[0].numeral);
		Assert.True(nums[0].gameObject.activeSelf);

		// a double tap on a troop inspects it
		TroopSprite troop = b.battlefield.battleLanes.zoneDict[LaneID.B][ZoneID.BlueTube].Occupant;
		TestGame.DoubleTap(troop.name + "/button");
		Assert.True(the.expandedCard.isVisible);
		TestGame.Tap("expandedCard/overlayButton");
		Assert.False(the.expandedCard.isVisible);

		TestGame.Tap("fightButton");
		// FIGHT moves the turn to Advancement and locks the button.
		Assert.Equal(TurnManager.Phase.Advancement, b.turnMgr.phase);
		Assert.False(b.dashboard.fightButton.controlIsEnabled);
		Engine.Run(2f);
		// After two seconds a different occupant, or none, stands where the inspected troop was.
		Assert.NotSame(troop, b.battlefield.battleLanes.zoneDict[LaneID.B][ZoneID.BlueTube].Occupant);
	}
}
