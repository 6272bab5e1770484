using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests {
	static The the;
	static BattleMgr B { get { return the.battleMgr; } }

	public static System.IO.StringWriter err = new System.IO.StringWriter();
	static void Wait(Func<bool> done, string what) {
		Console.SetError(err);
		System.IO.File.AppendAllText("/tmp/t-tutorial/trace.txt", DateTime.Now.ToString("HH:mm:ss.fff") + " " + what + " t=" + Time.time + "\n");
		if (!Engine.RunUntil(done, 60f)) System.IO.File.WriteAllText("/tmp/t-tutorial/err.txt", err.ToString() + the.battleMgrExists + the.battleTransitionMgr.isTransitioning + (the.battleMgrExists ? " hp " + B.CommanderBlue.currentHp + "/" + B.CommanderBlue.maxHp + " " + B.CommanderYellow.currentHp + "/" + B.CommanderYellow.maxHp : ""));
		Assert.True(Engine.RunUntil(done, 60f), "stalled at " + what + ": " + (the.battleMgrExists ? B.yellowSpriteText.Text : ""));
	}

	/// A "tap to continue" once the prompt is up.
	static void Next(int times = 1) {
		for (int i = 0; i < times; i++) {
			Wait(() => the.tapToContinue.button.methodToInvoke == "Continue", "continue");
			the.tapToContinue.button.Tap();
			Engine.Frame();
		}
	}

	static void Number(int slot) {
		Numeral n = B.calcLogic.cardHandNumerals.numerals[slot];
		Wait(() => n.tapEnabled && n.gameObject.activeInHierarchy, "number " + slot);
		new[] { n.buttonNormal, n.buttonNormalSelected, n.buttonCalculord, n.buttonCalculordSelected }
			.First(b => b.gameObject.activeInHierarchy).Tap();
		Engine.Frame();
	}

	static void Button(DashboardButton button) {
		Wait(() => button.controlIsEnabled, button.name);
		button.Tap();
		Engine.Frame();
	}

	/// The card, then lane C, and the troop lands.
	static void Deploy(string cardName) {
		CombatCard card = null;
		Wait(() => (card = the.gameMgr.allCombatCards.FirstOrDefault(c => c != null && c.card.cardName == cardName &&
			c.tapEnabled && c.gameObject.activeInHierarchy)) != null, cardName);
		Engine.Run(0.6f);
		card.button.Tap();
		LaneButton lane = B.battlefield.battleLanes.laneButtonC;
		Wait(() => lane.tapEnabled && lane.gameObject.activeInHierarchy, "lane C");
		lane.buttonScript.Tap();
		Wait(() => B.deploymentMgr.nextCardToDeploy == null, "deploying " + cardName);
	}

	static void StartTutorial() {
		the = TestGame.StartAtMainMenu();
		the.mainMenu.OptionsTapped();
		Engine.Run(0.2f);
		the.optionsMenu.TutorialButtonTapped();
		Assert.Equal(EnemyCommander.SgtSlam, the.gameMgr.opposingCommander);
		Assert.True(the.gameMgr.isOnRailsTutorial);
		Wait(() => the.battleMgrExists && !the.battleTransitionMgr.isTransitioning, "transition");
	}

	[Fact]
	public void TheTutorialFollowedByThePlayersTapsEndsInTheDebriefAndTheMainMenu() {
		StartTutorial();
		Next(7);
		Number(3); Deploy("SMC GRUNT");
		Next(3);
		Number(4); Button(B.dashboard.subtractButton); Number(5); Deploy("SMC GRUNT");
		Next(1);
		Number(2); Button(B.dashboard.multiplyButton); Number(1); Button(B.dashboard.subtractButton); Number(0);
		Deploy("SMC GRUNT");
		Next(6);
		Button(B.dashboard.fightButton);
		Next(3);
		Number(2); Deploy("SMC GRUNT");
		Number(3); Deploy("SMC GRUNT");
		Next(4);
		Number(4); Button(B.dashboard.multiplyButton); Number(5); Button(B.dashboard.addButton); Number(1);
		Button(B.dashboard.addButton); Number(0);
		Deploy("GUNG HO!");
		Next(2);
		Button(B.dashboard.fightButton);
		Next(7);
		Wait(() => the.gameMgr.tutorialIsOffTheRails, "off the rails");
		Assert.False(the.gameMgr.isOnRailsTutorial);
		Next(3);
		Wait(() => the.debrief.state == Debrief.State.Visible, "debrief");
		Assert.Equal("TUTORIAL COMPLETE!", the.debrief.titleLabel.Text);
		the.debrief.continueButton.Tap();
		Wait(() => the.mainMenu.state == MainMenu.State.Visible, "main menu");
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_complete", 0));
	}
}
