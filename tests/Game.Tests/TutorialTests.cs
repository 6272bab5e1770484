using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial played as a new user would: started from the options, every instruction followed
/// with the player's own taps on the prompt, the numbers, the math buttons, the cards and the lanes.
/// </summary>
public class TutorialTests {
	static The the;
	static BattleMgr B { get { return the.battleMgr; } }
	static string said { get { return B.yellowSpriteText.Text; } }

	static void Wait(Func<bool> done, string what) {
		Assert.True(Engine.RunUntil(done, 60f), "stalled at " + what);
	}

	/// Taps "tap to continue" once the prompt asks for it.
	static void Next(int times = 1) {
		for (int i = 0; i < times; i++) {
			Wait(() => the.tapToContinue.button.methodToInvoke == "Continue", "continue");
			TestGame.Tap("tapToContinue/button");
		}
	}

	static void Number(int slot) {
		Numeral n = B.calcLogic.cardHandNumerals.numerals[slot];
		Wait(() => n.tapEnabled && Finger.Find(TestGame.Tile(slot)) != null, "number " + slot);
		TestGame.Tap(TestGame.Tile(slot));
	}

	static void Tap(DashboardButton button) {
		Wait(() => button.controlIsEnabled, button.name);
		TestGame.Tap(button.name);
	}

	static CombatCard Tappable(string cardName) {
		return the.gameMgr.allCombatCards.FirstOrDefault(c => c != null && c.card.cardName == cardName &&
			c.tapEnabled && c.gameObject.activeInHierarchy && c.transform.parent.parent == B.cardHand.transform);
	}

	/// Taps the card the tutorial lets through, then lane C, until the unit or tactic is in.
	static void Deploy(string cardName) {
		CombatCard card = null;
		Wait(() => (card = Tappable(cardName)) != null, cardName);
		Engine.Run(0.6f);
		TestGame.Tap(card.transform.parent.name + "/Button");
		LaneButton lane = B.battlefield.battleLanes.laneButtonC;
		Wait(() => lane.tapEnabled && lane.gameObject.activeInHierarchy, "lane C");
		TestGame.Tap("laneButtonC/buttonScript");
		Wait(() => B.deploymentMgr.nextCardToDeploy == null, "deploying " + cardName);
	}

	/// From the options to the lesson of the free calculation, 3 x 4 - 10.
	static void PlayToFreeCalculation() {
		the = TestGame.StartAtMainMenu();
		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		TestGame.Tap("TutorialButton");
		Assert.Equal(EnemyCommander.SgtSlam, the.gameMgr.opposingCommander);
		Assert.True(the.gameMgr.isOnRailsTutorial);
		Next(7);
		Number(3); Deploy("SMC GRUNT");
		Next(3);
		Number(4); Tap(B.dashboard.subtractButton); Number(5); Deploy("SMC GRUNT");
		Next(1);
		Wait(() => B.dashboard.clearButton.controlIsEnabled, "free calculation");
	}

	static void CalculateTwoAndDeploy() {
		Number(2); Tap(B.dashboard.multiplyButton); Number(1); Tap(B.dashboard.subtractButton); Number(0);
		Deploy("SMC GRUNT");
	}

	[Fact]
	public void TheTutorialFollowedByThePlayersTapsEndsInTheDebriefAndTheMainMenu() {
		PlayToFreeCalculation();
		CalculateTwoAndDeploy();
		Next(6);
		Tap(B.dashboard.fightButton);
		Next(3);
		// The megatank turn: a 2 for each of two grunts, then Gung Ho paid with every number, 4 x 2 + 3 + 1.
		Number(2); Deploy("SMC GRUNT");
		Number(3); Deploy("SMC GRUNT");
		Next(4);
		Number(4); Tap(B.dashboard.multiplyButton); Number(5); Tap(B.dashboard.addButton); Number(1);
		Tap(B.dashboard.addButton); Number(0);
		Deploy("GUNG HO!");
		Next(2);
		Tap(B.dashboard.fightButton);
		Next(7);

		// Control is handed back; the enemy's advancement ends the script's last wait.
		Wait(() => !the.gameMgr.isOnRailsTutorial, "off the rails");
		Wait(() => said.StartsWith("YOU AIN'T ALL BAD"), "closing lines");
		Next(2);
		Wait(() => said == "DISMISSED!", "dismissed");
		Next();
		Wait(() => Finger.Find("continueButton") != null, "debrief");
		Assert.Equal("TUTORIAL COMPLETE!", the.debrief.titleLabel.Text);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete", 0));

		TestGame.Tap("continueButton");
		Wait(() => the.mainMenu.state == MainMenu.State.Visible && !the.battleMgrExists, "main menu");
		Assert.False(the.gameMgr.isTutorial);
	}

	[Fact]
	public void AWrongTapDoesNotAdvanceAndThreeClearsGetTheScolding() {
		PlayToFreeCalculation();
		string lesson = said;
		CombatCard grunt = Tappable("SMC GRUNT");

		// 10 is not the cost: the grunt cannot be paid, and the lesson waits.
		Number(0);
		TestGame.Tap(grunt.transform.parent.name + "/Button");
		Engine.Run(1f);
		Assert.Null(B.deploymentMgr.nextCardToDeploy);
		Assert.Equal(lesson, said);
		Assert.False(the.tapToContinue.button.methodToInvoke == "Continue");

		Tap(B.dashboard.clearButton);
		Tap(B.dashboard.clearButton);
		Engine.Run(1f);
		Assert.Equal(lesson, said);
		Tap(B.dashboard.clearButton);
		Engine.Run(3f);
		Assert.StartsWith("WHAT KIND OF $@*% IS BETWEEN YOUR EARS", said);

		// The lesson goes on once the 2 is made after all.
		CalculateTwoAndDeploy();
		Wait(() => said.StartsWith("ALRIGHT THEN"), "next lesson");
	}
}
