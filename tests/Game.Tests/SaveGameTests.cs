using System.Linq;
using UnityEngine;
using Xunit;

public class SaveGameTests {
	static The StartBattle() {
		The the = TestGame.StartAtMainMenu();
		the.mainMenu.FancybotTapped();
		the.battleConfirm.Deck1Tapped();
		WaitForPlayerTurn(the);
		return the;
	}

	static void WaitForPlayerTurn(The the) {
		Engine.RunUntil(() => the.battleMgrExists && !the.battleTransitionMgr.isTransitioning && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment && the.battleMgr.dashboard.fightButton.controlIsEnabled, 30f);
		Engine.Run(1f);
	}

	static string Cards(Component hand) {
		return string.Join(",", hand.transform.Cast<Transform>().Select(slot => slot.childCount == 0 ? "-" : (slot.GetComponentInChildren<CombatCard>() != null ? slot.GetComponentInChildren<CombatCard>().card.cardName : slot.GetComponentInChildren<CombatCardYellow>().card.cardName)));
	}

	/// The troops, both hands, the numerals, the commanders' HP, the score and the turn.
	static string Battle(The the) {
		BattleMgr bm = the.battleMgr;
		string troops = string.Join(";", the.gameMgr.allTroopSprites.Select(t => t.team + " " + t.card.cardName + " " + t.zone.LaneID + (int)t.zone.ZoneID + " " + t.troop.attackPoints + "/" + t.troop.healthPoints + " " + t.aphpText.Text + " " + string.Join(",", t.card.abilityValues) + " " + t.isStunned + t.zzzSprite.gameObject.activeSelf + t.aphpBuffIconSprite.gameObject.activeSelf));
		string numerals = string.Join(",", bm.calcLogic.cardHandNumerals.numerals.Select(n => n.gameObject.activeSelf ? n.numeral : -1));
		return troops + "|" + Cards(bm.cardHand) + "|" + Cards(bm.cardHandYellow) + "|" + numerals + "|" + bm.CommanderBlue.currentHp + "/" + bm.CommanderYellow.currentHp + "|" + bm.scoreMgr.currentScore + "|" + bm.turnMgr.currentTeam + bm.turnMgr.currentTurnCounts[1];
	}

	[Fact]
	public void ADeployIsSavedAndTheNextStartResumesTheBattle() {
		The the = StartBattle();
		BattleMgr bm = the.battleMgr;
		Debug.SetDebugBuild(true);
		the.persistenceMgr.payAnyNumeral = true;
		bm.calcLogic.cardHandNumerals.numerals.First(n => n.gameObject.activeSelf).NormalTapped();
		the.gameMgr.allCombatCards.First(c => c.transform.parent != null && c.transform.parent.parent == bm.cardHand.transform && c.card.role == CardRole.Offensive).button.Tap();
		bm.deploymentMgr.LaneButtonTapped(LaneID.B);
		Engine.RunUntil(() => bm.deploymentMgr.nextCardToDeploy == null, 20f);
		Assert.True(ES2.Exists("asg.txt"));
		string before = Battle(the);
		Assert.Single(the.gameMgr.allTroopSprites);

		the = TestGame.Restart();
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment, 30f);
		Engine.Frame();
		Assert.True(the.story == null);
		Assert.Equal(EnemyCommander.Fancybot, the.gameMgr.opposingCommander);
		Assert.Equal(before, Battle(the));
		Assert.True(the.battleMgr.dashboard.fightButton.controlIsEnabled);
	}

	[Fact]
	public void StunBuffsMinesSealsAndMedalCountersComeBackAndTheEndDropsTheSave() {
		The the = StartBattle();
		BattleMgr bm = the.battleMgr;
		TroopSprite troop = bm.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("ARMOR COLUMN"), LaneID.A, (ZoneID)12);
		Engine.Run(0.5f);
		troop.troop.healthPoints = 1;
		troop.UpdateApHpText();
		troop.card.abilityValues["ARMOR"] = 2;
		troop.StartCoroutine(troop.Stun(false));
		troop.ShowBuffIcon();
		bm.battlefield.battleLanes.zoneDict[LaneID.C][(ZoneID)10].DropLandMine(Team.BlueTeam, 4);
		bm.battlefield.activeEffects[LaneID.B][Team.YellowTeam].Add("TRANSPORT SEAL");
		the.medalMgr.squashedUnitsYellowTotal = 3;
		the.medalMgr.isTactician = false;
		the.persistenceMgr.SaveGameInProgress();
		string before = Battle(the);

		the = TestGame.Restart();
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment, 30f);
		Engine.Frame();
		bm = the.battleMgr;
		Assert.Equal(before, Battle(the));
		Assert.Contains("YellowTeam ARMOR COLUMN A12 2/1 2/1 [ARMOR, 2] TrueTrueTrue", before);
		Zone mined = bm.battlefield.battleLanes.zoneDict[LaneID.C][(ZoneID)10];
		Assert.True(mined.hasLandMine[Team.BlueTeam] && mined.mineDamage == 4 && !mined.hasLandMine[Team.YellowTeam]);
		Assert.True(bm.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.B));
		Assert.True(bm.battlefield.tubeSealBlueLaneB.activeSelf);
		Assert.Equal(3, the.medalMgr.squashedUnitsYellowTotal);
		Assert.False(the.medalMgr.isTactician);

		// A battle that is over cannot be resumed.
		bm.CommanderYellow.currentHp = 0;
		bm.turnMgr.EndCombatPhase();
		Engine.Run(1f);
		Assert.False(ES2.Exists("asg.txt"));
	}

	[Fact]
	public void RestartAndQuitFromTheOptionsLeaveNothingToResume() {
		The the = StartBattle();
		the.persistenceMgr.SaveGameInProgress();
		the.optionsMenu.RestartConfirmTapped();
		Engine.Run(0.5f);
		Assert.False(ES2.Exists("asg.txt"));
		WaitForPlayerTurn(the);

		the.persistenceMgr.SaveGameInProgress();
		the.optionsMenu.QuitConfirmTapped();
		Engine.Run(1f);
		Assert.False(ES2.Exists("asg.txt"));
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);

		the = TestGame.Restart();
		Engine.Run(1f);
		Assert.NotNull(the.story);
		Assert.False(the.battleMgrExists);
	}
}
