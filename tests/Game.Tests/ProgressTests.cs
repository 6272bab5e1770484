using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Progress through play: the next opponent opened by a win, the medals judged at the end of each
/// turn, and the first start.
/// </summary>
public class ProgressTests {
	static string NL = Environment.NewLine;

	/// <summary>
	/// Deck 1 holds that one card, any number pays and the enemy plays no cards (the dev options);
	/// then into battle through the controls.
	/// </summary>
	static BattleMgr IntoBattle(The the, string commander, string card) {
		the.deckMgr.SaveDeck(new List<string> { card }, "player1_deck1", 3);
		PlayerPrefs.SetInt("dev_pay_any_numeral", 1);
		PlayerPrefs.SetInt("dev_pacifist_commanders", 1);
		the.persistenceMgr.LoadPrefs();
		return TestGame.IntoBattle(the, commander);
	}

	/// <summary>
	/// The hand's card, paid with the first number, into lane B.
	/// </summary>
	static void PlayTheCard(BattleMgr battle) {
		TestGame.Tap("numeral TopLeft/buttonNormal");
		TestGame.Tap("Card Slot TopLeft/Button");
		TestGame.Tap("laneButtonB/buttonScript");
		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 20f));
	}

	/// <summary>
	/// Frames until the player's next turn can be played, or until that.
	/// </summary>
	static void RunToNextTurn(The the, Func<bool> orUntil) {
		BattleMgr battle = the.battleMgr;
		int turn = battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam];
		Assert.True(Engine.RunUntil(() => orUntil() ||
			(battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam] > turn && TestGame.PlayerCanPlay(battle)), 60f));
	}

	[Fact]
	public void AWinOpensTheNextOpponentOnly() {
		The the = TestGame.Start(true);
		// Level 8 reaches Cpl Krak's and Cytosinor's levels; Stardog is found by level alone.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(8).xp);
		the.xpMgr.RefreshLevelInfo();
		TestGame.RunToMainMenu(the);
		MainMenu menu = the.mainMenu;
		Assert.Equal("DEFEAT STARDOG" + NL + "TO UNLOCK!", menu.unlockBox.Text);
		Assert.False(menu.discoveredCommanderGOs[(int)EnemyCommander.CplKrak].activeSelf);

		// A scout marches 10 zones a turn into a base with 1 HP left.
		BattleMgr battle = IntoBattle(the, "Stardog", "SMC SCOUT");
		battle.CommanderYellow.currentHp = 1;
		PlayTheCard(battle);
		for (int i = 0; i < 3 && Finger.Find("continueButton") == null; i++) {
			TestGame.Tap("fightButton");
			RunToNextTurn(the, () => Finger.Find("continueButton") != null);
		}
		Assert.Equal("VICTORY!", the.debrief.titleLabel.Text);
		Assert.Equal(3, PlayerPrefs.GetInt("max_commander", 2));

		TestGame.Tap("continueButton");
		Engine.Run(0.5f);
		// Cpl Krak is open, and Cytosinor still waits for him.
		Assert.Equal("DEFEAT CPL KRAK" + NL + "TO UNLOCK!", menu.unlockBox.Text);
		Assert.False(menu.discoveredCommanderGOs[(int)EnemyCommander.Cytosinor].activeSelf);
		TestGame.Tap("CplKrak");
		Assert.Equal(BattleConfirm.State.Visible, the.battleConfirm.state);
		Assert.Equal(EnemyCommander.CplKrak, the.gameMgr.opposingCommander);
	}

	[Fact]
	public void ATurnWithoutACalculordLosesTrueCalculordAndAnEmptiedHandShowsTheStarNerdBadge() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = IntoBattle(the, "Fancybot", "SMC GRUNT");
		Assert.Null(Finger.Find("starNerdBonusButton"));

		// The one card played empties the hand; numbers are left, so there is no Calculord.
		PlayTheCard(battle);
		TestGame.Tap("fightButton");
		Assert.NotNull(Finger.Find("starNerdBonusButton"));
		Assert.False(the.medalMgr.isTrueCalculord);
		Assert.True(the.medalMgr.isEpicStarNerd);

		// The next turn hides the badge; a turn that keeps its card loses EPIC STAR NERD.
		RunToNextTurn(the, () => false);
		Assert.Null(Finger.Find("starNerdBonusButton"));
		TestGame.Tap("fightButton");
		Assert.Null(Finger.Find("starNerdBonusButton"));
		Assert.False(the.medalMgr.isEpicStarNerd);
	}

	[Fact]
	public void TheFirstStartGoesFromTheTitleIntoTheTutorial() {
		The the = TestGame.Start();
		Assert.True(Engine.RunUntil(() => the.title != null && the.title.tapLabel.Text == "TAP TO START", 20f));
		TestGame.Tap("title/overlayButton");
		Assert.Equal(EnemyCommander.SgtSlam, the.gameMgr.opposingCommander);
		Assert.True(the.gameMgr.isOnRailsTutorial);
		Assert.Equal(MainMenu.State.Hidden, the.mainMenu.state);
		Assert.True(the.title == null);
		Assert.True(Engine.RunUntil(() => Finger.Find("tapToContinue/button") != null && the.tapToContinue.label.Text == "TAP TO CONTINUE", 10f));
		Assert.StartsWith("AFTER HATE BIT'S ATTACK", the.battleMgr.yellowSpriteText.Text);
	}
}
