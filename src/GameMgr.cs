using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Boots the game and holds what the running battle shares: the opponent, the tutorial mode, the
/// live troops and cards, and the waits on them. The end of a battle runs here too.
/// </summary>
public class GameMgr : MonoBehaviour {

	public EnemyCommander opposingCommander { get; set; }
	public EnemyCommander lastCommanderFought { get; set; }

	/// <summary>
	/// The tutorial is the battle against Sgt Slam.
	/// </summary>
	public bool isTutorial {
		get { return opposingCommander == EnemyCommander.SgtSlam; }
	}

	/// <summary>
	/// False while the tutorial script runs; true once it hands control back to the player.
	/// </summary>
	public bool tutorialIsOffTheRails { get; set; }

	public bool isOnRailsTutorial {
		get { return isTutorial && !tutorialIsOffTheRails; }
	}

	/// <summary>
	/// The prefab under Resources/Prefabs/Commanders/.
	/// </summary>
	public string opposingCommanderPrefabName {
		get { return opposingCommander.ToString(); }
	}

	/// <summary>
	/// The name of the opponent in the CSV files and in the avatar's animations.
	/// </summary>
	public string opposingCommanderSpriteName {
		get { return SpriteNameForCommander(opposingCommander); }
	}

	private List<TroopSprite> _allTroopSprites = new List<TroopSprite>();
	public List<TroopSprite> allTroopSprites {
		get { return _allTroopSprites; }
	}

	private List<CombatCard> _allCombatCards = new List<CombatCard>();
	public List<CombatCard> allCombatCards {
		get { return _allCombatCards; }
	}

	private List<CombatCardYellow> _allYellowCombatCards = new List<CombatCardYellow>();
	public List<CombatCardYellow> allYellowCombatCards {
		get { return _allYellowCombatCards; }
	}

	/// <summary>
	/// Points of damage dealt to the yellow commander below zero in this battle.
	/// </summary>
	public int overkillPoints { get; set; }

	private bool _isGameOver;

	/// <summary>
	/// CsvMgr loads the data in its Awake and PersistenceMgr the prefs; LogMgr opens the logs in its
	/// Start, and XPManager reads the level a frame after the data. Then a battle saved in progress
	/// is resumed, or else the story plays and hands over to the title.
	/// </summary>
	public IEnumerator Start() {
		while (!The.One.csvMgr.isReady) {
			yield return null;
		}
		while (The.One.xpMgr.levelInfo == null) {
			yield return null;
		}

		if (ES2.Exists(PersistenceMgr.saveGameFile)) {
			yield return StartCoroutine(The.One.persistenceMgr.RestoreGameInProgress());
		} else {
			The.One.story.InitLayout();
			The.One.story.StartCoroutine(The.One.story.PlayAnim());
		}
	}

	public static string SpriteNameForCommander(EnemyCommander commander) {
		switch (commander) {
			case EnemyCommander.SgtSlam:
				return "SGT SLAM";
			case EnemyCommander.Fancybot:
				return "FANCYBOT";
			case EnemyCommander.Stardog:
				return "STARDOG";
			case EnemyCommander.CplKrak:
				return "CPL KRAK";
			case EnemyCommander.Cytosinor:
				return "CYTOSINOR";
			case EnemyCommander.SgtBlok:
				return "SGT BLOK";
			case EnemyCommander.Cosblast:
				return "COSBLAST";
			case EnemyCommander.Uracillon:
				return "URACILLON";
			case EnemyCommander.HateBit:
				return "HATE BIT";
			case EnemyCommander.ShadowNerd:
				return "SHADOW NERD";
			default:
				return "PLAYER";
		}
	}

	public IEnumerator WaitForAllTroopsToStopDeploying() {
		while (AnyTroopInState(TroopSprite.State.Deploying)) {
			yield return null;
		}
	}

	/// <summary>
	/// Also waits on effect sprites still playing, such as a stun's, which do not set
	/// AnimatingEffect.
	/// </summary>
	public IEnumerator WaitForAllTroopEffectAnims() {
		while (AnyTroopInState(TroopSprite.State.AnimatingEffect) || AnyTroopEffectPlaying()) {
			yield return null;
		}
	}

	public IEnumerator WaitForAllTroopsToStopMoving() {
		while (AnyTroopInState(TroopSprite.State.Moving)) {
			yield return null;
		}
	}

	private bool AnyTroopInState(TroopSprite.State state) {
		foreach (TroopSprite troop in _allTroopSprites) {
			if (troop != null && troop.state == state) {
				return true;
			}
		}
		return false;
	}

	private bool AnyTroopEffectPlaying() {
		foreach (TroopSprite troop in _allTroopSprites) {
			if (troop != null && troop.effectSprite.gameObject.activeInHierarchy && troop.effectSprite.IsAnimating()) {
				return true;
			}
		}
		return false;
	}

	public void Overkill() {
		overkillPoints++;
	}

	/// <summary>
	/// Ends the battle once, whichever commander fell: the turns stop, then the battlefield clears
	/// and goes on to the debrief.
	/// </summary>
	public IEnumerator GameOverMan() {
		if (_isGameOver) {
			yield break;
		}
		_isGameOver = true;
		EndCombat();
		// The blow that ended it finishes its step before the troops go.
		yield return null;
		yield return StartCoroutine(The.One.battleMgr.battlefield.EndCombatLoop());
		_isGameOver = false;
	}

	/// <summary>
	/// Stops the turns, the enemy and the fighting, and drops the saved battle, which cannot be
	/// resumed once it is over.
	/// </summary>
	public void EndCombat() {
		if (The.One.battleMgrExists) {
			The.One.battleMgr.turnMgr.StopAllCoroutines();
			The.One.battleMgr.AI.StopAllCoroutines();
			The.One.battleMgr.battlefield.StopAllCoroutines();
		}
		if (ES2.Exists(PersistenceMgr.saveGameFile)) {
			ES2.Delete(PersistenceMgr.saveGameFile);
		}
	}

	/// <summary>
	/// Tears the battle down without a debrief, for a quit or a restart.
	/// </summary>
	public IEnumerator EndCombatLoop() {
		Time.timeScale = 1f;
		for (int indexer = _allTroopSprites.Count - 1; indexer >= 0; indexer--) {
			if (_allTroopSprites[indexer] != null) {
				_allTroopSprites[indexer].Recycle();
			}
		}
		EndCombat();
		// The enemy's card, stopped while it showed, goes with the battle.
		The.One.expandedCard.Hide();
		yield return null;
		The.One.UnloadBattle();
	}
}
