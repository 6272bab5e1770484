/*
 * Checks that a battle in progress is saved and resumed after a restart. Battle turns the visible
 * state into one string: troops, both hands, numerals, both commanders' HP, score and turn. Each
 * test takes that string before the restart and compares it with the one from the resumed battle.
 * That way, a single Equal covers every field.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveGameTests {
	static The StartBattle() {
		The the = TestGame.StartAtMainMenu();
		TestGame.IntoBattle(the, "Fancybot");
		return the;
	}

	/// <summary>
	/// Walks the hand's slots in child order and writes "-" for an empty slot or else the card
	/// name. A player card is a CombatCard and an enemy card a CombatCardYellow, so "-,SMC GRUNT,-"
	/// is a hand with only the middle slot filled.
	/// </summary>
	static string Cards(Component hand) {
		return string.Join(",", hand.transform.Cast<Transform>().Select(slot => slot.childCount == 0 ? "-" : (slot.GetComponentInChildren<CombatCard>() != null ? slot.GetComponentInChildren<CombatCard>().card.cardName : slot.GetComponentInChildren<CombatCardYellow>().card.cardName)));
	}

	/// The troops, both hands, the numerals, the commanders' HP, the score and the turn.
	static string Battle(The the) {
		BattleMgr bm = the.battleMgr;
		// Per troop: team, card, lane and zone number, attack/health, shown text, ability values,
		// and the stun, sleep-icon and buff-icon flags.
		string troops = string.Join(";", the.gameMgr.allTroopSprites.Select(t => t.team + " " + t.card.cardName + " " + t.zone.LaneID + (int)t.zone.ZoneID + " " + t.troop.attackPoints + "/" + t.troop.healthPoints + " " + t.aphpText.Text + " " + string.Join(",", t.card.abilityValues) + " " + t.isStunned + t.zzzSprite.gameObject.activeSelf + t.aphpBuffIconSprite.gameObject.activeSelf));
		// Numerals that are not shown are written as -1.
		string numerals = string.Join(",", bm.calcLogic.cardHandNumerals.numerals.Select(n => n.gameObject.activeSelf ? n.numeral : -1));
		// The current team is followed directly by currentTurnCounts[1].
		return troops + "|" + Cards(bm.cardHand) + "|" + Cards(bm.cardHandYellow) + "|" + numerals + "|" + bm.CommanderBlue.currentHp + "/" + bm.CommanderYellow.currentHp + "|" + bm.scoreMgr.currentScore + "|" + bm.turnMgr.currentTeam + bm.turnMgr.currentTurnCounts[1];
	}

	[Fact]
	public void ADeployIsSavedAndTheNextStartResumesTheBattle() {
		The the = StartBattle();
		BattleMgr bm = the.battleMgr;
		// Any numeral pays, so tapping tile 0 covers the card's cost.
		the.persistenceMgr.payAnyNumeral = true;
		TestGame.Tap(TestGame.Tile(0));
		// The first offensive card whose slot is a child of the player's hand.
		CombatCard card = the.gameMgr.allCombatCards.First(c => c.transform.parent != null && c.transform.parent.parent == bm.cardHand.transform && c.card.role == CardRole.Offensive);
		TestGame.Tap(card.transform.parent.name + "/Button");
		TestGame.Tap("laneButtonB/buttonScript");
		// Deployment is over when no card is left waiting to deploy.
		Engine.RunUntil(() => bm.deploymentMgr.nextCardToDeploy == null, 20f);
		// The deploy itself wrote the save file.
		Assert.True(ES2.Exists("asg.txt"));
		string before = Battle(the);
		Assert.Single(the.gameMgr.allTroopSprites);

		the = TestGame.Restart();
		// Waits for the resumed battle to reach deployment, then one more frame before the state
		// is read.
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment, 30f);
		Engine.Frame();
		// Resuming skips the story.
		Assert.True(the.story == null);
		Assert.Equal(EnemyCommander.Fancybot, the.gameMgr.opposingCommander);
		Assert.Equal(before, Battle(the));
		Assert.True(the.battleMgr.dashboard.fightButton.controlIsEnabled);
	}

	[Fact]
	public void StunBuffsMinesSealsAndMedalCountersComeBack() {
		The the = StartBattle();
		BattleMgr bm = the.battleMgr;
		// The troop is placed directly, with no card played, in zone 12 of lane A.
		TroopSprite troop = bm.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("ARMOR COLUMN"), LaneID.A, (ZoneID)12);
		Engine.Run(0.5f);
		troop.troop.healthPoints = 1;
		// Refreshes the shown attack/health text so the fingerprint holds the new HP.
		troop.UpdateApHpText();
		troop.card.abilityValues["ARMOR"] = 2;
		troop.StartCoroutine(troop.Stun(false));
		troop.ShowBuffIcon();
		// A blue mine with damage 4 in zone 10 of lane C.
		bm.battlefield.battleLanes.zoneDict[LaneID.C][(ZoneID)10].DropLandMine(Team.BlueTeam, 4);
		bm.battlefield.activeEffects[LaneID.B][Team.YellowTeam].Add("TRANSPORT SEAL");
		the.medalMgr.squashedUnitsYellowTotal = 3;
		the.medalMgr.isTactician = false;
		// No deploy happened, so the save is written by hand.
		the.persistenceMgr.SaveGameInProgress();
		string before = Battle(the);

		the = TestGame.Restart();
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment, 30f);
		Engine.Frame();
		bm = the.battleMgr;
		Assert.Equal(before, Battle(the));
		Zone mined = bm.battlefield.battleLanes.zoneDict[LaneID.C][(ZoneID)10];
		Assert.True(mined.hasLandMine[Team.BlueTeam] && mined.mineDamage == 4 && !mined.hasLandMine[Team.YellowTeam]);
		// A seal entry under the yellow team in lane B reads back as lane B sealed for blue, with
		// the blue tube seal shown.
		Assert.True(bm.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.B));
		Assert.True(bm.battlefield.tubeSealBlueLaneB.activeSelf);
		Assert.Equal(3, the.medalMgr.squashedUnitsYellowTotal);
		Assert.False(the.medalMgr.isTactician);
	}
}
