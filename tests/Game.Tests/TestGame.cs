using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the game the way the start does: a reset engine, a fresh data folder, the first scene,
/// and frames until the data, prefs and level are loaded.
/// </summary>
public static class TestGame {
	public static string dataDir { get; private set; }

	/// <summary>
	/// A returning player's prefs hold the finished tutorial, so the title leads to the main menu.
	/// </summary>
	public static The Start(bool tutorialComplete = false) {
		dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		if (tutorialComplete) {
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
			Engine.Reset();
			PlayerPrefs.SetInt("tutorial_complete", 1);
		}
		return Restart();
	}

	/// <summary>
	/// Builds the game again on the same data folder, as a second launch would.
	/// </summary>
	public static The Restart() {
		Engine.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		The the = SceneSetup.LoadFirstScene();
		Engine.RunUntil(() => the.csvMgr.isReady && the.xpMgr.levelInfo != null, 10f);
		return the;
	}

	/// <summary>
	/// Starts the game as a returning player and lets the story and the title hand over to the main menu.
	/// </summary>
	public static The StartAtMainMenu() {
		The the = Start(true);
		RunToMainMenu(the);
		return the;
	}

	/// <summary>
	/// The same with every commander on the map, as the dev toggle leaves it.
	/// </summary>
	public static The StartWithEveryCommander() {
		The the = Start(true);
		PlayerPrefs.SetInt("dev_unlock_all_enemies", 1);
		PlayerPrefs.Save();
		the = Restart();
		RunToMainMenu(the);
		return the;
	}

	/// <summary>
	/// Runs the story and the title's intro, then taps the title.
	/// </summary>
	public static void RunToMainMenu(The the) {
		Assert.True(Engine.RunUntil(() => the.title != null && the.title.tapLabel.Text.Length > 0, 30f));
		Tap("title/overlayButton");
		// The menu's labels are filled a few frames after it shows.
		Engine.Run(0.5f);
	}

	/// <summary>
	/// From the main menu, through the controls: the opponent's marker, deck 1, then frames until
	/// the player's first turn can be played.
	/// </summary>
	public static BattleMgr IntoBattle(The the, string commander) {
		Tap(commander);
		Tap("deck1Button");
		Assert.True(Engine.RunUntil(() => the.battleMgrExists && PlayerCanPlay(the.battleMgr), 30f));
		return the.battleMgr;
	}

	/// <summary>
	/// Deck 1 holds that one card, any number pays and the enemy plays no cards (the dev options);
	/// then into battle through the controls.
	/// </summary>
	public static BattleMgr IntoBattle(The the, string commander, string card) {
		the.deckMgr.SaveDeck(new System.Collections.Generic.List<string> { card }, "player1_deck1", 3);
		PlayerPrefs.SetInt("dev_pay_any_numeral", 1);
		PlayerPrefs.SetInt("dev_pacifist_commanders", 1);
		the.persistenceMgr.LoadPrefs();
		return IntoBattle(the, commander);
	}

	/// <summary>
	/// The hand's first card, paid with the first number, into lane B.
	/// </summary>
	public static void PlayTheCard(BattleMgr battle) {
		Tap("numeral TopLeft/buttonNormal");
		Tap("Card Slot TopLeft/Button");
		Tap("laneButtonB/buttonScript");
		Assert.True(Engine.RunUntil(() => PlayerCanPlay(battle), 20f));
	}

	/// <summary>
	/// Frames until the player's next turn can be played, or until that.
	/// </summary>
	public static void RunToNextTurn(The the, Func<bool> orUntil) {
		BattleMgr battle = the.battleMgr;
		int turn = battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam];
		Assert.True(Engine.RunUntil(() => orUntil() ||
			(battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam] > turn && PlayerCanPlay(battle)), 90f));
	}

	/// <summary>
	/// FIGHT and the turns after it, up to that many times, until that.
	/// </summary>
	public static void FightUntil(The the, Func<bool> done, int fights) {
		for (int i = 0; i < fights && !done(); i++) {
			Tap("fightButton");
			RunToNextTurn(the, done);
		}
	}

	/// <summary>
	/// A scout marches into the base of an enemy left with 1 HP, in three turns at most; returns
	/// when the enemy has fallen.
	/// </summary>
	public static void Win(The the, string commander) {
		BattleMgr battle = IntoBattle(the, commander, "SMC SCOUT");
		battle.CommanderYellow.currentHp = 1;
		PlayTheCard(battle);
		FightUntil(the, () => battle.CommanderYellow.currentHp <= 0, 3);
		Assert.True(battle.CommanderYellow.currentHp <= 0);
	}

	public static bool PlayerCanPlay(BattleMgr battle) {
		return battle.turnMgr.currentTeam == Team.BlueTeam && battle.turnMgr.phase == TurnManager.Phase.Deployment
			&& battle.dashboard.fightButton.controlIsEnabled && battle.calcLogic.spawningNumerals == 0;
	}

	/// <summary>
	/// The number tile in that calculator slot (0 top left to 8 bottom right), in whichever of its
	/// looks is on screen.
	/// </summary>
	public static string Tile(int slot) {
		string tile = "numeral " + (CalculatorLogic.CardSlot)slot + "/";
		foreach (Transform look in The.One.battleMgr.calcLogic.cardHandNumerals.numerals[slot].transform) {
			if (Finger.Find(tile + look.name) != null) {
				return tile + look.name;
			}
		}
		return tile + "buttonNormal";
	}

	/// <summary>
	/// The card in that slot of the player's hand.
	/// </summary>
	public static string Card(CardHand.CardSlot slot) {
		return "Card Slot " + slot + "/Button";
	}

	/// <summary>
	/// A tap on the control on screen with that name or path of names (see Finger), then a frame;
	/// the test fails when no such control is on screen.
	/// </summary>
	public static void Tap(string control) {
		Assert.True(Finger.Tap(control), "not on screen: " + control);
		Engine.Frame();
	}

	public static void DoubleTap(string control) {
		Assert.True(Finger.DoubleTap(control), "not on screen: " + control);
		Engine.Frame();
	}

	public static void Hold(string control, float seconds) {
		Assert.True(Finger.Hold(control, seconds), "not on screen: " + control);
		Engine.Frame();
	}

	public static void Drag(string control, float amount) {
		Assert.True(Finger.Drag(control, amount), "not on screen: " + control);
		Engine.Frame();
	}

	public static void Type(string control, string text) {
		Assert.True(Finger.Type(control, text), "not on screen: " + control);
	}

	/// <summary>
	/// The back key, pressed for the next frame.
	/// </summary>
	public static void Key(KeyCode key) {
		Input.Press(key);
		Engine.Frame();
	}
}
