/*
 * Plays battles through TestGame's start-up and taps, and checks the turn order, damage to the
 * enemy base, the enemy's turn, the tactic AI, and the win and loss debriefs. Every test builds a
 * fresh game on its own data folder, so XP, prefs and medals start empty. Most tests start against
 * Fancybot through EnterBattle, which fixes the enemy's meta budget first; one wins against
 * Stardog through TestGame.Win. Hand and PlayTroop find the player's cards by their place under
 * the card hand. Frames advance only through Engine.RunUntil, Run or a tap, so each check waits
 * with a timeout.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TurnCycleTests {
	/// <summary>
	/// Label text with several lines is split and built with this, so the expected strings match
	/// the platform's line ending.
	/// </summary>
	static string NL = System.Environment.NewLine;

	/// <summary>
	/// Fancybot with deck 1, up to the player's first turn. enemyMeta replaces the commander's
	/// meta budget for every turn.
	/// </summary>
	static BattleMgr EnterBattle(The the, int enemyMeta) {
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot");
		// Every entry is overwritten, so the enemy has the same budget on each turn; the tests
		// pass 0, 10 or 99.
		for (int i = 0; i < battle.AI.commanderInfo.meta.Length; i++) {
			battle.AI.commanderInfo.meta[i] = enemyMeta;
		}
		return battle;
	}

	/// <summary>
	/// A card counts as in the hand when its parent's parent is the card hand; that parent is the
	/// slot whose name PlayTroop and the tutorial tap as "&lt;slot&gt;/Button". Null and inactive
	/// cards are skipped.
	/// </summary>
	static List<CombatCard> Hand(The the) {
		return the.gameMgr.allCombatCards.FindAll(c => c != null && c.gameObject.activeInHierarchy
			&& c.transform.parent != null && c.transform.parent.parent == the.battleMgr.cardHand.transform);
	}

	/// <summary>
	/// Taps a number, a troop card in the hand (the dev option pays any number) and lane B.
	/// </summary>
	static TroopSprite PlayTroop(The the) {
		BattleMgr battle = the.battleMgr;
		// With this flag any number pays, so tapping the number in slot 0 works whatever the card
		// costs.
		the.persistenceMgr.payAnyNumeral = true;
		// The hand must hold a card that is neither a tactic nor a PHALANX card.
		CombatCard card = Hand(the).Find(c => c.card.role != CardRole.Tactic && !c.card.HasAbility("PHALANX"));
		TestGame.Tap(TestGame.Tile(0));
		TestGame.Tap(card.transform.parent.name + "/Button");
		TestGame.Tap("laneButtonB/buttonScript");
		Engine.RunUntil(() => TestGame.PlayerCanPlay(battle), 20f);
		// The first blue troop is taken as the one just played, which holds while the player has
		// only that troop.
		return the.gameMgr.allTroopSprites.Find(t => t.team == Team.BlueTeam);
	}

	[Fact]
	public void TheEnemyTakesTheFirstTurnWhileFightIsShut() {
		The the = TestGame.StartAtMainMenu();
		TestGame.Tap("Fancybot");
		TestGame.Tap("deck1Button");
		// The field is ready before the player's turn, and FIGHT stays shut while the enemy plays
		// first.
		Assert.True(Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.battlefield.isReady, 30f));
		Assert.False(the.battleMgr.dashboard.fightButton.controlIsEnabled);
		Assert.True(Engine.RunUntil(() => TestGame.PlayerCanPlay(the.battleMgr), 30f));
		// Once the player can play, the first entry is still 0 and the other two are 1.
		Assert.Equal(new[] { 0, 1, 1 }, the.battleMgr.turnMgr.currentTurnCounts);
	}

	[Fact]
	public void APlayerTroopThatMarchesIntoTheEnemyBaseDamagesItsCommanderWithScoreMedalAndSpeech() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = EnterBattle(the, 0);
		Commander yellow = battle.CommanderYellow;
		int hp = yellow.currentHp;
		TroopSprite troop = PlayTroop(the);
		// The score is read after the deploy, so only the base damage is measured.
		int score = battle.scoreMgr.currentScore;
		List<string> lines = the.csvMgr.GetDialog("FANCYBOT", "AI DAMAGED");
		bool spoke = false;

		TestGame.FightUntil(the, () => {
			// The flag is kept each time the check runs, because the speech can finish before the
			// fights stop.
			spoke |= the.speechMgr.state == SpeechManager.State.Talking;
			// The damage counts only once the commander is no longer taking damage.
			return yellow.currentHp < hp && !yellow.isTakingDamage;
		}, 8);

		int ap = troop.troop.attackPoints;
		Assert.Equal(ZoneID.YellowTube, troop.zone.ZoneID);
		Assert.Equal(hp - ap, yellow.currentHp);
		// For example, with 2 attack points and 50 in the table, the score rises by 100.
		Assert.Equal(score + ap * the.csvMgr.scoreAmountDict["ENEMY_BASE_1_DAMAGE"], battle.scoreMgr.currentScore);
		Assert.Equal(ap, the.medalMgr.damageDoneThisTurn);
		// The opponent says one of its lines in the bubble, typed out while it talks.
		Assert.True(spoke);
		// The text is compared after the speech goes idle, so the whole line has been typed.
		Engine.RunUntil(() => the.speechMgr.state == SpeechManager.State.Idle, 5f);
		Assert.Contains(battle.yellowSpriteText.Text, lines);
	}

	[Fact]
	public void TheEnemysTurnDeploysAndHandsBackAFreshHandAndNumbers() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = EnterBattle(the, 10);
		// The enemy is dealt a troop card so that it has something to deploy with its budget of
		// 10.
		battle.cardHandYellow.DealCard("TIN SOLDIER");
		PlayTroop(the);
		Assert.Equal(the.xpMgr.levelInfo.maxCardsInHand - 1, Hand(the).Count);
		Assert.Equal(the.xpMgr.levelInfo.maxCalcSize - 1, battle.calcLogic.NumeralCount());

		// The condition is always false, so exactly one FIGHT is tapped and the turns after it are
		// run.
		TestGame.FightUntil(the, () => false, 1);

		Assert.Contains(the.gameMgr.allTroopSprites, t => t.team == Team.YellowTeam);
		Assert.NotEmpty(battle.cardPileMgr.discardPiles[Team.YellowTeam]);
		Assert.Equal(new[] { 0, 2, 2 }, battle.turnMgr.currentTurnCounts);
		Assert.Equal(TurnManager.Phase.Deployment, battle.turnMgr.phase);
		// The hand and the calculator are refilled to the level's maximum after being one short
		// before the fight.
		Assert.Equal(the.xpMgr.levelInfo.maxCardsInHand, Hand(the).Count);
		Assert.Equal(the.xpMgr.levelInfo.maxCalcSize, battle.calcLogic.NumeralCount());
		Assert.True(Hand(the).TrueForAll(c => c.tapEnabled));
	}

	[Fact]
	public void WithNoTroopOfThePlayersTheEnemyPlaysATacticByItsNextLanePriorities() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = EnterBattle(the, 99);
		// ARMOR COLUMN! looks for a lane with the player's troops first, then for any unsealed lane.
		battle.cardHandYellow.DealCard("ARMOR COLUMN!");
		TestGame.FightUntil(the, () => false, 1);
		Assert.Contains(battle.cardPileMgr.discardPiles[Team.YellowTeam], c => c.GetComponent<CombatCardYellow>().card.cardName == "ARMOR COLUMN!");
	}

	[Fact]
	public void AWonBattleAwardsXPMedalsRewardsAndOpensTheNextCommanderOnly() {
		// The XP is added before the menu is built, so the menu and the battle see level 8.
		The the = TestGame.Start(true);
		// One point short of level 9: Cpl Krak's and Cytosinor's levels are reached, and Stardog
		// is found by level alone.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(9).xp - 1);
		the.xpMgr.RefreshLevelInfo();
		TestGame.RunToMainMenu(the);
		MainMenu menu = the.mainMenu;
		Assert.Equal("DEFEAT STARDOG" + NL + "TO UNLOCK!", menu.unlockBox.Text);
		Assert.False(menu.discoveredCommanderGOs[(int)EnemyCommander.CplKrak].activeSelf);
		int xp = the.persistenceMgr.xp;
		TestGame.Win(the, "Stardog");
		Assert.True(Engine.RunUntil(() => Finger.Find("continueButton") != null, 20f));

		// The results show the score, the XP it earns at this level, the medals and the new card.
		Debrief debrief = the.debrief;
		Assert.Equal("VICTORY!", debrief.titleLabel.Text);
		string[] results = debrief.resultsLabel.Text.Split(NL);
		int xpAwarded = int.Parse(results[1].Substring("XP: +".Length));
		Assert.True(xpAwarded > 0);
		// The XP earned uses the level-8 multiplier for Stardog; for example, a score of 1200 with
		// a multiplier of 0.5 gives 600.
		Assert.Equal(Mathf.RoundToInt(int.Parse(results[0].Substring("SCORE: ".Length)) * the.csvMgr.GetLevel(8).multiplier[EnemyCommander.Stardog]), xpAwarded);
		Assert.Equal(xp + xpAwarded, the.persistenceMgr.xp);
		string medals = results.First(l => l.StartsWith("MEDALS: ")).Substring("MEDALS: ".Length);
		// The medals are stored joined by commas with no spaces.
		Assert.Equal(medals.Replace(", ", ","), PlayerPrefs.GetString("player1_medals_Stardog", ""));
		Assert.Contains(results.First(l => l.StartsWith("NEW CARD: ")).Substring("NEW CARD: ".Length), the.deckMgr.LoadLibrary());
		// The default 2 rises to 3 after the win.
		Assert.Equal(3, PlayerPrefs.GetInt("max_commander", 2));
		Assert.False(ES2.Exists("asg.txt"));

		// Cpl Krak is open, and Cytosinor still waits for him.
		TestGame.Tap("continueButton");
		Engine.Run(0.5f);
		Assert.False(the.battleMgrExists);
		Assert.Contains("LVL: 9", menu.playerXPLabel.Text);
		Assert.Equal("DEFEAT CPL KRAK" + NL + "TO UNLOCK!", menu.unlockBox.Text);
		Assert.False(menu.discoveredCommanderGOs[(int)EnemyCommander.Cytosinor].activeSelf);
		TestGame.Tap("CplKrak");
		Assert.Equal(EnemyCommander.CplKrak, the.gameMgr.opposingCommander);
	}

	[Fact]
	public void ATurboDefeatEndsInTheDebriefWithNoError() {
		The the = TestGame.StartAtMainMenu();
		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		// Turbo mode is switched on from the options before the battle.
		TestGame.Tap("TurboModeToggleBtn");
		TestGame.Tap("optionsMenu/overlayButton");
		BattleMgr battle = EnterBattle(the, 0);
		battle.CommanderBlue.currentHp = 1;
		// An enemy soldier placed in the player's base ends the battle at the first fight, because
		// the blue commander has 1 HP.
		battle.battlefield.PlaceTroop(Team.YellowTeam, the.csvMgr.GetCard("TIN SOLDIER"), LaneID.B, ZoneID.BlueTube);
		TextWriter stderr = System.Console.Error;
		StringWriter errors = new StringWriter();
		System.Console.SetError(errors);
		try {
			TestGame.FightUntil(the, () => Finger.Find("continueButton") != null, 1);
		} finally {
			// The error stream is restored even when an assert fails, so later tests write to the
			// real stream.
			System.Console.SetError(stderr);
		}
		Assert.Equal("DEFEAT", the.debrief.titleLabel.Text);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	[Fact]
	public void ALostBattleEndsInTheDefeatDebriefWithNothingAwarded() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = EnterBattle(the, 10);
		battle.CommanderBlue.currentHp = 1;
		battle.cardHandYellow.DealCard("TIN SOLDIER");
		TestGame.FightUntil(the, () => Finger.Find("continueButton") != null, 8);

		Assert.Equal("DEFEAT", the.debrief.titleLabel.Text);
		// The data folder is fresh, so the stored XP starts at 0 and stays there.
		Assert.Equal(0, the.persistenceMgr.xp);
		Assert.Equal("", PlayerPrefs.GetString("player1_medals_Fancybot", ""));

		TestGame.Tap("continueButton");
		Assert.False(the.battleMgrExists);
		Assert.Equal(EnemyCommander.None, the.gameMgr.opposingCommander);
	}
}
