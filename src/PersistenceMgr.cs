using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's saved settings and progress, kept in PlayerPrefs, and the battle saved in progress
/// ("asg.txt", through ES2). LoadPrefs reads back exactly what SavePrefs wrote.
/// </summary>
public class PersistenceMgr : MonoBehaviour {
	public const string saveGameFile = "asg.txt";
	public const string firstLogFile = "/game.log.csv";

	/// <summary>
	/// Stored as soon as it is set, so a later LoadPrefs keeps XP that was just added.
	/// </summary>
	public int xp {
		get { return _xp; }
		set {
			_xp = value;
			PlayerPrefs.SetInt("player1_xp", _xp);
			PlayerPrefs.Save();
		}
	}
	private int _xp;
	public string currentLogFile { get; set; }
	/// <summary>
	/// True once the ending has been seen (Credits stores "credits").
	/// </summary>
	public bool credits { get; set; }
	public bool isTurboMode { get; set; }
	public bool editedDeck2 { get; set; }
	public bool editedDeck3 { get; set; }

	// dev options
	public bool unlockAllEnemies { get; set; }
	public bool payAnyNumeral { get; set; }
	public bool pacifistCommanders { get; set; }

	/// <summary>
	/// The add-on packs the store reports as bought.
	/// </summary>
	public List<string> ownedSkus { get; set; }

	/// <summary>
	/// The store answers the SKU query through an event, which stays hooked for this object's life.
	/// </summary>
	public void Awake() {
		ownedSkus = new List<string>();
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
		LoadPrefs();
	}

	public void OnDestroy() {
		GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
	}

	private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		List<string> owned = new List<string>();
		foreach (GooglePurchase purchase in purchases) {
			owned.Add(purchase.productId);
		}
		ownedSkus = owned;
	}

	public void LoadPrefs() {
		_xp = PlayerPrefs.GetInt("player1_xp", 0);
		currentLogFile = PlayerPrefs.GetString("current_log_file", firstLogFile);
		credits = PlayerPrefs.GetInt("credits", 0) == 1;
		isTurboMode = PlayerPrefs.GetInt("player1_turbo_mode", 0) == 1;
		editedDeck2 = The.One.deckMgr.IsDeckEdited("player1_deck2");
		editedDeck3 = The.One.deckMgr.IsDeckEdited("player1_deck3");
		unlockAllEnemies = PlayerPrefs.GetInt("dev_unlock_all_enemies", 0) == 1;
		payAnyNumeral = PlayerPrefs.GetInt("dev_pay_any_numeral", 0) == 1;
		pacifistCommanders = PlayerPrefs.GetInt("dev_pacifist_commanders", 0) == 1;
		// ownedSkus keeps its last answer until the store answers again.
		GoogleIAB.queryInventory(Store.skus);
	}

	public void SavePrefs() {
		PlayerPrefs.SetInt("player1_turbo_mode", isTurboMode ? 1 : 0);
		PlayerPrefs.SetInt("dev_unlock_all_enemies", unlockAllEnemies ? 1 : 0);
		PlayerPrefs.SetInt("dev_pay_any_numeral", payAnyNumeral ? 1 : 0);
		PlayerPrefs.SetInt("dev_pacifist_commanders", pacifistCommanders ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saves the running battle to "asg.txt": the opponent and deck, then each part's SaveState.
	/// </summary>
	public void SaveGameInProgress() {
		BattleMgr battleMgr = The.One.battleMgr;
		using (ES2Writer writer = ES2Writer.Create(saveGameFile)) {
			writer.Write((int)The.One.gameMgr.opposingCommander, "pm-oppc");
			writer.Write(The.One.battleTransitionMgr.deckNameToLoad, "pm-deck");
			battleMgr.turnMgr.SaveState(writer);
			battleMgr.cardPileMgr.SaveState(writer);
			battleMgr.calcLogic.SaveState(writer);
			battleMgr.scoreMgr.SaveState(writer);
			battleMgr.battlefield.SaveState(writer);
			battleMgr.CommanderBlue.SaveState(writer);
			battleMgr.CommanderYellow.SaveState(writer);
			battleMgr.cardHand.SaveState(writer);
			battleMgr.cardHandYellow.SaveState(writer);
			writer.Write(battleMgr.AI.metaLeft, "ai-meta");
			The.One.medalMgr.SaveState(writer);
			writer.Save();
		}
	}

	/// <summary>
	/// Rebuilds the battle saved in "asg.txt" the way BattleTransitionMgr builds a new one, but
	/// restores each part instead of dealing, and carries on the saved turn.
	/// </summary>
	public IEnumerator RestoreGameInProgress() {
		The.One.UnloadStory();
		The.One.UnloadTitle();

		using (ES2Reader reader = ES2Reader.Create(saveGameFile)) {
			The.One.gameMgr.opposingCommander = (EnemyCommander)reader.Read<int>("pm-oppc");
			The.One.gameMgr.lastCommanderFought = The.One.gameMgr.opposingCommander;
			The.One.gameMgr.tutorialIsOffTheRails = false;
			The.One.battleTransitionMgr.deckNameToLoad = reader.Read<string>("pm-deck");

			yield return StartCoroutine(The.One.battleTransitionMgr.LoadBattle());
			BattleMgr battleMgr = The.One.battleMgr;

			battleMgr.turnMgr.RestoreState(reader);
			battleMgr.cardPileMgr.RestoreState(reader);
			battleMgr.calcLogic.RestoreState(reader);
			battleMgr.scoreMgr.RestoreState(reader);
			battleMgr.battlefield.RestoreState(reader);
			battleMgr.CommanderBlue.RestoreState(reader);
			battleMgr.CommanderYellow.RestoreState(reader);
			battleMgr.cardHand.RestoreState(reader);
			battleMgr.cardHandYellow.RestoreState(reader);
			battleMgr.AI.metaLeft = reader.Read<int>("ai-meta");
			The.One.medalMgr.RestoreState(reader);
		}

		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeBattle);
		yield return The.One.battleMgr.turnMgr.StartCoroutine(The.One.battleMgr.turnMgr.ResumeBattle());
	}
}
