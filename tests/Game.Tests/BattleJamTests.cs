using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles that must play on: a trap card played, the options opened during the enemy's turn, a
/// battle resumed mid enemy turn, an attacker killed by a counter strike, a phalanx, an implant
/// and a march onto a mine.
/// </summary>
public class BattleJamTests {
	static int Troops(The the, Team team, string cardName) {
		return the.gameMgr.allTroopSprites.Count(t => t.team == team && t.card.cardName == cardName);
	}

	[Fact]
	public void ASpaceGarbagePaidWithNumbersHurtsTheEnemyAndTheTurnGoesOn() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		// The enemy's trap goes into the empty sixth slot; 2 and 7 come up among the numbers.
		battle.cardHand.StartCoroutine(battle.cardHand.InsertTrapCard("SPACE GARBAGE"));
		battle.cardHand.EnableAllCards();
		battle.calcLogic.StartCoroutine(battle.calcLogic.DealCard(CalculatorLogic.CardSlot.BottomLeft, 2, false));
		battle.calcLogic.StartCoroutine(battle.calcLogic.DealCard(CalculatorLogic.CardSlot.BottomCenter, 7, false));
		int hp = battle.CommanderYellow.currentHp;

		TestGame.Tap("numeral BottomLeft/buttonNormal");
		TestGame.Tap("subtractButton");
		TestGame.Tap("numeral BottomCenter/buttonNormal");
		TestGame.Tap("Card Slot BottomRight/Button");

		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 10f));
		Assert.Equal(hp - 1, battle.CommanderYellow.currentHp);
		Assert.Null(Finger.Find("Card Slot BottomRight/Button"));
	}

	[Fact]
	public void OptionsOpenedAsTheEnemysMarchBeginsAndClosedLeaveTheBattleGoing() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		// An enemy troop to march, and an enemy with a full hand and no meta, so its turn goes
		// straight to the march.
		TroopSprite troop = battle.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("TIN SOLDIER"), LaneID.B, ZoneID.Yellow5);
		for (int i = 0; i < battle.AI.commanderInfo.meta.Length; i++) {
			battle.AI.commanderInfo.meta[i] = 0;
		}
		for (int i = 0; i < 4; i++) {
			battle.cardHandYellow.DealCard("TIN SOLDIER");
		}

		// Fight, and the options at once: the enemy's march begins while they are up.
		Assert.True(Finger.Tap("fightButton"));
		TestGame.Tap("optionButton");
		Engine.Run(1f);
		Assert.Equal(Team.YellowTeam, battle.turnMgr.currentTeam);
		TestGame.Tap("optionsMenu/overlayButton");

		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 30f));
		Assert.Equal(ZoneID.Yellow1, troop.zone.ZoneID);
	}

	[Fact]
	public void AResumedEnemyTurnPlaysOnFromTheMetaItHadLeft() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		// Four 1-meta troops against a budget of 2 (Fancybot's first): two are played.
		for (int i = 0; i < battle.AI.commanderInfo.meta.Length; i++) {
			battle.AI.commanderInfo.meta[i] = 2;
		}
		for (int i = 0; i < 4; i++) {
			battle.cardHandYellow.DealCard("TIN SOLDIER");
		}
		TestGame.Tap("fightButton");
		// The first troop is down and saved; the second card shows.
		Engine.RunUntil(() => Troops(the, Team.YellowTeam, "TIN SOLDIER") == 1 && the.expandedCard.isVisible, 30f);

		the = TestGame.Restart();
		Assert.True(Engine.RunUntil(() => the.battleMgrExists && TestGame.PlayerCanPlay(the.battleMgr), 60f));
		Assert.Equal(2, Troops(the, Team.YellowTeam, "TIN SOLDIER"));
		Assert.Equal(2, the.battleMgr.cardHandYellow.HowManyOfThisCardInHand("TIN SOLDIER"));
	}

	[Fact]
	public void AnAttackerKilledByACounterStrikeNeitherAttacksNorStopsTheBattle() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		TroopSprite grunt = battle.battlefield.PlaceTroop(Team.BlueTeam, the.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Blue1);
		TroopSprite harrier = battle.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("DIRTY HARRIER"), LaneID.B, ZoneID.Midway);
		Engine.Run(1f);

		TestGame.Tap("fightButton");

		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 60f));
		Assert.DoesNotContain(grunt, the.gameMgr.allTroopSprites);
		Assert.Equal(3, harrier.troop.healthPoints);
	}

	[Fact]
	public void AnEnemyPhalanxIsDownBeforeTheEnemyMarches() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		// Lanes B and C sealed against the enemy, and lane A's enemy tube held by the enemy's own
		// troop, which steps out first.
		battle.battlefield.activeEffects[LaneID.B][Team.BlueTeam].Add("TRANSPORT SEAL");
		battle.battlefield.activeEffects[LaneID.C][Team.BlueTeam].Add("TRANSPORT SEAL");
		battle.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("TIN SOLDIER"), LaneID.A, ZoneID.YellowTube);
		battle.cardHandYellow.DealCard("HATE LEGION", true);

		TestGame.Tap("fightButton");

		Assert.True(Engine.RunUntil(() => battle.turnMgr.currentTeam == Team.YellowTeam && battle.turnMgr.phase == TurnManager.Phase.Advancement, 30f));
		Assert.Equal(1, Troops(the, Team.YellowTeam, "HATE LEGION"));
		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 60f));
	}

	[Fact]
	public void AnImplantedTroopSetsOffTheEnemyMineItStandsOn() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		battle.battlefield.PlaceTroop(Team.BlueTeam, the.csvMgr.GetCard("FUNGAL HOST"), LaneID.B, ZoneID.Blue1);
		battle.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Midway);
		Zone mined = battle.battlefield.battleLanes.zoneDict[LaneID.B][ZoneID.Midway];
		mined.DropLandMine(Team.YellowTeam, 4);
		Engine.Run(1f);

		TestGame.Tap("fightButton");

		Assert.True(Engine.RunUntil(() => battle.turnMgr.currentTeam == Team.YellowTeam, 30f));
		Assert.False(mined.hasLandMine[Team.YellowTeam]);
		Assert.Equal(0, Troops(the, Team.BlueTeam, "FUNGOIDS") + Troops(the, Team.YellowTeam, "SMC GRUNT"));
	}

	[Fact]
	public void ATroopKilledByAMineOnItsMarchLeavesTheTurnGoing() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		battle.battlefield.PlaceTroop(Team.BlueTeam, the.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Blue8);
		battle.battlefield.battleLanes.zoneDict[LaneID.B][ZoneID.Blue7].DropLandMine(Team.YellowTeam, 4);
		Engine.Run(1f);

		TestGame.FightUntil(the, () => false, 1);
		Assert.Equal(0, Troops(the, Team.BlueTeam, "SMC GRUNT"));
	}
}
