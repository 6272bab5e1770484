using UnityEngine;
using System.Collections;

/// <summary>
/// Takes the player from a menu into a battle against gameMgr.opposingCommander: the VS doors
/// close, the battle is created, laid out and dealt behind them, and the doors open on the
/// enemy's first turn.
/// </summary>
public class BattleTransitionMgr : MonoBehaviour {
	/// <summary>
	/// The player's deck for the next battle ("player1_deck1" to "player1_deck3").
	/// </summary>
	public string deckNameToLoad { get; set; }

	public void Awake() {
		deckNameToLoad = "player1_deck1";
	}

	public IEnumerator TransitionIntoBattle() {
		// Whatever screen started the battle goes away behind the doors.
		The.One.battleConfirm.state = BattleConfirm.State.Hidden;
		Util.MoveOffScreen(The.One.battleConfirm);
		The.One.mainMenu.Hide();
		The.One.optionsMenu.Hide();
		The.One.UnloadTitle();

		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeMain);
		yield return StartCoroutine(The.One.vs.CloseDoors());

		yield return StartCoroutine(LoadBattle());
		BattleMgr battleMgr = The.One.battleMgr;

		CountUpHp(battleMgr.CommanderBlue);
		CountUpHp(battleMgr.CommanderYellow);

		battleMgr.cardPileMgr.CreateDrawPile(Team.BlueTeam, The.One.deckMgr.LoadDeck(deckNameToLoad));
		battleMgr.cardPileMgr.CreateDrawPile(Team.YellowTeam, The.One.csvMgr.GetDeck(The.One.gameMgr.opposingCommanderSpriteName));

		The.One.medalMgr.Reset();
		The.One.logMgr.StartMatch();
		The.One.gameMgr.tutorialIsOffTheRails = false;

		if (!The.One.gameMgr.isTutorial) {
			// The enemy's hand is dealt behind the doors; the player's comes with the first turn.
			yield return battleMgr.cardHandYellow.StartCoroutine(battleMgr.cardHandYellow.Deal());
		}

		// The HP counters finish before the doors open.
		while (battleMgr.CommanderBlue.currentHp < battleMgr.CommanderBlue.maxHp ||
		       battleMgr.CommanderYellow.currentHp < battleMgr.CommanderYellow.maxHp) {
			yield return null;
		}

		yield return StartCoroutine(The.One.vs.OpenDoors());
		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeBattle);

		if (The.One.gameMgr.isTutorial) {
			// The tutorial deals its own scripted cards and numerals.
			battleMgr.tutorialMgr.Reset();
			battleMgr.tutorialMgr.StartCoroutine(battleMgr.tutorialMgr.DoTutorial());
		} else {
			yield return battleMgr.turnMgr.StartCoroutine(battleMgr.turnMgr.BeginTurn(Team.YellowTeam));
		}
	}

	/// <summary>
	/// Creates the battle and lays it out, with both commanders at 0 HP and their maximum set, ready
	/// to be dealt or restored.
	/// </summary>
	public IEnumerator LoadBattle() {
		// A battle left over (a restart unloads its own first) never stays under the new one.
		if (The.One.battleMgrExists) {
			The.One.UnloadBattle();
		}
		The.One.battleMgr = SceneSetup.LoadBattle();
		BattleMgr battleMgr = The.One.battleMgr;

		// Start has to run on the battle before its zones can be used; TurnManager's empties the
		// piles and hands, so nothing is dealt or restored before a frame has passed.
		while (!battleMgr.battlefield.isReady) {
			yield return null;
		}
		yield return null;

		battleMgr.InitLayout();
		battleMgr.battlefield.battleLanes.InitLayout();
		battleMgr.GetComponentInChildren<CardHandBlue>().InitLayout();
		battleMgr.calcLogic.cardHandNumerals.InitLayout();

		// The player's HP comes from the level, the enemy's from its commander row.
		battleMgr.CommanderBlue.Reset();
		battleMgr.CommanderBlue.maxHp = The.One.xpMgr.levelInfo.startingHealth;
		battleMgr.CommanderYellow.Reset();
		battleMgr.CommanderYellow.maxHp = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander).hp;
	}

	/// <summary>
	/// HP counts up from 0 to its maximum, at once in turbo mode.
	/// </summary>
	private void CountUpHp(Commander commander) {
		if (The.One.persistenceMgr.isTurboMode) {
			commander.currentHp = commander.maxHp;
			commander.UpdateHpText();
		} else {
			commander.StartIncrementingHp();
		}
	}
}
