using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the battle's turns. Each team's turn goes Deployment, Advancement, Pushing and Combat;
/// Battlefield drives the last three and hands back through BeginPushingPhase and EndCombatPhase,
/// which passes the turn. The player deploys by hand, the enemy through PlayerAI.
/// </summary>
public class TurnManager : MonoBehaviour {
	public enum Phase {
		None,
		Deployment,
		Advancement,
		Pushing,
		Combat
	}

	public Team currentTeam { get; set; }
	public Phase phase { get; set; }

	/// <summary>
	/// Turns begun by each team this battle, indexed by (int)Team.
	/// </summary>
	public int[] currentTurnCounts { get; set; }

	/// <summary>
	/// Tactic names played against a team, applied when that team's next turn starts.
	/// </summary>
	public Dictionary<Team, List<string>> turnStartTactics { get; set; }

	public bool yellowDamageDialogThisTurn { get; set; }
	public bool blueDamageDialogThisTurn { get; set; }

	public void Awake() {
		currentTurnCounts = new int[3];
		turnStartTactics = new Dictionary<Team, List<string>>();
		turnStartTactics[Team.BlueTeam] = new List<string>();
		turnStartTactics[Team.YellowTeam] = new List<string>();
	}

	/// <summary>
	/// A battle is created afresh each time, so only what does not start empty is reset: the
	/// calculator's tiles and the bonus badges are hidden, the enemy's hand makes its priority
	/// buckets, and the enemy commander's info is loaded.
	/// </summary>
	public void Start() {
		BattleMgr battleMgr = The.One.battleMgr;
		battleMgr.AI.Reset();
		battleMgr.cardHandYellow.Reset();
		battleMgr.calcLogic.ResetAllNumerals();
		battleMgr.bonusMgr.HideAllBonuses();
	}

	/// <summary>
	/// Carries on a battle rebuilt from the save: the player gets the controls back in the saved
	/// phase, and the enemy plays on from its restored hand and meta.
	/// </summary>
	public IEnumerator ResumeBattle() {
		yield return null;
		if (currentTeam == Team.YellowTeam) {
			yield return StartCoroutine(EnemyTurnLoop());
		} else {
			currentTeam = Team.BlueTeam;
			phase = Phase.Deployment;
			EnablePlayerControls();
		}
	}

	/// <summary>
	/// Starts that team's turn: the turn-start handlers, then the player's controls, or the
	/// enemy's whole deployment and march. The player's hand is dealt before each enemy turn (and
	/// for the first turn here), so a PSYCHIC ASSAULT on it outlasts the deal.
	/// </summary>
	public IEnumerator BeginTurn(Team team) {
		BattleMgr battleMgr = The.One.battleMgr;

		DisablePlayerControls();
		currentTeam = team;
		phase = Phase.Deployment;
		currentTurnCounts[(int)team]++;
		yellowDamageDialogThisTurn = false;
		blueDamageDialogThisTurn = false;
		battleMgr.scoreMgr.TroopsKilledThisTurn = 0;
		if (team == Team.BlueTeam) {
			The.One.medalMgr.damageDoneThisTurn = 0;
			The.One.medalMgr.cardsUsedThisTurn = 0;
		}
		battleMgr.bonusMgr.HideAllBonuses();

		The.One.logMgr.Game(team + " turn " + currentTurnCounts[(int)team]);

		// turn start handlers
		battleMgr.battlefield.TurnStartedEventHandler();
		for (int indexer = The.One.gameMgr.allTroopSprites.Count - 1; indexer >= 0; indexer--) {
			TroopSprite troopSprite = The.One.gameMgr.allTroopSprites[indexer];
			if (troopSprite != null) {
				troopSprite.TurnStartedEventHandler();
			}
		}
		battleMgr.calcLogic.TurnStartedEventHandler();

		if (team == Team.BlueTeam) {
			if (currentTurnCounts[(int)Team.BlueTeam] == 1) {
				yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());
			}
			ApplyTurnStartTactics(team);

			while (battleMgr.calcLogic.spawningNumerals > 0) {
				yield return null;
			}
			EnablePlayerControls();
		} else {
			yield return battleMgr.cardHand.StartCoroutine(battleMgr.cardHand.Deal());
			yield return battleMgr.cardHandYellow.StartCoroutine(battleMgr.cardHandYellow.Deal());
			ApplyTurnStartTactics(team);
			battleMgr.AI.BeginTurn();

			yield return StartCoroutine(EnemyTurnLoop());
		}
	}

	private IEnumerator EnemyTurnLoop() {
		yield return The.One.battleMgr.AI.StartCoroutine(The.One.battleMgr.AI.TakeTurn());
		if (!isBattleOver) {
			yield return StartCoroutine(BeginAdvancementPhase());
		}
	}

	/// <summary>
	/// PSYCHIC ASSAULT raises the held cards' cost: the player's through CardHand, the enemy's in
	/// meta, which is what PlayerAI pays with.
	/// </summary>
	private void ApplyTurnStartTactics(Team team) {
		foreach (string tacticName in turnStartTactics[team]) {
			if (tacticName == "PSYCHIC ASSAULT") {
				if (team == Team.BlueTeam) {
					The.One.battleMgr.cardHand.PsychicAssault();
				} else {
					foreach (List<CombatCardYellow> bucket in The.One.battleMgr.cardHandYellow.cardHandBuckets.Values) {
						foreach (CombatCardYellow combatCard in bucket) {
							combatCard.card.metaCost += 1;
						}
					}
				}
				The.One.logMgr.Game(team + " hit by PSYCHIC ASSAULT");
			}
		}
		turnStartTactics[team] = new List<string>();
	}

	/// <summary>
	/// The end of deployment (the fight button, or the enemy done): the player's turn is judged for
	/// the medals, and the current team's troops march. Battlefield.AdvanceTroops then calls
	/// BeginPushingPhase, except in the on-rails tutorial.
	/// </summary>
	public IEnumerator BeginAdvancementPhase() {
		phase = Phase.Advancement;
		if (!The.One.gameMgr.isOnRailsTutorial) {
			The.One.battleMgr.deploymentMgr.HideLaneButtons();
			DisablePlayerControls();
			if (currentTeam == Team.BlueTeam) {
				The.One.medalMgr.PlayerTurnEndedEventHandler();
			}
		}
		yield return The.One.battleMgr.battlefield.StartCoroutine(The.One.battleMgr.battlefield.AdvanceTroops());
	}

	public void BeginPushingPhase() {
		phase = Phase.Pushing;
		StartCoroutine(PushingPhaseLoop());
	}

	/// <summary>
	/// ResolvePushings starts DoCombats as its last act and returns, so combat begins there. A
	/// combat with nobody to fight may already have passed the turn by then.
	/// </summary>
	private IEnumerator PushingPhaseLoop() {
		yield return The.One.battleMgr.battlefield.StartCoroutine(The.One.battleMgr.battlefield.ResolvePushings());
		if (phase == Phase.Pushing) {
			phase = Phase.Combat;
		}
	}

	/// <summary>
	/// After all three lanes have fought. A yellow commander at 0 or below ends the battle here
	/// (a blue one already has, in Commander.Damage); otherwise the other team's turn begins. The
	/// on-rails tutorial runs its turns itself.
	/// </summary>
	public void EndCombatPhase() {
		if (The.One.gameMgr.isOnRailsTutorial) {
			return;
		}
		if (isBattleOver) {
			return;
		}
		if (The.One.battleMgr.CommanderYellow.currentHp <= 0) {
			The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
			return;
		}
		StartCoroutine(BeginTurn(Util.GetOtherTeam(currentTeam)));
	}

	public bool isBattleOver {
		get {
			return The.One.battleMgr.CommanderBlue.currentHp <= 0;
		}
	}

	/// <summary>
	/// Outside the on-rails tutorial, which sets the controls itself.
	/// </summary>
	public void EnablePlayerControls() {
		if (The.One.gameMgr.isOnRailsTutorial) {
			return;
		}
		The.One.battleMgr.dashboard.EnableAll();
		The.One.battleMgr.calcLogic.EnableAllNumerals();
		The.One.battleMgr.cardHand.EnableAllCards();
	}

	/// <summary>
	/// The option button stays live, for the restart, quit and draw-again buttons.
	/// </summary>
	public void DisablePlayerControls() {
		if (The.One.gameMgr.isOnRailsTutorial) {
			return;
		}
		The.One.battleMgr.dashboard.DisableAll();
		The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
		The.One.battleMgr.calcLogic.DisableAllNumerals();
		The.One.battleMgr.cardHand.DisableAllCards();
	}

	public void SaveState(ES2Writer writer) {
		writer.Write((int)currentTeam, "tm-team");
		writer.Write((int)phase, "tm-phas");
		writer.Write(currentTurnCounts[(int)Team.BlueTeam], "tm-tcbt");
		writer.Write(currentTurnCounts[(int)Team.YellowTeam], "tm-tcyt");
		writer.Write<string>(turnStartTactics[Team.BlueTeam], "tm-tstb");
		writer.Write<string>(turnStartTactics[Team.YellowTeam], "tm-tsty");
	}

	public void RestoreState(ES2Reader reader) {
		currentTeam = (Team)reader.Read<int>("tm-team");
		phase = (Phase)reader.Read<int>("tm-phas");
		currentTurnCounts[(int)Team.BlueTeam] = reader.Read<int>("tm-tcbt");
		currentTurnCounts[(int)Team.YellowTeam] = reader.Read<int>("tm-tcyt");
		turnStartTactics[Team.BlueTeam] = reader.ReadList<string>("tm-tstb");
		turnStartTactics[Team.YellowTeam] = reader.ReadList<string>("tm-tsty");
	}
}
